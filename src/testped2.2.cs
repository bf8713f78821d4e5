using UnityEngine;

public class testped2 : MonoBehaviour
{
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		// Hides this object while the left mouse button is held; once inactive, Update stops
		// running, so it stays hidden.
		if(Input.GetMouseButton(0))
		{
			this.gameObject.SetActive(false);
		}
	}
}
