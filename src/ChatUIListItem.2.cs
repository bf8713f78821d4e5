/*
 * Renders one chat row. UpdateMsg turns a socket message into rich text: it picks a localized
 * template by the message's action and fills its placeholders with hero, item, stage or arena
 * names from HeroDataBase. It also records a feed type number, which Click passes with the message
 * to m_acOnClick; ChatUIListView sets that callback to open its feed dialog. Speaker prefixes come
 * from GetTalkerName, which colours the local player's own name differently.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public partial class ChatUIListItem : GameUIListItem
{
	public ChatUIListItem()
	{
		// -1 means no feed detail: Click ignores detail clicks until UpdateMsg sets a type of 0 or
		// more.
		this.m_nFeedType = -1;
		this.m_bClickable = true;
	}

	private void Start()
	{
		// Handlers are attached only if ABLoader is ready and the row is clickable when Start
		// runs; otherwise this row never reacts to clicks.
		bool flag = !ABLoader.IsReady();
		if (!flag)
		{
			bool bClickable = this.m_bClickable;
			if (bClickable)
			{
				UiClick component = base.transform.Find("detail").GetComponent<UiClick>();
				UiClick component2 = base.transform.Find("name").GetComponent<UiClick>();
				component.m_acClick = new Action<GameObject>(this.Click);
				component2.m_acClick = new Action<GameObject>(this.Click);
			}
		}
	}

	private void Update()
	{
	}

	public void SetTextBuffer(Dictionary<int, string> dicTextBuffer)
	{
		this.m_dicTextBuffer = dicTextBuffer;
	}

	public void UpdateMsg(Smsg msg)
	{
		string str = string.Empty;
		string format = string.Empty;
		bool flag = this.m_text == null;
		if (flag)
		{
			this.m_text = base.transform.Find("TextTalk").GetComponent<Text>();
		}
		// The body starts as the raw text with type 0. An unknown action keeps it that way, with
		// no speaker prefix. Placeholders are filled with string Replace, not string.Format.
		format = msg.text;
		this.m_nFeedType = 0;
		// With no logged-in user (UserDetails.get() is null) the action is ignored and only a
		// prefix based on room type is added.
		bool flag2 = UserDetails.@get() != null;
		if (flag2)
		{
			string str2 = string.Empty;
			bool flag3 = msg.content.verb.action == "joinroom";
			if (flag3)
			{
				// A join notice is wrapped in green brackets and has no speaker prefix.
				format = "<color=\"#baff34\">[" + format + "]</color>";
			}
			else
			{
				bool flag4 = msg.content.verb.action == "Summon";
				if (flag4)
				{
					this.m_nFeedType = 1;
					this.m_msg = msg;
					// info2 holds a number appended to "he" to form the hero key, e.g. "12" gives
					// "he12"; int.Parse throws on non-numeric text.
					int index = int.Parse(msg.content.verb.info2);
					GameCharacterData gameCharacterData = HeroDataBase.CharData("he" + index);
					str2 = gameCharacterData.Title;
					// info1 picks the template variant ("from10", "from1" or the generic one); %s
					// takes the hero title and %d its star count.
					bool flag5 = msg.content.verb.info1 == "from10";
					if (flag5)
					{
						format = GameUtil.TEXT("feed_summon10").Replace("%s", str2);
					}
					else
					{
						bool flag6 = msg.content.verb.info1 == "from1";
						if (flag6)
						{
							format = GameUtil.TEXT("feed_summon1").Replace("%s", str2);
						}
						else
						{
							format = GameUtil.TEXT("feed_summon").Replace("%s", str2);
						}
					}
					format = format.Replace("%d", string.Empty + gameCharacterData.Stars);
					str = this.GetTalkerName(msg);
				}
				else
				{
					bool flag7 = msg.content.verb.action == "limit_break";
					if (flag7)
					{
						this.m_nFeedType = 1;
						this.m_msg = msg;
						int index2 = int.Parse(msg.content.verb.info2);
						str2 = HeroDataBase.CharData("he" + index2).Title;
						format = GameUtil.TEXT("feed_limit_break").Replace("%s", str2);
						// Here %d takes info1 with a plus sign, e.g. "5" becomes "+5".
						format = format.Replace("%d", "+" + msg.content.verb.info1);
						str = this.GetTalkerName(msg);
					}
					else
					{
						bool flag8 = msg.content.verb.action == "skill_levelup";
						if (flag8)
						{
							this.m_nFeedType = 1;
							this.m_msg = msg;
							int index3 = int.Parse(msg.content.verb.info2);
							str2 = HeroDataBase.CharData("he" + index3).Title;
							format = GameUtil.TEXT("feed_hero_skill_lvmax").Replace("%s", str2);
							format = format.Replace("%d", string.Empty + msg.content.verb.info1);
							str = this.GetTalkerName(msg);
						}
						else
						{
							bool flag9 = msg.content.verb.action == "herolevelup";
							if (flag9)
							{
								this.m_nFeedType = 1;
								this.m_msg = msg;
								int index4 = int.Parse(msg.content.verb.info2);
								str2 = HeroDataBase.CharData("he" + index4).Title;
								format = GameUtil.TEXT("feed_hero_lvmax").Replace("%s", str2);
								format = format.Replace("%d", string.Empty + msg.content.verb.info1);
								str = this.GetTalkerName(msg);
							}
							else
							{
								bool flag10 = msg.content.verb.action == "evolution";
								if (flag10)
								{
									this.m_nFeedType = 1;
									this.m_msg = msg;
									// Evolution uses info2 directly as the hero key, without the
									// "he" prefix. %d1 takes info1 and %d2 the hero's star count.
									GameCharacterData gameCharacterData2 = HeroDataBase.CharData(msg.content.verb.info2);
									str2 = gameCharacterData2.Title;
									format = GameUtil.TEXT("feed_hero_evolution").Replace("%s", str2);
									format = format.Replace("%d1", msg.content.verb.info1);
									format = format.Replace("%d2", string.Empty + gameCharacterData2.Stars);
									str = this.GetTalkerName(msg);
								}
								else
								{
									bool flag11 = msg.content.verb.action == "level up";
									if (flag11)
									{
										this.m_nFeedType = 3;
										this.m_msg = msg;
										// A player level-up has type 3 and puts info1 into %d.
										format = GameUtil.TEXT("feed_player_lvup_each_5");
										format = format.Replace("%d", string.Empty + msg.content.verb.info1);
										str = this.GetTalkerName(msg);
									}
									else
									{
										bool flag12 = msg.content.verb.action == "equipment";
										if (flag12)
										{
											this.m_nFeedType = 2;
											this.m_msg = msg;
											// info1 is the item key. info2 is a source letter (c,
											// d, t, b, i) mapped to localized source text; any
											// other value is shown as it is.
											GameItemData gameItemData = HeroDataBase.Item(msg.content.verb.info1);
											string text = msg.content.verb.info2;
											bool flag13 = msg.content.verb.info2 == "c";
											if (flag13)
											{
												text = GameUtil.TEXT("feed_itm_from_craft");
											}
											else
											{
												bool flag14 = msg.content.verb.info2 == "d";
												if (flag14)
												{
													text = GameUtil.TEXT("feed_itm_from_drop");
												}
												else
												{
													bool flag15 = msg.content.verb.info2 == "t";
													if (flag15)
													{
														text = GameUtil.TEXT("feed_itm_from_treasure");
													}
													else
													{
														bool flag16 = msg.content.verb.info2 == "b";
														if (flag16)
														{
															text = GameUtil.TEXT("feed_itm_from_bkt");
														}
														else
														{
															bool flag17 = msg.content.verb.info2 == "i";
															if (flag17)
															{
																text = GameUtil.TEXT("feed_itm_from_iapp");
															}
														}
													}
												}
											}
											format = GameUtil.TEXT("feed_get_equipment");
											// %d1 takes the item's stars, %d2 its title and %d3
											// the source text.
											format = format.Replace("%d1", string.Empty + gameItemData.Star());
											format = format.Replace("%d2", gameItemData.Title);
											format = format.Replace("%d3", text);
											str = this.GetTalkerName(msg);
										}
										else
										{
											bool flag18 = msg.content.verb.action == "goditem";
											if (flag18)
											{
												this.m_nFeedType = 2;
												this.m_msg = msg;
												GameItemData gameItemData2 = HeroDataBase.Item(msg.content.verb.info1);
												string text2 = msg.content.verb.info2;
												bool flag19 = msg.content.verb.info2 == "c";
												if (flag19)
												{
													text2 = GameUtil.TEXT("feed_itm_from_craft");
												}
												else
												{
													bool flag20 = msg.content.verb.info2 == "d";
													if (flag20)
													{
														text2 = GameUtil.TEXT("feed_itm_from_drop");
													}
													else
													{
														bool flag21 = msg.content.verb.info2 == "t";
														if (flag21)
														{
															text2 = GameUtil.TEXT("feed_itm_from_treasure");
														}
														else
														{
															bool flag22 = msg.content.verb.info2 == "b";
															if (flag22)
															{
																text2 = GameUtil.TEXT("feed_itm_from_bkt");
															}
															else
															{
																bool flag23 = msg.content.verb.info2 == "i";
																if (flag23)
																{
																	text2 = GameUtil.TEXT("feed_itm_from_iapp");
																}
															}
														}
													}
												}
												format = GameUtil.TEXT("feed_get_goditem");
												format = format.Replace("%d1", string.Empty + gameItemData2.Star());
												format = format.Replace("%d2", gameItemData2.Title);
												format = format.Replace("%d3", text2);
												str = this.GetTalkerName(msg);
											}
											else
											{
												bool flag24 = msg.content.verb.action == "upgradeweapon";
												if (flag24)
												{
													this.m_nFeedType = 2;
													this.m_msg = msg;
													GameItemData gameItemData3 = HeroDataBase.Item(msg.content.verb.info1);
													// The order differs from the equipment template: %d1
													// takes the title, %d2 the stars and %d3 info2 as
													// given.
													format = GameUtil.TEXT("feed_enhance_item");
													format = format.Replace("%d1", gameItemData3.Title);
													format = format.Replace("%d2", string.Empty + gameItemData3.Star());
													format = format.Replace("%d3", msg.content.verb.info2);
													str = this.GetTalkerName(msg);
												}
												else
												{
													bool flag25 = msg.content.verb.action == "wishcraft";
													if (flag25)
													{
														this.m_nFeedType = 4;
														string text3 = string.Empty;
														// When info3 is "itm", info1 is an item key and its
														// title is shown; otherwise info1 is used as a
														// localization key.
														bool flag26 = msg.content.verb.info3.Equals("itm");
														if (flag26)
														{
															GameItemData gameItemData4 = HeroDataBase.Item(msg.content.verb.info1);
															text3 = gameItemData4.Title;
														}
														else
														{
															text3 = GameUtil.TEXT(msg.content.verb.info1);
														}
														format = GameUtil.TEXT("feed_wishcraft");
														format = format.Replace("%d1", text3);
														format = format.Replace("%d2", msg.content.verb.info2);
														str = this.GetTalkerName(msg);
													}
													else
													{
														bool flag27 = msg.content.verb.action == "clear stage";
														if (flag27)
														{
															this.m_nFeedType = 4;
															char[] separator = new char[]
															{
																'_'
															};
															// info1 must hold a map id and a difficulty code
															// joined by '_': "7_h" shows map 7's stage with the
															// hard label. "n" and "he" map to normal and hell,
															// other codes are shown raw, and a value without '_'
															// throws on array[1].
															string[] array = msg.content.verb.info1.Split(separator);
															GameStage gameStageFromMapID = HeroDataBase.GetGameStageFromMapID(int.Parse(array[0]));
															string text4 = array[1];
															bool flag28 = text4 == "n";
															if (flag28)
															{
																text4 = GameUtil.TEXT("adventure_map_level_normal");
															}
															else
															{
																bool flag29 = text4 == "h";
																if (flag29)
																{
																	text4 = GameUtil.TEXT("adventure_map_level_hard");
																}
																else
																{
																	bool flag30 = text4 == "he";
																	if (flag30)
																	{
																		text4 = GameUtil.TEXT("adventure_map_level_hell");
																	}
																}
															}
															format = GameUtil.TEXT("feed_clear_stage");
															format = format.Replace("%d1", gameStageFromMapID.Title);
															format = format.Replace("%d2", text4);
															str = this.GetTalkerName(msg);
														}
														else
														{
															bool flag31 = msg.content.verb.action == "arena";
															if (flag31)
															{
																this.m_nFeedType = 3;
																this.m_msg = msg;
																int number = int.Parse(msg.content.verb.info1);
																// info1 is a number that selects the "arena_alias_"
																// text, shown upper-cased in %d.
																string text5 = GameUtil.TEXT("arena_alias_" + number).ToUpper();
																format = GameUtil.TEXT("feed_arena");
																format = format.Replace("%d", text5);
																str = this.GetTalkerName(msg);
															}
															else
															{
																bool flag32 = msg.content.verb.action == "say";
																if (flag32)
																{
																	// A plain message keeps its raw text and gets only a
																	// speaker prefix.
																	this.m_nFeedType = 4;
																	this.m_msg = msg;
																	str = this.GetTalkerName(msg);
																}
															}
														}
													}
												}
											}
										}
									}
								}
							}
						}
					}
				}
			}
		}
		else
		{
			// Without a user, a public or guild message gets a green name prefix; other room types
			// get none.
			bool flag33 = msg.room_type.Equals("public");
			if (flag33)
			{
				str = "<color=\"#baff34\">[" + msg.content.subject.username + "]</color> : ";
			}
			else
			{
				bool flag34 = msg.room_type.Equals("guild");
				if (flag34)
				{
					str = "<color=\"#baff34\">[" + msg.content.subject.username + "](Guild)</color> : ";
				}
			}
		}
		this.m_text.text = str + format;
	}

	/// <summary>
	/// Your own messages (the username equals the local display name) are cyan and others yellow,
	/// and guild rooms add "(Guild)". Other room types return an empty prefix. This needs
	/// UserDetails.get() to be non-null, which UpdateMsg checks before calling it.
	/// </summary>
	private string GetTalkerName(Smsg msg)
	{
		bool flag = msg.room_type.Equals("public");
		string result;
		if (flag)
		{
			bool flag2 = msg.content.subject.username == UserDetails.@get().display_name;
			if (flag2)
			{
				result = "<color=\"#00eaff\">[" + msg.content.subject.username + "]</color> : ";
			}
			else
			{
				result = "<color=\"#ffff00\">[" + msg.content.subject.username + "]</color> : ";
			}
		}
		else
		{
			bool flag3 = msg.room_type.Equals("guild");
			if (flag3)
			{
				bool flag4 = msg.content.subject.username == UserDetails.@get().display_name;
				if (flag4)
				{
					result = "<color=\"#00eaff\">[" + msg.content.subject.username + "](Guild)</color> : ";
				}
				else
				{
					result = "<color=\"#ffff00\">[" + msg.content.subject.username + "](Guild)</color> : ";
				}
			}
			else
			{
				result = string.Empty;
			}
		}
		return result;
	}

	public void Click(GameObject go)
	{
		bool flag = !this.m_bClickable;
		if (!flag)
		{
			// Nothing happens until UpdateMsg has stored a message on this row. The message handed
			// on is looked up by ItemId in socketmanager.m_listMsg, not taken from m_msg.
			bool flag2 = this.m_msg != null;
			if (flag2)
			{
				Debug.Log("m_nFeedType =" + this.m_nFeedType);
				// A click on the "name" child always reports type 4; a click on "detail" reports
				// the row's own feed type.
				bool flag3 = go.name == "name";
				if (flag3)
				{
					bool flag4 = this.m_acOnClick != null;
					if (flag4)
					{
						this.m_acOnClick(socketmanager.m_listMsg[this.ItemId], 4);
					}
				}
				else
				{
					bool flag5 = this.m_nFeedType > -1;
					if (flag5)
					{
						bool flag6 = this.m_acOnClick != null;
						if (flag6)
						{
							this.m_acOnClick(socketmanager.m_listMsg[this.ItemId], this.m_nFeedType);
						}
					}
				}
			}
		}
	}
}
