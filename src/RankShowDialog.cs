/*
 * Arena rank dialog: it plays a firework sound on start and fills the rank texts from JSON. One
 * click once ready plays the out animation. When it ends it shows any pending arena energy bonus
 * once and then destroys itself.
 */
using UnityEngine;
using LitJson;

public class RankShowDialog : DialogAnimation
{
    GameObject      m_rankUp;
    GameObject      m_rankDown;
    internal  GameObject   m_ItemShow;

    void Start()
    {
        SceneManage.PlaySound("firework",false);
    }
    void Update()
    {
        // bReady is inherited. Clearing it before playing "dialogOut" makes a single click start
        // the out animation only once.
        if (bReady)
        {
            if (Input.GetMouseButtonUp(0))
            {
                bReady = false;
                this.GetComponent<Animator>().Play("dialogOut");
            }
        }
    }

    /// <summary>
    /// js must carry "rank" and "change_from"; both the up and down texts receive "change_from".
    /// </summary>
    public void SetData(JsonData js)
    {
        m_rankUp = transform.Find("DLG/rank_up").gameObject;
        m_rankDown = transform.Find("DLG/rank_down").gameObject;
        
        TypogenicText       textRanked   = transform.Find("DLG/text_rank_num").GetComponent<TypogenicText>();
        TypogenicText       textRank     = transform.Find("DLG/rank_up/text").GetComponent<TypogenicText>();
        TypogenicText       textRankDn = transform.Find("DLG/rank_down/text").GetComponent<TypogenicText>();
        
        textRanked.Text = js["rank"].ToString();
        textRank.Text = js["change_from"].ToString();
        textRankDn.Text = js["change_from"].ToString();           
    }

    public override void EndDialog()
    {
        // The bonus is zeroed right after the display is spawned, so a later dialog will not show
        // it again.
        if ( GamePlay.data.m_nNumEnBonusFromArena > 0)
        {
            m_ItemShow = GameObject.Instantiate(Resources.Load("UI/itemPlay/itemDisplayEffect"), new Vector3(0.0f, 0.0f, -6.0f), Quaternion.identity) as GameObject;
            CraftItemDisplay   cItem = m_ItemShow.GetComponent<CraftItemDisplay>();
            cItem.SetItemData( "player_en", string.Empty, GamePlay.data.m_nNumEnBonusFromArena );
            GamePlay.data.m_nNumEnBonusFromArena = 0;
        }
        GameObject.Destroy(this.gameObject);
    }
}
