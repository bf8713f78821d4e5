/*
 * Shows a player avatar on a SpriteRenderer. It is either a built-in summoner face from the
 * "avatar" asset bundle or a profile picture downloaded by user id and cached on disk. Faces are
 * cut into a static array of six sprites that all instances share. PreloadSummonerPic fills the
 * array ahead of time, LoadSummonerPic fills a slot on demand, and both unload the bundle
 * afterwards. An avatar id of 0 means picture mode and any other id means a face. With m_bShowSelf
 * set, the instance follows the local player's avatar id and checks it again each frame in Update.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class UserAvatar : GameListItem
{
	public UserAvatar()
	{
	}

	private void Start()
	{
		if (this.m_sprDefault == null)
		{
			this.m_sprDefault = base.GetComponent<SpriteRenderer>().sprite;
			// fRatio is 259 / 352, about 0.736, the height-to-width ratio used to crop downloaded
			// pictures.
			this.fRatio = (float)UserAvatar.h / (float)UserAvatar.w;
		}
		if (this.m_bShowSelf)
		{
			this.m_avatarId = GamePlay.data.Player.AVATARID;
		}
		if (this.m_avatarId == 0)
		{
			this.ShowPic();
		}
		else if (ABLoader.IsReady())
		{
			this.ShowSummonerPic();
		}
	}

	public void ShowSummonerPic()
	{
		base.StartCoroutine(this.LoadSummonerPic());
	}

	public static IEnumerator PreloadSummonerPic(Action ac = null)
	{
		if (UserAvatar.m_arrSpritePicUse == null)
		{
			UserAvatar.m_bPrepareDone = false;
			// Six slots, holding ids 1 to 6 at indices 0 to 5.
			UserAvatar.m_arrSpritePicUse = new Sprite[6];
			// The bundle is loaded only when it is not already present.
			if (!ABLoader.IsHaveAsset("avatar"))
			{
				WWW www = ABLoader.PrepareAssetBundleFromFileCompressSync("avatar");
				if (www != null)
				{
					while (!www.isDone)
					{
						yield return new WaitForEndOfFrame();
					}
					ABLoader.SetAsset("avatar", www);
					www = null;
				}
			}
			for (int i = 0; i < UserAvatar.m_arrSpritePicUse.Length; i++)
			{
				UserAvatar.m_arrSpritePicUse[i] = UserAvatar.CreateBufferIcon(i + 1);
			}
			UserAvatar.m_bPrepareDone = true;
		}
		else
		{
			UserAvatar.m_bPrepareDone = true;
		}
		while (!UserAvatar.m_bPrepareDone)
		{
			yield return new WaitForEndOfFrame();
		}
		// The bundle is unloaded one frame later, once the sprites are cut.
		if (ABLoader.IsHaveAsset("avatar"))
		{
			yield return new WaitForEndOfFrame();
			ABLoader.Unload("avatar", false);
		}
		if (ac != null)
		{
			ac();
		}
		yield break;
	}

	private IEnumerator LoadSummonerPic()
	{
		// The shared flag is cleared here too, so other loaders' wait loops hold until this load
		// finishes.
		UserAvatar.m_bPrepareDone = false;
		if (UserAvatar.m_arrSpritePicUse == null)
		{
			UserAvatar.m_arrSpritePicUse = new Sprite[6];
			for (int j = 0; j < UserAvatar.m_arrSpritePicUse.Length; j++)
			{
				UserAvatar.m_arrSpritePicUse[j] = null;
			}
		}
		// Ids above 6 or below 0 fall back to 1, e.g. 9 shows face 1.
		if (this.m_avatarId > UserAvatar.m_arrSpritePicUse.Length || this.m_avatarId < 0)
		{
			this.m_avatarId = 1;
		}
		if (UserAvatar.m_arrSpritePicUse[this.m_avatarId - 1] == null)
		{
			WWW www = ABLoader.PrepareAssetBundleFromFileCompressSync("avatar");
			if (www != null)
			{
				while (!www.isDone)
				{
					yield return new WaitForEndOfFrame();
				}
				ABLoader.SetAsset("avatar", www);
				www = null;
			}
			// The loading flag is raised only around the sprite cut.
			SceneManage.m_bShowLoaing = true;
			UserAvatar.m_arrSpritePicUse[this.m_avatarId - 1] = UserAvatar.CreateBufferIcon(this.m_avatarId);
			SceneManage.m_bShowLoaing = false;
			UserAvatar.m_bPrepareDone = true;
		}
		else
		{
			UserAvatar.m_bPrepareDone = true;
		}
		// Waits until this instance's slot is filled and the shared flag is set again.
		while (UserAvatar.m_arrSpritePicUse[this.m_avatarId - 1] == null || !UserAvatar.m_bPrepareDone)
		{
			yield return new WaitForEndOfFrame();
		}
		if (ABLoader.IsHaveAsset("avatar"))
		{
			ABLoader.Unload("avatar", false);
		}
		this.OnFinishAllPicLoad();
		yield break;
	}

	private static Sprite CreateBufferIcon(int nId)
	{
		// Pads the id to four digits: 3 gives pl0003_face, 12 gives pl0012_face and 123 gives
		// pl0123_face.
		string name = "pl000" + nId + "_face";
		if (nId > 99)
		{
			name = "pl0" + nId + "_face";
		}
		else if (nId > 9)
		{
			name = "pl00" + nId + "_face";
		}
		Sprite sprite = (Sprite)ABLoader.Load("avatar", name, typeof(Sprite));
		// Scales every face to 3.52 world units wide whatever its pixel width: a 704-pixel rect
		// gives 200 pixels per unit. The pivot is at the top left.
		float pixelsToUnits = 100f * (sprite.textureRect.width / (float)UserAvatar.w);
		return Sprite.Create(sprite.texture, sprite.textureRect, new Vector2(0f, 1f), pixelsToUnits);
	}

	private void OnFinishAllPicLoad()
	{
		base.GetComponent<SpriteRenderer>().sprite = UserAvatar.m_arrSpritePicUse[this.m_avatarId - 1];
	}

	public void ShowPic()
	{
		if (this.m_sprDefault == null)
		{
			this.m_sprDefault = base.GetComponent<SpriteRenderer>().sprite;
			this.fRatio = (float)UserAvatar.h / (float)UserAvatar.w;
		}
		// For the local player, a face id wins; otherwise the picture for the stored user id is
		// loaded, and an empty id leaves the sprite as it is.
		if (this.m_bShowSelf)
		{
			if (GamePlay.data.Player.AVATARID > 0)
			{
				this.m_avatarId = GamePlay.data.Player.AVATARID;
				this.ShowSummonerPic();
			}
			else
			{
				if (UserDetails.get() == null)
				{
					return;
				}
				if (!UserDetails.get().fbid.Equals(string.Empty))
				{
					this.strUrl = UserDetails.get().fbid;
					base.StartCoroutine(this.LoadPic());
				}
			}
		}
		else if (this.m_avatarId > 0)
		{
			this.ShowSummonerPic();
		}
		else if (this.strUrl != string.Empty)
		{
			// The default sprite is shown while the download runs.
			this.Reset();
			base.StartCoroutine(this.LoadPic());
		}
		else
		{
			this.Reset();
		}
	}

	private void Update()
	{
		// Reacts when the player's avatar id changes elsewhere and switches between face and
		// picture.
		if (this.m_bShowSelf && GamePlay.data.Player.AVATARID != this.m_avatarId)
		{
			this.m_avatarId = GamePlay.data.Player.AVATARID;
			if (this.m_avatarId == 0)
			{
				this.ShowPic();
			}
			else
			{
				this.ShowSummonerPic();
			}
		}
	}

	private IEnumerator LoadPic()
	{
		string m_strPicPath = "https://graph.facebook.com/" + this.strUrl + "/picture?type=large";
		string strLink = Uri.EscapeUriString(m_strPicPath);
		bool bCachFile = false;
		string path = Path.Combine(Application.persistentDataPath, "avatar_cached/avatar_" + this.strUrl + ".png");
		// A cached file is read through a file URL; otherwise the downloaded bytes are saved after
		// a successful load.
		if (GameUtil.IsHaveFile("avatar_cached/avatar_" + this.strUrl + ".png", true))
		{
			strLink = "file:///" + path;
		}
		else
		{
			bCachFile = true;
		}
		WWW imageURLWWW = new WWW(strLink);
		while (!imageURLWWW.isDone)
		{
			yield return null;
		}
		Texture2D texture = (imageURLWWW.error == null) ? imageURLWWW.texture : null;
		if (imageURLWWW.error != null)
		{
			// On error the default sprite is shown; a cached file that fails to load is removed
			// and the picture is loaded once from the network.
			this.Reset();
			if (!bCachFile)
			{
				File.Delete(path);
				base.StartCoroutine(this.LoadPic());
			}
		}
		else if (texture != null)
		{
			Sprite sprite = new Sprite();
			int width = texture.width;
			// Crops the middle band to the 352 by 259 shape: a 200 by 200 picture gives height 147
			// starting at row 26.
			int height = (int)((float)texture.height * this.fRatio);
			int nStartRow = (texture.height - height) / 2;
			// Same scaling as CreateBufferIcon, so pictures are also 3.52 units wide with a
			// top-left pivot.
			float pixelsToUnits = 100f * ((float)width / (float)UserAvatar.w);
			sprite = Sprite.Create(texture, new Rect(0f, (float)nStartRow, (float)width, (float)height), new Vector2(0f, 1f), pixelsToUnits);
			base.GetComponent<SpriteRenderer>().sprite = sprite;
			if (bCachFile)
			{
				GameUtil.SaveToFile(imageURLWWW.bytes, "avatar_cached/avatar_" + this.strUrl + ".png", true);
			}
		}
		imageURLWWW.Dispose();
		yield break;
	}

	public void Reset()
	{
		base.GetComponent<SpriteRenderer>().sprite = this.m_sprDefault;
	}

	public string strUrl = string.Empty;

	public bool m_bShowSelf = true;

	/// <summary>
	/// Defaults to face 1; 0 selects picture mode.
	/// </summary>
	public int m_avatarId = 1;

	private float fRatio = 1f;

	private static int w = 352;

	private static int h = 259;

	private Sprite m_sprDefault;

	internal static bool m_bInitAvatar;

	private static Sprite[] m_arrSpritePicUse;

	private static bool m_bPrepareDone;
}
