/*
 * Fills one row of the stage-drop list. The first SetData call caches the child components and the
 * authored positions of the three difficulty labels. Each call then shows only the labels named in
 * an underscore-separated code, packed into those positions. It locks the go button unless the
 * player has passed the stage's map, and wires the button to report this row's ItemId.
 */
using UnityEngine;

public class CraftDialogShortcutItem : GameListItem {
    private GameObject m_goLock;
    private TypogenicText m_textAreaName;
    private TypogenicText m_textDetail;
    private TypogenicText m_textNormal;
    private TypogenicText m_textHard;
    private TypogenicText m_textHell;
    private HudInput m_btGo;
    /// <summary>
    /// Holds the authored positions of the normal, hard and hell labels. Visible labels are packed
    /// into these slots in the order they appear in the code.
    /// </summary>
    private Vector3[] vPosDiffShow = new Vector3[3];
    public void SetData(GameStage gStage, string strDiff, System.Action <int> acBtGoCallBack)
    {
        // m_textAreaName being null marks the first call, so lookups and position capture run once
        // per row object.
        if (m_textAreaName == null)
        {
            m_textAreaName = transform.Find("text_area_name").GetComponent<TypogenicText>();
            m_textDetail = transform.Find("text_detail").GetComponent<TypogenicText>();
            m_textNormal = transform.Find("text_normal").GetComponent<TypogenicText>();
            m_textHard = transform.Find("text_hard").GetComponent<TypogenicText>();
            m_textHell = transform.Find("text_hell").GetComponent<TypogenicText>();
            m_btGo = transform.Find("bt_go").GetComponent<HudInput>();
            m_goLock = transform.Find("LockButton").gameObject;
            vPosDiffShow[0] = m_textNormal.transform.localPosition;
            vPosDiffShow[1] = m_textHard.transform.localPosition;
            vPosDiffShow[2] = m_textHell.transform.localPosition;
        }
        

        // All three labels are hidden first because rows are reused, so labels from the previous
        // stage must not remain.
        m_textNormal.gameObject.SetActive(false);
        m_textHard.gameObject.SetActive(false);
        m_textHell.gameObject.SetActive(false);

        // For example, "n_he" puts Normal in slot 0 and Hell in slot 1, and leaves Hard hidden.
        // Tokens other than "n", "h" and "he" are skipped and take no slot.
        if (strDiff != string.Empty)
        {
            char[] cSplit = { '_' };
            string[] strDrop = strDiff.Split(cSplit);
            int nCount = 0;
            for(int i=0;i<strDrop.Length;i++)
            {
                if (strDrop[i].Equals("n"))
                {
                    m_textNormal.gameObject.SetActive(true);
                    m_textNormal.transform.localPosition = vPosDiffShow[nCount];
                    nCount++;
                }
                else if (strDrop[i].Equals("h"))
                {
                    m_textHard.gameObject.SetActive(true);
                    m_textHard.transform.localPosition = vPosDiffShow[nCount];
                    nCount++;
                }
                else if (strDrop[i].Equals("he"))
                {
                    m_textHell.gameObject.SetActive(true);
                    m_textHell.transform.localPosition = vPosDiffShow[nCount];
                    nCount++;
                }
            }
        }
        // When the map is not passed, the lock overlay shows and the button is disabled and
        // tinted.
        if(GamePlay.data.Player.IsPassedMap(gStage.MapID))
        {
            m_goLock.SetActive(false);
            m_btGo.m_bEnable = true;
            GameUtil.UpdateBtnSelected(m_btGo, GameUtil.colorEnable);
        }
        else
        {
            m_goLock.SetActive(true);
            m_btGo.m_bEnable = false;
            GameUtil.UpdateBtnSelected(m_btGo, GameUtil.colorDisable);
        }
        // Only the text before the first '[' is kept, so "Forest [2]" becomes "Forest ". A title
        // with no '[' is kept whole.
        m_textAreaName.Text = (string)gStage.Title.Split('[').GetValue(0);
        m_textDetail.Text = GameUtil.TEXT("stage")+" "+gStage.m_strStageTextShow;

        // The callback is replaced on each call. ItemId is read when the button is clicked, not
        // when the callback is set.
        m_btGo.SetMouseUpCallback((GameObject go) => { acBtGoCallBack.Invoke(ItemId); });
    }
   
}
