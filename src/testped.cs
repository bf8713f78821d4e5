using UnityEngine;

public class testped : MonoBehaviour {
	int m_nValue;
	// Use this for initialization
	void Start () {
		// Starts red; Update replaces the colour on every frame.
		GetComponent<SpriteRenderer>().color=Color.red;
	}
	
	// Update is called once per frame
	void Update () {


		// Picks a new random colour every frame.
		GetComponent<SpriteRenderer>().color=new Color(Random.Range(0f,1f),Random.Range(0f,1f),Random.Range(0f,1f));
	}
}
