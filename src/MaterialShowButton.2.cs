using UnityEngine;

/// <summary>
/// Has no behavior; mouse hover and exit are received but ignored.
/// </summary>
public class MaterialShowButton : MonoBehaviour {

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}	

	void OnMouseOver()
	{
	}

	void OnMouseExit()
	{
	}
}
