/*
 * Hooks the native publisher dialog's OK action so the chosen publisher name is saved under
 * "publisher_ref" and the title scene fades in.
 */
using UnityEngine;

public class ScenePublisher : MonoBehaviour
{
	NativePublisherPref m_publisherPref;

	void Start()
	{
		m_publisherPref = transform.Find("CanvasDlgNativePublisher").GetComponent<NativePublisherPref>();
		m_publisherPref.m_acOnOK = OnPublisherOK;
	}

	void Update()
	{
	}

	void OnPublisherOK(string strPublisherName)
	{
		PlayerPrefs.SetString("publisher_ref", strPublisherName);
		SceneManage.SetNextSceneNameFade("SceneTitle", false);
	}
}
