// Engine stand-in: the player loop (frames, messages, coroutines, Invoke, OnGUI, destruction, scene changes)
// and the entry that the Player and the tests drive it through.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class EngineLoop
    {
        internal const double FrameTime = 1.0 / 60.0;
        const float Slack = 1e-5f; // float rounding of times that are due
        internal const string KeptScene = "DontDestroyOnLoad";

        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        internal static readonly List<(Object obj, float at)> destroyQueue = new List<(Object, float)>();
        static readonly List<(string name, bool additive, AsyncOperation op)> sceneLoads = new List<(string, bool, AsyncOperation)>();
        static readonly List<Assembly> gameAssemblies = new List<Assembly>();
        static readonly List<string> everyScene = new List<string>();
        static readonly Stopwatch clock = Stopwatch.StartNew();
        static double nextFrameAt;
        static int endOfFramePass;
        internal static string activeScene = "";
        static GameObject sceneRoot;

        /// <summary>Frames keep to 60 a second of real time (true by default).</summary>
        public static bool Paced { get; set; } = true;

        /// <summary>Set by Application.Quit.</summary>
        public static bool QuitRequested { get; internal set; }

        /// <summary>Exceptions thrown by the game's code inside the loop (each is also printed).</summary>
        public static readonly List<Exception> Errors = new List<Exception>();

        /// <summary>The active scene's name.</summary>
        public static string SceneName => activeScene;

        internal static GameObject SceneRoot => sceneRoot && sceneRoot.InScene ? sceneRoot : null;

        /// <summary>Makes an assembly's MonoBehaviours available as scene controllers; the behaviours
        /// named in everySceneHolds stand for what each scene file of the game holds beside its
        /// controller, and are added to a scene's root where its controller is not one. An entry
        /// "Scene/Behaviour" stands for what that one scene's file holds: its root gets it too, and
        /// "Scene/path/Behaviour" the object at that path under the root (the objects on the path are
        /// made, so a parent counts the children named). In the same way "Prefab/Behaviour" and
        /// "Prefab/path/Behaviour" stand for what a prefab held, Prefab being the path Resources.Load
        /// takes or the asset's name in a bundle: the placeholder prefab, and so each clone, holds it.
        /// "…/Behaviour.field=value" holds it with a value that the file gave it, "…/tag=value" gives the
        /// object the file's tag, "…/position=x,y" its place, "…/size=w,h" its rect's size, "…/active=false" holds it off,
        /// "…/Component.event=[path/]Behaviour.Method" wires an event there to a method in the file;
        /// "ExecutionOrder/Behaviour=N" is the project's script execution order (0 for the rest).</summary>
        public static void Register(Assembly game, params string[] everySceneHolds)
        {
            if (!gameAssemblies.Contains(game)) gameAssemblies.Add(game);
            foreach (var name in everySceneHolds) if (!everyScene.Contains(name)) everyScene.Add(name);
        }

        /// <summary>Loads a scene at once (as the start does), destroying the current one.</summary>
        public static void LoadScene(string name) => ChangeScene(name, false, new AsyncOperation());

        public static void RunFrames(int frames)
        {
            for (int i = 0; i < frames && !QuitRequested; i++) Frame();
        }

        /// <summary>Runs frames for the given simulated seconds.</summary>
        public static void Wait(float seconds) => RunFrames(Math.Max(1, (int)Math.Round(seconds / FrameTime)));

        /// <summary>The active object at a path as GameObject.Find takes it; no placeholder is made.</summary>
        public static GameObject Find(string path) => GameObject.FindActive(path);

        /// <summary>A touch lands on the object, where it is on screen: down this frame, up the next.
        /// False when nothing is there.</summary>
        public static bool Tap(string path) => Touch(path, Vector2.zero, 0);

        /// <summary>A touch lands on the object and moves by the given screen pixels over half a
        /// second before it lifts; it clicks nothing. False when nothing is there.</summary>
        public static bool Drag(string path, Vector2 by) => Touch(path, by, 30);

        static bool Touch(string path, Vector2 by, int moves)
        {
            var go = Find(path);
            if (go == null) return false;
            Vector3 from = Input.ScreenPoint(go);
            Input.tapTarget = go;
            Input.dragged = moves > 0;
            Input.touchPoint = from;
            Input.tapPhase = TouchPhase.Began;
            Frame();
            for (int i = 1; i <= moves; i++)
            {
                Input.moveBy = by / moves;
                Input.touchPoint = from + (Vector3)by * ((float)i / moves);
                Input.tapPhase = TouchPhase.Moved;
                Frame();
            }
            Input.tapPhase = TouchPhase.Ended;
            Frame();
            Input.tapTarget = null;
            return true;
        }

        /// <summary>The key is pressed this frame and released the next. False for an unknown name.</summary>
        public static bool Key(string name)
        {
            if (!Enum.TryParse(name, true, out KeyCode key)) return false;
            Input.keyDown = key;
            Frame();
            Input.keyDown = null;
            Input.keyUp = key;
            Frame();
            Input.keyUp = null;
            return true;
        }

        /// <summary>The input field at the path now holds the text, and its editing ends (the
        /// keyboard's done key: onEndEdit hears the text). A field that the missing scene held
        /// where the code has not looked yet is made there, as its look-up would make it. False
        /// when there is none.</summary>
        public static bool Type(string path, string text)
        {
            var go = Find(path) ?? GameObject.MadeUnder(path);
            if (go == null) return false;
            var field = go.GetComponent<InputField>();
            if (field == null) return false;
            field.text = text;
            try { field.onEndEdit.Invoke(text); } catch (Exception e) { Report(e); }
            return true;
        }

        /// <summary>Calls a method by name on the behaviours of the object at the path. False when none has it.</summary>
        public static bool Send(string path, string method, string arg = null)
        {
            var go = Find(path);
            if (go == null) return false;
            bool any = false;
            foreach (var mb in go.components.OfType<MonoBehaviour>().ToArray())
                any |= Call(mb, method, arg, arg != null, true);
            return any;
        }

        // the text a component shows; the font plug-in's text component is known by its name
        static string Shown(Component c)
        {
            switch (c)
            {
                case Text t: return t.text;
                case TextMesh t: return t.text;
                case GUIText t: return t.text;
                case InputField f: return f.text;
            }
            return c.GetType().Name == "TypogenicText" ? c.GetType().GetField("Text")?.GetValue(c) as string : null;
        }

        /// <summary>The active objects under the path (every root when null), indented, with components and text.</summary>
        public static string Dump(string path = null)
        {
            var sb = new StringBuilder();
            void Walk(GameObject g, int depth)
            {
                if (!g.activeSelf) return;
                sb.Append(' ', depth * 2).Append(g.name);
                var names = g.components.Where(c => !(c is Transform)).Select(c => c.GetType().Name).ToList();
                if (names.Count > 0) sb.Append(" [").Append(string.Join(", ", names)).Append(']');
                foreach (var c in g.components)
                    if (Shown(c) is string s) sb.Append(" \"").Append(s.Replace("\n", "\\n")).Append('"');
                sb.Append('\n');
                foreach (var child in g.transform.children.ToArray()) Walk(child.gameObject, depth + 1);
            }
            if (path == null) foreach (var r in roots.ToArray()) Walk(r, 0);
            else if (Find(path) is GameObject g) Walk(g, 0);
            return sb.ToString();
        }

        /// <summary>The game goes to the background for the given seconds and comes back, as on the
        /// device: every behaviour hears OnApplicationPause(true), no frame runs while the clock goes
        /// on, then OnApplicationPause(false).</summary>
        public static void Background(float seconds)
        {
            foreach (var b in Behaviours()) if (!b.destroyed) Call(b, "OnApplicationPause", true, true);
            Time.Away(seconds);
            foreach (var b in Behaviours()) if (!b.destroyed) Call(b, "OnApplicationPause", false, true);
        }

        /// <summary>Ends the run as the engine does: every active behaviour hears OnApplicationQuit.</summary>
        public static void Quit()
        {
            foreach (var b in Behaviours()) if (!b.destroyed) Call(b, "OnApplicationQuit");
        }

        /// <summary>For tests: destroys everything and starts over with empty PlayerPrefs and a new data folder.</summary>
        public static void Reset()
        {
            foreach (var r in roots.ToArray()) Object.DestroyNow(r);
            roots.Clear(); coroutines.Clear(); invokes.Clear(); destroyQueue.Clear(); sceneLoads.Clear();
            Errors.Clear();
            activeScene = ""; sceneRoot = null; QuitRequested = false;
            Time.Reset(); Input.Reset(); Random.Reset(); Screen.Reset();
            Application.NewDataFolder();
            PlayerPrefs.Reset();
            Resources.Reset();
            Animator.Reset();
        }

        // ---- the frame ----

        public static void Frame()
        {
            if (Paced)
            {
                double now = clock.Elapsed.TotalSeconds;
                if (nextFrameAt > now) System.Threading.Thread.Sleep(TimeSpan.FromSeconds(nextFrameAt - now));
                nextFrameAt = Math.Max(nextFrameAt, now) + FrameTime;
            }
            Time.Advance();
            Input.SendTap();

            var live = Behaviours();
            foreach (var b in live.Where(b => !b.started && b.isActiveAndEnabled).OrderBy(ExecutionOrder).ToList())
                if (!b.started && b.isActiveAndEnabled && !b.destroyed) { b.started = true; Call(b, "Start"); }
            foreach (var b in live)
                if (b.started && b.isActiveAndEnabled && !b.destroyed) Call(b, "Update");

            RunInvokes();
            RunCoroutines(false);
            Animator.Run();
            foreach (var b in live)
                if (b.started && b.isActiveAndEnabled && !b.destroyed) Call(b, "LateUpdate");
            // the GUI pass draws nothing, but the game keeps state there too
            foreach (var b in live)
                if (b.started && b.isActiveAndEnabled && !b.destroyed) Call(b, "OnGUI");
            endOfFramePass++;
            RunCoroutines(true);

            foreach (var d in destroyQueue.Where(d => d.at <= Time.time + Slack).ToArray())
            {
                destroyQueue.Remove(d);
                Object.DestroyNow(d.obj);
            }
            RunSceneLoads();
        }

        // the project's script execution order, as registered ("ExecutionOrder/Behaviour=N"; 0 for the rest):
        // the behaviours that start in one frame start in that order, else in the hierarchy's
        static int ExecutionOrder(MonoBehaviour b) =>
            everyScene.Where(h => h.StartsWith("ExecutionOrder/" + b.GetType().Name + "=")).Select(h => int.Parse(h.Split('=')[1])).FirstOrDefault();

        static List<MonoBehaviour> Behaviours()
        {
            var list = new List<MonoBehaviour>();
            void Walk(GameObject g)
            {
                if (!g.activeSelf) return;
                foreach (var c in g.components) if (c is MonoBehaviour mb) list.Add(mb);
                foreach (var child in g.transform.children) Walk(child.gameObject);
            }
            foreach (var r in roots.ToArray()) Walk(r);
            return list;
        }

        // ---- activation ----

        internal static void Propagate(GameObject go, bool active)
        {
            foreach (var c in go.components.ToArray())
                if (c is MonoBehaviour mb && !mb.destroyed)
                {
                    if (!active) { Disable(mb); StopCoroutines(x => x.owner == mb); }
                    else if (go.activeInHierarchy) Activate(mb);
                }
            foreach (var child in go.transform.children.ToArray())
                if (child.gameObject.activeSelf && !child.destroyed) Propagate(child.gameObject, active);
        }

        internal static void Activate(MonoBehaviour mb)
        {
            if (!mb.awoken) { mb.awoken = true; Call(mb, "Awake"); }
            if (mb.enabled && !mb.enabledCalled && !mb.destroyed && mb.gameObject.activeInHierarchy)
            {
                mb.enabledCalled = true;
                Call(mb, "OnEnable");
                Animator.Wake(mb);
            }
        }

        internal static void Disable(MonoBehaviour mb)
        {
            if (!mb.enabledCalled) return;
            mb.enabledCalled = false;
            Call(mb, "OnDisable");
        }

        internal static void Retire(MonoBehaviour mb)
        {
            if (mb.destroyed) return;
            Disable(mb);
            StopCoroutines(c => c.owner == mb);
            invokes.RemoveAll(i => i.owner == mb);
            if (mb.awoken) Call(mb, "OnDestroy");
        }

        // ---- messages: found by name on the behaviour's class and its bases, private ones too ----

        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();

        internal static MethodInfo FindMethod(Type type, string name, int argCount)
        {
            if (methods.TryGetValue((type, name, argCount), out var found)) return found;
            MethodInfo best = null;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                var ms = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(m => m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition).ToList();
                best = ms.FirstOrDefault(m => m.GetParameters().Length == argCount) ?? ms.FirstOrDefault();
                if (best != null) break;
            }
            return methods[(type, name, argCount)] = best;
        }

        // the engine's messages take no argument; a loose call (the Player's send) takes either form
        internal static bool Call(MonoBehaviour mb, string name, object arg = null, bool hasArg = false, bool loose = false)
        {
            var m = FindMethod(mb.GetType(), name, hasArg ? 1 : 0);
            if (m == null || !loose && m.GetParameters().Length != (hasArg ? 1 : 0)) return false;
            var ps = m.GetParameters();
            object[] args = null;
            if (ps.Length == 1)
            {
                Type pt = ps[0].ParameterType;
                object a = arg;
                if (a is string s && pt != typeof(string) && pt != typeof(object))
                    try { a = pt.IsEnum ? Enum.Parse(pt, s, true) : Convert.ChangeType(s, pt, CultureInfo.InvariantCulture); } catch (Exception) { a = null; }
                if (a == null && pt.IsValueType) a = Activator.CreateInstance(pt);
                args = new[] { a };
            }
            try
            {
                if (m.Invoke(mb, args) is IEnumerator routine && mb.gameObject != null && mb.gameObject.activeInHierarchy)
                    Start(mb, routine);
            }
            catch (TargetInvocationException e) { Report(e.InnerException); }
            return true;
        }

        internal static void Report(Exception e)
        {
            Errors.Add(e);
            Debug.LogException(e);
        }

        // ---- Invoke ----

        internal sealed class Invocation
        {
            internal readonly MonoBehaviour owner;
            internal readonly string method;
            internal readonly float at;
            internal Invocation(MonoBehaviour owner, string method, float at) { this.owner = owner; this.method = method; this.at = at; }
        }

        static void RunInvokes()
        {
            foreach (var i in invokes.ToArray())
            {
                if (i.at > Time.time + Slack || !invokes.Remove(i)) continue;
                if (i.owner) Call(i.owner, i.method);
            }
        }

        // ---- coroutines ----

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            var c = new Coroutine { owner = owner };
            c.stack.Push(routine);
            coroutines.Add(c);
            Step(c);
            return c;
        }

        internal static void StopCoroutines(Func<Coroutine, bool> which)
        {
            foreach (var c in coroutines.Where(which).ToArray()) Finish(c);
        }

        static void Finish(Coroutine c)
        {
            c.done = true;
            coroutines.Remove(c);
        }

        static void Step(Coroutine c)
        {
            while (!c.done)
            {
                if (c.stack.Count == 0)
                {
                    // a routine waiting on this one goes on in the same frame
                    Finish(c);
                    foreach (var waiter in coroutines.Where(w => w.wait == c).ToArray()) Step(waiter);
                    return;
                }
                var top = c.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Report(e); Finish(c); return; }
                if (c.done) return;
                if (!moved) { c.stack.Pop(); continue; }
                object y = top.Current;
                if (y is IEnumerator nested) { c.stack.Push(nested); continue; }
                c.wait = y;
                c.waitFrame = Time.frameCount;
                c.waitEndOfFrame = endOfFramePass;
                if (y is WaitForSeconds w) c.waitUntil = Time.time + w.seconds;
                return;
            }
        }

        static bool Ready(Coroutine c, bool endOfFrame)
        {
            switch (c.wait)
            {
                case WaitForEndOfFrame _: return endOfFrame && c.waitEndOfFrame < endOfFramePass;
                case var _ when endOfFrame: return false;
                case var _ when c.waitFrame >= Time.frameCount: return false;
                case WaitForSeconds _: return Time.time + Slack >= c.waitUntil;
                case Coroutine other: return other.done;
                case AsyncOperation op: return op.isDone;
                default: return true;
            }
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (var c in coroutines.ToArray())
            {
                if (c.done || !Ready(c, endOfFrame)) continue;
                if (!c.owner || !c.owner.gameObject.activeInHierarchy) { Finish(c); continue; }
                Step(c);
            }
        }

        // ---- scenes ----

        internal static AsyncOperation RequestScene(string name, bool additive)
        {
            var op = new AsyncOperation();
            sceneLoads.Add((name, additive, op));
            return op;
        }

        static void RunSceneLoads()
        {
            foreach (var load in sceneLoads.ToArray())
            {
                sceneLoads.Remove(load);
                ChangeScene(load.name, load.additive, load.op);
            }
        }

        static void ChangeScene(string name, bool additive, AsyncOperation op)
        {
            if (!additive)
            {
                foreach (var r in roots.ToArray())
                    if (r.scene != KeptScene) Object.DestroyNow(r);
                activeScene = name;
            }
            var root = GameObject.Placeholder(name, false);
            var type = SceneType(name);
            // what every scene holds comes first, so it starts before the controller that waits on it
            if (!additive)
                foreach (var held in everyScene.Where(n => !n.Contains('/')).Select(n => SceneType(n)))
                    if (held != null && (type == null || !held.IsAssignableFrom(type))) root.AddComponent(held);
            if (type != null) root.AddComponent(type);
            Hold(root, name);
            root.EnterScene(name);
            if (!additive) sceneRoot = root;
            op.done = true;
        }

        // what the missing scene or prefab file named so held: an entry "name/Behaviour" is on its root,
        // "name/path/Behaviour" on the object at that path under it (made there, as a look-up makes it);
        // "name/[path/]Behaviour.field=value" is a behaviour held with a value that the file gave it (a
        // GameObject[] is the paths of objects under its holder, comma separated, a Transform the path of
        // one from the file's root), "name/[path/]tag=value" the tag that the file gave an object and
        // "name/[path/]position=x,y" the place where it put it, "name/[path/]size=w,h" the size of its rect,
        // "name/[path/]active=false" an object it held off;
        // "name/[path/]Component.event=[path/]Behaviour.Method" a listener that it wired to an event of a
        // component there (an engine one too): the method of that behaviour on the object at that path
        internal static void Hold(GameObject root, string name)
        {
            foreach (var held in everyScene.Where(h => h.StartsWith(name + "/", StringComparison.OrdinalIgnoreCase)))
            {
                string[] rest = held.Substring(name.Length + 1).Split('=', 2);
                int slash = rest[0].LastIndexOf('/');
                string[] member = rest[0].Substring(slash + 1).Split('.');
                // a behaviour of the game, or a component of the engine's (a UI toggle, an input field)
                Type t = SceneType(member[0]) ?? typeof(Object).Assembly.GetTypes().FirstOrDefault(x => x.Name == member[0] && typeof(Component).IsAssignableFrom(x));
                if (t == null && member[0] != "tag" && member[0] != "position" && member[0] != "size" && member[0] != "active") continue;
                var go = slash < 0 ? root : root.transform.Find(rest[0].Substring(0, slash)).gameObject;
                float[] xy = member[0] == "position" || member[0] == "size" ? rest[1].Split(',').Select(v => float.Parse(v, CultureInfo.InvariantCulture)).ToArray() : null;
                if (member[0] == "size") { ((RectTransform)go.transform).sizeDelta = new Vector2(xy[0], xy[1]); continue; }
                if (xy != null) { go.transform.localPosition = new Vector3(xy[0], xy[1], go.transform.localPosition.z); continue; }
                if (member[0] == "active") { go.SetActive(bool.Parse(rest[1])); continue; }
                if (t == null) { go.tag = rest[1]; continue; }
                var c = go.components.FirstOrDefault(x => x.GetType() == t) ?? go.AddComponent(t);
                if (member.Length < 2) continue;
                var f = t.GetField(member[1], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (f.FieldType.GetMethod("AddListener") is MethodInfo add) { add.Invoke(f.GetValue(c), new object[] { Wired.Listener(add, root, rest[1]) }); continue; }
                f.SetValue(c, f.FieldType == typeof(GameObject[]) ? rest[1].Split(',').Select(p => go.transform.Find(p).gameObject).ToArray()
                    : f.FieldType == typeof(Transform) ? root.transform.Find(rest[1]) : Convert.ChangeType(rest[1], f.FieldType, CultureInfo.InvariantCulture));
            }
        }

        // a listener that the file wired: the method of a behaviour on an object of the file, called by name
        // (with the event's argument where it takes one), on the behaviour that the object holds by then
        sealed class Wired
        {
            GameObject target; Type type; string method;

            internal static Delegate Listener(MethodInfo add, GameObject root, string value)
            {
                int dot = value.LastIndexOf('.'), slash = value.LastIndexOf('/', dot);
                var w = new Wired { target = slash < 0 ? root : root.transform.Find(value.Substring(0, slash)).gameObject,
                    type = SceneType(value.Substring(slash + 1, dot - slash - 1)), method = value.Substring(dot + 1) };
                Type action = add.GetParameters()[0].ParameterType;
                return Delegate.CreateDelegate(action, w, action.IsGenericType
                    ? typeof(Wired).GetMethod(nameof(Call1)).MakeGenericMethod(action.GetGenericArguments()) : typeof(Wired).GetMethod(nameof(Call0)));
            }

            public void Call0() => Call(null, false);
            public void Call1<T>(T arg) => Call(arg, true);
            void Call(object arg, bool hasArg) { if (target.GetComponent(type) is MonoBehaviour mb) EngineLoop.Call(mb, method, arg, hasArg, true); }
        }

        internal static bool UnloadScene(string name)
        {
            var gone = roots.Where(r => r.scene == name).ToArray();
            foreach (var r in gone) Object.DestroyNow(r);
            return gone.Length > 0;
        }

        // the game's behaviour named as a scene, or as a prefab (underscores aside), that carries it
        internal static Type SceneType(string name, bool prefab = false)
        {
            string Key(string n) => prefab ? n.Replace("_", "") : n;
            var types = gameAssemblies.SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); } })
                .Where(t => typeof(MonoBehaviour).IsAssignableFrom(t) && !t.IsAbstract && string.Equals(Key(t.Name), Key(name), StringComparison.OrdinalIgnoreCase)).ToList();
            return types.FirstOrDefault(t => t.Name == name) ?? types.FirstOrDefault();
        }
    }
}
