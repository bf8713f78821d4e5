using System;
using LitJson;
using UnityEngine;

public partial class SceneArena : MonoBehaviour
{
	private void Start()
	{
		// When the asset loader isn't ready, nothing below is set up, and Update and the button
		// wiring are skipped the same way, so the scene stays idle.
		if (!ABLoader.IsReady())
		{
			return;
		}
		// On entry, any running story is stopped and the stored rival and friend selections are
		// cleared before rank data arrives.
		StoryRuntime.Get().StopStory();
		GamePlay.m_jsRival = null;
		GamePlay.m_jsFriendUse = null;
		// The array has ten slots, matching indexes 0 to 9 filled in OnPrepareArcaneAssetFinish,
		// so it must exist before that callback runs.
		this.m_bt = new HudInput[10];
		this.m_charListArena = GameObject.Find("UI").transform.Find("CharacterListPageArena").GetComponent<CharacterListPage>();
		this.m_charListArena.PrepareData();
		// The team list is prepared up front but kept hidden until the team button or the no-hero
		// prompt shows it.
		this.m_charListArena.gameObject.SetActive(false);
		SceneManage.PlayBGMusic("arenaMain", true, 0f);
		SceneBattle.s_strFromScene = "SceneArena";
		// The rank request is asynchronous; GetRankDone fills the leaderboard, bonus and rank
		// dialogs when the reply comes back.
		CallService.Use(this).ArenaRank(new Action<bool, string>(this.GetRankDone));
		UIBattleMoney.ResetGoldGet();
		SceneManage.m_bMainSceneInit = true;
		// The ChatBox placed in the scene is swapped for a fresh instance from Resources that
		// reuses the old Canvas camera.
		GameObject gameObject = base.transform.Find("ChatBox").gameObject;
		Camera worldCamera = gameObject.GetComponent<Canvas>().worldCamera;
		GameObject gameObject2 = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("UI/chat/ChatBox"));
		gameObject2.GetComponent<Canvas>().worldCamera = worldCamera;
		gameObject2.transform.parent = base.transform;
		// The name must stay "ChatBox" because the chat button callback finds the box by that path
		// under this transform.
		gameObject2.name = "ChatBox";
		gameObject2.SetActive(false);
		UnityEngine.Object.Destroy(gameObject);
		this.m_btChat = base.transform.Find("PlayerConsole/bt_chat").GetComponent<HudInput>();
		this.m_btChat.SetMouseUpCallback(delegate(GameObject g)
		{
			this.m_cBox = base.transform.Find("ChatBox").GetComponent<ChatBox>();
			this.m_cBox.gameObject.SetActive(true);
		});
		// Buttons get their click handler only once the arcane bundle is prepared, so they don't
		// respond before that.
		base.StartCoroutine(ABLoader.PrepareAssetBundleFromFileCompress("arcane", new Action(this.OnPrepareArcaneAssetFinish), null));
	}

	private void Update()
	{
		if (!ABLoader.IsReady())
		{
			return;
		}
		// The offer dialog is requested every frame while no box, team list or energy display is
		// open, no rank dialog exists, and no service call is loading.
		if (!this.m_charListArena.IsShow() && this.m_ArenaBox == null && this.m_ArenaRankShowBox == null && this.m_gEnShow == null && !CallService.Use(null).IsLoading())
		{
			SceneManage.ShowOfferDialog();
		}
		// Story updates pause while a rank-change dialog or energy display exists, so story steps
		// don't run over them.
		if (this.m_ArenaRankShowBox == null && this.m_gEnShow == null)
		{
			StoryRuntime.Get().Update();
		}
	}

	public void OnClick(GameObject go)
	{
		// Unity's overloaded == makes a destroyed box compare equal to null, so clicks are ignored
		// until the open box is destroyed or the team list is hidden.
		if (this.m_ArenaBox != null || this.m_charListArena.IsShow())
		{
			return;
		}
		if (go.name.Equals("bt_battle"))
		{
			// With no hero in the arena team, the player is prompted and, on confirm, sent to the
			// team list instead of matching.
			if (GamePlay.numHeroInArena > 0)
			{
				this.m_ArenaBox = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("UI/arena/ArenaMatchingBox"));
				// Each box is moved one unit along negative z after instantiation.
				this.m_ArenaBox.transform.Translate(new Vector3(0f, 0f, -1f));
				this.m_ArenaBox.GetComponent<ArenaMatchingBox>().m_nYourCurrentRank = this.m_nYourCurrentRank;
				this.m_btChat.gameObject.SetActive(false);
				this.m_ArenaBox.GetComponent<ArenaMatchingBox>().SetCloseCB(delegate
				{
					this.m_btChat.gameObject.SetActive(true);
				});
			}
			else
			{
				GameUtil.ShowMessageBoxCANCEL(GameUtil.TEXT("alert_no_hero_inarenateam_header"), GameUtil.TEXT("alert_no_hero_inarenateam_desc"), delegate
				{
					this.m_charListArena.Show();
				}, null, "UI_12");
			}
		}
		else if (go.name.Equals("bt_team"))
		{
			this.m_btChat.gameObject.SetActive(false);
			this.m_charListArena.Show();
			// Replacing the close callback here restores the chat button when the team list
			// closes.
			this.m_charListArena.m_acOnClose = delegate(bool b, int[] m)
			{
				this.m_btChat.gameObject.SetActive(true);
			};
		}
		else if (go.name.Equals("bt_reward"))
		{
			this.m_btChat.gameObject.SetActive(false);
			this.m_ArenaBox = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("UI/arena/ArenaRewardBox"));
			this.m_ArenaBox.transform.Translate(new Vector3(0f, 0f, -1f));
			this.m_ArenaBox.GetComponent<ArenaRewardBox>().SetCloseCB(delegate
			{
				this.m_btChat.gameObject.SetActive(true);
			});
		}
		else if (go.name.Equals("bt_rank"))
		{
			this.m_btChat.gameObject.SetActive(false);
			this.m_ArenaBox = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("UI/arena/ArenaRankBox"));
			this.m_ArenaBox.transform.Translate(new Vector3(0f, 0f, -1f));
			this.m_ArenaBox.GetComponent<ArenaRankBox>().SetCloseCB(delegate
			{
				this.m_btChat.gameObject.SetActive(true);
			});
		}
		else if (go.name.Equals("bt_shop"))
		{
			this.m_btChat.gameObject.SetActive(false);
			this.m_ArenaBox = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("UI/arena/ArenaShopBox"));
			this.m_ArenaBox.transform.Translate(new Vector3(0f, 0f, -1f));
			this.m_ArenaBox.GetComponent<ArenaShopBox>().SetCloseCB(delegate
			{
				this.m_btChat.gameObject.SetActive(true);
			});
		}
		else if (go.name.Equals("bt_hall_of_fame"))
		{
			this.m_btChat.gameObject.SetActive(true);
			this.m_ArenaBox = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("UI/arena/ArenaHallOfFrameBox"));
			this.m_ArenaBox.transform.Translate(new Vector3(0f, 0f, -1f));
		}
		else if (go.name.Equals("bt_arena_back"))
		{
			SceneManage.SetNextSceneNameFade("ScenePrepareS", false, false);
		}
	}

	/// <summary>
	/// Parses the rank reply and, when status is "1", updates the stored token, leaderboard names,
	/// bonus, and current rank, then picks at most one rank-change or energy popup before starting
	/// the story.
	/// </summary>
	private void GetRankDone(bool bAccess, string result)
	{
		if (bAccess)
		{
			JsonReader reader = new JsonReader(result);
			JsonData jsonData = JsonMapper.ToObject(reader);
			if (jsonData["status"].ToString().Equals("1"))
			{
				JsonData jsonData2 = jsonData["data"];
				GamePlay.data.Player.StrToken = jsonData2["token"].ToString();
				// The token is kept both in player data and in PlayerPrefs under "Token".
				PlayerPrefs.SetString("Token", jsonData2["token"].ToString());

				JsonData jsonData3 = jsonData2["arena_rank"];
				JsonData jsonData4 = jsonData3["legen_rank"];

				int num = int.Parse(jsonData2["new_alias"].ToString());
				// A positive alias number triggers an arena chat message joining feed, avatar id,
				// level and that number with commas.
				if (num > 0)
				{
					string message = UserDetails.get().Feed + "," + GamePlay.data.Player.AVATARID + "," + GamePlay.data.Player.LEVEL + "," + num;
					socketmanager.Obj.say_arena(string.Empty + num, message, string.Empty);
				}
				// Always three slots: with two legend entries, rank_name_1 and rank_name_2 get
				// names and rank_name_3 shows "NONE".
				for (int i = 0; i < 3; i++)
				{
					string text = "NONE";
					int num2 = i + 1;
					if (i < jsonData4.Count)
					{
						JsonData jsonData5 = jsonData4[i];
						text = jsonData5["display_name"].ToString();
					}
					GameObject.Find("rank_name_" + num2).GetComponent<TextMesh>().text = text;
				}
				GameObject.Find("player_rank_info").GetComponent<PlayerRankInfo>().UpdateYourRank(jsonData3["your_rank"]);
				// This rank is later passed to the matching box when the battle button opens it.
				this.m_nYourCurrentRank = int.Parse(jsonData3["your_rank"]["rank"].ToString());
				string text2 = jsonData3["your_rank"]["position_status"].ToString();
				int num3 = int.Parse(jsonData3["your_rank"]["arn_bonus"].ToString());
				GameObject.Find("arena_bonus").GetComponent<ArenaBonus>().SetData(num3);
				if (text2.Equals("up"))
				{
					this.m_ArenaRankShowBox = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("UI/arena/RankShowDLG_rankUP"));
					this.m_ArenaRankShowBox.GetComponent<RankShowDialog>().SetData(jsonData3["your_rank"]);
				}
				else if (text2.Equals("down"))
				{
					this.m_ArenaRankShowBox = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("UI/arena/RankShowDLG_rankDOWN"));
					this.m_ArenaRankShowBox.GetComponent<RankShowDialog>().SetData(jsonData3["your_rank"]);
					// For a drop, the dialog's item display is kept as the energy display, so
					// Update keeps the offer dialog and story paused while it exists.
					this.m_gEnShow = this.m_ArenaRankShowBox.GetComponent<RankShowDialog>().m_ItemShow;
				}
				else if (GamePlay.data.m_nNumEnBonusFromArena > 0)
				{
					this.m_gEnShow = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("UI/itemPlay/itemDisplayEffect"), new Vector3(0f, 0f, -6f), Quaternion.identity);
					CraftItemDisplay component = this.m_gEnShow.GetComponent<CraftItemDisplay>();
					component.SetItemData("player_en", string.Empty, GamePlay.data.m_nNumEnBonusFromArena);
					GamePlay.data.m_nNumEnBonusFromArena = 0;
				}
				StoryRuntime.Get().RunStory();
			}
		}
		else
		{
			// On a failed call the raw result text is appended to the error message.
			GameUtil.ShowMessageBox("ERROR", "access to serv. fail " + result, null, "UI_12");
		}
	}

	private void OnPrepareArcaneAssetFinish()
	{
		// Indexes 7 to 9 are the leaderboard name objects; their names match no branch in OnClick,
		// so clicking them falls through every case.
		this.m_bt[0] = GameObject.Find("Button/bt_battle").GetComponent<HudInput>();
		this.m_bt[1] = GameObject.Find("Button/bt_shop").GetComponent<HudInput>();
		this.m_bt[2] = GameObject.Find("Button/bt_rank").GetComponent<HudInput>();
		this.m_bt[3] = GameObject.Find("Button/bt_reward").GetComponent<HudInput>();
		this.m_bt[4] = GameObject.Find("Button/bt_team").GetComponent<HudInput>();
		this.m_bt[5] = GameObject.Find("Button/bt_arena_back").GetComponent<HudInput>();
		this.m_bt[6] = GameObject.Find("Button/bt_hall_of_fame").GetComponent<HudInput>();
		this.m_bt[7] = GameObject.Find("rank_name_1").GetComponent<HudInput>();
		this.m_bt[8] = GameObject.Find("rank_name_2").GetComponent<HudInput>();
		this.m_bt[9] = GameObject.Find("rank_name_3").GetComponent<HudInput>();
		for (int i = 0; i < this.m_bt.Length; i++)
		{
			this.m_bt[i].SetMouseUpCallback(new Action<GameObject>(this.OnClick));
		}
	}
}
