// The game server stand-in (README): a plain stand-in for the game's servers, not a rebuilt
// server. It answers each command that CallService posts from data/<cmd>.json, serves the files
// under data/static/ at their paths, and the chat (Chat.cs), on 127.0.0.1. A reply's save holds
// only what its command changes: the rest is the saved player's, from the log-in's reply.
using System;
using System.Collections.Specialized;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using System.Web;

public static class GameServer
{
	static string s_strData;

	static void Main(string[] args)
	{
		Start(args.Length > 0 ? args[0] : "8139");
		Thread.Sleep(Timeout.Infinite);
	}

	public static void Start(string strPort)
	{
		s_strData = Path.Combine(AppContext.BaseDirectory, "data");
		HttpListener listener = new HttpListener();
		listener.Prefixes.Add("http://127.0.0.1:" + strPort + "/");
		listener.Start();
		Console.WriteLine("game server stand-in on http://127.0.0.1:" + strPort + "/");
		Task.Run(() =>
		{
			while (true)
			{
				HttpListenerContext ctx = listener.GetContext();
				Task.Run(() =>
				{
					try { Answer(ctx); }
					catch (Exception e) { Console.WriteLine(e); ctx.Response.Abort(); }
				});
			}
		});
	}

	static void Answer(HttpListenerContext ctx)
	{
		HttpListenerRequest req = ctx.Request;
		if (req.IsWebSocketRequest)
		{
			Chat.Join(ctx, s_strData);
			return;
		}

		NameValueCollection form = new NameValueCollection();
		if (req.HttpMethod == "POST")
		{
			using (StreamReader sr = new StreamReader(req.InputStream))
				form = HttpUtility.ParseQueryString(sr.ReadToEnd());
		}

		// The services answer from data/<cmd>.json; every other path is a file under data/static/,
		// where a path ending in "/" (the asset list) names the file without it.
		string strPath = req.Url.AbsolutePath.TrimEnd('/');
		string strStatic = Path.Combine(s_strData, "static", strPath.TrimStart('/'));
		string strService = Path.Combine(s_strData, Path.GetFileName(strPath));
		byte[] reply = null;
		if (form["cmd"] != null)
		{
			reply = Command(form["cmd"], form["data"]);
		}
		else if (File.Exists(strStatic))
		{
			// CallService unzips the static files; ABLoader checks an asset bundle's bytes
			// against the CRC in the asset list and keeps them as they come.
			reply = File.ReadAllBytes(strStatic);
			if (!strStatic.EndsWith(".bin"))
				reply = Gzip(reply);
		}
		else if (File.Exists(strService))
		{
			reply = File.ReadAllBytes(strService);
		}

		Console.WriteLine(req.HttpMethod + " " + req.Url.PathAndQuery + (form["cmd"] != null ? " " + form["cmd"] : string.Empty) + (reply == null ? " 404" : string.Empty));
		if (reply == null)
		{
			ctx.Response.StatusCode = 404;
			reply = Encoding.UTF8.GetBytes("no file for " + strPath + " " + form["cmd"]);
		}
		// The listener drops a kept-alive connection after 15 s idle, sooner than a client's pool lets
		// one go (60 s): a request sent on it as it dropped failed ("Broken pipe"). Each reply closes
		// its connection, so no client holds one that the listener may drop.
		ctx.Response.KeepAlive = false;
		ctx.Response.ContentLength64 = reply.Length;
		ctx.Response.OutputStream.Write(reply, 0, reply.Length);
		ctx.Response.Close();
	}

	// The reply file holds the whole reply with "data" in plain JSON; "data" goes out encoded as
	// CallService decodes it. A value "{{field}}" in the file stands for that field of the request.
	// Where a reply depends on a field's value, data/<cmd>.<field>=<value>.json answers that value.
	static byte[] Command(string strCmd, string strData)
	{
		string strRequest = GameEncryption.Decrypt(strData ?? string.Empty);
		JsonObject request = (strRequest.StartsWith("{") ? JsonNode.Parse(strRequest) as JsonObject : null) ?? new JsonObject();
		string strFile = Path.Combine(s_strData, strCmd + ".json");
		foreach (var field in request)
		{
			string strByValue = Path.Combine(s_strData, strCmd + "." + field.Key + "=" + field.Value + ".json");
			if (field.Value is JsonValue && File.Exists(strByValue))
				strFile = strByValue;
		}
		if (!File.Exists(strFile))
			return null;

		string strReply = File.ReadAllText(strFile);
		foreach (var field in request)
			strReply = strReply.Replace("\"{{" + field.Key + "}}\"", field.Value?.ToJsonString() ?? "null");

		JsonNode reply = JsonNode.Parse(strReply);
		// A reply's save holds only the keys its command changes; each key it lacks is the log-in's.
		JsonObject login = JsonNode.Parse(File.ReadAllText(Path.Combine(s_strData, "user_login_with_user_id.json")))["data"]["gameplay_data"].AsObject();
		if ((reply["data"] as JsonObject)?["gameplay_data"] is JsonObject save && save.All(key => login.ContainsKey(key.Key)))
		{
			JsonObject full = new JsonObject();
			foreach (var key in login)
				full[key.Key] = (save.ContainsKey(key.Key) ? save[key.Key] : key.Value)?.DeepClone();
			reply["data"]["gameplay_data"] = full;
		}
		if (reply["data"] is JsonObject || reply["data"] is JsonArray)
			reply["data"] = GameEncryption.Encrypt(reply["data"].ToJsonString());
		return Encoding.UTF8.GetBytes(reply.ToJsonString());
	}

	static byte[] Gzip(byte[] bytes)
	{
		MemoryStream ms = new MemoryStream();
		using (GZipStream gz = new GZipStream(ms, CompressionMode.Compress))
			gz.Write(bytes, 0, bytes.Length);
		return ms.ToArray();
	}
}
