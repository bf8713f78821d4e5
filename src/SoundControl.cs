using UnityEngine;

public class SoundControl : MonoBehaviour
{

	// Use this for initialization
	void Start ()
	{
	
	}

	// Update is called once per frame
	void Update ()
	{
	
	}

	/// <summary>
	/// Exposed as a public method so UI events can play a sound by name, without looping.
	/// </summary>
	public void PlaySound(string strName)
	{
		SceneManage.PlaySound(strName, false);
	}

}
