/*
 * Shows a guild emblem on this object's SpriteRenderer, picked by a 1-based id from emblem sprites
 * kept in one static array that every instance shares. The sprites come from the "guild_icon"
 * asset bundle. When the bundle is not held, it is loaded, read and then unloaded.
 * PreloadGuildIconPic fills every slot at once, while LoadGuildIconPic fills only the slot it
 * needs and then assigns it. Start saves the renderer's starting sprite so that Reset can put it
 * back.
 */
using UnityEngine;
using System.Collections;

public class GuildEmblem : MonoBehaviour {
	
	private Sprite m_sprDefault;	
	/// <summary>
	/// Emblem ids are 1-based. LoadGuildIconPic changes any value below 1 or above the table length
	/// to 1, so the default -1 shows the first emblem.
	/// </summary>
	public int m_guildIconId = -1;
	private static Sprite[] m_arrSpritePicUse;
	/// <summary>
	/// Static, so the coroutines of every instance read and write this same flag.
	/// </summary>
	private static bool m_bPrepareDone;
	private static int w = 256;
	private static int h = 256;
	
	float fRatio = 1f;
	
	// Use this for initialization
	void Start () {
		if(m_sprDefault == null)
		{
			m_sprDefault = GetComponent<SpriteRenderer>().sprite;
			fRatio = (float)h / (float) w;
		}
		
		// Shows the emblem here only if the loader is ready; otherwise a caller has to call
		// ShowGuildIconPic later.
		if(ABLoader.IsReady())
		{
			ShowGuildIconPic();	
		}
	}
	
	public void ShowGuildIconPic()
	{
		StartCoroutine(LoadGuildIconPic());
	}
	
	public static IEnumerator PreloadGuildIconPic(System.Action ac = null)
	{
		
		if(m_arrSpritePicUse == null)
		{
			m_bPrepareDone = false;
			m_arrSpritePicUse = new Sprite[GuildEmblemData.GetGuildEmblemLength()];
			if(!ABLoader.IsHaveAsset("guild_icon"))
			{ 
				WWW www = ABLoader.PrepareAssetBundleFromFileCompressSync("guild_icon");
				if(www != null)
				{
					while (!www.isDone)
           				yield return new WaitForEndOfFrame();
		
					ABLoader.SetAsset("guild_icon",www);
					www = null;
				}
			}
		
			// Builds every slot before the bundle is unloaded below, so later LoadGuildIconPic
			// calls find their sprite already cached.
			for(int i = 0 ;i <m_arrSpritePicUse.Length ;i++)
			{
				m_arrSpritePicUse[i] = CreateBufferIcon(GuildEmblemData.GetGuildEmblemPrefabName(i));
			}
			m_bPrepareDone = true;
		}
		else
		{
			m_bPrepareDone = true;
		}
		
		
		while(!m_bPrepareDone)
		{
			yield return new WaitForEndOfFrame();
		}
		
		if(ABLoader.IsHaveAsset("guild_icon"))
		{
			yield return new WaitForEndOfFrame();
			ABLoader.Unload("guild_icon", false);
		}
		
		if(ac != null)
		ac();

	}
	
	IEnumerator LoadGuildIconPic() 
	{
		m_bPrepareDone = false;
		if(m_arrSpritePicUse == null)
		{
			m_arrSpritePicUse = new Sprite[GuildEmblemData.GetGuildEmblemLength()];
			for(int i =0 ;i <m_arrSpritePicUse.Length ;i++)
			{
				m_arrSpritePicUse[i] = null;
			}
		}
		
		if(m_guildIconId > m_arrSpritePicUse.Length || m_guildIconId <1)
		{
			m_guildIconId = 1;
		}
		
		if(m_arrSpritePicUse[m_guildIconId - 1 ] == null)
		{
			if(!ABLoader.IsHaveAsset("guild_icon"))
			{
				WWW www = ABLoader.PrepareAssetBundleFromFileCompressSync("guild_icon");
				if(www != null)
				{
					
					while (!www.isDone)
           				yield return new WaitForEndOfFrame();
					
					ABLoader.SetAsset("guild_icon",www);
					www = null;
				}
			}
			
			SceneManage.m_bShowLoaing = true;
			m_arrSpritePicUse[m_guildIconId - 1 ] = CreateBufferIcon(GuildEmblemData.GetGuildEmblemPrefabName(m_guildIconId - 1));
			SceneManage.m_bShowLoaing = false;
			m_bPrepareDone = true;
		}
		else
		{
			m_bPrepareDone = true;
		}
			
			// Checks the shared slot and the static flag at the end of each frame until both are
			// set.
			while(m_arrSpritePicUse[m_guildIconId - 1 ] == null || !m_bPrepareDone)
			{
				yield return new WaitForEndOfFrame();
			}

			if(ABLoader.IsHaveAsset("guild_icon"))
			{
				ABLoader.Unload("guild_icon", false);
			}
		
        	OnFinishPicLoad();

	}
	
	static Sprite CreateBufferIcon(string strPrefabName)
	{
		Sprite sprBufferIcon = (Sprite) ABLoader.Load("guild_icon",strPrefabName, typeof(Sprite));
		// Pixels per unit scale with the rect height, so each sprite is h / 100 = 2.56 world units
		// tall: a rect 128 pixels high gives pps 50, and 128 / 50 = 2.56.
		float pps =  100f * ((float)sprBufferIcon.textureRect.height / (float)GuildEmblem.h);
		return Sprite.Create(sprBufferIcon.texture,sprBufferIcon.textureRect,new Vector2(0.5f,0.5f),pps);
	}
	
	void OnFinishPicLoad() 
    {
        GetComponent<SpriteRenderer>().sprite = m_arrSpritePicUse[m_guildIconId - 1 ];
    }
	
	// Update is called once per frame
	void Update () {
	
	}
	
	/// <summary>
	/// Puts back the sprite saved by Start, which is captured only once, while m_sprDefault is
	/// still null.
	/// </summary>
	public void Reset()
	{
		GetComponent<SpriteRenderer>().sprite = m_sprDefault;
	}
}
