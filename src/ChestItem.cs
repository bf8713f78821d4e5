using UnityEngine;

/// <summary>
/// Animation event target: relays chest animation events to the scene and the sound player.
/// </summary>
public class ChestItem : MonoBehaviour 
{	
    public SceneItemDrop pScene;
	// Use this for initialization
	void Start () 
    {
	}
	
	// Update is called once per frame
	void Update () 
    {
	}

    public void ShowItem()
    {
        pScene.ShowItem();
    }

    public void PlaySound(string strSound)
    {
        // The false argument plays the sound once rather than looping it.
        SceneManage.PlaySound(strSound, false);
    }
}
