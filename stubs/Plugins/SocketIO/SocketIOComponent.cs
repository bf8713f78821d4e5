// Replacement of the socket.io plug-in's client (SocketIO.SocketIOComponent): hands on to the
// SocketIOClient package (socket.io 5 over engine.io 4, WebSocket transport, text frames). It
// connects where the GAME_SERVER setting points (no network when unset); events are handed to
// the handlers on the frame loop, in this component's Update.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Text.Json;
using System.Threading.Tasks;
using SocketIOClient.Common;
using UnityEngine;
using UnityEngine.Networking;

namespace SocketIO
{
	public class SocketIOEvent
	{
		public SocketIOEvent(string name, JSONObject data)
		{
			this.name = name;
			this.data = data;
		}

		public string name { get; }
		public JSONObject data { get; }
	}

	public class SocketIOComponent : MonoBehaviour
	{
		/// <summary>The server, e.g. http://host:port/socket.io/?EIO=4&transport=websocket.</summary>
		public string url;

		private readonly Dictionary<string, List<Action<SocketIOEvent>>> m_handlers = new Dictionary<string, List<Action<SocketIOEvent>>>();
		private readonly ConcurrentQueue<SocketIOEvent> m_received = new ConcurrentQueue<SocketIOEvent>();
		private SocketIOClient.SocketIO m_client;

		public bool IsConnected { get { return m_client != null && m_client.Connected; } }

		public void On(string ev, Action<SocketIOEvent> callback)
		{
			if (!m_handlers.TryGetValue(ev, out var list))
				m_handlers[ev] = list = new List<Action<SocketIOEvent>>();
			list.Add(callback);
		}

		/// <summary>Connects in the background; "connect", "disconnect" and "error" come as events.</summary>
		public void Connect()
		{
			if (m_client != null)
				return;
			Uri server = GameServer.Redirect(new Uri(url));
			if (server == null)
			{
				m_received.Enqueue(new SocketIOEvent("error", null));
				return;
			}
			int at = server.AbsolutePath.IndexOf("/socket.io", StringComparison.Ordinal);
			var client = new SocketIOClient.SocketIO(new Uri(server.GetLeftPart(UriPartial.Authority)), new SocketIOClient.SocketIOOptions
			{
				EIO = EngineIO.V4,
				Transport = TransportProtocol.WebSocket,
				Path = (at < 0 ? server.AbsolutePath : server.AbsolutePath.Substring(0, at)).TrimEnd('/') + "/socket.io"
			});
			client.OnConnected += (s, e) => m_received.Enqueue(new SocketIOEvent("connect", null));
			client.OnDisconnected += (s, reason) => m_received.Enqueue(new SocketIOEvent("disconnect", null));
			client.OnError += (s, error) => m_received.Enqueue(new SocketIOEvent("error", null));
			client.OnAny((name, context) =>
			{
				JsonElement data = context.GetValue<JsonElement>(0);
				m_received.Enqueue(new SocketIOEvent(name, data.ValueKind == JsonValueKind.Undefined ? null : new JSONObject(data.GetRawText())));
				return Task.CompletedTask;
			});
			m_client = client;
			Run(client.ConnectAsync());
		}

		public void Emit(string ev, JSONObject data)
		{
			if (m_client == null)
				return;
			Run(m_client.EmitAsync(ev, new object[] { JsonDocument.Parse(data.ToString()).RootElement }));
		}

		public void Close()
		{
			SocketIOClient.SocketIO client = m_client;
			m_client = null;
			if (client != null)
				Run(client.DisconnectAsync().ContinueWith(t => client.Dispose()));
		}

		private void Run(Task task)
		{
			task.ContinueWith(t => m_received.Enqueue(new SocketIOEvent("error", null)), TaskContinuationOptions.OnlyOnFaulted);
		}

		private void Update()
		{
			while (m_received.TryDequeue(out SocketIOEvent e))
			{
				if (m_handlers.TryGetValue(e.name, out var list))
					foreach (var handler in list.ToArray())
						handler(e);
			}
		}

		private void OnDestroy()
		{
			Close();
		}
	}
}
