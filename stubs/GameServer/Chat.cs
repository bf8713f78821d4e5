// The game server stand-in's chat (README): a plain stand-in for the chat server that
// socketmanager talks to, socket.io (engine.io 4) over a WebSocket. It sends the events in
// data/chat.json ("initial" on connect, "login_success" on "login", a welcome notice on
// "join_public_room") and passes each "new_message" on to everyone in the sender's room.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.WebSockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;

static class Chat
{
	class Client
	{
		public WebSocket ws;
		public int room;
		public int guild;
	}

	static readonly List<Client> s_clients = new List<Client>();

	public static void Join(HttpListenerContext ctx, string strData)
	{
		JsonNode events = JsonNode.Parse(File.ReadAllText(Path.Combine(strData, "chat.json")));
		Client c = new Client { ws = ctx.AcceptWebSocketAsync(null).Result.WebSocket };
		lock (s_clients)
			s_clients.Add(c);
		string strSid = Guid.NewGuid().ToString("N");
		Send(c, "0{\"sid\":\"" + strSid + "\",\"upgrades\":[],\"pingInterval\":25000,\"pingTimeout\":20000,\"maxPayload\":1000000}");
		Task.Run(async () =>
		{
			while (c.ws.State == WebSocketState.Open)
			{
				await Task.Delay(25000);
				Send(c, "2");
			}
		});
		try
		{
			string strPacket;
			while ((strPacket = Receive(c.ws)) != null)
			{
				Console.WriteLine("chat < " + strPacket);
				if (strPacket.StartsWith("40"))
				{
					Send(c, "40{\"sid\":\"" + strSid + "\"}");
					Emit(c, "initial", events["initial"]);
				}
				else if (strPacket.StartsWith("41"))
				{
					break;
				}
				else if (strPacket.StartsWith("42"))
				{
					JsonArray ev = JsonNode.Parse(strPacket.Substring(2)).AsArray();
					JsonNode data = ev.Count > 1 ? ev[1] : null;
					switch ((string)ev[0])
					{
						case "login":
							Emit(c, "login_success", events["login_success"]);
							break;
						case "join_public_room":
							c.room = (int)data["chatroom_id"];
							c.guild = data["chatroom_guild_id"] != null ? (int)data["chatroom_guild_id"] : 0;
							Emit(c, "on_message", events["welcome"]);
							if (c.guild > 0)
								Emit(c, "on_message", events["welcome_guild"]);
							break;
						case "new_message":
							bool bGuild = (string)data["room_type"] == "guild";
							lock (s_clients)
							{
								foreach (Client to in s_clients)
								{
									if (bGuild ? to.guild > 0 && to.guild == c.guild : to.room == c.room)
										Emit(to, "on_message", data);
								}
							}
							break;
					}
				}
			}
		}
		finally
		{
			lock (s_clients)
				s_clients.Remove(c);
			c.ws.Dispose();
		}
	}

	static void Emit(Client c, string strEvent, JsonNode data)
	{
		Send(c, "42" + new JsonArray(strEvent, data?.DeepClone()).ToJsonString());
	}

	static void Send(Client c, string strPacket)
	{
		byte[] bytes = Encoding.UTF8.GetBytes(strPacket);
		lock (c)
		{
			if (c.ws.State == WebSocketState.Open)
				c.ws.SendAsync(new ArraySegment<byte>(bytes), WebSocketMessageType.Text, true, CancellationToken.None).Wait();
		}
	}

	static string Receive(WebSocket ws)
	{
		byte[] buffer = new byte[8192];
		MemoryStream ms = new MemoryStream();
		WebSocketReceiveResult result;
		do
		{
			try
			{
				result = ws.ReceiveAsync(new ArraySegment<byte>(buffer), CancellationToken.None).Result;
			}
			catch (AggregateException)
			{
				return null;
			}
			if (result.MessageType == WebSocketMessageType.Close)
			{
				ws.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, null, CancellationToken.None).Wait();
				return null;
			}
			ms.Write(buffer, 0, result.Count);
		}
		while (!result.EndOfMessage);
		return Encoding.UTF8.GetString(ms.ToArray());
	}
}
