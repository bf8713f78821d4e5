/*
 * Popup after a battle that offers to send a friend request to another player. InitData fills in
 * the avatar and stores the player id; when the player has a hero it also fills the name, levels,
 * hero icons, stars, skills and equipment. Yes sends RequestFriend with the stored id, and No or a
 * successful reply plays the "dialogOut" animation. EndDialog runs the optional m_acOnEnd callback
 * and then destroys the dialog.
 */
using UnityEngine;
using LitJson;

public class InviteFriendAfterBattle : MonoBehaviour {

	TextMesh textName;
	TypogenicText textLevel;
	TypogenicText textHeroLevel ;
	SpriteRenderer m_sprHero;
	SpriteRenderer m_sprElem;
	StarShow m_starShow;

	/// <summary>
	/// Sprite of the first equipment slot taken at the first InitData, reused for empty equipment
	/// slots.
	/// </summary>
	Sprite m_spBlank;

	JsonData m_jsData;
	string m_strPlayerID;

	internal System.Action m_acOnEnd = null;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void InitData(FriendToBattleData frToBattle) {
		// Child lookups happen once, with textName doubling as the flag that they are done.
		if (textName == null) {
			textName = base.transform.Find("DLG/player_info/text_name").GetComponent<TextMesh>();
			textLevel = base.transform.Find("DLG/player_info/text_level").GetComponent<TypogenicText>();
			textHeroLevel = base.transform.Find("DLG/hero_info/text_level").GetComponent<TypogenicText>();
			m_sprHero = base.transform.Find("DLG/hero_info/icon").GetComponent<SpriteRenderer>();
			m_sprElem = base.transform.Find("DLG/hero_info/element").GetComponent<SpriteRenderer>();
			m_starShow = base.transform.Find("DLG/hero_info/star").GetComponent<StarShow>();

			m_spBlank = base.transform.Find("DLG/hero_info/equipmentSlot/itemSlot_1").GetComponent<SpriteRenderer>().sprite;
		}

		base.transform.Find("DLG/button/buttonYes").GetComponent<HudInput>().SetMouseUpCallback(OnClickBt);
		base.transform.Find("DLG/button/buttonNO").GetComponent<HudInput>().SetMouseUpCallback(OnClickBt);

		UserAvatar ua = base.transform.Find("DLG/player_info/icon").GetComponent<UserAvatar>();
		ua.strUrl = frToBattle.m_strFbid;
		ua.ShowPic();
		m_strPlayerID = frToBattle.m_strPlayerId;

		// Without a hero only the avatar and player id are set.
		if (!frToBattle.IsHaveHero) {
			m_jsData = null;
		} else {
			m_starShow.ShowStar(frToBattle.m_charSlotHff.Star);
			textName.text = frToBattle.m_strDisplayName;
			textLevel.Text = GameUtil.TEXT("Level") + " " + frToBattle.m_PlayerLV;

			textHeroLevel.Text = GameUtil.TEXT("Level") + " " + frToBattle.m_charSlotHff.m_nLevel;

			m_sprHero.sprite = frToBattle.m_charSlotHff.CharData.GetCharIcon();
			m_sprElem.sprite = frToBattle.m_charSlotHff.CharData.GetElementIcon();

			GameSkill[] skill = frToBattle.m_charSlotHff.Skill;

			// Skill index 0 is not shown; skill i goes to node Skill_i using sprite index i - 1,
			// so skill[1] fills Skill_1 with GetSprite(0).
			for (int i = 1; i < skill.Length; i++) {
				SpriteRenderer sprSkl = base.transform.Find("DLG/hero_info/iconSkill/Skill_" + i).GetComponent<SpriteRenderer>();
				TypogenicText txtLv = base.transform.Find("DLG/hero_info/iconSkill/Skill_" + i + "/TextSkillLv").GetComponent<TypogenicText>();
				sprSkl.sprite = skill[i].GetSprite(i - 1);

				// Skills below level 1 are faded to 30% alpha with their level text hidden.
				if (skill[i].m_nCurrentLV < 1) {
					txtLv.gameObject.SetActive(false);
					sprSkl.color = new Color(1, 1, 1, 0.3f);
				} else {
					txtLv.gameObject.SetActive(true);
					txtLv.Text = GameUtil.TEXT("LV.") + skill[i].m_nCurrentLV;
					sprSkl.color = Color.white;
				}
			}

			// Slot nodes are 1-based, so equip slot 0 fills itemSlot_1; an id with no item data
			// shows the blank sprite.
			for (int i = 0; i < frToBattle.m_charSlotHff.GetEquipSlots().Length; i++) {
				GameItemData gi = HeroDataBase.Item(frToBattle.m_charSlotHff.GetEquipSlot(i).ToString());
				if (gi != null) {
					base.transform.Find("DLG/hero_info/equipmentSlot/itemSlot_" + (i + 1)).GetComponent<SpriteRenderer>().sprite = gi.GetItemSprite();
				} else {
					base.transform.Find("DLG/hero_info/equipmentSlot/itemSlot_" + (i + 1)).GetComponent<SpriteRenderer>().sprite = m_spBlank;
				}
			}
		}


	}

	public void dlgReady() {
	}

	public void EndDialog() {
		if (m_acOnEnd != null) {
			m_acOnEnd();
		}
		Destroy(gameObject);
	}

	/// <summary>
	/// Only starts the exit animation; callback and destruction happen in EndDialog.
	/// </summary>
	public void Close() {

		GetComponent<Animator>().Play("dialogOut");
	}

	/// <summary>
	/// Buttons are told apart by GameObject name.
	/// </summary>
	void OnClickBt(GameObject go) {
		if (go.name.Equals("buttonYes")) {
			CallService.Use(this).RequestFriend(CBReqFriend, m_strPlayerID);
		}
		if (go.name.Equals("buttonNO")) {
			Close();
		}
	}

	#region Process

	/// <summary>
	/// Closes only when the server returns status "1"; another status leaves the dialog open.
	/// </summary>
	void CBReqFriend(bool access, string result) {
		if (access) {
			LitJson.JsonReader reader = new LitJson.JsonReader(result);
			LitJson.JsonData jsData = LitJson.JsonMapper.ToObject(reader);
			if (jsData["status"].ToString() == "1") {
				LitJson.JsonData items = jsData["data"];
				GamePlay.data.UpdateGameSave(items, true);
				Close();
			}
		} else {
			GameUtil.ShowMessageBox("ERROR", "Can not connect server.", null, "UI_9");
		}
	}

	#endregion
}	
