/*
 * Runs the arena lobby screen once asset bundles are ready. Start clears the rival and friend
 * battle data, prepares the hidden team page, sets the music and the scene to return to, and asks
 * the server for the arena ranking. It also swaps the chat box for a fresh prefab instance and
 * loads the "arcane" bundle before wiring ten clickable objects to OnClick. GetRankDone fills the
 * top-three names, the player's rank and bonus, and may open a rank-change dialog or energy
 * display before starting the story. Update gates the offer dialog and story updates on the popup
 * fields being null.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using LitJson;

public class SceneArena : UnityEngine.MonoBehaviour
{
	/// <summary>
	/// Filled only in OnPrepareArcaneAssetFinish: indexes 0 to 6 are lobby buttons and 7 to 9 are
	/// the top-three name labels, all routed to OnClick.
	/// </summary>
	private HudInput[] m_bt;

	private CharacterListPageArena m_charListArena;

	/// <summary>
	/// Popup opened by OnClick; while it is non-null, clicks are ignored and the offer dialog is
	/// held back. Unity's overloaded == makes a destroyed object compare equal to null, so closing
	/// the box clears this guard without code here.
	/// </summary>
	private UnityEngine.GameObject m_ArenaBox;

	/// <summary>
	/// Rank-change dialog created by GetRankDone; story updates pause while it exists.
	/// </summary>
	private UnityEngine.GameObject m_ArenaRankShowBox;
	/// <summary>
	/// Energy display: either the rank-down dialog's item display or a standalone effect; story
	/// updates pause while it exists.
	/// </summary>
	private UnityEngine.GameObject m_gEnShow;

	private ChatBox m_cBox;

	private HudInput m_btChat;

	/// <summary>
	/// Rank from the last server reply, handed to the matching box; it stays 0 until GetRankDone
	/// has parsed a reply.
	/// </summary>
	private int m_nYourCurrentRank;

	private void Start()
	{
		// The scene does nothing until asset bundles are ready, and Update runs this again
		// once they are, so it never touches fields that Start has not set.
		if (ABLoader.IsReady() == false) {
			return;
		}

		StoryRuntime.Get().StopStory();

		GamePlay.m_jsRival = null;
		GamePlay.m_jsFriendUse = null;

		// Allocated here so the bundle callback started at the end of Start has an array to fill
		// when it finishes later.
		m_bt = new HudInput[10];
		m_charListArena = GameObject.Find("UI").transform.Find("CharacterListPageArena").GetComponent<CharacterListPageArena>();
		m_charListArena.m_bArena = true;
		m_charListArena.PrepareData();
		m_charListArena.gameObject.SetActive(false);

		SceneManage.PlayBGMusic("arenaMain", true);
		SceneBattle.s_strFromScene = "SceneArena";
		// The reply arrives asynchronously in GetRankDone, so nothing below can rely on rank data
		// yet.
		CallService.Use(this).ArenaRank(new Action<Boolean, String>(this.GetRankDone));

		UIBattleMoney.ResetGoldGet();
		SceneManage.m_bMainSceneInit = true;

		// 혹시모를 기존 채팅창 오브젝트 삭제..
		{
			GameObject chatInst = transform.Find("ChatBox").gameObject;
			// The camera is read from the old instance before it is destroyed, so the new one
			// renders on the same camera.
			Camera camera = chatInst.GetComponent<Canvas>().worldCamera;

			// 현재 장면 UI에 추가
			// 프리팹 인스턴스 생성
			GameObject newChatInst = (GameObject)Instantiate(Resources.Load("UI/chat/ChatBox"));
			newChatInst.GetComponent<Canvas>().worldCamera = camera;
			newChatInst.transform.parent = this.transform; // (현재 장면 UI에 추가)
			newChatInst.name = "ChatBox";
			newChatInst.SetActive(false);

			GameObject.Destroy(chatInst);
		}

		m_btChat = transform.Find("PlayerConsole/bt_chat").GetComponent<HudInput>();
		m_btChat.SetMouseUpCallback((GameObject g) => {
			// The lookup happens at click time, so it finds the replacement instance rather than
			// the destroyed one.
			m_cBox = transform.Find("ChatBox").GetComponent<ChatBox>();
			m_cBox.gameObject.SetActive(true);
		});

		this.StartCoroutine(ABLoader.PrepareAssetBundleFromFileCompress("arcane", this.OnPrepareArcaneAssetFinish));
	}


	private void Update()
	{
		if (ABLoader.IsReady() == false) {
			return;
		}
		// If Start returned early because bundles were not ready, this is still null, so setup
		// completes on the first ready frame.
		if (m_charListArena == null) {
			Start();
			return;
		}
		
		// The offer dialog is shown only when no rank popup, window or energy display
		// is open and no server call is loading.
		if (m_charListArena.IsShow() == false && m_ArenaBox == null && 
			m_ArenaRankShowBox == null && m_gEnShow == null && 
			CallService.Use().IsLoading() == false) {

			SceneManage.ShowOfferDialog();
		}

		// 다른 팝업 표시 있으면 안하는거.
		if (m_ArenaRankShowBox == null && m_gEnShow == null) {
			StoryRuntime.Get().Update();
		}
	}


  public void OnClick(GameObject go)
	{
		if (m_ArenaBox != null || m_charListArena.IsShow() == true) {
			return;
		}

		if (go.name.Equals("bt_battle"))
		{
			// With no hero in the arena team, a message box offers to open the team page instead
			// of matching.
			if (GamePlay.numHeroInArena > 0) {
				m_ArenaBox = (GameObject)Instantiate(Resources.Load("UI/arena/ArenaMatchingBox"));
				// Each box is shifted one unit along -z after being instantiated.
				m_ArenaBox.transform.Translate(new Vector3(0f, 0f, -1f));
				m_ArenaBox.GetComponent<ArenaMatchingBox>().m_nYourCurrentRank = m_nYourCurrentRank;

				m_btChat.gameObject.SetActive(false);

				// Closing the matching box brings the chat button back, which was hidden just
				// above.
				Action cbClose = () => {
					m_btChat.gameObject.SetActive(true);
				};

				m_ArenaBox.GetComponent<ArenaMatchingBox>().SetCloseCB(cbClose);
			}
			else {
				GameUtil.ShowMessageBoxCANCEL(GameUtil.TEXT("alert_no_hero_inarenateam_header"), GameUtil.TEXT("alert_no_hero_inarenateam_desc"), () => {
					m_charListArena.Show();

				}, null);
			}
		}

		if (go.name.Equals("bt_team"))
		{
			m_btChat.gameObject.SetActive(false);

			m_charListArena.PrepareData();
			m_charListArena.Show();
			// The close callback ignores both arguments and only restores the chat button.
			m_charListArena.m_acOnClose = (bool b, int[] m) => {
				m_btChat.gameObject.SetActive(true);
			};
		}

		if (go.name.Equals("bt_reward"))
		{
			m_btChat.gameObject.SetActive(false);
			m_ArenaBox = (GameObject)Instantiate(Resources.Load("UI/arena/ArenaRewardBox"));
			m_ArenaBox.transform.Translate(new Vector3(0f, 0f, -1f));

			m_ArenaBox.GetComponent<ArenaRewardBox>().SetCloseCB(() => {
				m_btChat.gameObject.SetActive(true);
			});
		}

		if (go.name.Equals("bt_rank"))
		{
			m_btChat.gameObject.SetActive(false);
			m_ArenaBox = (GameObject)Instantiate(Resources.Load("UI/arena/ArenaRankBox"));
			m_ArenaBox.transform.Translate(new Vector3(0f, 0f, -1f));

			m_ArenaBox.GetComponent<ArenaRankBox>().SetCloseCB(() => {
				m_btChat.gameObject.SetActive(true);
			});
		}

		if (go.name.Equals("bt_shop"))
		{
			m_btChat.gameObject.SetActive(false);
			m_ArenaBox = (GameObject)Instantiate(Resources.Load("UI/arena/ArenaShopBox"));
			m_ArenaBox.transform.Translate(new Vector3(0f, 0f, -1f));

			m_ArenaBox.GetComponent<ArenaShopBox>().SetCloseCB(() => {
				m_btChat.gameObject.SetActive(true);
			});
		}
			
		if (go.name.Equals("bt_hall_of_fame"))
		{
			m_btChat.gameObject.SetActive(false);
			m_ArenaBox = (GameObject)Instantiate(Resources.Load("UI/arena/ArenaHallOfFrameBox"));
			m_ArenaBox.transform.Translate(new Vector3(0f, 0f, -1f));

			m_ArenaBox.GetComponent<ArenaHallOfFameBox>().SetCloseCB(() => {
				m_btChat.gameObject.SetActive(true);
			});
		}

		// The back button opens no box and switches to ScenePrepareS with a fade.
		if(go.name.Equals("bt_arena_back")) {
			SceneManage.SetNextSceneNameFade("ScenePrepareS", false);
		}
	}


	private void GetRankDone(bool bAccess, String result)
	{
		// 결과는 스토리 발동후에 보여준다...
		// 일단 서버에서 갔다금ㅡㅁ...
		if (bAccess) {
			JsonReader reader = new JsonReader(result);
			JsonData rt = JsonMapper.ToObject(reader);

			// Only status "1" is handled; any other status leaves the screen unchanged and shows
			// no message.
			string state = rt["status"].ToString();
			if (state == "1") {
				JsonData js = rt["data"];

				// The token is kept both in memory and in PlayerPrefs.
				GamePlay.data.Player.StrToken = js["token"].ToString();
				PlayerPrefs.SetString("Token", js["token"].ToString());
				
				JsonData jsRank = js["arena_rank"];
				JsonData jsWeekly = jsRank["weekly_rank"];
				
				string rankPosition = jsRank["your_rank"]["rank"].ToString();
				int nAlias = Int32.Parse(js["new_alias"].ToString());
				string pos_status = jsRank["your_rank"]["position_status"].ToString();
				
				// 닉네임을 자동으로 부여받았을 경우(alias = 1) 상대방에게 대결 신청을 받을 수 있게 하기 위해 소켓 서버에 접속하여 대기한다 
				// 순위가 20위 내에 있는 경우에도 소켓 서버에 접속하여 대기한다 
				int nRanking = Int32.Parse(rankPosition);
				// Example: rank 15 with status "up" connects regardless of alias, while rank 30
				// "up" connects only if nAlias is above 0; both branches send the same arguments.
				if (pos_status.Equals("up") && nRanking < 21) {
					socketmanager.Obj.say_arena("" + nAlias, rankPosition, "");
				}
				else if (nAlias > 0) {
					socketmanager.Obj.say_arena("" + nAlias, rankPosition, "");
				}
				
				// 랭킹 1,2,3 위 정보 표시
				string strNONE = "NONE";
				// Example: if weekly_rank holds two entries, rank_name_1 and rank_name_2 get names
				// and rank_name_3 shows "NONE".
				for (int i=0; i<3; i++) {
					string topPlayerName = strNONE;
					int nth = i + 1;
					
					if (jsWeekly != null) {
						if (i < jsWeekly.Count) {
							JsonData jsWeekNum = jsWeekly[i];
							topPlayerName = jsWeekNum["display_name"].ToString();
						}
					}
					
					// 이미지도 있지만 일단 표시가 안됨..
					GameObject.Find("rank_name_" + nth).GetComponent<TextMesh>().text = topPlayerName;
				}
				
				// 내 랭킹 정보
				GameObject.Find("player_rank_info").GetComponent<PlayerRankInfo>().UpdateYourRank(jsRank["your_rank"]);
				
				// 현재 랭킹 순위 최신화..
				m_nYourCurrentRank = Int32.Parse(jsRank["your_rank"]["rank"].ToString());
				
				// bonus
				int nBonus = Int32.Parse(jsRank["your_rank"]["arn_bonus"].ToString());
				GameObject.Find("arena_bonus").GetComponent<ArenaBonus>().SetData(nBonus);
				

				// 랭킹 관련 표시
				if (pos_status.Equals("up")) {
					m_ArenaRankShowBox = (GameObject)Instantiate(Resources.Load("UI/arena/RankShowDLG_rankUP"));
					m_ArenaRankShowBox.GetComponent<RankShowDialog>().SetData(jsRank["your_rank"]);
				}
				else if (pos_status.Equals("down")) {
					m_ArenaRankShowBox = (GameObject)Instantiate(Resources.Load("UI/arena/RankShowDLG_rankDOWN"));
					m_ArenaRankShowBox.GetComponent<RankShowDialog>().SetData(jsRank["your_rank"]);

					m_gEnShow = m_ArenaRankShowBox.GetComponent<RankShowDialog>().m_ItemShow;
				}
				else {
					// 아템 표시..
					// 일단 최초 진입 시에만 하기로..
					if (GamePlay.data.m_nNumEnBonusFromArena > 0) {
						m_gEnShow = (GameObject)Instantiate(Resources.Load("UI/itemPlay/itemDisplayEffect"), new Vector3(0f, 0f, -6f), Quaternion.identity);
						CraftItemDisplay display = m_gEnShow.GetComponent<CraftItemDisplay>();
						display.SetItemData("player_en", "", GamePlay.data.m_nNumEnBonusFromArena);
						// Zeroed after display so the energy bonus effect appears only once.
						GamePlay.data.m_nNumEnBonusFromArena = 0;
					}
				}

				// The story starts after any popup has been created, so Update will not advance it
				// until those popups are gone.
				StoryRuntime.Get().RunStory();
			}
		}
		else {
			// A failed request shows the raw result text in an error box.
			GameUtil.ShowMessageBox("ERROR", "access to serv. fail " + result, null);
		}
	}


	private void OnPrepareArcaneAssetFinish()
	{
		m_bt[0] = GameObject.Find("Button/bt_battle").GetComponent<HudInput>();
		m_bt[1] = GameObject.Find("Button/bt_shop").GetComponent<HudInput>();
		m_bt[2] = GameObject.Find("Button/bt_rank").GetComponent<HudInput>();
		m_bt[3] = GameObject.Find("Button/bt_reward").GetComponent<HudInput>();
		m_bt[4] = GameObject.Find("Button/bt_team").GetComponent<HudInput>();
		m_bt[5] = GameObject.Find("Button/bt_arena_back").GetComponent<HudInput>();
		m_bt[6] = GameObject.Find("Button/bt_hall_of_fame").GetComponent<HudInput>();
		// The three rank labels also call OnClick, but their names match no branch there, so
		// clicking them has no effect.
		m_bt[7] = GameObject.Find("rank_name_1").GetComponent<HudInput>();
		m_bt[8] = GameObject.Find("rank_name_2").GetComponent<HudInput>();
		m_bt[9] = GameObject.Find("rank_name_3").GetComponent<HudInput>();
		
		for (int i = 0; i < m_bt.Length; i++) {
			m_bt[i].SetMouseUpCallback(this.OnClick);
		}
	}
}
