// Replacement of the HTTP client plug-in (CI.HttpClient): hands on to System.Net.Http; requests go
// where the GAME_SERVER setting points (no network when unset), and callbacks run on the frame loop.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Networking;

namespace CI.HttpClient
{
	public enum HttpCompletionOption
	{
		/// <summary>One callback with the whole body.</summary>
		AllResponseContent,
		/// <summary>One callback a chunk, in order; the last has PercentageComplete 100.</summary>
		StreamResponseContent
	}

	public class ByteArrayContent
	{
		private readonly byte[] m_content;
		private readonly string m_mediaType;

		public ByteArrayContent(byte[] content, string mediaType)
		{
			m_content = content;
			m_mediaType = mediaType;
		}

		internal System.Net.Http.HttpContent ToContent()
		{
			var content = new System.Net.Http.ByteArrayContent(m_content);
			content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue(m_mediaType);
			return content;
		}
	}

	/// <summary>Upload progress; the replacement reports none.</summary>
	public class UploadStatusMessage { }

	/// <summary>A reply, or a part of one. On failure Exception is set and Data is empty.</summary>
	public class HttpResponseMessage<T>
	{
		public T Data { get; internal set; }
		public Exception Exception { get; internal set; }
		public HttpStatusCode StatusCode { get; internal set; }
		public bool IsSuccessStatusCode { get { return Exception == null && (int)StatusCode >= 200 && (int)StatusCode < 300; } }
		public int PercentageComplete { get; internal set; }
	}

	public class HttpClient
	{
		private static readonly System.Net.Http.HttpClient s_http = new System.Net.Http.HttpClient { Timeout = System.Threading.Timeout.InfiniteTimeSpan };

		private readonly CancellationTokenSource m_abort = new CancellationTokenSource();

		/// <summary>Milliseconds a request may take.</summary>
		public int Timeout { get; set; } = 100000;

		public void Abort()
		{
			m_abort.Cancel();
		}

		public void GetString(Uri uri, Action<HttpResponseMessage<string>> responseCallback)
		{
			Send(System.Net.Http.HttpMethod.Get, uri, null, HttpCompletionOption.AllResponseContent, responseCallback, bytes => System.Text.Encoding.UTF8.GetString(bytes));
		}

		public void GetByteArray(Uri uri, HttpCompletionOption completionOption, Action<HttpResponseMessage<byte[]>> responseCallback)
		{
			Send(System.Net.Http.HttpMethod.Get, uri, null, completionOption, responseCallback, bytes => bytes);
		}

		public void Post(Uri uri, ByteArrayContent content, Action<HttpResponseMessage<string>> responseCallback, Action<UploadStatusMessage> uploadStatusCallback)
		{
			Send(System.Net.Http.HttpMethod.Post, uri, content, HttpCompletionOption.AllResponseContent, responseCallback, bytes => System.Text.Encoding.UTF8.GetString(bytes));
		}

		private void Send<T>(System.Net.Http.HttpMethod method, Uri uri, ByteArrayContent content, HttpCompletionOption option,
			Action<HttpResponseMessage<T>> callback, Func<byte[], T> read)
		{
			FrameLoop.Ensure();
			var cancel = CancellationTokenSource.CreateLinkedTokenSource(m_abort.Token);
			cancel.CancelAfter(Timeout);
			Task.Run(async () =>
			{
				try
				{
					Uri to = GameServer.Redirect(uri);
					if (to == null)
						throw new System.Net.Http.HttpRequestException(GameServer.NoNetwork);
					var request = new System.Net.Http.HttpRequestMessage(method, to);
					if (content != null)
						request.Content = content.ToContent();
					using (var response = await s_http.SendAsync(request, System.Net.Http.HttpCompletionOption.ResponseHeadersRead, cancel.Token))
					using (Stream stream = await response.Content.ReadAsStreamAsync(cancel.Token))
					{
						long length = response.Content.Headers.ContentLength ?? 0;
						var body = new MemoryStream();
						long total = 0;
						byte[] chunk = await ReadChunk(stream, cancel.Token);
						while (true)
						{
							// A chunk is handed on once the next is read, so the last is known as the last.
							byte[] next = chunk.Length > 0 ? await ReadChunk(stream, cancel.Token) : chunk;
							total += chunk.Length;
							bool last = next.Length == 0;
							if (option == HttpCompletionOption.StreamResponseContent)
								Deliver(callback, new HttpResponseMessage<T>
								{
									Data = read(chunk), StatusCode = response.StatusCode,
									PercentageComplete = last ? 100 : length > 0 ? (int)Math.Min(99, total * 100 / length) : 0
								});
							else
								body.Write(chunk, 0, chunk.Length);
							if (last)
								break;
							chunk = next;
						}
						if (option == HttpCompletionOption.AllResponseContent)
							Deliver(callback, new HttpResponseMessage<T>
							{
								Data = read(body.ToArray()), StatusCode = response.StatusCode, PercentageComplete = 100
							});
					}
				}
				catch (Exception e)
				{
					Deliver(callback, new HttpResponseMessage<T> { Data = read(new byte[0]), Exception = e });
				}
				finally
				{
					cancel.Dispose();
				}
			});
		}

		private static async Task<byte[]> ReadChunk(Stream stream, CancellationToken token)
		{
			var buffer = new byte[16384];
			int n = await stream.ReadAsync(buffer, 0, buffer.Length, token);
			Array.Resize(ref buffer, n);
			return buffer;
		}

		private static void Deliver<T>(Action<HttpResponseMessage<T>> callback, HttpResponseMessage<T> message)
		{
			if (callback != null)
				FrameLoop.Queue.Enqueue(() => callback(message));
		}

		/// <summary>Runs the callbacks on the frame loop: a hidden object kept across scenes drains them each Update.</summary>
		private sealed class FrameLoop : MonoBehaviour
		{
			internal static readonly ConcurrentQueue<Action> Queue = new ConcurrentQueue<Action>();
			private static FrameLoop s_instance;

			internal static void Ensure()
			{
				if (s_instance != null)
					return;
				var go = new GameObject("CI.HttpClient");
				DontDestroyOnLoad(go);
				s_instance = go.AddComponent<FrameLoop>();
			}

			private void Update()
			{
				while (Queue.TryDequeue(out Action action))
				{
					try
					{
						action();
					}
					catch (Exception e)
					{
						Debug.LogException(e);
					}
				}
			}
		}
	}
}
