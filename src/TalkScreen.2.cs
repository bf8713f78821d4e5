/*
 * Shows a dialogue box that types story text one character per frame, three wrapped lines per
 * page. SetTextToTalk splits the text into the lines the UI layout produces, sets the left and
 * right speaker portraits, and starts typing. Update then handles clicks to finish typing, turn
 * the page, or, after the last page, fire the end callback. PrepareTalkScreen loads the story_face
 * asset bundle, and OnDestroy unloads it.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using System;
using Opencoding.CommandHandlers;

using System.Collections.Generic;

public partial class TalkScreen : MonoBehaviour
{
    void Awake()
    {
        this.InitCommponent();

        // The border stays hidden until SetTextToTalk has text to show.
        transform.Find("Canvas/border").gameObject.SetActive(false);
    }

    private void InitCommponent()
    {
        // Guarded so the repeat call from SetTextToTalk keeps the same list, which is then
        // cleared.
        if (arrStrTalk == null)
        {
            arrStrTalk = new ArrayList();
        }

        storySpriteL = transform.Find("Canvas/talk_char_l").GetComponent<StoryNPCPrefab>();
        storySpriteR = transform.Find("Canvas/talk_char_r").GetComponent<StoryNPCPrefab>();

        cntrTalkCursor =transform.Find("Canvas/talk_cursor").GetComponent<Image>();

        cntrTxtTalk = transform.Find("Canvas/TextTalk").GetComponent<Text>();
        cntrTxtName = transform.Find("Canvas/TextName").GetComponent<Text>();

        nMaxPosTalkerL =0f;
        // Talker limits run from zero to the canvas reference width.
        nMaxPosTalkerR = transform.Find("Canvas").GetComponent<CanvasScaler>().referenceResolution.x;

        SetCamera();

        cntrTalkCursor.gameObject.SetActive(false);
    }

    public void PrepareTalkScreen(Action acCbFinishPrepare)
    {
        // Runs on the coroutine host from GameUtil and hands the callback to the bundle loader.
        GameUtil.CorutineUse().StartCoroutine(ABLoader.PrepareAssetBundleFromFileCompress("story_face", acCbFinishPrepare));
    }

    void Update()
    {
        // State =======
        if (m_nTalkState == 0)
        {
            // Wait until both talkers stop moving
            if (!storySpriteL.IsMove() && !storySpriteR.IsMove())
            {
                m_nTalkState = 1;
            }
        }
        else if (m_nTalkState == 1)
        {
            // RUN STRING A-D-V-E-N-T-U-R-E
            if (nStringRunId < chArray.Length)
            {
                // Adds one character per frame; a click release shows the rest of the page at
                // once.
                cntrTxtTalk.text += chArray[nStringRunId];
                nStringRunId += 1;

                if (Input.GetMouseButtonUp(0))
                {
                    cntrTxtTalk.text = strTextRun;
                    nStringRunId = chArray.Length;

                    SceneManage.PlaySound("dialogSkip");
                }
            }
            else
            {
                // If not in last cluster
                if (nTextIdShow < nMaxTextLine - 3)
                {
                    cntrTalkCursor.gameObject.SetActive(true);
                }

                if (Input.GetMouseButtonUp(0))
                {
                    if (nTextIdShow < nMaxTextLine - 3)
                    {
                        nTextIdShow += 3;

                        UpdateText();
                    }
                    else
                    {
                        // State 100 matches neither branch, so Update ignores input until new text
                        // sets the state again.
                        m_nTalkState = 100;
                        if (cbTalkEndCallback != null)
                        {
                            cbTalkEndCallback();
                        }
                    }
                }
            }
        }
    }

    public bool IsTalkEnd()
    {
        return bIsEndTalk;
    }

    public void SetTextToTalk(TalkScript tStory)
    {
        m_nTalkState = 0;
        bIsEndTalk = false;
        nTextIdShow = 0;

        this.InitCommponent();
        arrStrTalk.Clear();

        string tempstr = StoryManage.GetTextFromID(int.Parse(tStory.TEXT));
        // Each occurrence of the word player is replaced by the user's display name.
        cntrTxtTalk.text = tempstr.Replace("player", UserDetails.get().display_name);

        //Check for the number of line in this text
        Canvas.ForceUpdateCanvases();

        // ForceUpdateCanvases lays the full text out in the box so this line list is current; each
        // line is then cut from its start index to the next line's start, and the last line runs
        // to the end.
        IList<UILineInfo> lineInfos = cntrTxtTalk.cachedTextGenerator.lines;

        nMaxTextLine = lineInfos.Count;

        for (int i = 0; i < nMaxTextLine; i++)
        {
            string resText;
            int nChStart = lineInfos[i].startCharIdx;

            if (i < lineInfos.Count - 1)
            {
                int nChCountForText = lineInfos[i + 1].startCharIdx - lineInfos[i].startCharIdx;
                resText = cntrTxtTalk.text.Substring(nChStart, nChCountForText);
            }
            else
            {
                resText = cntrTxtTalk.text.Substring(nChStart);
            }

            arrStrTalk.Add(resText);
        }

        UpdateText();
        transform.Find("Canvas/border").gameObject.SetActive(true);

        // Set image talk
        if (!string.Empty.Equals(tStory.TALKERLEFT))
        {
            // The portrait is reloaded only when the name changes; an empty name clears the stored
            // one and is always passed on.
            if (!strTalkerLeft.Equals(tStory.TALKERLEFT))
            {
                strTalkerLeft = tStory.TALKERLEFT;

                storySpriteL.SetTalker(tStory.TALKERLEFT);
            }
        }
        else
        {
            strTalkerLeft = string.Empty;
            storySpriteL.SetTalker(tStory.TALKERLEFT);
        }

        if (!string.Empty.Equals(tStory.TALKERRIGHT))
        {
            if (!strTalkerRight.Equals(tStory.TALKERRIGHT))
            {
                strTalkerRight = tStory.TALKERRIGHT;

                storySpriteR.SetTalker(tStory.TALKERRIGHT);
            }
        }
        else
        {
            strTalkerRight = string.Empty;
            storySpriteR.SetTalker(tStory.TALKERRIGHT);
        }

        // Side 0 makes the left speaker active and any other value the right; the other one is
        // dimmed, and the name label shows the active speaker's localized name in upper case.
        if (tStory.CURRENTTALKERSIDE == 0)
        {
            storySpriteL.Dim(false);
            storySpriteR.Dim(true);

            cntrTxtName.text = GameUtil.TEXT(tStory.TALKERLEFT).ToUpper();
        }
        else
        {
            storySpriteL.Dim(true);
            storySpriteR.Dim(false);

            cntrTxtName.text = GameUtil.TEXT(tStory.TALKERRIGHT).ToUpper();
        }

        // Skips the wait-for-portraits state, so typing starts on the next frame.
        m_nTalkState = 1;
    }

    // time to update display text
    private void UpdateText()
    {
        nStringRunId = 0;
        strTextRun = string.Empty;
        cntrTxtTalk.text = string.Empty;

        // Builds up to three lines from nTextIdShow, each followed by a newline; the last page may
        // hold fewer.
        for (int i = 0; i < 3; i++)
        {
            if (nTextIdShow + i < nMaxTextLine)
            {
                strTextRun += arrStrTalk[nTextIdShow + i] + "\n";
            }
        }
        chArray = strTextRun.ToCharArray();

        cntrTalkCursor.gameObject.SetActive(false);
    }

    private void SetCamera()
    {
        GameObject objCamUI = GameObject.Find("UI_Camera_8");
        // The canvas renders through the camera named UI_Camera_8, which must exist when
        // InitCommponent runs.
        transform.Find("Canvas").GetComponent<Canvas>().worldCamera = objCamUI.GetComponent<Camera>();
    }

    void OnDestroy()
    {
        // Releases the bundle that PrepareTalkScreen loaded, then forces a collection and waits
        // for finalizers.
        ABLoader.Unload("story_face", true);

        GC.Collect();
        GC.WaitForPendingFinalizers();
    }
}
