/*
 * Shows a nationality flag sprite on this object's SpriteRenderer, taken from the "flag_icon"
 * asset bundle. Sprites live in a static array indexed by nationality id and shared by every
 * instance. LoadFlagPic creates them one at a time as needed, or the static PreloadFlagPic
 * coroutine creates them all at once. CreateBufferIcon scales each sprite against the fixed 352 by
 * 259 size set in the static constructor. With m_bShowSelf set, the flag follows the player's
 * current nationality and Update reloads it whenever that changes.
 */
using LitJson;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public partial class NationalityFlag : MonoBehaviour
{      
    // Use this for initialization
    private void Start()
    {

        // The first Start keeps the renderer's original sprite so Reset can restore it.
        if (m_sprDefault == null)
        {
            m_sprDefault = this.GetComponent<SpriteRenderer>().sprite;
            fRatio = (float)h / (float)w;
        }
        if (m_bShowSelf) m_flagId = m_flagId = GamePlay.data.Player.NATIONALITYID;

        // If the loader is not ready, Start shows nothing. Update can still start a load later,
        // once a self flag's id changes.
        if (ABLoader.IsReady())
        {
            ShowFlagPic();
        }
    }

    public void ShowFlagPic()
    {
        StartCoroutine(LoadFlagPic());
    }
    public static IEnumerator PreloadFlagPic(Action ac = null)
    {
        // The cache is built only when no array exists yet. A later call just unloads the bundle
        // if it is held and then runs the callback.
        if (m_arrSpritePicUse == null)
        {

            m_bPrepareDone = false;
            m_arrSpritePicUse = new Sprite[Nationality.GetNationalityLength()];
            // The bundle is fetched only if it is not already held, polling once per frame until
            // the download is done.
            if (!ABLoader.IsHaveAsset("flag_icon"))
            {
                WWW w = ABLoader.PrepareAssetBundleFromFileCompressSync("flag_icon");
                if (w != null)
                {
                    while (!w.isDone)
                    {
                        yield return new WaitForEndOfFrame();
                    }
                    ABLoader.SetAsset("flag_icon", w);
                    w = null;
                }

            }
            // Creates one sprite for every nationality index.
            for (int i = 0; i < m_arrSpritePicUse.Length; i++)
            {
                m_arrSpritePicUse[i] = CreateBufferIcon(Nationality.GetNationalityPrefabName(i));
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
        if (ABLoader.IsHaveAsset("flag_icon"))
        {
            yield return new WaitForEndOfFrame();
            // The bundle is released after the sprites are built; the static array still holds the
            // sprites.
            ABLoader.Unload("flag_icon", false);
        }
        if (ac != null)
        {
            ac();
        }
    }
    private IEnumerator LoadFlagPic()
    {
        m_bPrepareDone = false;
        if (m_arrSpritePicUse == null)
        {
            m_arrSpritePicUse = new Sprite[Nationality.GetNationalityLength()];
            for (int i = 0; i < m_arrSpritePicUse.Length; i++)
            {
                m_arrSpritePicUse[i] = null;
            }

        }

        // An id outside the array, such as -1, clears the renderer's sprite instead of indexing
        // the array.
        if (m_flagId > m_arrSpritePicUse.Length - 1 || m_flagId < 0)
        {
            m_flagId = -1;
            OnFinishAllPicLoad();
            yield break;
        }
        // Only a missing sprite triggers a bundle load; a cached one is applied straight away.
        if (m_arrSpritePicUse[m_flagId] == null)
        {
            WWW w = ABLoader.PrepareAssetBundleFromFileCompressSync("flag_icon");
            if (w != null)
            {
                while (!w.isDone)
                {
                    yield return new WaitForEndOfFrame();
                }
                ABLoader.SetAsset("flag_icon", w);
                w = null;
            }
            // The loading flag is raised only around the synchronous sprite creation.
            SceneManage.m_bShowLoaing = true;
            m_arrSpritePicUse[m_flagId] = CreateBufferIcon(Nationality.GetNationalityPrefabName(m_flagId));
            SceneManage.m_bShowLoaing = false;

            m_bPrepareDone = true;
        }
        else
        {
            m_bPrepareDone = true;
        }
        while (m_arrSpritePicUse[m_flagId] == null || !m_bPrepareDone)
        {
            yield return new WaitForEndOfFrame();
        }

        if (ABLoader.IsHaveAsset("flag_icon"))
        {
            ABLoader.Unload("flag_icon", false);
        }
        OnFinishAllPicLoad();
    }
    private static Sprite CreateBufferIcon(string strPrefabName)
    {
        String szPathIcon = strPrefabName;
        Sprite sprIconPhoto = (Sprite)ABLoader.Load("flag_icon", szPathIcon, typeof(Sprite));
        // Pixels per unit grow with the source height, so every flag ends up the same world
        // height. For example, a 518-pixel-tall rect gives 100 * 518 / 259 = 200 PPU, which is
        // 2.59 units, the same as a 259-pixel rect at 100.
        float fPPU = 100f * ((float)sprIconPhoto.textureRect.height / h);

        // Pivots are top-left, except "NP", whose x pivot of -0.5 places the sprite half its width
        // further right.
        if (strPrefabName == "NP")
        {
            return Sprite.Create(sprIconPhoto.texture, sprIconPhoto.textureRect, new Vector2(-0.5f, 1), fPPU);
        }
        else
        {
            return Sprite.Create(sprIconPhoto.texture, sprIconPhoto.textureRect, new Vector2(0, 1), fPPU);
        }
    }
    private void OnFinishAllPicLoad()
    {
        if (m_flagId == -1)
        {
            this.GetComponent<SpriteRenderer>().sprite = null;
            return;
        }
        this.GetComponent<SpriteRenderer>().sprite = m_arrSpritePicUse[m_flagId];
    }

    // Update is called once per frame
    private void Update()
    {
        if (m_bShowSelf)
        {
            // Re-runs the load whenever the player's nationality id no longer matches the shown
            // one.
            if (GamePlay.data.Player.NATIONALITYID != m_flagId)
            {
                m_flagId = GamePlay.data.Player.NATIONALITYID;
                ShowFlagPic();
            }
        }
    }

    public void Reset()
    {
        // Restores the sprite that Start captured.
        this.GetComponent<SpriteRenderer>().sprite = m_sprDefault;
    }

    static NationalityFlag()
    {
        // Reference flag size in pixels. h drives the pixels-per-unit in CreateBufferIcon, and h /
        // w gives fRatio.
        w = 352;
        h = 259;
    }
}
