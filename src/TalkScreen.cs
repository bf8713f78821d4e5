/*
 * Shows a dialogue step as a typed-out text box with left and right talker portraits.
 * SetTextToTalk looks up the text, splits it into its rendered lines and sets up portraits and
 * name. Update then runs a small state machine in m_nTalkState that types one character per frame,
 * shows three lines per page and advances pages on mouse release. When the last page is dismissed,
 * the state becomes 100 and cbTalkEndCallback runs. PrepareTalkScreen loads the story_face bundle
 * and OnDestroy unloads it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class TalkScreen : MonoBehaviour
{
    /// <summary>
    /// 105 and 100 are idle states, before any talk and after the last page; 0 waits for both
    /// portraits to stop moving; 1 types and pages text.
    /// </summary>
    int m_nTalkState = 105;
    string strTalkerLeft  = string.Empty;
    string strTalkerRight = string.Empty;
    string strTalkerCurrent = string.Empty;
	UnityEngine.UI.Image cntrTalkCursor;
	
	UnityEngine.UI.Text cntrTxtTalk;
    UnityEngine.UI.Text cntrTxtName;
    /// <summary>
    /// Rendered lines of the current talk, as split by SetTextToTalk.
    /// </summary>
    ArrayList arrStrTalk;
	
    /// <summary>
    /// Index of the first line on the current page; moves in steps of 3.
    /// </summary>
    int nTextIdShow;
    int nMaxTextLine;
    float nMaxPosTalkerL;
    float nMaxPosTalkerR;
    StorySystem m_Story;
    StoryNPCPrefab storySpriteL;
    StoryNPCPrefab storySpriteR;
    bool bIsEndTalk;
    public Action cbTalkEndCallback = null;
    int nStringRunId;
    string strTextRun = string.Empty;
    char[] chArray;
    
    void Awake()
    {
        InitCommponent();
	    this.transform.Find("Canvas/border").gameObject.SetActive(false);
    }
    
    void InitCommponent()
    {
        // The list is kept across calls, since this also runs from SetTextToTalk.
        if (this.arrStrTalk == null)
        {
            arrStrTalk = new ArrayList();
        }
        storySpriteL = transform.Find("Canvas/talk_char_l").GetComponent<StoryNPCPrefab>();
        storySpriteR = transform.Find("Canvas/talk_char_r").GetComponent<StoryNPCPrefab>();
        cntrTalkCursor = transform.Find("Canvas/talk_cursor").GetComponent<UnityEngine.UI.Image>();
        cntrTxtTalk = transform.Find("Canvas/TextTalk").GetComponent<UnityEngine.UI.Text>();
        cntrTxtName = transform.Find("Canvas/TextName").GetComponent<UnityEngine.UI.Text>();
        this.nMaxPosTalkerL = 0;
        // The right limit is the canvas scaler's reference width, and the left limit is 0.
        this.nMaxPosTalkerR = transform.Find("Canvas").GetComponent<CanvasScaler>().referenceResolution.x;
        SetCamera();
        cntrTalkCursor.gameObject.SetActive(false);
    }
    
    public void PrepareTalkScreen(Action acCbFinishPrepare)
    {
		GameUtil.CorutineUse().StartCoroutine(ABLoader.PrepareAssetBundleFromFileCompress("story_face", acCbFinishPrepare));
    }
    
    // Update is called once per frame
    void Update()
    {
        
        if (m_nTalkState == 100)
        {
        }
        else if(m_nTalkState == 105)
        {
        }
        else if (m_nTalkState == 0)
        {
            if (!storySpriteL.IsMove() && !storySpriteR.IsMove())
            {
                this.m_nTalkState = 1;
            }
        }
        else if (m_nTalkState == 1)
        {
            // One character per frame; a mouse release mid-page shows the whole page at once and
            // plays the skip sound.
            if (this.nStringRunId < chArray.Length)
            {
                this.cntrTxtTalk.text = this.cntrTxtTalk.text + chArray[this.nStringRunId];
                this.nStringRunId++;
                if (Input.GetMouseButtonUp(0))
                {
                    this.cntrTxtTalk.text = this.strTextRun;
                    this.nStringRunId = chArray.Length;
                    SceneManage.PlaySound("dialogSkip");
                }
            }
            else
            {
                // The cursor shows only when another page follows. For 7 lines, pages start at 0,
                // 3 and 6: at 3, 3 < 4 so a click moves to 6; at 6 the test fails and the click
                // ends the talk.
                if (this.nTextIdShow < (this.nMaxTextLine - 3))
                {
                    this.cntrTalkCursor.gameObject.SetActive(true);
                }
                if (Input.GetMouseButtonUp(0))
                {
                    if (this.nTextIdShow < (this.nMaxTextLine - 3))
                    {
                        this.nTextIdShow += 3;
                        this.UpdateText();
                    }
                    else
                    {
                        m_nTalkState = 100;
                        if (this.cbTalkEndCallback != null)
                        {
                            this.cbTalkEndCallback.Invoke();
                        }
                    }
                }
            }
        }
    }

    public bool IsTalkEnd()
    {
        return this.bIsEndTalk;
    }
    
    public void SetTextToTalk(TalkScript tStory)
    {
        m_nTalkState = 0;
        this.bIsEndTalk = false;
        this.nTextIdShow = 0;
        this.InitCommponent();
        this.arrStrTalk.Clear();
        // TEXT must parse as an int id; every "player" in the looked-up text becomes the user's
        // display name.
        string strTalk = StoryManage.GetTextFromID(int.Parse(tStory.TEXT));
        string replacedString = strTalk.Replace("player", UserDetails.get().display_name);
        this.cntrTxtTalk.text = replacedString;
        // The full text is put in the box and the canvas rebuilt first so cachedTextGenerator
        // holds the wrapped lines; each line is cut from its start index up to the next line's
        // start, and the last one runs to the end.
        Canvas.ForceUpdateCanvases();
        IList<UILineInfo> lines = this.cntrTxtTalk.cachedTextGenerator.lines;
        this.nMaxTextLine = lines.Count;
        for (int i = 0; i < nMaxTextLine; i++)
        {
            string strText = string.Empty;
            int nStartChar = lines[i].startCharIdx;
            int nCharCount = 0;
            if (i < lines.Count - 1)
            {
                nCharCount = lines[i + 1].startCharIdx - lines[i].startCharIdx;
                strText = this.cntrTxtTalk.text.Substring(nStartChar, nCharCount);
            }
            else
            {
                strText = this.cntrTxtTalk.text.Substring(nStartChar);
            }
            arrStrTalk.Add(strText);
        }
        this.UpdateText();
        this.transform.Find("Canvas/border").gameObject.SetActive(true);
        // A portrait is reloaded only when its talker changes; an empty name is always passed on
        // to clear that side.
        if (tStory.TALKERLEFT != string.Empty)
        {
            if (!this.strTalkerLeft.Equals(tStory.TALKERLEFT))
            {
                this.strTalkerLeft = tStory.TALKERLEFT;
                this.storySpriteL.SetTalker(tStory.TALKERLEFT);
            }
        }
        else
        {
            this.strTalkerLeft = string.Empty;
            this.storySpriteL.SetTalker(tStory.TALKERLEFT);
        }
        if (tStory.TALKERRIGHT != string.Empty)
        {
            if (!this.strTalkerRight.Equals(tStory.TALKERRIGHT))
            {
                this.strTalkerRight = tStory.TALKERRIGHT;
                this.storySpriteR.SetTalker(tStory.TALKERRIGHT);
            }
        }
        else
        {
            this.strTalkerRight = string.Empty;
            this.storySpriteR.SetTalker(tStory.TALKERRIGHT);
        }
        // Side 0 lights the left portrait and shows its localized name in upper case; any other
        // side does the same for the right.
        if (tStory.CURRENTTALKERSIDE == 0)
        {
            this.storySpriteL.Dim(false);
            this.storySpriteR.Dim(true);
            cntrTxtName.text = (GameUtil.TEXT(tStory.TALKERLEFT)).ToUpper();
        }
        else
        {
            this.storySpriteL.Dim(true);
            this.storySpriteR.Dim(false);
            cntrTxtName.text = (GameUtil.TEXT(tStory.TALKERRIGHT)).ToUpper();
        }
        
        // Ends in state 1, so typing starts on the next frame.
        m_nTalkState = 1;
    }
    
    private void UpdateText()
    {
        this.nStringRunId = 0;
        this.strTextRun = string.Empty;
        this.cntrTxtTalk.text = string.Empty;
        for (int i = 0; i < 3; i++)
        {
            if (this.nTextIdShow + i < this.nMaxTextLine)
            {
                strTextRun = strTextRun + this.arrStrTalk[this.nTextIdShow + i] + "\n";
            }
        }
        chArray = strTextRun.ToCharArray();
        this.cntrTalkCursor.gameObject.SetActive(false);
    }

    void SetCamera()
    {
        // Requires an object named UI_Camera_8 with a Camera in the scene.
        GameObject cam = GameObject.Find("UI_Camera_8");
        this.transform.Find("Canvas").GetComponent<Canvas>().worldCamera = cam.GetComponent<Camera>();
    }
    
    void OnDestroy()
    {
        // Pairs with PrepareTalkScreen, releasing the story_face bundle when this screen goes
        // away.
        ABLoader.Unload("story_face", true);
        GC.Collect();
        GC.WaitForPendingFinalizers();
    }
}
