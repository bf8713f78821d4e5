using UnityEngine;

/// <summary>
/// Set a specific RenderQueue on a material
/// </summary>
[AddComponentMenu("Rendering/SetRenderQueue")]
public class SetRenderQueue : MonoBehaviour
{
	[SerializeField] protected int[] m_queues = new int[] {3000};

	protected void Awake()
	{
        Material[] mats = this.GetComponent<Renderer>().materials;
        // Stops at whichever of the materials or queues runs out first; extra materials keep their
        // own queue.
        for (int i = 0; i < mats.Length && i < this.m_queues.Length; ++i)
        {
            mats[i].renderQueue = this.m_queues[i];
        }
	}
}
