/*
 * Shows a player avatar on this object's SpriteRenderer. The picture comes either from a static
 * cache of six face sprites built from the "avatar" asset bundle, or from a remote profile picture
 * that is kept as a PNG under persistentDataPath. Avatar id 0 takes the remote path through
 * ShowPic; ids above 6 or below 0 are reset to 1 before the cache is indexed. When m_bShowSelf is
 * set, Update follows the player's AVATARID and reloads the picture when it changes. Both paths
 * scale the sprite to the same world width, with a top-left pivot.
 */
using System;
using System.Collections;
using UnityEngine;

public partial class UserAvatar : GameListItem 
{
	/// <summary>
	/// Reference size: the sprite width maps to w/100 = 3.52 world units, and h/w (about 0.736) is
	/// the crop ratio used for remote pictures.
	/// </summary>
	static int w = 352;
	static int h = 259;

	public UserAvatar()
	{
		strUrl = string.Empty;
		m_bShowSelf = true;
		m_avatarId = 1;
		fRatio = 1.0f;
    }
	void Start () 
	{
		// The prefab's own sprite is kept as the default that Reset restores.
		if(m_sprDefault == null)
		{
			m_sprDefault = GetComponent<SpriteRenderer>().sprite;
			fRatio = (float)h/(float)w;
		}

		if(m_bShowSelf == true)
		{
			m_avatarId = GamePlay.data.Player.AVATARID;
		}
		// A nonzero id loads the summoner sprite only if ABLoader reports ready.
		if(m_avatarId == 0)
		{
			ShowPic();
		}
		else if(ABLoader.IsReady() == true)
		{
			ShowSummonerPic();
		}
	}

	public void ShowSummonerPic()
	{
		StartCoroutine(LoadSummonerPic() );

	}

	/// <summary>
	/// Fills all six cache slots once, loading the bundle first if it is absent, then unloads the
	/// bundle and runs ac; if the array already exists, it only unloads and runs ac.
	/// </summary>
	public static IEnumerator PreloadSummonerPic(Action ac = null)
	{
		if(m_arrSpritePicUse ==  null)
		{
			m_bPrepareDone = false;
			m_arrSpritePicUse = new Sprite[6];

			///Check Asset///
			if(ABLoader.IsHaveAsset("avatar") == false)
			{
				WWW www = ABLoader.PrepareAssetBundleFromFileCompressSync("avatar");
				if(www != null)
				{
					while( www.isDone == false)
					{
						yield return new WaitForEndOfFrame();
					}
					ABLoader.SetAsset("avatar",www );
					www = null;
				}
			}

			for(int a=0;a<m_arrSpritePicUse.Length;a++)
			{
				m_arrSpritePicUse[a] = CreateBufferIcon(a+1);
			}


			m_bPrepareDone = true;
		}
		else
		{
			m_bPrepareDone = true;		
		}	

		while(m_bPrepareDone == false)
		{
			yield return new WaitForEndOfFrame();
		}

		if(ABLoader.IsHaveAsset("avatar") == true)
		{
			yield return new WaitForEndOfFrame();
			ABLoader.Unload("avatar", false);
		}

		if(ac != null)
		{ac();}



	}
	IEnumerator LoadSummonerPic()
	{
		m_bPrepareDone = false;
		if(m_arrSpritePicUse ==  null)
		{
			m_arrSpritePicUse = new Sprite[6];
			for(int a=0;a<m_arrSpritePicUse.Length;a++)
			{
				m_arrSpritePicUse[a] = null;
			}

		}
	
		// Ids above 6 or below 0 fall back to 1.
		if(m_avatarId > m_arrSpritePicUse.Length || m_avatarId < 0)
		{
			m_avatarId = 1;
		}
		// The bundle is loaded only when this id's slot is empty; a cached slot goes straight to
		// display.
		if(m_arrSpritePicUse[m_avatarId-1]  == null)
		{
			WWW www = ABLoader.PrepareAssetBundleFromFileCompressSync("avatar");
			if(www != null)
			{
				while( www.isDone == false)
				{
					yield return new WaitForEndOfFrame();
				}
				ABLoader.SetAsset("avatar",www );
				www = null;
			}

			SceneManage.m_bShowLoaing = true;
			m_arrSpritePicUse[m_avatarId-1] = CreateBufferIcon(m_avatarId);
			SceneManage.m_bShowLoaing = false;

			m_bPrepareDone = true;
		}
		else
		{
			m_bPrepareDone = true;		
		}
		// m_bPrepareDone is static and shared with PreloadSummonerPic, so this wait also depends
		// on that routine.
		while(m_arrSpritePicUse[m_avatarId-1] == null || m_bPrepareDone== false)
		{
			
			yield return new WaitForEndOfFrame();
		}
		
		if(ABLoader.IsHaveAsset("avatar") == true)
		{
			ABLoader.Unload("avatar", false);
		}
	
		OnFinishAllPicLoad();

	}
	
	static Sprite CreateBufferIcon(int nId)
	{		
		// Pads the id to four digits: 5 gives "pl0005_face", 12 gives "pl0012_face" and 123 gives
		// "pl0123_face".
		string strFaceId = "pl000" + nId+"_face";
		if(nId > 99)
		{
			strFaceId = "pl0" + nId+"_face";
		}
		else if(nId > 9)
		{
			strFaceId = "pl00" + nId+"_face";
		}

		Sprite body = (Sprite)ABLoader.Load("avatar",strFaceId,typeof(Sprite) );
		
		// The pixels-per-unit value scales any source width to 3.52 units; for example, 704 px
		// gives 200 and 704/200 = 3.52.
		float fmulti = 100.0f * ((float)body.textureRect.width/(float)w);
		
		return Sprite.Create(body.texture, body.textureRect, new Vector2(0,1.0f),fmulti);
	}

	void OnFinishAllPicLoad()
	{
		GetComponent<SpriteRenderer>().sprite = m_arrSpritePicUse[m_avatarId-1];
	}

	public void ShowPic()
	{
		
		if(m_sprDefault == null)
		{
			m_sprDefault = GetComponent<SpriteRenderer>().sprite;
			fRatio = (float)h/(float)w;
		}

		// For the local player, a positive AVATARID switches to the summoner sprite; otherwise the
		// stored fbid is used when it is not empty.
		if(m_bShowSelf == true)
		{
			if(GamePlay.data.Player.AVATARID > 0)
			{
				m_avatarId = GamePlay.data.Player.AVATARID;
				ShowSummonerPic();
			}
			else
			{
				if(UserDetails.get() == null)
				{
					return;
				}
				if(UserDetails.get().fbid.Equals(string.Empty) == false)
				{
					strUrl = UserDetails.get().fbid;
					StartCoroutine(LoadPic() );
				}

			}
		}
		else
		{
			// For another user, a positive id wins; otherwise the default is shown first and
			// strUrl is loaded if set.
			if(m_avatarId > 0)
			{
				ShowSummonerPic();
				return;
			}

			if(strUrl != string.Empty)
			{
				Reset();
				StartCoroutine(LoadPic() );
			}
			else
			{
				Reset();
			}
		}
	}

	void Update()
	{
		if(m_bShowSelf == true)
		{
			// Checked every frame, so changing the player's avatar elsewhere updates this picture.
			if(GamePlay.data.Player.AVATARID != m_avatarId)
			{
				m_avatarId = GamePlay.data.Player.AVATARID;
				if(m_avatarId == 0)
				{
					ShowPic();
				}
				else
				{
					ShowSummonerPic();
				}
			}
		}

	}
	
	IEnumerator LoadPic()
    {
		string strGraphURL = "https://graph.facebook.com/"+ strUrl+"/picture?type=large";
		string strEscapeURL = Uri.EscapeUriString(strGraphURL);

		bool bSave = false;
		string filePath = System.IO.Path.Combine (Application.persistentDataPath,"avatar_cached/avatar_" + strUrl+".png");
		// If a cached PNG exists, it is read through a file URL instead of the network, and it is
		// not saved again.
		if(GameUtil.IsHaveFile("avatar_cached/avatar_" + strUrl+".png",true)  == true)
		{
			strEscapeURL = "file:///"+filePath;
		}
		else
		{
			bSave = true;
		}
		WWW www = new WWW(strEscapeURL);
		while(www.isDone == false)
		{
			yield return null;
		}
        
        if(www.error != null)
        {
			// On error the default sprite is shown; a cached file that fails to load is removed
			// and the picture is loaded once from the network.
			Reset();
			if(bSave == false)
			{
				System.IO.File.Delete(filePath);
				StartCoroutine(LoadPic());
			}
        } 
        else 
        {
			Texture2D tex = www.texture;
			if(tex != null)
			{
				Sprite spr = new Sprite();
				int w =tex.width;
				// The crop is centered vertically: a 200x200 texture gives h = 147 and startH =
				// 26.
				int h = (int)(tex.height * fRatio);
				int startH = (tex.height - h)/2;				
				float fmulti = 100.0f * ((float)w/(float)UserAvatar.w);
				spr =  Sprite.Create(tex, new Rect(0, startH, w,h),new Vector2(0, 1.0f),fmulti);
				GetComponent<SpriteRenderer>().sprite = spr;

				if(bSave == true)
				{
					// Only network downloads are written to the cache file.
					GameUtil.SaveToFile(www.bytes,"avatar_cached/avatar_" + strUrl+".png",true);
				}
			}
        }
		www.Dispose();
    }


	public void Reset()
	{
		GetComponent<SpriteRenderer>().sprite = m_sprDefault;
	}

}
