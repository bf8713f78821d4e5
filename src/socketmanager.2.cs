/*
 * Keeps a single persistent Socket.IO chat client for the game. Awake enforces one live instance
 * and creates the socket child, and connect registers event handlers and opens the link. The
 * server handshake then moves state from 0 to 2 and 3, and joinroom moves it to 10. Incoming
 * messages go into static public and guild lists capped at 200 entries and are passed to callback
 * fields chosen by their numeric type. The say methods emit new_message only when state is 10, and
 * Disconnect and application quit clear the static room and message data.
 */
using System;
using System.Collections.Generic;
using SocketIO;
using UnityEngine;
using UnityEngine.SceneManagement;

public partial class socketmanager : MonoBehaviour
{
	/// <summary>
	/// Static data is shared by every instance, so it survives a new socketmanager being created
	/// after Disconnect clears it.
	/// </summary>
	static socketmanager()
	{
		socketmanager.Obj = null;
		socketmanager.rooms = new List<Sroom>();
		socketmanager.m_listMsg = new List<Smsg>();
		socketmanager.m_listGuildMsg = new List<Smsg>();
		socketmanager.m_bGuildMsgNoti = false;
		// -999 means no room has been joined yet; login_success uses it to decide between raising
		// the room-list callback and rejoining a room.
		socketmanager.lastid = -999;
		socketmanager.numinstance = 0;
	}

	/// <summary>
	/// Sending chat needs state 10, which only joinroom sets; connect resets state to 0 and the
	/// server events raise it to 2 and 3 before that.
	/// </summary>
	private bool isready()
	{
		return this.state == 10;
	}

	/// <summary>
	/// Set on the first connect so the socket's handlers are registered once; later connects only
	/// reconnect.
	/// </summary>
	private bool handlersRegistered;

	/// <summary>
	/// Sends the message_ field as public chat in white; the result is dropped, so nothing is sent
	/// before a room is joined.
	/// </summary>
	public void sendmessage_()
	{
		bool flag = this.say(this.message_, "0xffffff");
	}

	/// <summary>
	/// Joins room 1; this does nothing until login_success has set state to 3.
	/// </summary>
	public void joinaroom()
	{
		bool flag = this.joinroom(1);
	}

	/// <summary>
	/// Registers every socket handler and then connects. A later call on the same socket only
	/// updates the profile and connects again, so each event fires its handler once.
	/// </summary>
	public void connect(string username, string user_id, int face_id, string img, int user_level)
	{
		// The profile is rebuilt on every call, so a reconnect sends the newest name, id, face,
		// image and level at login.
		this.state = 0;
		this.sp = new Splayer();
		this.sp.username = username;
		this.sp.user_id = user_id;
		this.sp.face_id = face_id;
		this.sp.img = img;
		this.sp.user_level = user_level;
		if (this.handlersRegistered)
		{
			this.socket.Connect();
			return;
		}
		this.handlersRegistered = true;
		// The connect handler is empty; progress is driven by the server's initial event instead.
		this.socket.On("connect", delegate(SocketIOEvent e)
		{
		});
		this.socket.On("initial", delegate(SocketIOEvent e)
		{
			this.state = 2;
			// The server's startcode is turned into endcode by a fixed formula; for example,
			// startcode 7 gives 100*1257 + 77*53 - 70 = 129711.
			int num = (int)e.data.GetField("startcode").n;
			int num2 = (num + 93) * 1257 + (num + 70) * 53 - 70;
			Slogin slogin = new Slogin();
			slogin.player = this.sp;
			slogin.endcode = num2;
			string text = e.data.ToString();
			Debug.Log(string.Concat(new object[]
			{
				num2,
				",",
				num
			}));
			Debug.Log(" socketio:from: " + e.data);
			// The login payload carries the profile from connect together with the computed
			// endcode.
			this.tobeemit = slogin.ToJson();
			this.socket.Emit("login", this.tobeemit);
		});
		// Rebuilds the room list from the server's min..max range and then either announces it or
		// rejoins the last room.
		this.socket.On("login_success", delegate(SocketIOEvent e)
		{
			JSONObject field = e.data.GetField("chatrooms");
			int num = (int)field.GetField("min").n;
			int num2 = (int)field.GetField("max").n;
			List<JSONObject> list = field.GetField("names").list;
			socketmanager.rooms.Clear();
			// The range includes both ends; names are matched by offset from min, and rooms
			// without a name use their number. For example, min 1, max 3 and names [A, B] give
			// (1,A), (2,B), (3,"3").
			for (int i = num; i <= num2; i++)
			{
				int num3 = i - num;
				string name = i + string.Empty;
				if (num3 < list.Count)
				{
					name = list[num3].str;
				}
				socketmanager.rooms.Add(new Sroom(i, name));
			}
			this.state = 3;
			// On a first login the room list goes to myonroomload; after a reconnect the last
			// joined room is rejoined, which sets state to 10 again.
			if (socketmanager.lastid == -999)
			{
				if (this.myonroomload != null)
				{
					Debug.Log("on myonroomload");
					this.myonroomload(socketmanager.rooms);
				}
			}
			else
			{
				bool flag = this.joinroom(socketmanager.lastid);
			}
		});
		// Types above 100 are errors, type 100 is a system notice, and the rest are chat or game
		// events that are stored and then dispatched.
		this.socket.On("on_message", delegate(SocketIOEvent e)
		{
			int num = (int)e.data.GetField("type").n;
			// Error messages reach only myOnError and are never stored in the message lists.
			if (num > 100)
			{
				if (this.myOnError != null)
				{
					Smsg obj = new Smsg(e.data);
					Debug.Log("type > 100 " + e.data);
					this.myOnError(obj);
				}
				return;
			}
			if (num == 100)
			{
				// Only system texts containing one of these phrases are kept; any other type-100
				// message is dropped.
				if (e.data.GetField("text").str.Contains("Welcome to") || e.data.GetField("text").str.Contains("Greetings Hero") || e.data.GetField("text").str.Contains("Guild"))
				{
					// A synthetic joinroom message is built so the notice can be shown in the chat
					// history and sent to myonroomjoined.
					Smsg smsg = new Smsg();
					smsg.subject_name = string.Empty;
					smsg.content = new Scontent();
					smsg.content.verb = new Sverb();
					smsg.content.verb.action = "joinroom";
					smsg.text = e.data.GetField("text").str;
					if (e.data.GetField("text").str.Contains("Guild"))
					{
						smsg.room_type = "guild";
						socketmanager.m_listGuildMsg.Add(smsg);
						// Each list holds at most 200 entries; adding the 201st removes the oldest
						// one at index 0.
						if (socketmanager.m_listGuildMsg.Count > 200)
						{
							socketmanager.m_listGuildMsg.RemoveAt(0);
						}
					}
					else
					{
						smsg.room_type = "public";
						socketmanager.m_listMsg.Add(smsg);
						if (socketmanager.m_listMsg.Count > 200)
						{
							socketmanager.m_listMsg.RemoveAt(0);
						}
					}
					if (this.myonroomjoined != null)
					{
						this.myonroomjoined(smsg);
					}
				}
				return;
			}
			// The message's own room_type decides the list; anything not exactly "guild" goes to
			// the public list.
			Smsg smsg2 = new Smsg(e.data);
			if (smsg2.room_type.Equals("guild"))
			{
				socketmanager.m_listGuildMsg.Add(smsg2);
				// Raises the unread flag for guild chat.
				socketmanager.m_bGuildMsgNoti = true;
				if (socketmanager.m_listGuildMsg.Count > 200)
				{
					socketmanager.m_listGuildMsg.RemoveAt(0);
				}
			}
			else
			{
				socketmanager.m_listMsg.Add(smsg2);
				if (socketmanager.m_listMsg.Count > 200)
				{
					socketmanager.m_listMsg.RemoveAt(0);
				}
			}
			// myOnhearSomething sees every stored message, before the type-specific callback runs.
			if (this.myOnhearSomething != null)
			{
				this.myOnhearSomething(smsg2);
			}
			// Types 1 to 13 match the type values set by the say_* methods, and the callbacks
			// receive that message's info fields. Type 0 is plain chat, and types 1 and 0 pass
			// fewer arguments than the rest.
			if (num == 0)
			{
				if (this.myOnhearSaying != null)
				{
					this.myOnhearSaying(smsg2);
				}
			}
			else if (num == 1)
			{
				if (this.myonplayerlevelup != null)
				{
					this.myonplayerlevelup(smsg2, smsg2.content.verb.info1);
				}
			}
			else if (num == 2)
			{
				if (this.myonsummon != null)
				{
					this.myonsummon(smsg2, smsg2.content.verb.info1, smsg2.content.verb.info2, smsg2.content.verb.info3);
				}
			}
			else if (num == 3)
			{
				if (this.myonclearstage != null)
				{
					this.myonclearstage(smsg2, smsg2.content.verb.info1, smsg2.content.verb.info2, smsg2.content.verb.info3);
				}
			}
			else if (num == 4)
			{
				if (this.myonevolve != null)
				{
					this.myonevolve(smsg2, smsg2.content.verb.info1, smsg2.content.verb.info2, smsg2.content.verb.info3);
				}
			}
			else if (num == 5)
			{
				if (this.myonlimitbreak != null)
				{
					this.myonlimitbreak(smsg2, smsg2.content.verb.info1, smsg2.content.verb.info2, smsg2.content.verb.info3);
				}
			}
			else if (num == 6)
			{
				if (this.myonequipment != null)
				{
					this.myonequipment(smsg2, smsg2.content.verb.info1, smsg2.content.verb.info2, smsg2.content.verb.info3);
				}
			}
			else if (num == 7)
			{
				if (this.myonarena != null)
				{
					this.myonarena(smsg2, smsg2.content.verb.info1, smsg2.content.verb.info2, smsg2.content.verb.info3);
				}
			}
			else if (num == 8)
			{
				if (this.myonupgradweapon != null)
				{
					this.myonupgradweapon(smsg2, smsg2.content.verb.info1, smsg2.content.verb.info2, smsg2.content.verb.info3);
				}
			}
			else if (num == 9)
			{
				if (this.myonclearchapter != null)
				{
					this.myonclearchapter(smsg2, smsg2.content.verb.info1, smsg2.content.verb.info2, smsg2.content.verb.info3);
				}
			}
			else if (num == 10)
			{
				if (this.myongoditem != null)
				{
					this.myongoditem(smsg2, smsg2.content.verb.info1, smsg2.content.verb.info2, smsg2.content.verb.info3);
				}
			}
			else if (num == 11)
			{
				if (this.myonwishcraft != null)
				{
					this.myonwishcraft(smsg2, smsg2.content.verb.info1, smsg2.content.verb.info2, smsg2.content.verb.info3);
				}
			}
			else if (num == 12)
			{
				if (this.myonherolevelup != null)
				{
					this.myonherolevelup(smsg2, smsg2.content.verb.info1, smsg2.content.verb.info2, smsg2.content.verb.info3);
				}
			}
			else if (num == 13 && this.myonSkillup != null)
			{
				this.myonSkillup(smsg2, smsg2.content.verb.info1, smsg2.content.verb.info2, smsg2.content.verb.info3);
			}
		});
		// Error and disconnect events are only logged; state stays as it is.
		this.socket.On("error", delegate(SocketIOEvent e)
		{
			Debug.Log(" socketio:error: " + e.data);
		});
		this.socket.On("disconnect", delegate(SocketIOEvent e)
		{
			Debug.Log(" socketio:disco: " + e.data);
		});
		this.socket.Connect();
	}

	/// <summary>
	/// Works on the shared Obj rather than this, resets all static chat data, and destroys this
	/// GameObject; the next connection needs a new socketmanager whose Awake creates a new socket.
	/// </summary>
	public void Disconnect()
	{
		// The socket is closed only when it reports being connected; otherwise it is left open.
		if (socketmanager.Obj.socket != null && socketmanager.Obj.isconnected())
		{
			socketmanager.Obj.socket.Close();
			socketmanager.Obj.socket = null;
		}
		this.state = 0;
		socketmanager.lastid = -999;
		// New lists replace the old ones, so lists that callers got earlier from getListMsg keep
		// their old contents.
		socketmanager.rooms = new List<Sroom>();
		socketmanager.m_listMsg = new List<Smsg>();
		socketmanager.m_listGuildMsg = new List<Smsg>();
		socketmanager.m_bGuildMsgNoti = false;
		socketmanager.Obj = null;
		UnityEngine.Object.Destroy(base.gameObject);
	}

	/// <summary>
	/// Sends an already built message; the say_* helpers call this after filling in type, text and
	/// info fields.
	/// </summary>
	public bool say(Smsg sm)
	{
		if (!this.isready())
		{
			return false;
		}
		// The shared profile is refreshed from UserDetails and player data before serialization;
		// the say_* messages use this same object as content.subject.
		this.sp.username = UserDetails.get().display_name;
		this.sp.user_id = UserDetails.get().user_id;
		this.sp.face_id = GamePlay.data.Player.AVATARID;
		this.sp.img = UserDetails.get().fbid;
		this.sp.user_level = GamePlay.data.Player.LEVEL;
		this.socket.Emit("new_message", sm.ToJson());
		return true;
	}

	/// <summary>
	/// Returns false only when connect has never run (no profile). The result of say is dropped, so
	/// true does not mean the message was sent.
	/// </summary>
	public bool say_skill_levelup(string info1, string info2, string info3)
	{
		if (this.sp == null)
		{
			return false;
		}
		Smsg smsg = new Smsg();
		smsg.type = 13;
		smsg.text = "skill_levelup";
		smsg.subject_name = this.sp.username;
		smsg.color = "0xffffff";
		smsg.content = new Scontent();
		smsg.content.subject = this.sp;
		smsg.content.verb = new Sverb();
		smsg.content.verb.action = "skill_levelup";
		smsg.content.verb.info1 = info1;
		smsg.content.verb.info2 = info2;
		smsg.content.verb.info3 = info3;
		smsg.content.object_ = null;
		bool flag = this.say(smsg);
		return true;
	}

	public bool say_wishcraft(string info1, string info2, string info3)
	{
		if (this.sp == null)
		{
			return false;
		}
		Smsg smsg = new Smsg();
		smsg.type = 11;
		smsg.text = "wishcraft";
		smsg.subject_name = this.sp.username;
		smsg.color = "0xffffff";
		smsg.content = new Scontent();
		smsg.content.subject = this.sp;
		smsg.content.verb = new Sverb();
		smsg.content.verb.action = "wishcraft";
		smsg.content.verb.info1 = info1;
		smsg.content.verb.info2 = info2;
		smsg.content.verb.info3 = info3;
		smsg.content.object_ = null;
		bool flag = this.say(smsg);
		return true;
	}

	public bool say_herolevelup(string info1, string info2, string info3)
	{
		if (this.sp == null)
		{
			return false;
		}
		Smsg smsg = new Smsg();
		smsg.type = 12;
		smsg.text = "herolevelup";
		smsg.subject_name = this.sp.username;
		smsg.color = "0xffffff";
		smsg.content = new Scontent();
		smsg.content.subject = this.sp;
		smsg.content.verb = new Sverb();
		smsg.content.verb.action = "herolevelup";
		smsg.content.verb.info1 = info1;
		smsg.content.verb.info2 = info2;
		smsg.content.verb.info3 = info3;
		smsg.content.object_ = null;
		bool flag = this.say(smsg);
		return true;
	}

	public bool say_clear_stage(string stage, string info2, string info3)
	{
		if (this.sp == null)
		{
			return false;
		}
		Smsg smsg = new Smsg();
		smsg.type = 3;
		smsg.text = "clear stage";
		smsg.subject_name = this.sp.username;
		smsg.color = "0xffffff";
		smsg.content = new Scontent();
		smsg.content.subject = this.sp;
		smsg.content.verb = new Sverb();
		smsg.content.verb.action = "clear stage";
		// Concat over an object array treats null as empty, so a null stage becomes "" instead of
		// null.
		smsg.content.verb.info1 = string.Concat(new object[]
		{
			string.Empty,
			stage
		});
		smsg.content.verb.info2 = info2;
		smsg.content.verb.info3 = info3;
		smsg.content.object_ = null;
		bool flag = this.say(smsg);
		return true;
	}

	public bool say_goditem(string info1, string info2, string info3)
	{
		if (this.sp == null)
		{
			return false;
		}
		Smsg smsg = new Smsg();
		smsg.type = 10;
		smsg.text = "goditem";
		smsg.subject_name = this.sp.username;
		smsg.color = "0xffffff";
		smsg.content = new Scontent();
		smsg.content.subject = this.sp;
		smsg.content.verb = new Sverb();
		smsg.content.verb.action = "goditem";
		smsg.content.verb.info1 = info1;
		smsg.content.verb.info2 = info2;
		smsg.content.verb.info3 = info3;
		smsg.content.object_ = null;
		bool flag = this.say(smsg);
		return true;
	}

	public bool say_clearchapeter(string chapter, string info2, string info3)
	{
		if (this.sp == null)
		{
			return false;
		}
		Smsg smsg = new Smsg();
		smsg.type = 9;
		smsg.text = "clearchapeter";
		smsg.subject_name = this.sp.username;
		smsg.color = "0xffffff";
		smsg.content = new Scontent();
		smsg.content.subject = this.sp;
		smsg.content.verb = new Sverb();
		smsg.content.verb.action = "clearchapeter";
		smsg.content.verb.info1 = chapter;
		smsg.content.verb.info2 = info2;
		smsg.content.verb.info3 = info3;
		smsg.content.object_ = null;
		bool flag = this.say(smsg);
		return true;
	}

	public bool say_upgradeweapon(string info1, string info2, string info3)
	{
		if (this.sp == null)
		{
			return false;
		}
		Smsg smsg = new Smsg();
		smsg.type = 8;
		smsg.text = "upgradeweapon";
		smsg.subject_name = this.sp.username;
		smsg.color = "0xffffff";
		smsg.content = new Scontent();
		smsg.content.subject = this.sp;
		smsg.content.verb = new Sverb();
		smsg.content.verb.action = "upgradeweapon";
		smsg.content.verb.info1 = info1;
		smsg.content.verb.info2 = info2;
		smsg.content.verb.info3 = info3;
		smsg.content.object_ = null;
		bool flag = this.say(smsg);
		return true;
	}

	public bool say_arena(string rank, string info2, string info3)
	{
		if (this.sp == null)
		{
			return false;
		}
		Smsg smsg = new Smsg();
		smsg.type = 7;
		smsg.text = "arena";
		smsg.subject_name = this.sp.username;
		smsg.color = "0xffffff";
		smsg.content = new Scontent();
		smsg.content.subject = this.sp;
		smsg.content.verb = new Sverb();
		smsg.content.verb.action = "arena";
		smsg.content.verb.info1 = rank;
		smsg.content.verb.info2 = info2;
		smsg.content.verb.info3 = info3;
		smsg.content.object_ = null;
		bool flag = this.say(smsg);
		return true;
	}

	public bool say_equipment(string info1, string info2, string info3)
	{
		if (this.sp == null)
		{
			return false;
		}
		Smsg smsg = new Smsg();
		smsg.type = 6;
		smsg.text = "Equipment";
		smsg.subject_name = this.sp.username;
		smsg.color = "0xffffff";
		smsg.content = new Scontent();
		smsg.content.subject = this.sp;
		smsg.content.verb = new Sverb();
		smsg.content.verb.action = "equipment";
		smsg.content.verb.info1 = info1;
		smsg.content.verb.info2 = info2;
		smsg.content.verb.info3 = info3;
		smsg.content.object_ = null;
		bool flag = this.say(smsg);
		return true;
	}

	public bool say_summon(string star, string info2, string info3)
	{
		if (this.sp == null)
		{
			return false;
		}
		Smsg smsg = new Smsg();
		smsg.type = 2;
		smsg.text = "Summon";
		smsg.subject_name = this.sp.username;
		smsg.color = "0xffffff";
		smsg.content = new Scontent();
		smsg.content.subject = this.sp;
		smsg.content.verb = new Sverb();
		smsg.content.verb.action = "Summon";
		smsg.content.verb.info1 = string.Concat(new object[]
		{
			string.Empty,
			star
		});
		smsg.content.verb.info2 = info2;
		smsg.content.verb.info3 = info3;
		smsg.content.object_ = null;
		bool flag = this.say(smsg);
		return true;
	}

	public bool say_limit_break(string star, string info2, string info3)
	{
		if (this.sp == null)
		{
			return false;
		}
		Smsg smsg = new Smsg();
		smsg.type = 5;
		smsg.text = "limit_break";
		smsg.subject_name = this.sp.username;
		smsg.color = "0xffffff";
		smsg.content = new Scontent();
		smsg.content.subject = this.sp;
		smsg.content.verb = new Sverb();
		smsg.content.verb.action = "limit_break";
		smsg.content.verb.info1 = string.Concat(new object[]
		{
			string.Empty,
			star
		});
		smsg.content.verb.info2 = info2;
		smsg.content.verb.info3 = info3;
		smsg.content.object_ = null;
		bool flag = this.say(smsg);
		return true;
	}

	public bool say_evolve(string star, string info2, string info3)
	{
		if (this.sp == null)
		{
			return false;
		}
		Smsg smsg = new Smsg();
		smsg.type = 4;
		smsg.text = "Evolution";
		smsg.subject_name = this.sp.username;
		smsg.color = "0xffffff";
		smsg.content = new Scontent();
		smsg.content.subject = this.sp;
		smsg.content.verb = new Sverb();
		smsg.content.verb.action = "evolution";
		smsg.content.verb.info1 = string.Concat(new object[]
		{
			string.Empty,
			star
		});
		smsg.content.verb.info2 = info2;
		smsg.content.verb.info3 = info3;
		smsg.content.object_ = null;
		bool flag = this.say(smsg);
		return true;
	}

	/// <summary>
	/// Only info1 and info2 are sent; strInfo3 is ignored and info3 is always empty.
	/// </summary>
	public bool say_player_level_up(string level, string strInfo2, string strInfo3)
	{
		if (this.sp == null)
		{
			return false;
		}
		Smsg smsg = new Smsg();
		smsg.type = 1;
		smsg.text = "level up";
		smsg.subject_name = this.sp.username;
		smsg.color = "0xffffff";
		smsg.content = new Scontent();
		smsg.content.subject = this.sp;
		smsg.content.verb = new Sverb();
		smsg.content.verb.action = "level up";
		smsg.content.verb.info1 = level;
		smsg.content.verb.info2 = strInfo2;
		smsg.content.verb.info3 = string.Empty;
		smsg.content.object_ = null;
		bool flag = this.say(smsg);
		return true;
	}

	/// <summary>
	/// Builds type-0 public chat as a "say" verb with no object. Fields are filled in the same
	/// order as in the guild version.
	/// </summary>
	public bool say(string message, string color = "0xffffff")
	{
		if (!this.isready())
		{
			return false;
		}
		Smsg smsg = new Smsg();
		smsg.text = message;
		smsg.type = 0;
		smsg.subject_name = this.sp.username;
		smsg.color = color;
		smsg.room_type = "public";
		Scontent scontent = new Scontent();
		smsg.content = scontent;
		scontent.subject = this.sp;
		Sverb sverb = new Sverb();
		sverb.action = "say";
		scontent.verb = sverb;
		scontent.object_ = null;
		// subject_name was already copied from sp.username above, so this refresh changes only the
		// profile object, not subject_name.
		this.sp.username = UserDetails.get().display_name;
		this.sp.user_id = UserDetails.get().user_id;
		this.sp.face_id = GamePlay.data.Player.AVATARID;
		this.sp.img = UserDetails.get().fbid;
		this.sp.user_level = GamePlay.data.Player.LEVEL;
		this.socket.Emit("new_message", smsg.ToJson());
		return true;
	}

	/// <summary>
	/// Same as say except room_type is "guild", so the server and the receiving side file the
	/// message under guild chat.
	/// </summary>
	public bool sayGuild(string message, string color = "0xffffff")
	{
		if (!this.isready())
		{
			return false;
		}
		Smsg smsg = new Smsg();
		smsg.text = message;
		smsg.type = 0;
		smsg.subject_name = this.sp.username;
		smsg.color = color;
		smsg.room_type = "guild";
		Scontent scontent = new Scontent();
		smsg.content = scontent;
		scontent.subject = this.sp;
		Sverb sverb = new Sverb();
		sverb.action = "say";
		scontent.verb = sverb;
		scontent.object_ = null;
		this.sp.username = UserDetails.get().display_name;
		this.sp.user_id = UserDetails.get().user_id;
		this.sp.face_id = GamePlay.data.Player.AVATARID;
		this.sp.img = UserDetails.get().fbid;
		this.sp.user_level = GamePlay.data.Player.LEVEL;
		this.socket.Emit("new_message", smsg.ToJson());
		return true;
	}

	/// <summary>
	/// Records the room and asks the server to join it, also sending the player's guild when there
	/// is one.
	/// </summary>
	public bool joinroom(int room_id)
	{
		Debug.Log("joinroom room_id = " + room_id);
		// Fails before login_success (state 3), so rooms cannot be joined during the handshake.
		if (this.state < 3)
		{
			return false;
		}
		Debug.Log("joinroom state = " + this.state);
		JSONObject jsonobject = new JSONObject();
		// Stored before the emit so that a later login_success rejoins this room automatically.
		socketmanager.lastid = room_id;
		jsonobject.AddField("chatroom_id", room_id);
		int myGuildId = GamePlay.data.Player.MyGuildId;
		// A guild id of 0 or less means no guild, and then the field is left out.
		if (myGuildId > 0)
		{
			jsonobject.AddField("chatroom_guild_id", myGuildId);
		}
		Debug.Log("join_public_room : " + jsonobject.ToString());
		this.socket.Emit("join_public_room", jsonobject);
		// The state becomes ready as soon as the request is sent, without waiting for the server
		// to confirm it.
		this.state = 10;
		return true;
	}

	/// <summary>
	/// Thin wrapper for registering a handler on the current socket.
	/// </summary>
	private void defineon(string eventname, Action<SocketIOEvent> callback)
	{
		this.socket.On(eventname, callback);
	}

	/// <summary>
	/// The first instance becomes Obj, and any later one destroys its own GameObject before
	/// creating a socket.
	/// </summary>
	private void Awake()
	{
		if (socketmanager.Obj != null)
		{
			UnityEngine.Object.Destroy(base.gameObject);
			return;
		}
		if (this.dontdestroyonload)
		{
			UnityEngine.Object.DontDestroyOnLoad(base.transform.gameObject);
		}
		// The Socket.IO query path is appended only when the configured url lacks it, so a url
		// that already has it is not doubled.
		string text = this.url;
		if (!text.Contains("/socket.io/?EIO=4&transport=websocket"))
		{
			text += "/socket.io/?EIO=4&transport=websocket";
		}
		// The url is written to the prefab before Instantiate so the cloned SocketIOComponent
		// starts with it; the child is parented under this object and lives as long as it does.
		this.prefab.GetComponent<SocketIOComponent>().url = text;
		GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(this.prefab);
		gameObject.transform.SetParent(base.transform);
		this.socket = gameObject.GetComponent<SocketIOComponent>();
		socketmanager.numinstance++;
		socketmanager.Obj = this;
	}

	/// <summary>
	/// Only reads the socket state; this fails if the socket was set to null by Disconnect or on
	/// quit.
	/// </summary>
	public bool isconnected()
	{
		return this.socket.IsConnected;
	}

	/// <summary>
	/// Connects the shared instance if it is not connected yet. It uses the signed-in user's
	/// details, or fixed test profile values when UserDetails.get returns null.
	/// </summary>
	public static void StartConnect()
	{
		if (!socketmanager.Obj.isconnected())
		{
			if (UserDetails.get() != null)
			{
				socketmanager.Obj.connect(UserDetails.get().display_name, UserDetails.get().user_id, GamePlay.data.Player.AVATARID, string.Empty, GamePlay.data.Player.LEVEL);
			}
			else
			{
				socketmanager.Obj.connect("test1", "xxx", 3, string.Empty,1);
			}
		}
	}

	/// <summary>
	/// Disconnects only a live, connected instance; otherwise nothing changes.
	/// </summary>
	public static void StartForceDisconnect()
	{
		if (socketmanager.Obj != null && socketmanager.Obj.isconnected())
		{
			socketmanager.Obj.Disconnect();
		}
	}

	/// <summary>
	/// Returns the live static list, not a copy, so changes made by the caller affect the stored
	/// history.
	/// </summary>
	public static List<Smsg> getListMsg()
	{
		return socketmanager.m_listMsg;
	}

	public static List<Smsg> getListGuildMsg()
	{
		return socketmanager.m_listGuildMsg;
	}

	public static Smsg getLatedMsg()
	{
		if (socketmanager.m_listMsg != null && socketmanager.m_listMsg.Count > 0)
		{
			return socketmanager.m_listMsg[socketmanager.m_listMsg.Count - 1];
		}
		return null;
	}

	public static Smsg getLatedGuildMsg()
	{
		if (socketmanager.m_listGuildMsg != null && socketmanager.m_listGuildMsg.Count > 0)
		{
			return socketmanager.m_listGuildMsg[socketmanager.m_listGuildMsg.Count - 1];
		}
		return null;
	}

	/// <summary>
	/// Filters only the public list; guild messages that arrived with room_type "guild" are in
	/// m_listGuildMsg and never match here.
	/// </summary>
	public static List<Smsg> getListMsgWithType(string strRoomType)
	{
		List<Smsg> list = new List<Smsg>();
		foreach (Smsg smsg in socketmanager.m_listMsg)
		{
			if (smsg.room_type.Equals(strRoomType))
			{
				list.Add(smsg);
			}
		}
		return list;
	}

	private void Start()
	{
	}

	/// <summary>
	/// Loads the scene named testio by name.
	/// </summary>
	public static void loadscene()
	{
		SceneManager.LoadScene("testio");
	}

	private void Update()
	{
	}

	/// <summary>
	/// Runs for every destroyed instance, including extra copies that Awake removed.
	/// </summary>
	private void OnDestroy()
	{
		socketmanager.numinstance--;
	}

	/// <summary>
	/// Closes the socket and clears the shared room and message data when the application exits;
	/// the guild unread flag and the GameObject are left as they are.
	/// </summary>
	private void OnApplicationQuit()
	{
		if (this.socket != null && socketmanager.Obj.isconnected())
		{
			this.socket.Close();
			this.socket = null;
		}
		this.state = 0;
		socketmanager.lastid = -999;
		socketmanager.rooms = new List<Sroom>();
		socketmanager.m_listMsg = new List<Smsg>();
		socketmanager.m_listGuildMsg = new List<Smsg>();
		socketmanager.Obj = null;
	}
}
