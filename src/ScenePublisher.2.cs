/*
 * Hooks the child publisher dialog's OK callback so that the chosen name is saved in PlayerPrefs
 * under "publisher_ref" before fading to SceneTitle.
 */
using UnityEngine;

public class ScenePublisher : MonoBehaviour {

	private NativePublisherPref m_publisherPref;

	void Start () {
		m_publisherPref = transform.Find ("CanvasDlgNativePublisher").GetComponent<NativePublisherPref> ();
		m_publisherPref.m_acOnOK = OnPublisherOK;
	}
	
	void Update () {
	
	}
	private void OnPublisherOK(string strPublisherName) {
		PlayerPrefs.SetString ("publisher_ref", strPublisherName);

		SceneManage.SetNextSceneNameFade ("SceneTitle", false);
	}
}
