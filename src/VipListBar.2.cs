/*
 * Fills one VIP tier row with its name and description. The row is shown in the enable colour at
 * value 1.0 when the player's VIPPOINT reaches vData.Exp, and in the disable colour at 0.4
 * otherwise; for example, 500 points against an Exp of 500 counts as reached.
 */
using UnityEngine;

public class VipListBar : GameListItem 
{

	public VipListBar()
	{
    }
	

	
	// Use this for initialization
	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update () 
	{
	}
	
	public void SetData(VIPData vData)
	{
		TypogenicText tName = transform.Find("text_name").GetComponent<TypogenicText>();	
		TypogenicText tDesc = transform.Find("text_desc").GetComponent<TypogenicText>();

		tName.Text = vData.Name;
		tDesc.Text = vData.Desc;
		
		int nVipPoint = GamePlay.data.Player.VIPPOINT;
		if(nVipPoint >= vData.Exp)
		{
			GameUtil.UpdateBtnSelected(transform.Find("bg").gameObject,GameUtil.colorEnable, false);
			GameUtil.UpdateBtnSelected(transform.Find("text_name").gameObject,1.0f);
			GameUtil.UpdateBtnSelected(transform.Find("text_desc").gameObject,1.0f);	
		}
		else
		{
			GameUtil.UpdateBtnSelected(transform.Find("bg").gameObject,GameUtil.colorDisable, false);
			GameUtil.UpdateBtnSelected(transform.Find("text_name").gameObject,0.4f);	
			GameUtil.UpdateBtnSelected(transform.Find("text_desc").gameObject,0.4f);	
		}
	}
}
