/*
 * Passes ShowItem on to pScene and plays named sounds through SceneManage.
 */
using UnityEngine;

public partial class ChestItem : MonoBehaviour
{
	private void Start()
	{
	}

	private void Update()
	{
	}

	public void ShowItem()
	{
		this.pScene.ShowItem();
	}

	public void PlaySound(string strSound)
	{
		SceneManage.PlaySound(strSound, false);
	}
}
