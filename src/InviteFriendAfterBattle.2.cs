/*
 * Fills an after-battle dialog with a player's avatar and level and, if that player has a hero,
 * the hero's icon, element, stars, skill icons and equipment. Yes sends a friend request and
 * closes the dialog on success; No plays the closing animation. EndDialog runs m_acOnEnd and
 * destroys the dialog.
 */
using UnityEngine;

public partial class InviteFriendAfterBattle : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// Component references are looked up only on the first call, when textName is still null.
	/// </summary>
	public void InitData(FriendToBattleData frToBattle) {
		if (textName == null)
		{
			textName = base.transform.Find("DLG/player_info/text_name").GetComponent<TextMesh>();
			textLevel = base.transform.Find("DLG/player_info/text_level").GetComponent<TypogenicText>();

			textHeroLevel = base.transform.Find("DLG/hero_info/text_level").GetComponent<TypogenicText>();
			m_sprHero = base.transform.Find("DLG/hero_info/icon").GetComponent<SpriteRenderer>();
			m_sprElem = base.transform.Find("DLG/hero_info/element").GetComponent<SpriteRenderer>();
			m_starShow = base.transform.Find("DLG/hero_info/star").GetComponent<StarShow>();
			// Takes the first equipment slot's sprite from the prefab as the placeholder for empty
			// slots. It has to be read before any slot is overwritten below.
			m_spBlank = base.transform.Find("DLG/hero_info/equipmentSlot/itemSlot_1").GetComponent<SpriteRenderer>().sprite;

		}

		// Both buttons share OnClickBt, and the callbacks are set again on every call.
		base.transform.Find("DLG/button/buttonYes").GetComponent<HudInput>().SetMouseUpCallback(OnClickBt);
		base.transform.Find("DLG/button/buttonNO").GetComponent<HudInput>().SetMouseUpCallback(OnClickBt);

		UserAvatar userAvatar = base.transform.Find("DLG/player_info/icon").GetComponent<UserAvatar>();
		userAvatar.strUrl = frToBattle.m_strFbid;
		userAvatar.ShowPic();

		m_strPlayerID = frToBattle.m_strPlayerId;

		// Without a hero, the name, levels and hero widgets are left as they were.
		if (!frToBattle.IsHaveHero) {
			m_jsData = null;
		} else {
			m_starShow.ShowStar(frToBattle.m_charSlotHff.Star);

			textName.text = frToBattle.m_strDisplayName;
			textLevel.Text = GameUtil.TEXT("Level") + " " + frToBattle.m_PlayerLV;
			textHeroLevel.Text = GameUtil.TEXT("Level") + " " + frToBattle.m_charSlotHff.m_nLevel;
			m_sprHero.sprite = frToBattle.m_charSlotHff.CharData.GetCharIcon();
			m_sprElem.sprite = frToBattle.m_charSlotHff.CharData.GetElementIcon();

			GameSkill[] skillFF = frToBattle.m_charSlotHff.Skill;
			// Starts at index 1: skill i goes to node "Skill_i" and uses sprite index i-1. Skills
			// below level 1 are drawn at 0.3 alpha with their level text hidden.
			for (int i = 1; i < skillFF.Length; i++) {
				SpriteRenderer imgSkill = base.transform.Find("DLG/hero_info/iconSkill/Skill_" + i).GetComponent<SpriteRenderer>();
				TypogenicText txtSkillLv = base.transform.Find("DLG/hero_info/iconSkill/Skill_" + i + "/TextSkillLv").GetComponent<TypogenicText>();
                imgSkill.sprite = skillFF[i].GetSprite(i-1);
				if (skillFF[i].m_nCurrentLV < 1) {
					txtSkillLv.gameObject.SetActive(false);
					imgSkill.color = new Color(1, 1, 1, 0.3f);
				} else {
					txtSkillLv.gameObject.SetActive(true);
					txtSkillLv.Text = GameUtil.TEXT("LV.") + skillFF[i].m_nCurrentLV;
					imgSkill.color = Color.white;

				}
			}
			// Equipment slot j is shown at node "itemSlot_(j+1)". An id with no item data shows
			// the blank sprite.
			for (int j = 0; j < frToBattle.m_charSlotHff.GetEquipSlots().Length; j++) {
				GameItemData ItmD = HeroDataBase.Item(frToBattle.m_charSlotHff.GetEquipSlot(j).ToString());
				if (ItmD != null) {
					base.transform.Find("DLG/hero_info/equipmentSlot/itemSlot_" + (j + 1)).GetComponent<SpriteRenderer>().sprite = ItmD.GetItemSprite();
				} else {
					base.transform.Find("DLG/hero_info/equipmentSlot/itemSlot_" + (j + 1)).GetComponent<SpriteRenderer>().sprite = m_spBlank;
				}
			}
			
		}
	}

	public void dlgReady() { }

	/// <summary>
	/// Runs the optional end callback before destroying this GameObject.
	/// </summary>
	public void EndDialog() {
		if (m_acOnEnd != null) m_acOnEnd();
		Destroy(gameObject);
	}

	/// <summary>
	/// Only plays the "dialogOut" animation; this method does not destroy the dialog.
	/// </summary>
	public void Close() {
		gameObject.GetComponent<Animator>().Play("dialogOut");
	}

	/// <summary>
	/// The two buttons are told apart by their GameObject name.
	/// </summary>
	void OnClickBt(GameObject go) {
		if (go.name.Equals("buttonYes"))
		{
			CallService.Use(this).RequestFriend(CBReqFriend, m_strPlayerID);
		}
		if (go.name.Equals("buttonNO"))
		{
			Close();
		}
	}

	/// <summary>
	/// The dialog closes only when status is "1", after the save data is applied; any other status
	/// leaves it open.
	/// </summary>
	void CBReqFriend(bool access, string result)
	{
		if (access)
		{
			LitJson.JsonReader reader = new LitJson.JsonReader(result);
			LitJson.JsonData objData = LitJson.JsonMapper.ToObject(reader);

			if (objData["status"].ToString() == "1")
			{
				LitJson.JsonData charData = objData["data"];
				GamePlay.data.UpdateGameSave(charData, true);

				Close();
			}
		}
		else
		{
			GameUtil.ShowMessageBox("ERROR", "Can not connect server.", null, "UI_9");
		}
	}
}
