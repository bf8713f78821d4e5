using UnityEngine;

public class testped2 : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		// Hides this object while the left button or a touch is held; Update stops once it is
		// inactive.
		if(Input.GetMouseButton(0)){

			gameObject.SetActive(false);
		}
	}
}
