/*
 * Shows a rank-change dialog. Start plays a firework sound, and SetData fills the rank number and
 * change labels from a JSON object. Update waits for bReady, then starts the "dialogOut" animation
 * on a mouse release. EndDialog shows a pending arena energy bonus, if there is one, and then
 * destroys the dialog.
 */
using UnityEngine;
using LitJson;

public partial class RankShowDialog : DialogAnimation
{
    void Start()
    {
        SceneManage.PlaySound("firework", false);
    }
	// Update is called once per frame
	void Update () {

        if (bReady && Input.GetMouseButtonUp(0))
        {
            // Cleared before the animation plays, so later releases cannot start "dialogOut"
            // again.
            bReady = false;
            GetComponent<Animator>().Play("dialogOut");
        }

	}

    public void SetData(JsonData js)
    {
        m_rankUp = transform.Find("DLG/rank_up").gameObject;
        m_rankDown = transform.Find("DLG/rank_down").gameObject;

        TypogenicText text_rank_num = transform.Find("DLG/text_rank_num").GetComponent<TypogenicText>();
        TypogenicText text_rank_up = transform.Find("DLG/rank_up/text").GetComponent<TypogenicText>();
        TypogenicText text_rank_down = transform.Find("DLG/rank_down/text").GetComponent<TypogenicText>();

        // Needs the "rank" and "change_from" keys. The same change_from value goes to both the up
        // and down labels, and this method does not choose whether m_rankUp or m_rankDown is
        // shown.
        text_rank_num.Text = js["rank"].ToString();
        text_rank_up.Text = js["change_from"].ToString();
        text_rank_down.Text = js["change_from"].ToString();
    }

    public override void EndDialog()
    {
        if (GamePlay.data.m_nNumEnBonusFromArena > 0)
        {
            m_ItemShow = (GameObject)Instantiate(Resources.Load("UI/itemPlay/itemDisplayEffect"), new Vector3(0, 0, -6.0f), Quaternion.identity);
            CraftItemDisplay m_display = m_ItemShow.GetComponent<CraftItemDisplay>();
            m_display.SetItemData("player_en", string.Empty, (int)GamePlay.data.m_nNumEnBonusFromArena);
            // Reset to zero so the bonus is shown once. The effect is instantiated without a
            // parent, so it outlives this dialog when Destroy runs below.
            GamePlay.data.m_nNumEnBonusFromArena = 0;
        }
        Destroy(gameObject);
    }
}
