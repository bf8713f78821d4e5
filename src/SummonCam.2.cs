/*
 * Relays summon-scene steps to the stage control and the current scene, and owns the result
 * firework object found by name.
 */
using UnityEngine;
using SkillAdventure;

public partial class summonCam : MonoBehaviour
{
    // Use this for initialization
    private void Start()
    {
        // Hidden at start; FireWork later re-enables this cached object.
        fireWork = GameObject.Find("resultFirework");
        fireWork.SetActive(false);
    }

    // Update is called once per frame
    private void Update()
    {
    }

    public void Flash()
    {
        SceneManage.curScene.Flash(1);
    }

    public void FireWork()
    {
        fireWork.SetActive(true);
    }

    public void ShowSommonedHeroes()
    {
        stageControl.ShowSommonedHeroes();
    }

    public void ShowAura()
    {
        stageControl.ShowAura();
    }

    public void ShowSummonedResult()
    {
        stageControl.ShowSummonedResult();
    }

    public void SummonedAct()
    {
        stageControl.SummonedAct();
    }
}
