/*
 * Forwards a named sound request to SceneManage.PlaySound with false as its second argument.
 */
using UnityEngine;

public class SoundControl : MonoBehaviour
{
	private void Start()
	{
	}

	private void Update()
	{
	}

	public void PlaySound(string strName)
	{
		SceneManage.PlaySound(strName, false);
	}
}
