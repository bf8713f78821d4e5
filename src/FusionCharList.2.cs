/*
 * Grid of heroes that can serve as fusion material for one main hero. UpdateIcon filters the
 * player's heroes into a list of slot indexes and sizes a four-column grid. The base list view
 * then calls UpdateListItem per row, which greys out and disables heroes already chosen. A click
 * reports the hero's slot index through the callback set by SetSelectItemCB.
 */
using UnityEngine;
using LitJson;
using System.Collections.Generic;

public partial class FusionCharList : GameListView
{

    // Use this for initialization
    protected override void SubStart()
    {

    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void SetSelectItemCB(System.Action<int> cbSet)
    {
        cbSelect = cbSet;
    }

    public override void UpdateListItem(GameListItem goList)
    {
        // ItemId indexes m_arrListCharSlotID, not the hero list itself; out-of-range rows are
        // hidden and skipped.
        if (goList.ItemId < 0 || goList.ItemId >= m_nDataCount)
        {
            goList.gameObject.SetActive(false);
            return;
        }
        SpriteRenderer sprIcon = goList.GetComponent<SpriteRenderer>();
        HudInput input = goList.GetComponent<HudInput>();
        StarShow star = goList.GetComponentInChildren<StarShow>();
        // Each row is reset to white and enabled before the chosen check, so a row greyed earlier
        // comes back once its hero is no longer chosen.
        goList.name = "fusion_slot_" + goList.ItemId;
        goList.gameObject.SetActive(true);

        CharacterListManager charLs = GamePlay.data.CharList;
        int nIdSlotList = m_arrListCharSlotID[goList.ItemId];
        CharacterSlot slot = charLs.CharFromSlot(nIdSlotList);
        sprIcon.sprite = slot.GetCharSprite();
        sprIcon.color = Color.white;
        input.m_bEnable = true;
        input.SetMouseUpCallback(CBClickItem);
        star.UpdateChar(slot);
        star.SetColor(Color.white);

        TypogenicText limitText = goList.transform.Find("text_limit").GetComponent<TypogenicText>();
        if (slot.CLASS > 0)
        {
            limitText.gameObject.SetActive(true);
            limitText.Text = "+" + slot.CLASS;
        }
        else
        {
            limitText.gameObject.SetActive(false);
            limitText.Text = string.Empty;
        }
        SpriteRenderer sprElm = goList.transform.Find("elm").GetComponent<SpriteRenderer>();
        sprElm.sprite = slot.GetElementSprite();
        sprElm.color = Color.white;

        // A hero whose slot index is in m_nCharToFusion is already chosen, so it is greyed and its
        // input disabled to keep it from being picked twice.
        for (int i = 0; i < m_nCharToFusion.Length; i++)
        {
            if (m_nCharToFusion[i] == nIdSlotList)
            {
                sprIcon.color = Color.gray;
                input.m_bEnable = false;
                star.SetColor(Color.gray);
                sprElm.color = Color.gray;
                break;
            }
        }
    }

    void CBClickItem(GameObject go)
    {
        // Releases that end a drag are ignored so that scrolling does not select a hero.
        if (m_Drag.IsDrag())
        {
            return;
        }

        CharacterListManager charLs = GamePlay.data.CharList;
        GameListItem item = go.GetComponent<GameListItem>();
        int nIdSlotList = m_arrListCharSlotID[item.ItemId];
        // cbSelect must be set through SetSelectItemCB before any row is clicked.
        cbSelect(nIdSlotList);
    }



    public override GameObject GetListItem()
    {
        GameObject go;
        go = GameObject.Instantiate<GameObject>((GameObject)Resources.Load("UI/characterMenu/iconHero_fuse"));
        return go;
    }

    public void UpdateIcon(string mainChar, int[] nCharToFusion, bool bSetStartPos = false)
    {
        CharacterListManager charLs = GamePlay.data.CharList;
        m_nCharToFusion = nCharToFusion;
        if (m_arrListCharSlotID == null)
            m_arrListCharSlotID = new List<int>();
        else
            m_arrListCharSlotID.Clear();


        // Walks hero slots from last to first, so the grid lists the highest slot index first.
        for (int i = charLs.NumHero - 1; i > -1; i--)
        {   
            CharacterSlot cs = charLs.CharFromSlot(i);
            
            cs.UpdateData(false);
            // Leaves out the main hero by CharID, heroes assigned to a team, locked heroes and the
            // hero set as the friend hero.
            if (cs.CharID != mainChar && cs.m_strTeam.Equals(string.Empty) &&
                cs.IsLock == false &&
                GamePlay.data.Player.HEROFORFRIEND.Equals(cs.CharID) == false)
            {
                m_arrListCharSlotID.Add(i);
            }
        }
        int nNumMat = m_arrListCharSlotID.Count;
        m_nDataCount = nNumMat;
        m_nNumColInRow = 4;
        m_fOffsetX = 0.05f;
        m_fOffsetY = 0.05f;

        InitItem(bSetStartPos);
    }

    public void Disable()
    {
        bEnable = false;
    }
    public void Enable()
    {
        bEnable = true;
    }

}
