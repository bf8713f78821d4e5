// The engine stand-in: an animator keeps its state and plays nothing; a state runs from normalized time 0 to 1 in one simulated second,
// and the events that the game's clips held (the list the Player registers) are sent to its object as the state passes them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        public float speed = 1;
        public RuntimeAnimatorController runtimeAnimatorController;
        private int stateHash;
        private float stateStart;
        private List<ClipEvent> due = new List<ClipEvent>();   // the events of the state playing still to come, in order

        sealed class ClipEvent
        {
            internal string owner, state, method, arg;
            internal float at;
            internal bool entry;
        }

        static readonly List<ClipEvent> clipEvents = new List<ClipEvent>();
        static readonly List<Animator> running = new List<Animator>();

        /// <summary>Registers the events that the game's clips held, each "Owner/State Point Method [Arg]": Owner is a
        /// behaviour (or a base class of one) on the animator's object, or the object's prefab name; the event is sent
        /// to the object's behaviours when the state, played or reached by a trigger of that name, passes the point
        /// (0 to 1). A state in brackets, "Owner/[State]", is the one that the controller starts in when the object wakes.
        /// The list takes the place of one registered before.</summary>
        public static void Register(IEnumerable<string> events)
        {
            clipEvents.Clear();
            foreach (string line in events)
            {
                string[] w = line.Split(' ', 4, StringSplitOptions.RemoveEmptyEntries);
                int slash = w[0].IndexOf('/');
                string state = w[0].Substring(slash + 1);
                bool entry = state.StartsWith("[");
                clipEvents.Add(new ClipEvent
                {
                    owner = w[0].Substring(0, slash), state = entry ? state.Trim('[', ']') : state, entry = entry,
                    at = float.Parse(w[1], CultureInfo.InvariantCulture), method = w[2], arg = w.Length > 3 ? w[3] : null,
                });
            }
        }

        // the names that the list knows the object by: its behaviours' classes and their bases, and the prefab's name
        static IEnumerable<string> Owners(GameObject go)
        {
            foreach (var mb in go.components.OfType<MonoBehaviour>())
                for (Type t = mb.GetType(); t != typeof(MonoBehaviour); t = t.BaseType) yield return t.Name;
            yield return go.name.Replace("(Clone)", "");
        }

        /// <summary>A behaviour's object wakes: one that the list names held the animator whose clips call it,
        /// which starts the state that the list gives it to start in.</summary>
        internal static void Wake(MonoBehaviour mb)
        {
            var owners = Owners(mb.gameObject).ToList();
            var named = clipEvents.Where(e => owners.Contains(e.owner)).ToList();
            if (named.Count == 0 || !(mb.GetComponent<Animator>() is Animator animator)) return;
            if (named.FirstOrDefault(e => e.entry) is ClipEvent start) animator.Play(start.state, 0, 0);
        }

        /// <summary>Sends the events that the states playing have passed since the last frame.</summary>
        internal static void Run()
        {
            foreach (var a in running.ToArray())
            {
                if (!a) { running.Remove(a); continue; }
                if (!a.enabled || !a.gameObject.activeInHierarchy) continue;
                float now = a.GetCurrentAnimatorStateInfo(0).normalizedTime;
                var due = a.due;
                while (due.Count > 0 && due[0].at <= now && a.due == due)
                {
                    var e = due[0];
                    due.RemoveAt(0);
                    // an event with no argument hands a method that takes one the engine's defaults ("", 0)
                    foreach (var mb in a.gameObject.components.OfType<MonoBehaviour>().ToArray())
                        if (!mb.destroyed) EngineLoop.Call(mb, e.method, e.arg ?? "", true, true);
                }
                if (a.due.Count == 0) running.Remove(a);
            }
        }

        internal static void Reset() => running.Clear();

        public static int StringToHash(string name) => name == null ? 0 : name.GetHashCode();

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
            => Play(StringToHash(stateName), layer, normalizedTime);

        /// <summary>With no time given, the state playing goes on and another starts at 0.</summary>
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            if (float.IsNegativeInfinity(normalizedTime))
            {
                if (stateNameHash == stateHash) return;
                normalizedTime = 0;
            }
            stateHash = stateNameHash;
            stateStart = Time.time - normalizedTime / (speed == 0 ? 1 : speed);
            // the state's events from its starting point on (one at the end is reached from there too)
            var owners = Owners(gameObject).ToList();
            due = clipEvents.Where(e => StringToHash(e.state) == stateHash && e.at >= normalizedTime && owners.Contains(e.owner)).OrderBy(e => e.at).ToList();
            if (due.Count > 0 && !running.Contains(this)) running.Add(this);
        }

        public void CrossFade(string stateName, float transitionDuration) => Play(stateName);

        /// <summary>Any state is there: the controller's states are not known.</summary>
        public bool HasState(int layerIndex, int stateID) => true;

        /// <summary>A trigger leads to the state that the list names after it.</summary>
        public void SetTrigger(string name) => Play(name, 0, 0);

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
            => new AnimatorStateInfo(stateHash, (Time.time - stateStart) * speed);

        /// <summary>No clip is played.</summary>
        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex) => new AnimatorClipInfo[0];
    }

    public struct AnimatorStateInfo
    {
        private readonly int hash;

        internal AnimatorStateInfo(int hash, float normalizedTime)
        {
            this.hash = hash;
            this.normalizedTime = normalizedTime;
        }

        public float normalizedTime { get; }

        public bool IsName(string name) => Animator.StringToHash(name) == hash;
    }

    public struct AnimatorClipInfo
    {
        public AnimationClip clip => null;
    }

    public class RuntimeAnimatorController : Object
    {
        /// <summary>A blank controller has no clips.</summary>
        public AnimationClip[] animationClips => new AnimationClip[0];
    }

    public class AnimationClip : Object
    {
        public bool isLooping;
        public AnimationEvent[] events => new AnimationEvent[0];
    }

    public class AnimationEvent
    {
        public string functionName;
    }
}
