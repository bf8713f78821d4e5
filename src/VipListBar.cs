/*
 * Fills one VIP tier row with the tier's name and description, then styles it by whether the
 * player's current VIP points reach that tier's Exp threshold. Reached tiers get the enabled
 * background color and 1.0f on both texts; the others get the disabled color and 0.4f.
 */
using UnityEngine;

public class VipListBar : GameListItem
{
    void Start()
    {
    }

    void Update()
    {
    }

    public void SetData(VIPData vData)
    {
        TypogenicText name_text = transform.Find("text_name").GetComponent<TypogenicText>();
        TypogenicText desc_text = transform.Find("text_desc").GetComponent<TypogenicText>();
        name_text.Text = vData.Name;
        desc_text.Text = vData.Desc;
        int vip_exp = GamePlay.data.Player.VIPPOINT;
        // The comparison is inclusive: with Exp 500, a player holding 500 points sees the enabled
        // style, while one holding 499 sees the disabled style.
        if (vip_exp >= (long)vData.Exp)
        {
            GameUtil.UpdateBtnSelected(transform.Find("bg").gameObject, GameUtil.colorEnable, false);
            GameUtil.UpdateBtnSelected(transform.Find("text_name").gameObject, 1.0f);
            GameUtil.UpdateBtnSelected(transform.Find("text_desc").gameObject, 1.0f);
        }
        else
        {
            GameUtil.UpdateBtnSelected(transform.Find("bg").gameObject, GameUtil.colorDisable, false);
            GameUtil.UpdateBtnSelected(transform.Find("text_name").gameObject, 0.4f);
            GameUtil.UpdateBtnSelected(transform.Find("text_desc").gameObject, 0.4f);
        }
    }
}
