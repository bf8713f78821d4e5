/*
 * On wide screens, stretches this object to cover the UI camera's orthographic view. It finds the
 * camera by name or tag, measures the view in world units, divides by the sprite size on each
 * axis, and then balances the two scales, all once in Start.
 */
using UnityEngine;

public class BGResize : MonoBehaviour {
	GameObject goCam;
	public bool isSpriteRendererMode;

	void Start () {
		// Resizing happens only when the parsed aspect value is at least 2; otherwise the object
		// keeps its authored scale.
		string md = GameUtil.GetAspect();
		float af = float.Parse(md);
		if(af >= 2f)
		{
			if(goCam == null)
			{
				goCam = GameObject.Find("UI_Camera");
				if(goCam == null)
				{
					goCam = GameObject.FindGameObjectWithTag("ui_cam");
				}
			}
			Camera mCam = goCam.GetComponent<Camera>();

			float worldScreenHeight = mCam.orthographicSize * 2;
			// Width is height times the screen's pixel aspect; e.g. orthographic size 5 on a
			// 2340x1080 screen gives height 10 and width about 21.7.
			float worldScreenWidth = worldScreenHeight / Screen.height * Screen.width;

			float fScaleX = 0f;
			float fScaleY = 0f;
			if (isSpriteRendererMode)
			{
				SpriteRenderer tex = GetComponent<SpriteRenderer>();
				fScaleX = worldScreenWidth / tex.sprite.bounds.size.x;
				fScaleY = worldScreenHeight / tex.sprite.bounds.size.y;
			}
			else
			{
				SpriteRenderer[] arrSpr = GetComponentsInChildren<SpriteRenderer>();
				 float fViewWidth = -1f;
				 float fViewHeight = -1f;
				for (int i = 0; i < arrSpr.Length; i++)
				{
					SpriteRenderer spr = arrSpr[i];
					if (spr.sprite.bounds.size.x > fViewWidth)
					{
						fViewWidth = spr.sprite.bounds.size.x * (spr.transform.localScale.x);
					}
					if (spr.sprite.bounds.size.y > fViewHeight)
					{
						fViewHeight = spr.sprite.bounds.size.y * (spr.transform.localScale.y);
					}
				}
				fScaleX = worldScreenWidth / fViewWidth;
				fScaleY = worldScreenHeight / fViewHeight;
			}

			// The smaller scale is raised to the mean of both, and the larger is left as is; e.g.
			// 1.2 and 0.8 become 1.2 and 1.0.
			if (fScaleX > fScaleY)
			{
				fScaleY = ((fScaleX + fScaleY) / 2f);
			}
			else
			{
				fScaleX = ((fScaleX + fScaleY) / 2f);
			}
			transform.localScale = new Vector3(fScaleX, fScaleY, 1f);
		}
	}
	
	void Update () {
	}
}
