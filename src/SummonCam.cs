/*
 * Relays camera-group calls to the SummonStage that SummonStage.Start assigns. It also flashes the
 * current scene and shows a firework object, which Start finds by name and hides.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class summonCam : MonoBehaviour {

	// Use this for initialization
	public SummonStage stageControl;
	private GameObject fireWork;

	void Start () {
		fireWork = GameObject.Find("resultFirework");
		fireWork.SetActive(false);
	}
	
	// Update is called once per frame
	void Update () {
		
	}

	public void Flash(){		
		SceneManage.curScene.Flash(1);
	}

	public void FireWork(){
		fireWork.SetActive(true);
	}

	public void ShowSommonedHeroes(){
		stageControl.ShowSommonedHeroes();
	}

	public void ShowAura(){
		stageControl.ShowAura();
	}

	public void ShowSummonedResult(){
		stageControl.ShowSummonedResult();
	}

	public void SummonedAct(){
		stageControl.SummonedAct();
	}

}
