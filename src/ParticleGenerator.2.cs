/*
 * Leaves a trail by spawning the effect prefab named strParticleUse at evenly spaced points along
 * each frame's movement.
 */
using UnityEngine;

public partial class ParticleGenerator : MonoBehaviour 
{
	private void Start()
	{
		fTimeGen = m_fTimeGen;
		pEff = (GameObject)Resources.Load("Effect/" + strParticleUse);
		vOldPos = transform.position;
	}
	
	private void Update()
	{
		Vector3 vDirection = transform.position - vOldPos;
		float fMag = vDirection.magnitude;
		
		// Moving 0.5 with subtail 5 spawns copies 0.1 apart, the last at the current position;
		// moves of 0.01 or less spawn none.
		if(fMag > 0.01f)
		{
			fMag /= (float) subtail;
			vDirection.Normalize();
			Vector3 vNewPos = vOldPos;
			Vector3 vOffset = vDirection * fMag;
			for(int i = 0 ; i < subtail ; i++)
			{
				vNewPos += vOffset;
				Instantiate(pEff, vNewPos, transform.rotation);
			}
			
		}
		
		vOldPos = transform.position;
	}
	
	
	
}
