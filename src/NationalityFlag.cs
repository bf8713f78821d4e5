/*
 * Shows a nationality flag sprite, by default the player's own flag, and follows changes to it.
 * Sprites are kept in a static array shared by all instances, one slot per nationality, and are
 * built from the flag_icon asset bundle. PreloadFlagPic fills every slot, while each instance
 * fills only its own slot on demand, and the bundle is unloaded once the sprites exist. An id
 * outside the array clears the sprite.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class NationalityFlag : MonoBehaviour
{
    private Sprite m_sprDefault;
    public int m_flagId = -1;
    public bool m_bShowSelf = true;

    private float fRatio = 1.0f;

    private static int w = 352;
    private static int h = 259;
    private static Sprite[] m_arrSpritePicUse;
    /// <summary>
    /// Shared by all instances and the preload routine; each load clears it at the start and sets
    /// it once the needed sprites exist.
    /// </summary>
    private static bool m_bPrepareDone = false;

    void Start()
    {
        if (m_sprDefault == null)
        {
            // The default sprite is captured once so that Reset can restore it.
            m_sprDefault = this.GetComponent<SpriteRenderer>().sprite;
            fRatio = (float)h / (float)w;
        }
        if (m_bShowSelf)
        {
            // With m_bShowSelf set, any id set in the inspector is replaced by the player's
            // nationality.
            m_flagId = m_flagId = GamePlay.data.Player.NATIONALITYID;
        }
        if (ABLoader.IsReady())
            ShowFlagPic();
    }

    public void ShowFlagPic()
    {
        StartCoroutine(LoadFlagPic());

    }


    public static IEnumerator PreloadFlagPic(Action ac = null)
    {
        // An array that already exists counts as prepared and skips loading; the bundle unload and
        // the callback still run.
        if (m_arrSpritePicUse == null)
        {
            m_bPrepareDone = false;
            m_arrSpritePicUse = new Sprite[Nationality.GetNationalityLength()];
            if (!ABLoader.IsHaveAsset("flag_icon"))
            {
                WWW wopenfile = ABLoader.PrepareAssetBundleFromFileCompressSync("flag_icon");
                if (wopenfile != null)
                {
                    while (!wopenfile.isDone) { yield return new WaitForEndOfFrame(); }
                    ABLoader.SetAsset("flag_icon", wopenfile);
                    wopenfile = null;
                }
            }
            for (int i = 0; i < m_arrSpritePicUse.Length; ++i)
            {
                m_arrSpritePicUse[i] = CreateBufferIcon(Nationality.GetNationalityPrefabName(i));
            }
            m_bPrepareDone = true;
        }
        else
        {
            m_bPrepareDone = true;
        }
        while (!m_bPrepareDone) { yield return new WaitForEndOfFrame(); }
        if (ABLoader.IsHaveAsset("flag_icon"))
        {
            yield return new WaitForEndOfFrame();
            ABLoader.Unload("flag_icon");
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
            for (int i = 0; i < m_arrSpritePicUse.Length; ++i)
            {
                m_arrSpritePicUse[i] = null;
            }
        }
        // Example: with 5 nationalities, an id of 5 or -2 becomes -1 and clears the sprite.
        if (m_flagId > m_arrSpritePicUse.Length - 1 || m_flagId < 0)
        {
            m_flagId = -1;
            OnFinishAllPicLoad();
            yield break;
        }
        if (m_arrSpritePicUse[m_flagId] == null)
        {
            WWW wopenfile = ABLoader.PrepareAssetBundleFromFileCompressSync("flag_icon");
            if (wopenfile != null)
            {
                while (!wopenfile.isDone) { yield return new WaitForEndOfFrame(); }
                ABLoader.SetAsset("flag_icon", wopenfile);
                wopenfile = null;
            }

            SceneManage.m_bShowLoaing = true;
            m_arrSpritePicUse[m_flagId] = CreateBufferIcon(Nationality.GetNationalityPrefabName(m_flagId));
            SceneManage.m_bShowLoaing = false;
            m_bPrepareDone = true;
        }
        else
        {
            m_bPrepareDone = true;
        }
        // Waits until this instance's slot holds a sprite and preparation is flagged done before
        // unloading the bundle and assigning the sprite.
        while (m_arrSpritePicUse[m_flagId] == null || !m_bPrepareDone) { yield return new WaitForEndOfFrame(); }
        if (ABLoader.IsHaveAsset("flag_icon"))
            ABLoader.Unload("flag_icon");
        OnFinishAllPicLoad();
    }
    private static Sprite CreateBufferIcon(string strPrefabName)
    {
        Sprite image = (Sprite)(ABLoader.Load("flag_icon", strPrefabName, typeof(Sprite)));
        // Pixels per unit scale with the texture height, so every flag is 2.59 world units tall:
        // height / (100 × height / 259). A pivot of (0, 1) anchors each flag at its top-left
        // corner.
        float fScaleY = 100.0f * (image.textureRect.height / (float)(h));
        // The NP flag gets pivot x -0.5, so it is drawn half its width further right than the
        // others.
        if (strPrefabName == "NP")
        {
            return Sprite.Create(image.texture, image.textureRect, new Vector2(-0.5f, 1.0f), fScaleY);
        }
        return Sprite.Create(image.texture, image.textureRect, new Vector2(0.0f, 1.0f), fScaleY);
    }
    void OnFinishAllPicLoad()
    {
        if (m_flagId == -1)
        {
            this.GetComponent<SpriteRenderer>().sprite = null;
            return;
        }
        this.GetComponent<SpriteRenderer>().sprite = m_arrSpritePicUse[m_flagId];
    }

    void Update()
    {
        // Polled every frame, so a change of the player's nationality reloads the flag.
        if (m_bShowSelf && GamePlay.data.Player.NATIONALITYID != m_flagId)
        {
            m_flagId = GamePlay.data.Player.NATIONALITYID;
            ShowFlagPic();
        }
    }
    public void Reset()
    {
        // Restores the sprite captured in Start; before Start has run, this sets the sprite to
        // null.
        this.GetComponent<SpriteRenderer>().sprite = m_sprDefault;
    }
}
