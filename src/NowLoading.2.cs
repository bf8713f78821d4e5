/*
 * Loading screen whose only behaviour is setting the alpha of its Canvas/fade image and keeping
 * its colour.
 */
using UnityEngine;

public class NowLoading : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	internal void SetFadeAlpha (float fFadeAlpha)
	{
		Color c = transform.Find ("Canvas/fade").GetComponent<UnityEngine.UI.Image> ().color;
		c.a = fFadeAlpha;
		transform.Find ("Canvas/fade").GetComponent<UnityEngine.UI.Image> ().color = c;
	}
}
