// Engine stand-in: GameObject, with its components, activation and look-ups (placeholders fill misses).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool placeholder;   // stands for missing scene or prefab content: look-up misses are filled
        internal bool rootInScene;   // set on a root object that is in the loaded scenes (not an asset)
        internal string scene;       // the scene a root object belongs to

        public Transform transform { get; private set; }
        public bool activeSelf { get; internal set; } = true;
        public int layer { get; set; }
        public string tag { get; set; } = "Untagged";
        public GameObject gameObject => this;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false, true) { }

        internal GameObject(string name, bool rect, bool enterScene)
        {
            this.name = name;
            transform = rect ? new RectTransform() : new Transform();
            AttachComponent(transform);
            if (enterScene) EnterScene();
        }

        internal static GameObject Placeholder(string name, bool enterScene)
        {
            var go = new GameObject(name, true, false) { placeholder = true };
            if (enterScene) go.EnterScene();
            return go;
        }

        // a new root object joins the active scene: its behaviours wake
        internal void EnterScene(string sceneName = null)
        {
            rootInScene = true;
            scene = sceneName ?? EngineLoop.activeScene;
            if (transform.parent == null) EngineLoop.roots.Add(this);
            if (activeInHierarchy) EngineLoop.Propagate(this, true);
        }

        internal bool InScene
        {
            get { if (destroyed) return false; var r = transform.root.gameObject; return r.rootInScene && !r.destroyed; }
        }

        internal bool activeInHierarchy
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                    if (!t.gameObject.activeSelf) return false;
                return InScene;
            }
        }

        public void SetActive(bool value)
        {
            if (activeSelf == value || destroyed) return;
            bool was = activeInHierarchy;
            activeSelf = value;
            if (activeInHierarchy != was) EngineLoop.Propagate(this, !was);
        }

        public bool CompareTag(string t) => tag == t;

        // ---- components ----

        internal void AttachComponent(Component c)
        {
            c.go = this;
            components.Add(c);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        internal Component AddComponent(Type type, bool blank = false)
        {
            if (typeof(Transform).IsAssignableFrom(type)) return type.IsInstanceOfType(transform) ? transform : null;
            if (type.IsAbstract || !typeof(Component).IsAssignableFrom(type)) return null;
            var c = (Component)Activator.CreateInstance(type, true);
            AttachComponent(c);
            if (blank) Wire(c);
            if (blank && c is Renderer r) r.blankArt = true;
            if (blank && c is SpriteRenderer sr) sr.sprite = new Sprite();   // the prefab's art, a blank sprite
            if (c is MonoBehaviour mb && activeInHierarchy) EngineLoop.Activate(mb);
            return c;
        }

        internal void RemoveComponent(Component c)
        {
            if (c is Transform)
            {
                Debug.LogError("Can't destroy Transform component of '" + name + "'.");
                return;
            }
            if (c is MonoBehaviour mb) EngineLoop.Retire(mb);
            c.destroyed = true;
            components.Remove(c);
        }

        // a placeholder gets a blank component of a concrete type that it is asked for
        bool Fills(Type type) => placeholder && !type.IsAbstract && !type.IsInterface && typeof(Component).IsAssignableFrom(type) && !destroyed;

        // a blank component stands for one the missing scene or prefab held: each of its serialized
        // references to a transform or object there is wired to a blank placeholder child named after the field,
        // and a serialized string is never null (the engine's serializer reads it as "")
        void Wire(Component c)
        {
            for (Type t = c.GetType(); t.Assembly != typeof(Object).Assembly; t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if ((f.FieldType == typeof(Transform) || f.FieldType == typeof(GameObject) || f.FieldType == typeof(string)) && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute))
                        && (f.IsPublic || f.IsDefined(typeof(SerializeField))) && f.GetValue(c) == null)
                        f.SetValue(c, f.FieldType == typeof(string) ? "" : f.FieldType == typeof(Transform) ? transform.Find(f.Name) : transform.Find(f.Name).gameObject);
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        internal Component GetComponent(Type type)
        {
            foreach (var c in components) if (type.IsInstanceOfType(c)) return c;
            return Fills(type) ? AddComponent(type, true) : null;
        }

        // by name as by type: a placeholder gets a blank one of the loaded component type so named
        internal Component GetComponent(string type)
        {
            var found = components.FirstOrDefault(c => c.GetType().Name == type);
            if (found != null || !placeholder) return found;
            var t = AppDomain.CurrentDomain.GetAssemblies().Where(a => !a.IsDynamic).SelectMany(a => a.GetExportedTypes())
                .FirstOrDefault(x => x.Name == type && typeof(Component).IsAssignableFrom(x));
            return t != null && Fills(t) ? AddComponent(t) : null;
        }

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => (T)(object)GetComponentInChildren(typeof(T), includeInactive);

        Component GetComponentInChildren(Type type, bool includeInactive)
        {
            var found = (Component)Under(type, includeInactive).FirstOrDefault();
            return found == null && Fills(type) ? AddComponent(type, true) : found;
        }

        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        // a placeholder that holds none of a concrete type holds one blank one, as for GetComponent
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var found = Under(typeof(T), includeInactive).Cast<T>().ToArray();
            return found.Length == 0 && Fills(typeof(T)) ? new[] { (T)(object)AddComponent(typeof(T), true) } : found;
        }

        IEnumerable<object> Under(Type type, bool includeInactive)
        {
            var list = new List<object>();
            void Walk(GameObject g, bool top)
            {
                if (!includeInactive && !g.activeSelf && !(top && g.ActiveOrAsset)) return;
                foreach (var c in g.components) if (type.IsInstanceOfType(c)) list.Add(c);
                foreach (var child in g.transform.children.ToArray()) Walk(child.gameObject, false);
            }
            if (includeInactive || ActiveOrAsset) Walk(this, true);
            return list;
        }

        // the engine looks into an asset (a loaded prefab) as if it were active
        bool ActiveOrAsset => activeInHierarchy || (!InScene && activeSelf);

        // ---- destruction ----

        internal void DestroyTree()
        {
            if (destroyed) return;
            if (activeInHierarchy) EngineLoop.Propagate(this, false);
            Retire(this);
            if (transform.parent != null) transform.parent.children.Remove(transform);
            EngineLoop.roots.Remove(this);
        }

        static void Retire(GameObject go)
        {
            foreach (var c in go.components.ToArray())
            {
                if (c is MonoBehaviour mb) EngineLoop.Retire(mb);
                c.destroyed = true;
            }
            go.destroyed = true;
            foreach (var child in go.transform.children.ToArray()) Retire(child.gameObject);
        }

        // ---- finding objects in the scene ----

        public static GameObject Find(string name)
        {
            var found = FindActive(name) ?? MadeUnder(name);
            if (found != null) return found;
            var root = EngineLoop.SceneRoot;
            return root != null ? root.transform.Find(name.TrimStart('/'))?.gameObject : null;
        }

        // the rest of a path made under the active placeholder that holds its start, as a look-up makes it
        internal static GameObject MadeUnder(string name)
        {
            string[] parts = name.TrimStart('/').Split('/');
            for (int k = parts.Length - 1; k >= 1; k--)
            {
                var anchor = FindActive(string.Join("/", parts.Take(k)));
                if (anchor != null && anchor.placeholder)
                    return anchor.transform.Find(string.Join("/", parts.Skip(k)))?.gameObject;
            }
            return null;
        }

        // an active object whose path ends with the given one ("/a/b" from the top), no placeholders made
        internal static GameObject FindActive(string path)
        {
            bool absolute = path.StartsWith("/");
            string[] parts = path.TrimStart('/').Split('/');
            GameObject result = null;
            void Walk(GameObject g)
            {
                if (result != null || !g.activeSelf) return;
                if (g.name == parts[parts.Length - 1] && Matches(g.transform, parts, absolute)) { result = g; return; }
                foreach (var child in g.transform.children.ToArray()) Walk(child.gameObject);
            }
            foreach (var r in EngineLoop.roots.ToArray()) Walk(r);
            return result;
        }

        static bool Matches(Transform t, string[] parts, bool absolute)
        {
            for (int i = parts.Length - 1; i >= 0; i--, t = t.parent)
                if (t == null || t.name != parts[i]) return false;
            return !absolute || t == null;
        }

        public static GameObject FindWithTag(string tag) => FindGameObjectWithTag(tag);

        public static GameObject FindGameObjectWithTag(string tag)
        {
            var found = FindGameObjectsWithTag(tag).FirstOrDefault();
            if (found != null) return found;
            // the scene's tagged object stands beside its controller's root, not under it
            if (EngineLoop.SceneRoot == null) return null;
            var made = Placeholder(tag, true);
            made.tag = tag;
            return made;
        }

        public static GameObject[] FindGameObjectsWithTag(string tag) =>
            FindObjectsOfType<GameObject>().Where(g => g.tag == tag).ToArray();
    }
}
