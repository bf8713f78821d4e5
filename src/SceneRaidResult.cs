using UnityEngine;

public class SceneRaidResult : SceneManage
{
	public SceneRaidResult()
	{
	}

	// Use this for initialization
	override public void Start ()
	{
		base.Start();
		
		// Nothing past the base start runs until asset bundles are loaded; the base start itself
		// always runs.
		if( !ABLoader.IsReady() ) return;
		
	}
	
	// Update is called once per frame
	override protected void Update ()
	{
		base.Update();
		if( !ABLoader.IsReady() ) return;
		
	}
}
