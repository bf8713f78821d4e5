using UnityEngine;

public class TestRig : MonoBehaviour
{

  // Use this for initialization
  void Start () 
  {
    // This runs once at start, giving a constant speed of 3 units per second along the object's
    // facing. It requires a Rigidbody on the same object.
    GetComponent<Rigidbody>().velocity = gameObject.transform.forward * 3.0f;
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
