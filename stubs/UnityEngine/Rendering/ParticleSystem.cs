// The engine stand-in: a particle system keeps its settings and shows nothing.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        public float playbackSpeed = 1;
        public float duration = 5;
        public float startDelay;

        public void Play() { }

        public void Simulate(float t) { }
    }
}
