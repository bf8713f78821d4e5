using UnityEngine;

/// <summary>
/// Both methods are empty, so this component does no per-frame work.
/// </summary>
public class ScriptTag : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
