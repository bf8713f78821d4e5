/*
 * Shows one guild emblem on this object's SpriteRenderer, taken from a static sprite cache indexed
 * by emblem id minus one. PreloadGuildIconPic fills every slot ahead of time and then calls an
 * optional callback. LoadGuildIconPic fills only the slot for m_guildIconId, on demand. Both paths
 * load the "guild_icon" asset bundle when it is absent, wait for the download, build sprites
 * through CreateBufferIcon and then unload the bundle. Start stores the renderer's first sprite so
 * that Reset can put it back.
 */
using UnityEngine;
using System.Collections;
using System;

public partial class GuildEmblem : MonoBehaviour 
{
    static GuildEmblem()
    {
        // The reference emblem size is 256 by 256; CreateBufferIcon scales every sprite against h.
        w = 256;
        h = 256;
    }

    // Use this for initialization
    void Start()
    {

        // The default sprite is captured only while it is unset, so later emblem swaps never
        // overwrite what Reset restores.
        if (m_sprDefault == null)
        {
            m_sprDefault = gameObject.GetComponent<SpriteRenderer>().sprite;
            fRatio = (float)h / (float)w;
        }

        if (!ABLoader.IsReady())
            return;

        ShowGuildIconPic();
    }

    public void ShowGuildIconPic()
    {
        StartCoroutine(LoadGuildIconPic());
    }

    public static IEnumerator PreloadGuildIconPic(Action ac = null)
    {
        // Only the first call builds the cache; later calls go straight to the bundle unload and
        // the callback.
        if (m_arrSpritePicUse == null)
        {
            m_bPrepareDone = false;
            m_arrSpritePicUse = new Sprite[GuildEmblemData.GetGuildEmblemLength()];


            if (!ABLoader.IsHaveAsset("guild_icon"))
            {
                WWW w = ABLoader.PrepareAssetBundleFromFileCompressSync("guild_icon");
                if(w != null)
                {
                    // The coroutine yields each frame until the bundle download finishes, and only
                    // then hands it to ABLoader.
                    while (!w.isDone)
                    {
                        yield return new WaitForEndOfFrame();
                    }

                    
                    ABLoader.SetAsset("guild_icon", w);
                    
                    w = null;
                }
                

            }

            // Builds every emblem sprite while the bundle is loaded.
            for (int i = 0; i < m_arrSpritePicUse.Length; i++)
            {
                m_arrSpritePicUse[i] = CreateBufferIcon(GuildEmblemData.GetGuildEmblemPrefabName(i));
            }
            m_bPrepareDone = true;
        }
        else
        {
            m_bPrepareDone = true;
        }
        
        while (!m_bPrepareDone)
        {
            yield return new WaitForEndOfFrame();
        }
        

        // The bundle is released one frame after the sprites are built.
        if (ABLoader.IsHaveAsset("guild_icon"))
        {
            yield return new WaitForEndOfFrame();
            ABLoader.Unload("guild_icon", false);
        }

        if( ac != null )
        {
            ac();
        }
	}

    IEnumerator LoadGuildIconPic()
    {
        m_bPrepareDone = false;
        if (m_arrSpritePicUse == null)
        {
            m_arrSpritePicUse = new Sprite[GuildEmblemData.GetGuildEmblemLength()];
            for (int i = 0; i < m_arrSpritePicUse.Length; i++)
            {
                m_arrSpritePicUse[i] = null;
            }
        }
        // Emblem ids are 1-based, and an out-of-range id falls back to 1: with 49 emblems, both 0
        // and 50 become 1.
        if (m_guildIconId > m_arrSpritePicUse.Length || m_guildIconId < 1 )
            m_guildIconId = 1;
        
        // A cached sprite skips the bundle load entirely.
        if (m_arrSpritePicUse[m_guildIconId - 1] == null)
        {
            if (!ABLoader.IsHaveAsset("guild_icon"))
            {
                WWW w = ABLoader.PrepareAssetBundleFromFileCompressSync("guild_icon");
                if (w != null)
                {
                    while (!w.isDone)
                    {
                        yield return new WaitForEndOfFrame();
                    }


                    ABLoader.SetAsset("guild_icon", w);

                    w = null;
                }


            }
            // The loading flag is raised only around the synchronous sprite creation.
            SceneManage.m_bShowLoaing = true;
            m_arrSpritePicUse[m_guildIconId - 1] = CreateBufferIcon(GuildEmblemData.GetGuildEmblemPrefabName(m_guildIconId - 1));
            SceneManage.m_bShowLoaing = false;
            

            m_bPrepareDone = true;
        }
        else
        {
            m_bPrepareDone = true;
        }
        // The coroutine yields until the slot is filled and the prepare flag is set.
        while(m_arrSpritePicUse[m_guildIconId - 1] == null || !m_bPrepareDone)
        {
            yield return new WaitForEndOfFrame();
        }
        if (ABLoader.IsHaveAsset("guild_icon"))
            ABLoader.Unload("guild_icon", false);
        OnFinishPicLoad();
    }

    static Sprite CreateBufferIcon(string strPrefabName )
    {
        string strSprite = strPrefabName;
        Sprite spriteObj = (Sprite)ABLoader.Load("guild_icon", strSprite, typeof(Sprite));
        // Pixels per unit scale with the rect height against h, so every emblem keeps the same
        // world size. For example, a 128-pixel rect gets 128/256*100 = 50, giving 2.56 units, the
        // same as a 256-pixel rect at 100.
        float _fPixelsPerUnit = ((((float)spriteObj.textureRect.height) / h) * 100f);
        // The new sprite reuses the loaded texture region with a centred pivot.
        return Sprite.Create(spriteObj.texture, spriteObj.textureRect, new Vector2(0.5f, 0.5f), _fPixelsPerUnit);
    }

    void OnFinishPicLoad()
    {
        // Uses the id already clamped by LoadGuildIconPic.
        gameObject.GetComponent<SpriteRenderer>().sprite = m_arrSpritePicUse[m_guildIconId - 1];
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void Reset()
    {
        gameObject.GetComponent<SpriteRenderer>().sprite = m_sprDefault;
    }
}
