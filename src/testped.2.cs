using UnityEngine;

public class testped : MonoBehaviour
{
	// Use this for initialization
	void Start ()
	{
		this.GetComponent<SpriteRenderer>().color = Color.red;
	}
	
	// Update is called once per frame
	void Update ()
	{
		// Picks a new random colour every frame, so the red set in Start shows for at most the
		// first frame.
		this.GetComponent<SpriteRenderer>().color = new Color(Random.Range(0.0f, 1.0f), Random.Range(0.0f, 1.0f), Random.Range(0.0f, 1.0f));
	}
}
