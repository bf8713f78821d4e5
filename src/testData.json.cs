/*
 * Plain data classes for chat traffic, each turning itself into a JSONObject through its ToJson
 * override and, for incoming data, reading itself back from one. An Smsg holds an Scontent, which
 * holds Splayer subject and object entries and an Sverb whose action and info1 to info3 carry the
 * event details. Slogin wraps an Splayer and the handshake answer for the login request. Sroom is
 * a plain id and name pair built from the login_success room list.
 */
using SocketIO;
//模拟的聊天室json
public class Sroom
{
	public string name;
	public int id;

	public Sroom(int id_, string name_)
	{
		id = id_;
		name = name_;
	}
	public override string ToString()
	{
		// Example: id 2 and name "lobby" give "(2,lobby)".
		return "(" + id + "," + name + ")";
	}
}

public class Jsonobjectbase
{
	public Jsonobjectbase()
	{

	}

	public virtual JSONObject ToJson()
	{
		// The base returns null; each subclass supplies its own JSON.
		return null;
	}
}

/// <summary>
/// 玩家的基础信息,用json表示
/// </summary>
public class Splayer : Jsonobjectbase
{
	public string username;
	public string user_id;
	public int face_id;
	public string img;
	public int user_level;

	//json -> who
	public Splayer(JSONObject js)
	{
		// All five fields must be present, since each GetField result is read without a null
		// check.
		username = js.GetField("username").str;
		user_id = js.GetField("user_id").str;
		face_id =(int) js.GetField("face_id").n;
		img = js.GetField("img").str;
		user_level =(int) js.GetField("user_level").n;
	}

	public Splayer()
	{
	}

	public override JSONObject ToJson()
	{
		JSONObject jo = new JSONObject();
		jo.AddField("username", username);
		jo.AddField("user_id", user_id);
		jo.AddField("face_id", face_id);
		jo.AddField("img", img);
		jo.AddField("user_level", user_level);
		return jo;
	}
}

/// <summary>
/// 使用josn表示登陆的信息
/// </summary>
public class Slogin : Jsonobjectbase
{
	public Splayer player;
	public int endcode;

	public Slogin() {}

	public override JSONObject ToJson()
	{
		JSONObject jo = new JSONObject();
		jo.AddField("user", player.ToJson());
		jo.AddField("endcode", endcode);
		return jo;
	}
}

/// <summary>
/// 聊天的内容
/// </summary>
public class Scontent : Jsonobjectbase
{
	public Splayer subject;
	public Splayer object_;
	public Sverb verb;

	public Scontent() {}

	public Scontent(JSONObject js)
	{

		// Each part is built only if its field is present, so missing parts stay null.
		if(js.GetField("verb") != null){
			verb = new Sverb(js.GetField("verb"));
		}
		if(js.GetField("subject") != null){
			subject = new Splayer(js.GetField("subject"));
		}
		if(js.GetField("object") != null)
		{
			object_ = new Splayer(js.GetField("object"));
		}


	}

	public override JSONObject ToJson()
	{
		JSONObject jo = new JSONObject();
		// subject and verb must be set before calling; object is written as a null value when
		// absent.
		jo.AddField("subject", subject.ToJson());
		jo.AddField("verb", verb.ToJson());
		jo.AddField("object", object_ != null ? object_.ToJson() : null);
		return jo;
	}
}

public class Smsg : Jsonobjectbase
{
	public int type;
	public string subject_name;
	public string text;
	public string color;
	public string room_type;

	public Scontent content;

	public Smsg() {}

	public Smsg(JSONObject js)
	{
		// type is required; the other fields are optional and stay null when missing.
		type = (int)js.GetField("type").n;
		if (js.HasField("subject_name"))
		{
			subject_name = js.GetField("subject_name").str;
		}
		if (js.HasField("text"))
		{
			text = js.GetField("text").str;
		}
		if (js.HasField("color"))
		{
			color = js.GetField("color").str;
		}
		if (js.HasField("room_type"))
		{
			room_type = js.GetField("room_type").str;
		}

		if (js.HasField("content") && js.GetField("content") != null)
		{
			content = new Scontent(js.GetField("content"));
		}
	}

	public override JSONObject ToJson()
	{
		JSONObject jo = new JSONObject();


		// Every field is written even when null; content is added only when set.
		jo.AddField("type", type);
		jo.AddField("subject_name", subject_name);
		jo.AddField("text", text);
		jo.AddField("color", color);
		jo.AddField("room_type", room_type);
		if (content!=null)
		{
			jo.AddField("content", content.ToJson());
		}


		return jo;
	}
}

/// <summary>
/// 劝话的实际内容
/// </summary>
public class Sverb : Jsonobjectbase
{
	public string action;
	public string info1;
	public string info2;
	public string info3;

	public Sverb(JSONObject js)
	{
		// All four fields must be present, since each GetField result is read without a null
		// check.
		action = js.GetField("action").str;
		info1 = js.GetField("info1").str;
		info2 = js.GetField("info2").str;
		info3 = js.GetField("info3").str;
	}

	public Sverb() {}

	public override JSONObject ToJson()
	{
		JSONObject jo = new JSONObject();

		jo.AddField("action", action);
		jo.AddField("info1", info1);
		jo.AddField("info2", info2);
		jo.AddField("info3", info3);
		return jo;
	}
}
