/*
 * Spawns a trail of effect prefabs along the path this object moved since the previous frame,
 * loading the prefab from Resources/Effect under the name in strParticleUse.
 */
using UnityEngine;
using System.Collections;

public class ParticleGenerator : MonoBehaviour {

	public float m_fTimeGen=0.1f;

	float fTimeGen;


	public string strParticleUse;

	 

	Vector3 vOldPos;

	ArrayList arrPosUse = new ArrayList();

	GameObject pEff;

	float subtail = 50;

	// Use this for initialization
	void Start () {
		
		fTimeGen = m_fTimeGen;

		pEff = (GameObject )Resources.Load("Effect/"+strParticleUse);

		vOldPos = transform.position;



	}



	// Update is called once per frame
	void Update () 
	{
		Vector3  vDist = transform.position - vOldPos;
		float  f = vDist.magnitude;

		// Moves of 0.01 or less spawn nothing. Larger moves are split into 50 equal steps: moving
		// 1 unit places 50 instances 0.02 apart, with the last at the current position.
		if (f > 0.01f) {
			f/=subtail;
			vDist.Normalize ();

			Vector3 vTempPos = vOldPos;
			Vector3 vDistU = vDist * f;

			for(int i=0;i<subtail;i++)
			{
				vTempPos += vDistU;
				Instantiate (pEff, vTempPos, transform.rotation);
			}
		}


		// Stored every frame, so the next frame spawns only along new movement.
		vOldPos = transform.position;
	}
}
