// Engine stand-in: the touch screen and keyboard that the Player feeds, and raycasts that hit what was tapped.
using System;
using System.Linq;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    public enum TouchPhase { Began, Moved, Ended }

    public enum KeyCode { Return = 13, Escape = 27, A = 97, D = 100, E = 101, F = 102, K = 107, KeypadEnter = 271 }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public TouchPhase phase { get; set; }
    }

    public struct LocationInfo
    {
        public float latitude { get; internal set; }
        public float longitude { get; internal set; }
    }

    public class LocationService
    {
        public LocationInfo lastData => new LocationInfo();
    }

    public static class Input
    {
        internal static GameObject tapTarget;
        internal static TouchPhase tapPhase;
        internal static bool dragged;   // the touch moved: its end clicks nothing
        internal static Vector3? touchPoint;   // where the touch is, or was last (the screen's centre before any)
        internal static Vector2 moveBy;   // how far it moved this frame
        internal static KeyCode? keyDown, keyUp;
        static readonly LocationService locationService = new LocationService();

        internal static void Reset() { tapTarget = null; touchPoint = null; keyDown = keyUp = null; }

        static bool Tapping => tapTarget != null;
        static bool Down => Tapping && tapPhase == TouchPhase.Began;
        static bool Up => Tapping && tapPhase == TouchPhase.Ended;

        public static Vector3 mousePosition => touchPoint ?? new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
        public static bool GetMouseButtonDown(int button) => button == 0 && Down;
        public static bool GetMouseButton(int button) => button == 0 && Tapping && !Up;
        public static bool GetMouseButtonUp(int button) => button == 0 && Up;
        public static int touchCount => Tapping ? 1 : 0;
        public static Touch GetTouch(int index) => touches[index];
        public static Touch[] touches => Tapping ? new[] { new Touch { position = mousePosition, phase = tapPhase } } : Array.Empty<Touch>();
        public static bool GetKey(KeyCode key) => keyDown == key;
        public static bool GetKeyDown(KeyCode key) => keyDown == key;
        public static bool GetKeyUp(KeyCode key) => keyUp == key;
        public static float GetAxis(string axisName) => 0f;
        public static LocationService location => locationService;

        // the tapped object hears of it at the start of the frame, as the engine sends mouse and UI events
        internal static void SendTap()
        {
            var go = tapTarget;
            if (go == null || !go.activeInHierarchy) return;
            if (Down) Send(go, "OnMouseDown");
            // a moving touch drags the scroll view that it is in
            for (var t = go.transform; tapPhase == TouchPhase.Moved && t != null; t = t.parent)
                if (t.gameObject.components.OfType<ScrollRect>().FirstOrDefault() is ScrollRect scroll) { scroll.Drag(moveBy.y); break; }
            if (!Up) return;
            Send(go, "OnMouseUp");
            if (dragged) return;
            Send(go, "OnMouseUpAsButton");
            foreach (var c in go.components.ToArray())
            {
                if (c is Behaviour b && !b.isActiveAndEnabled) continue;
                try
                {
                    if (c is Button button && button.interactable) button.onClick.Invoke();
                    else if (c is Toggle toggle && toggle.interactable) toggle.isOn = !toggle.isOn;
                    if (c is IPointerClickHandler handler) handler.OnPointerClick(new PointerEventData(null));
                }
                catch (Exception e) { EngineLoop.Report(e); }
            }
        }

        // where the object is on screen, through the camera that shows it: the main camera first, then
        // the others (nothing sets a culling mask, so each sees every layer); the centre with none
        internal static Vector3 ScreenPoint(GameObject go)
        {
            Vector3 p = go.transform.position;
            var cams = Object.FindObjectsOfType<Camera>().Where(c => c.isActiveAndEnabled).OrderBy(c => c.gameObject.tag == "MainCamera" ? 0 : 1).ToArray();
            var cam = cams.FirstOrDefault(c => c.WorldToViewportPoint(p) is var v && v.z >= 0 && v.x >= 0 && v.x <= 1 && v.y >= 0 && v.y <= 1) ?? cams.FirstOrDefault();
            Vector3 s = cam != null ? cam.WorldToScreenPoint(p) : new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
            return new Vector3(s.x, s.y, 0f);
        }

        static void Send(GameObject go, string message)
        {
            foreach (var mb in go.components.OfType<MonoBehaviour>().ToArray())
                if (mb.isActiveAndEnabled) EngineLoop.Call(mb, message);
        }

        // what a raycast hits: the tapped object, which a placeholder lets have a collider
        internal static T Hit<T>() where T : Component
        {
            var go = tapTarget;
            if (go == null || !go.activeInHierarchy) return null;
            var c = go.GetComponent<T>();
            return c != null && (!(c is Behaviour b) || b.enabled) ? c : null;
        }
    }

    public struct Ray
    {
        public Ray(Vector3 origin, Vector3 direction) { }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Transform transform => collider?.transform;
        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    public class Collider : Behaviour
    {
        public bool isTrigger { get; set; }
        public Bounds bounds => new Bounds(transform.position, Vector3.zero);
    }
    public class Collider2D : Behaviour { }
    public class BoxCollider2D : Collider2D { }
    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
    }

    public static class Physics
    {
        public static RaycastHit[] RaycastAll(Ray ray) => RaycastAll(ray, Mathf.Infinity);

        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance)
        {
            var c = Input.Hit<Collider>();
            return c == null ? Array.Empty<RaycastHit>() : new[] { new RaycastHit { collider = c } };
        }
    }

    public static class Physics2D
    {
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction)
        {
            var c = Input.Hit<Collider2D>();
            return c == null ? default : new RaycastHit2D { collider = c };
        }
    }
}
