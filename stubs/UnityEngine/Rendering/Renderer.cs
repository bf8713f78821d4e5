// The engine stand-in: renderers, sprites, textures, materials and shaders keep what is set on them and draw nothing.
namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled = true;
        private Material material_;
        private Material[] materials_;

        // a blank renderer of a placeholder stands for the missing prefab's art: a blank piece, one unit square as a blank sprite is
        internal bool blankArt;

        /// <summary>World bounds: a point at the object's position, as nothing is drawn; the blank art's unit square at its scale.</summary>
        public virtual Bounds bounds => new Bounds(transform.position, blankArt ? new Vector3(Mathf.Abs(transform.lossyScale.x), Mathf.Abs(transform.lossyScale.y), 0) : Vector3.zero);

        public Material material
        {
            get { return material_ ??= new Material(); }
            set { material_ = value; }
        }

        public Material[] materials
        {
            get { return materials_ ??= new[] { material }; }
            set { materials_ = value; }
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;

        /// <summary>The sprite's bounds placed at the object's position and scale.</summary>
        public override Bounds bounds
        {
            get
            {
                if (sprite == null) return base.bounds;
                Bounds b = sprite.bounds;
                Vector3 s = transform.lossyScale;
                Vector3 c = transform.TransformPoint(b.center);
                return new Bounds(c, new Vector3(Mathf.Abs(b.size.x * s.x), Mathf.Abs(b.size.y * s.y), Mathf.Abs(b.size.z * s.z)));
            }
        }
    }

    public class Sprite : Object
    {
        private readonly Vector2 pivot;
        private readonly float pixelsPerUnit;

        /// <summary>A blank sprite: a 100 x 100 texture, pivot in the middle, 100 pixels a unit.</summary>
        public Sprite() : this(new Texture2D(100, 100), new Rect(0, 0, 100, 100), new Vector2(0.5f, 0.5f), 100) { }

        private Sprite(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            this.texture = texture;
            this.rect = rect;
            this.pivot = pivot;
            this.pixelsPerUnit = pixelsPerUnit;
        }

        public Texture2D texture { get; }
        public Rect rect { get; }
        public Rect textureRect => rect;

        /// <summary>Local bounds: the rect in world units, around the pivot.</summary>
        public Bounds bounds
        {
            get
            {
                var size = new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0);
                return new Bounds(new Vector3((0.5f - pivot.x) * size.x, (0.5f - pivot.y) * size.y, 0), size);
            }
        }

        /// <summary>pivot is normalized (0..1 of the rect), as in the engine.</summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100)
            => new Sprite(texture, rect, pivot, pixelsPerUnit);
    }

    public class Texture : Object
    {
        public int width { get; set; } = 100;
        public int height { get; set; } = 100;
    }

    public class Texture2D : Texture
    {
        public Texture2D() { }

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }

    public class Shader : Object { }

    public class Material : Object
    {
        public Color color = Color.white;
        public Vector2 mainTextureOffset;
        public int renderQueue = 2000;

        public Material() { }
    }
}

namespace UnityEngine.Sprites
{
    public static class DataUtility
    {
        /// <summary>The transparent border around a sprite (left, bottom, right, top): none, as a blank sprite has none.</summary>
        public static Vector4 GetPadding(Sprite sprite) => Vector4.zero;
    }
}
