// The engine stand-in: an animator keeps its state and plays nothing; a state runs from normalized time 0 to 1 in one simulated second.
namespace UnityEngine
{
    public class Animator : Behaviour
    {
        public float speed = 1;
        public RuntimeAnimatorController runtimeAnimatorController;
        private int stateHash;
        private float stateStart;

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
        }

        public void CrossFade(string stateName, float transitionDuration) => Play(stateName);

        /// <summary>Any state is there: the controller's states are not known.</summary>
        public bool HasState(int layerIndex, int stateID) => true;

        /// <summary>A trigger fires a transition of the controller, which is not there.</summary>
        public void SetTrigger(string name) { }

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
