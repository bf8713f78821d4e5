/*
 * Keeps one Socket.IO chat client alive across scenes and drives its login handshake, room join,
 * sending and receiving. Awake builds the socket URL and spawns the socket child; connect
 * registers the event handlers and opens the connection. The state field moves from 2 on "initial"
 * (which answers with a login) to 3 on "login_success" (which fills the room list) to 10 once
 * joinroom emits. Every send method checks state 10 before emitting. Incoming "on_message" events
 * are stored in static lists capped at 200 entries and passed to whichever delegate matches their
 * type; Disconnect and OnApplicationQuit reset that static state.
 */
using System;
using System.Collections.Generic;
using SocketIO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Singleton: Awake destroys any later copy while Obj is set, so callers reach the live instance
/// through the static Obj and the static helpers.
/// </summary>
public class socketmanager : MonoBehaviour
{
	/// <summary>
	/// 处理服务器来的信息
	/// </summary>
	/// <param name="msg"></param>
	public delegate void onErrorMsg(Smsg msg);
	//send message as gameplay level up
	public delegate void onplayerlevelupmsg(Smsg msg, string level);
	/// <summary>
	/// For these four-argument callbacks the three strings are the incoming message's content.verb
	/// info1, info2 and info3, passed through unchanged.
	/// </summary>
	public delegate void onsummon(Smsg msg, string star,string info2,string info3);
	public delegate void onclearstage(Smsg msg,string stage, string info2, string info3);
	public delegate void onevolve(Smsg msg, string star, string info2, string info3);
	public delegate void onlimitbreak(Smsg msg, string star, string info2, string info3);
	public delegate void onequipment(Smsg msg, string info1, string info2, string info3);
	public delegate void onarena(Smsg msg, string rank, string info2, string info3);
	public delegate void onupgradweapon(Smsg msg, string info1, string info2, string info3);
	public delegate void onclearchapter(Smsg msg, string chapter, string info2, string info3);
	public delegate void ongoditem(Smsg msg, string rank, string info2, string info3);
	public delegate void onwishcraft(Smsg msg, string info1, string info2, string info3);
	public delegate void onherolevelup(Smsg msg, string info1, string info2, string info3);
	public delegate void onSkillup(Smsg msg, string info1, string info2, string info3);
	public delegate void onhearsaying(Smsg msg);
	public delegate void onheresomething(Smsg msg);

	/// <summary>
	/// Called from login_success with the static rooms list, and only when no room has been joined
	/// before (lastid is still -999).
	/// </summary>
	public delegate void OnRoomloaded(List<Sroom> rooms);
	public delegate void OnRoomJoined(Smsg data);

	/// 单例模式用的变量
	public static socketmanager Obj = null;

	///连接成功之后记录的玩家信息
	private Splayer sp;

	///连接服务器的类
	private SocketIOComponent socket;

	///记录当前的连接状态，参照下面的state变量
	/// <summary>
	/// state:
	/// 0 normal
	/// 1 start connect to srv and wait..
	/// 2 send start handshake and wait
	/// 3 send login and wait
	/// 4 join a chat and wait 
  ///10 ready for service
	/// </summary>
	private int state;
	//向服务器发送的数据
	private JSONObject tobeemit;
	//handlers are added to the socket component only once
	private bool handlersadded = false;
	
	/// <summary>
	/// 处理服务器发送的消息
	/// </summary>
	public onErrorMsg myOnError;
	/// <summary>
	/// Callbacks for incoming on_message events; each fires only for its own type number (12 hero
	/// level up, 13 skill up, and so on down to 1 player level up), and only when it has been
	/// assigned.
	/// </summary>
	public onherolevelup myonherolevelup;
	public onSkillup myonSkillup;
	public onwishcraft myonwishcraft;
	public ongoditem myongoditem;
	public onclearchapter myonclearchapter;
	public onupgradweapon myonupgradweapon;
	public onarena myonarena;
	public onequipment myonequipment;
	public onlimitbreak myonlimitbreak;
	public onevolve myonevolve;
	public onclearstage myonclearstage;
	public onsummon myonsummon;
	public onplayerlevelupmsg myonplayerlevelup;
	/// <summary>
	/// Fires only for type 0 messages, which say and sayGuild send.
	/// </summary>
	public onhearsaying myOnhearSaying;
	/// <summary>
	/// Fires for every stored message of type 100 or lower other than type 100 itself, before the
	/// type-specific callback.
	/// </summary>
	public onheresomething myOnhearSomething;
	/// <summary>
	/// Static, so the room list and both message histories outlive any single instance until
	/// Disconnect or OnApplicationQuit replaces them.
	/// </summary>
	public static List<Sroom> rooms = new List<Sroom>();
	public static List<Smsg> m_listMsg = new List<Smsg>();
	public static List<Smsg> m_listGuildMsg = new List<Smsg>();
	public OnRoomloaded myonroomload;
	public OnRoomJoined myonroomjoined;
	/// <summary>
	/// Set when a guild chat message arrives; only Disconnect clears it here.
	/// </summary>
	public static bool m_bGuildMsgNoti = false;

	/// <summary>
	/// -999 marks that no room has been joined. joinroom overwrites it, so a later login_success
	/// rejoins that room instead of reporting the room list.
	/// </summary>
	public static int lastid = -999;
	//服务器连接的预制地址
	public GameObject prefab;
	//服务器连接的地址
	public string url;

	/// <summary>
	/// When true, Awake keeps this object (and the socket child parented to it) across scene loads.
	/// </summary>
	public bool dontdestroyonload = true;

	/// <summary>
	/// Incremented in Awake and decremented in OnDestroy.
	/// </summary>
	public static int numinstance = 0;
	//for debugging ,can temp say a message without ui
 public string message_;
	/// 判断是否就绪
	private bool isready()
	{
		// State 10 is set only by joinroom, so nothing can be sent before a room has been joined.
		return state == 10;
	}

	/// <summary>
	/// 临时发送消息的入口，不安全
	/// </summary>
	public void sendmessage_()
	{
		say(message_);
	}
	public void joinaroom()
	{
		joinroom(1);
	}

	/// <summary>
	/// 主要的连接的方法
	/// </summary>
	/// <param name="username"></param>
	public void connect(string username,string user_id,int face_id,string img,int user_level)
	{

		// The handlers below are registered on the first connect call only. A later call reuses
		// them on the same socket component.
		state = 0;
		//设置连接server之后要发送的用户信息!
		sp = new Splayer();
		// sp is stored for the later handlers: the "initial" handler sends it with the login, and
		// the send methods put it in each message and refresh its fields before emitting.
		sp.username = username;
		sp.user_id = user_id;
		sp.face_id = face_id;
		sp.img = img;
		sp.user_level = user_level;
		//连接的事件处理
		if (!handlersadded)
		{
		// The lambdas capture this instance, so they keep using the current sp and state even on
		// later connect calls.
		handlersadded = true;
		socket.On("connect", (e) =>
		{
		});
		
		//接收算法检查发来的字符 
		socket.On("initial", (e) =>
		{
			// The handshake answer is derived from the server's startcode with fixed integer
			// arithmetic. Example: startcode 1 gives (94 * 1257) + (71 * 53) - 70 = 118158 + 3763
			// - 70 = 121851.
			state = 2;
			var code = (int) e.data.GetField("startcode").n;
			int endcode = ((code + 93) * 1257 + (code + 70) * 53 - 70);
			Slogin log = new Slogin();
			log.player = sp;
			log.endcode = endcode;

			string str = e.data.ToString();
			Debug.Log(endcode + "," + code);
			Debug.Log(" socketio:from: " + e.data);
			//向服务器发送登陆请求
			tobeemit = log.ToJson();
			// The login payload nests sp's JSON under "user" alongside "endcode" (see
			// Slogin.ToJson).
			socket.Emit("login", tobeemit);
		});
		
		//验证完成 接收聊天室的列表
		socket.On("login_success", (e) =>
		{
			//如果为空，证明有json解析的问题，或者发送的东西有问题
			var ch = e.data.GetField("chatrooms");
			// Rooms are numbered from min to max inclusive, and names supplies labels by offset
			// from min. Example: min 1, max 3 and two names give (1, names[0]), (2, names[1]) and
			// (3, "3").
			var min = (int) ch.GetField("min").n;
			var max = (int) ch.GetField("max").n;
			var names = ch.GetField("names").list;
			rooms.Clear();
			for (var i = min; i <= max; ++i)
			{
				var tj = i - min;
				var name = "" + i;
				if (tj < names.Count)
				{
					name = names[tj].str;
				}
				rooms.Add(new Sroom(i, name));
			}
			// State 3 is the lowest state joinroom accepts.
			state = 3;
			if (lastid == -999)
			{
				if (myonroomload != null)
				{
					Debug.Log("on myonroomload");
					myonroomload(rooms);
				}
			}
			else
			{
				joinroom(lastid);
			}
		});
		// Types above 100 go only to myOnError and are not stored; type 100 is a server notice;
		// all other types are stored and then dispatched.
		socket.On("on_message", (e) =>
		{
			var type = (int) e.data.GetField("type").n;

			if (type > 100)
			{
				//exception
				if (this.myOnError != null)
				{
					Smsg re = new Smsg(e.data);
					Debug.Log("type > 100 " + e.data);
					this.myOnError(re);
				}
				return;
			}

			if (type == 100)
			{
				// Only notices whose text contains one of these phrases are kept, wrapped in a
				// locally built Smsg whose verb action is "joinroom". Text containing "Guild" is
				// filed as guild, and all other kept notices as public.
				if (e.data.GetField("text").str.Contains("Welcome to") || e.data.GetField("text").str.Contains("Greetings Hero") || e.data.GetField("text").str.Contains("Guild"))
				{
					Smsg msg = new Smsg();
					msg.subject_name = string.Empty;
					msg.content = new Scontent();
					msg.content.verb = new Sverb();
					msg.content.verb.action = "joinroom";
					msg.text = e.data.GetField("text").str;
					if (e.data.GetField("text").str.Contains("Guild"))
					{
						msg.room_type = "guild";
						m_listGuildMsg.Add(msg);
						// Appending and then dropping index 0 keeps the newest 200 messages in
						// arrival order.
						if (m_listGuildMsg.Count > 200)
						{
							m_listGuildMsg.RemoveAt(0);
						}
					}
					else
					{
						msg.room_type = "public";
						m_listMsg.Add(msg);
						if (m_listMsg.Count > 200)
						{
							m_listMsg.RemoveAt(0);
						}
					}
					
					if (myonroomjoined != null)
					{
						myonroomjoined(msg);
					}
				}
				return;
			}

			// room_type decides the list: "guild" goes to the guild history and raises the
			// notification flag, and any other value goes to the public history.
			Smsg sm = new Smsg(e.data);
			
			if (sm.room_type.Equals("guild"))
			{
				m_listGuildMsg.Add(sm);
				m_bGuildMsgNoti = true;
				if (m_listGuildMsg.Count > 200)
				{
					m_listGuildMsg.RemoveAt(0);
				}
			}
			else
			{
				m_listMsg.Add(sm);
				if (m_listMsg.Count > 200)
				{
					m_listMsg.RemoveAt(0);
				}
			}

			if (this.myOnhearSomething != null)
			{
				this.myOnhearSomething(sm);
			}
			// Only types 0 to 13 have a dedicated callback; other types reach only
			// myOnhearSomething.
			if (type == 0)
			{
				if (this.myOnhearSaying != null)
				{
					this.myOnhearSaying(sm);
				}

			}
			else if (type == 1)
			{
				//Player level up
				if (this.myonplayerlevelup != null)
				{
					// Player level-up passes only info1.
					this.myonplayerlevelup(sm, sm.content.verb.info1);
				}
			}
			else if (type == 2)
			{
				//summon
				if (this.myonsummon != null)
				{
					this.myonsummon(sm, sm.content.verb.info1, sm.content.verb.info2, sm.content.verb.info3);
				}
			}
			else if (type == 3)
			{
				//clear stage
				if (this.myonclearstage != null)
				{
					this.myonclearstage(sm, sm.content.verb.info1, sm.content.verb.info2, sm.content.verb.info3);
				}
			}
			else if (type == 4)
			{
                 //evolve
				  if (this.myonevolve != null)
				  {
					  this.myonevolve(sm, sm.content.verb.info1, sm.content.verb.info2, sm.content.verb.info3);
				  }
			}
			else if (type == 5)
			{
				//limit break
				if (this.myonlimitbreak != null)
				{
					this.myonlimitbreak(sm, sm.content.verb.info1, sm.content.verb.info2, sm.content.verb.info3);
				}
			}
			else if (type == 6)
			{
				//Equipment
				if (this.myonequipment != null)
				{
					this.myonequipment(sm, sm.content.verb.info1, sm.content.verb.info2, sm.content.verb.info3);
				}
			}
			else if (type == 7)
			{
				//arena
				if (this.myonarena != null)
				{
					this.myonarena(sm, sm.content.verb.info1, sm.content.verb.info2, sm.content.verb.info3);
				}
			}
			else if (type == 8)
			{
				//upgrade weapon
				if (this.myonupgradweapon != null)
				{
					this.myonupgradweapon(sm, sm.content.verb.info1, sm.content.verb.info2, sm.content.verb.info3);
				}
			}
			else if (type == 9)
			{
				//clear chapter
				if (this.myonclearchapter != null)
				{
					this.myonclearchapter(sm, sm.content.verb.info1, sm.content.verb.info2, sm.content.verb.info3);
				}
			}
			else if (type == 10)
			{
				//goditem
				if (this.myongoditem != null)
				{
					this.myongoditem(sm, sm.content.verb.info1, sm.content.verb.info2, sm.content.verb.info3);
				}
			}
			else if (type == 11)
			{
				//wish craft
				if (this.myonwishcraft != null)
				{
					this.myonwishcraft(sm, sm.content.verb.info1, sm.content.verb.info2, sm.content.verb.info3);
				}
			} 
			else if (type == 12)
			{
			//hero level up
			if (this.myonherolevelup != null)
			{
				this.myonherolevelup(sm, sm.content.verb.info1, sm.content.verb.info2, sm.content.verb.info3);
			}
			}
			else if (type == 13)
			{
				if (this.myonSkillup != null)
				{
					this.myonSkillup(sm, sm.content.verb.info1, sm.content.verb.info2, sm.content.verb.info3);
				}
			}
		});
		
		socket.On("error", (e) => {  });
		socket.On("disconnect", e => {  });
		}
		// Connect is issued on every call, while the handlers above are registered only on the
		// first.
		socket.Connect();
	}

	//强制客户端断开连接
	public void Disconnect()
	{
		// The socket is closed only if it is still connected; the static lists and lastid are
		// reset either way.
		if (Obj.socket != null && Obj.isconnected())
		{
			Obj.socket.Close();
			Obj.socket = null;
		}

		state = 0;
		lastid = -999;
		rooms = new List<Sroom>();
		m_listMsg = new List<Smsg>();
		m_listGuildMsg = new List<Smsg>();
		m_bGuildMsgNoti = false;
		// Clearing Obj before destroying this object lets the Awake of a new socketmanager become
		// the singleton instead of destroying itself.
		Obj = null;
		Destroy(gameObject);
	}

	/// <summary>
	/// 发送消息
	/// </summary>
	/// <param name="sm"></param>
	/// <returns></returns>
	public bool say(Smsg sm)
	{
		// Drops the message, returning false, unless joinroom has set state 10.
		if (!isready())
		{
			return false;
		}
		//update player info
		sp.username = UserDetails.get().display_name;
		sp.user_id = UserDetails.get().user_id;
		sp.face_id = GamePlay.data.Player.AVATARID;
		sp.img = UserDetails.get().fbid;
		sp.user_level = GamePlay.data.Player.LEVEL;
		// The send itself is not confirmed here; true only means it was handed to the socket.
		socket.Emit("new_message", sm.ToJson());
		return true;
	}

	//say the skill level up
	public bool say_skill_levelup(string info1, string info2, string info3)
	{
		// Returns true once connect has set sp, whether or not say sent the message; say still
		// drops it unless state is 10.
		if (sp == null)
		{
			return false;
		}
		Smsg m_send_sm = new Smsg();
		// The type number sent must match the number the on_message dispatch maps to the receiving
		// callback (13 reaches myonSkillup).
		m_send_sm.type = 13;
		m_send_sm.text = "skill_levelup";
		m_send_sm.subject_name = sp.username;
		m_send_sm.color = "0xffffff";
		m_send_sm.content = new Scontent();
		m_send_sm.content.subject = sp;
		m_send_sm.content.verb = new Sverb();
		m_send_sm.content.verb.action = "skill_levelup";
		m_send_sm.content.verb.info1 = info1;
		m_send_sm.content.verb.info2 = info2;
		m_send_sm.content.verb.info3 = info3;
		m_send_sm.content.object_ = null;
		this.say(m_send_sm);
		return true;
	}

	//send wish contend
	public bool say_wishcraft(string info1, string info2, string info3)
	{
		if (sp == null)
		{
			return false;
		}
		Smsg m_send_sm = new Smsg();
		m_send_sm.type = 11;
		m_send_sm.text = "wishcraft";
		m_send_sm.subject_name = sp.username;
		m_send_sm.color = "0xffffff";
		m_send_sm.content = new Scontent();
		m_send_sm.content.subject = sp;
		m_send_sm.content.verb = new Sverb();
		m_send_sm.content.verb.action = "wishcraft";
		m_send_sm.content.verb.info1 = info1;
		m_send_sm.content.verb.info2 = info2;
		m_send_sm.content.verb.info3 = info3;
		m_send_sm.content.object_ = null;
		this.say(m_send_sm);
		return true;
	}

	//send hero level up
	public bool say_herolevelup(string info1, string info2, string info3)
	{
		if (sp == null)
		{
			return false;
		}
		Smsg m_send_sm = new Smsg();
		m_send_sm.type = 12;
		m_send_sm.text = "herolevelup";
		m_send_sm.subject_name = sp.username;
		m_send_sm.color = "0xffffff";
		m_send_sm.content = new Scontent();
		m_send_sm.content.subject = sp;
		m_send_sm.content.verb = new Sverb();
		m_send_sm.content.verb.action = "herolevelup";
		m_send_sm.content.verb.info1 = info1;
		m_send_sm.content.verb.info2 = info2;
		m_send_sm.content.verb.info3 = info3;
		m_send_sm.content.object_ = null;
		this.say(m_send_sm);
		return true;
	}

	public bool say_clear_stage(string stage, string info2, string info3)
	{
		if (sp == null)
		{
			return false;
		}
		Smsg m_send_sm = new Smsg();
		m_send_sm.type = 3;
		m_send_sm.text = "clear stage";
		m_send_sm.subject_name = sp.username;
		m_send_sm.color = "0xffffff";
		m_send_sm.content = new Scontent();
		m_send_sm.content.subject = sp;
		m_send_sm.content.verb = new Sverb();
		m_send_sm.content.verb.action = "clear stage";
		// Concatenating with string.Empty turns a null stage into an empty string instead of null.
		m_send_sm.content.verb.info1 = string.Empty + stage;
		m_send_sm.content.verb.info2 = info2;
		m_send_sm.content.verb.info3 = info3;
		m_send_sm.content.object_ = null;
		this.say(m_send_sm);
		return true;
	}

	public bool say_goditem(string info1, string info2, string info3)
	{
		if (sp == null)
		{
			return false;
		}
		Smsg m_send_sm = new Smsg();
		m_send_sm.type = 10;
		m_send_sm.text = "goditem";
		m_send_sm.subject_name = sp.username;
		m_send_sm.color = "0xffffff";
		m_send_sm.content = new Scontent();
		m_send_sm.content.subject = sp;
		m_send_sm.content.verb = new Sverb();
		m_send_sm.content.verb.action = "goditem";
		m_send_sm.content.verb.info1 = info1;
		m_send_sm.content.verb.info2 = info2;
		m_send_sm.content.verb.info3 = info3;
		m_send_sm.content.object_ = null;
		this.say(m_send_sm);
		return true;
	}

	public bool say_clearchapeter(string chapter, string info2, string info3)
	{
		if (sp == null)
		{
			return false;
		}
		Smsg m_send_sm = new Smsg();
		m_send_sm.type = 9;
		m_send_sm.text = "clearchapeter";
		m_send_sm.subject_name = sp.username;
		m_send_sm.color = "0xffffff";
		m_send_sm.content = new Scontent();
		m_send_sm.content.subject = sp;
		m_send_sm.content.verb = new Sverb();
		m_send_sm.content.verb.action = "clearchapeter";
		m_send_sm.content.verb.info1 = chapter;
		m_send_sm.content.verb.info2 = info2;
		m_send_sm.content.verb.info3 = info3;
		m_send_sm.content.object_ = null;
		this.say(m_send_sm);
		return true;
	}

	public bool say_upgradeweapon(string info1, string info2, string info3)
	{
		if (sp == null)
		{
			return false;
		}
		Smsg m_send_sm = new Smsg();
		m_send_sm.type = 8;
		m_send_sm.text = "upgradeweapon";
		m_send_sm.subject_name = sp.username;
		m_send_sm.color = "0xffffff";
		m_send_sm.content = new Scontent();
		m_send_sm.content.subject = sp;
		m_send_sm.content.verb = new Sverb();
		m_send_sm.content.verb.action = "upgradeweapon";
		m_send_sm.content.verb.info1 = info1;
		m_send_sm.content.verb.info2 = info2;
		m_send_sm.content.verb.info3 = info3;
		m_send_sm.content.object_ = null;
		this.say(m_send_sm);
		return true;
	}

	public bool say_arena(string strNewAliasId, string strRanknum, string info3)
	{
		if (sp == null)
		{
			return false;
		}
		Smsg m_send_sm = new Smsg();
		m_send_sm.type = 7;
		m_send_sm.text = "arena";
		m_send_sm.subject_name = sp.username;
		m_send_sm.color = "0xffffff";
		m_send_sm.content = new Scontent();
		m_send_sm.content.subject = sp;
		m_send_sm.content.verb = new Sverb();
		m_send_sm.content.verb.action = "arena";
		// On the receiving side, info1 and info2 reach myonarena as its rank and info2 arguments.
		m_send_sm.content.verb.info1 = strNewAliasId;
		m_send_sm.content.verb.info2 = strRanknum;
		m_send_sm.content.verb.info3 = info3;
		m_send_sm.content.object_ = null;
		this.say(m_send_sm);
		return true;
	}

	public bool say_equipment(string info1, string info2, string info3)
	{
		if (sp == null)
		{
			return false;
		}
		Smsg m_send_sm = new Smsg();
		m_send_sm.type = 6;
		m_send_sm.text = "Equipment";
		m_send_sm.subject_name = sp.username;
		m_send_sm.color = "0xffffff";
		m_send_sm.content = new Scontent();
		m_send_sm.content.subject = sp;
		m_send_sm.content.verb = new Sverb();
		m_send_sm.content.verb.action = "equipment";
		m_send_sm.content.verb.info1 = info1;
		m_send_sm.content.verb.info2 = info2;
		m_send_sm.content.verb.info3 = info3;
		m_send_sm.content.object_ = null;
		this.say(m_send_sm);
		return true;
	}
	public bool say_summon(string star,string info2,string info3)
	{
		if (sp == null)
		{
			return false;
		}

		Smsg m_send_sm = new Smsg();
		m_send_sm.type = 2;
		m_send_sm.text = "Summon";
		m_send_sm.subject_name = sp.username;
		m_send_sm.color = "0xffffff";
		m_send_sm.content = new Scontent();
		m_send_sm.content.subject = sp;
		m_send_sm.content.verb = new Sverb();
		m_send_sm.content.verb.action = "Summon";
		m_send_sm.content.verb.info1 = string.Empty + star;
		m_send_sm.content.verb.info2 = info2;
		m_send_sm.content.verb.info3 = info3;
		m_send_sm.content.object_ = null;
		this.say(m_send_sm);
		return true;
	}
	public bool say_limit_break(string star,string info2 ,string info3)
	{
		if (sp == null)
		{
			return false;
		}
		Smsg m_send_sm = new Smsg();
		m_send_sm.type = 5;
		m_send_sm.text = "limit_break";
		m_send_sm.subject_name = sp.username;
		m_send_sm.color = "0xffffff";
		m_send_sm.content = new Scontent();
		m_send_sm.content.subject = sp;
		m_send_sm.content.verb = new Sverb();
		m_send_sm.content.verb.action = "limit_break";
		m_send_sm.content.verb.info1 = string.Empty + star;
		m_send_sm.content.verb.info2 = info2;
		m_send_sm.content.verb.info3 = info3;
		m_send_sm.content.object_ = null;
		this.say(m_send_sm);
		return true;
	}
	public bool say_evolve(string star, string info2, string info3)
	{
		if (sp == null)
		{
			return false;
		}
		Smsg m_send_sm = new Smsg();
		m_send_sm.type = 4;
		m_send_sm.text = "Evolution";
		m_send_sm.subject_name = sp.username;
		m_send_sm.color = "0xffffff";
		m_send_sm.content= new Scontent();
		m_send_sm.content.subject = sp;
		m_send_sm.content.verb = new Sverb();
		m_send_sm.content.verb.action = "evolution";
		m_send_sm.content.verb.info1 = string.Empty + star;
		m_send_sm.content.verb.info2 = info2;
		m_send_sm.content.verb.info3 = info3;
		m_send_sm.content.object_ = null;
		this.say(m_send_sm);
		return true;
	}

	public bool say_player_level_up(string level, string strInfo2, string strInfo3)
	{
		if (sp == null)
		{
			return false;
		}
		Smsg m_send_sm = new Smsg();
		m_send_sm.type = 1;
		m_send_sm.text = "level up";
		m_send_sm.subject_name = sp.username;
		m_send_sm.color = "0xffffff";
		m_send_sm.content = new Scontent();
		m_send_sm.content.subject = sp;
		m_send_sm.content.verb = new Sverb();
		m_send_sm.content.verb.action = "level up";
		m_send_sm.content.verb.info1 = level;
		m_send_sm.content.verb.info2 = strInfo2;
		// Player level-up always sends info3 empty; strInfo2 is sent as info2.
		m_send_sm.content.verb.info3 = string.Empty;
		m_send_sm.content.object_ = null;
		this.say(m_send_sm);
		return true;
	}

	/// <summary>
	/// Plain chat text: type 0 in the public room, with verb action "say" and no object.
	/// </summary>
	public bool say(string message,string color="0xffffff")
	{
		if (!isready())
		{
			return false;
		}
		Smsg sm = new Smsg();
		sm.text = message;

		sm.type = 0;
		sm.subject_name = sp.username;
		sm.color = color;
		sm.room_type = "public";
		Scontent content = new Scontent();
		sm.content = content;
		content.subject = sp;
		Sverb verb = new Sverb();
		verb.action = "say";
		content.verb = verb;
		content.object_ = null;
		//update player info
		sp.username = UserDetails.get().display_name;
		sp.user_id = UserDetails.get().user_id;
		sp.face_id = GamePlay.data.Player.AVATARID;
		sp.img = UserDetails.get().fbid;
		sp.user_level = GamePlay.data.Player.LEVEL;
		socket.Emit("new_message", sm.ToJson());
		return true;
	}

	/// <summary>
	/// Identical to say(string) except room_type is "guild", which makes receivers file it in the
	/// guild history.
	/// </summary>
	public bool sayGuild(string message, string color = "0xffffff")
	{
		if (!isready())
		{
			return false;
		}
		Smsg sm = new Smsg();
		sm.text = message;

		sm.type = 0;
		sm.subject_name = sp.username;
		sm.color = color;
		sm.room_type = "guild";
		Scontent content = new Scontent();
		sm.content = content;
		content.subject = sp;
		Sverb verb = new Sverb();
		verb.action = "say";
		content.verb = verb;
		content.object_ = null;
		//update player info
		sp.username = UserDetails.get().display_name;
		sp.user_id = UserDetails.get().user_id;
		sp.face_id = GamePlay.data.Player.AVATARID;
		sp.img = UserDetails.get().fbid;
		sp.user_level = GamePlay.data.Player.LEVEL;
		socket.Emit("new_message", sm.ToJson());
		return true;
	}

	/// <summary>
	/// Uses the signed-in user's details when UserDetails.get() returns one, otherwise a fixed test
	/// identity; img is always passed empty and later refreshed by the send methods.
	/// </summary>
	public static void StartConnect()
	{
		if (!Obj.isconnected())
		{
			if (UserDetails.get() != null)
			{
		  Obj.connect(UserDetails.get().display_name, UserDetails.get().user_id, GamePlay.data.Player.AVATARID, string.Empty, GamePlay.data.Player.LEVEL);
			}
			else
			{
				Obj.connect("test1", "xxx", 3, string.Empty, 1);
			}
		}
	}
	
	public static void StartForceDisconnect()
	{
		if (Obj != null && Obj.isconnected())
		{
			Obj.Disconnect();
		}
	}

	public static List<Smsg> getListMsg()
	{
		return m_listMsg;
	}

	public static List<Smsg> getListGuildMsg()
	{
		return m_listGuildMsg;
	}

	/// <summary>
	/// Messages are appended at the end, so the last element is the newest; returns null when the
	/// list is empty.
	/// </summary>
	public static Smsg getLatedMsg()
	{
		if (m_listMsg != null && m_listMsg.Count > 0)
		{
			return m_listMsg[m_listMsg.Count - 1];
		}
		else
		{
			return null;
		}
	}

	public static Smsg getLatedGuildMsg()
	{
		if (m_listGuildMsg != null && m_listGuildMsg.Count > 0)
		{
			return m_listGuildMsg[m_listGuildMsg.Count - 1];
		}
		else
		{
			return null;
		}
	}

	/// <summary>
	/// Filters only the public list; since incoming guild messages go to the guild list, a "guild"
	/// query matches only messages filed there by other means.
	/// </summary>
	public static List<Smsg> getListMsgWithType(string strRoomType)
	{
		List<Smsg> listTemp = new List<Smsg>();
		foreach (var sMsg in m_listMsg)
		{
			if (sMsg.room_type.Equals(strRoomType))
			{
				listTemp.Add(sMsg);
			}
		}
		return listTemp;
	}

	/// <summary>
	/// 检查连接状态
	/// </summary>
	public bool isconnected()
	{	
		return 	socket.IsConnected;
	}

	/// <summary>
	/// Requires state 3 or more, i.e. after login_success. It records lastid so a reconnect rejoins
	/// the same room, and it includes the guild id only when it is positive.
	/// </summary>
	public bool joinroom(int room_id)
	{
		Debug.Log("joinroom room_id = " + room_id);
		if (state < 3)
		{
			return false;
		}
		Debug.Log("joinroom state = " + state);
		JSONObject jo = new JSONObject();
		lastid = room_id;
		jo.AddField("chatroom_id", room_id);
		int guildId = GamePlay.data.Player.MyGuildId;
		if (guildId > 0)
		{
			jo.AddField("chatroom_guild_id", guildId);
		}
		Debug.Log("join_public_room : " + jo.ToString());
		socket.Emit("join_public_room", jo);
		// State becomes 10 right after emitting, without waiting for any reply from the server, so
		// sending is enabled at once.
		state = 10;
		return true;
	}

	//监听一个服务器的事件
	void defineon(string eventname, Action<SocketIOEvent> callback)
	{
		socket.On(eventname, callback);
	}
	void Awake()
	{
		if (Obj != null)
		{
			Destroy(this.gameObject);
			return;
		}
		if (dontdestroyonload)
		{
			DontDestroyOnLoad(transform.gameObject);
		}

		// Appends the Socket.IO websocket path unless the configured url already contains it.
		var h5 = url;
		if (!h5.Contains("/socket.io/?EIO=4&transport=websocket"))
		{
			h5 += "/socket.io/?EIO=4&transport=websocket";
		}
		// The url is set on the prefab before Instantiate so the new copy starts with it.
		prefab.GetComponent<SocketIOComponent>().url = h5;




		var pc = Instantiate(prefab);
	
		// Parenting the socket under this object keeps it alive with this object when
		// dontdestroyonload is set.
		pc.transform.SetParent(transform);
		socket = pc.GetComponent<SocketIOComponent>();
		numinstance++;
		Obj = this;
	}

	void Start()
	{

	}

	public static void loadscene()
	{
		//测试socketio的聊天室
		SceneManager.LoadScene("testio");
	}

	void Update()
	{

	}

	void OnDestroy(){
		numinstance--;

	}

	void OnApplicationQuit()
	{
		//关闭端口
		if (socket != null && Obj.isconnected())
		{
			// Same reset as Disconnect except the guild notification flag is left as is and the
			// object is not destroyed.
			socket.Close();
			socket = null;
		}
		state = 0;
		lastid = -999;
		rooms = new List<Sroom>();
		m_listMsg = new List<Smsg>();
		m_listGuildMsg = new List<Smsg>();
		Obj = null;
	}
}
