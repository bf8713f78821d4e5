/*
 * Runs the base scene start and per-frame update, then checks asset-bundle readiness after each.
 */
using UnityEngine;

public class SceneRaidResult : SceneManage
{
	public override void Start()
	{
		base.Start();
		if (!ABLoader.IsReady())
		{
			return;
		}
	}

	protected override void Update()
	{
		base.Update();
		if (!ABLoader.IsReady())
		{
			return;
		}
	}
}
