// Engine stand-in: WWW, a download the scripts poll or yield on. Real HTTP (GAME_SERVER setting,
// see GameServer) and real local files (file:// or a plain path).
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine.Networking;

namespace UnityEngine
{
	public class WWW : CustomYieldInstruction, IDisposable
	{
		private static readonly HttpClient s_http = new HttpClient();

		private readonly Task m_task;
		private byte[] m_bytes;
		private string m_error;
		private long m_length = -1;
		private long m_read;
		private AssetBundle m_assetBundle;

		public WWW(string url)
		{
			this.url = url;
			m_task = Task.Run(Load);
		}

		/// <summary>The stand-in keeps no cache: every call downloads.</summary>
		public static WWW LoadFromCacheOrDownload(string url, int version)
		{
			return new WWW(url);
		}

		public string url { get; }

		private readonly int m_frame = Time.frameCount;

		/// <summary>Done once the download has finished, and never in the frame that started it, as
		/// the engine's is (a script that starts several and counts their callbacks relies on it).</summary>
		public bool isDone { get { return m_task.IsCompleted && Time.frameCount > m_frame; } }

		public override bool keepWaiting { get { return !isDone; } }

		public float progress
		{
			get
			{
				if (isDone)
					return 1f;
				long length = m_length;
				return length > 0 ? Mathf.Clamp01((float)Interlocked.Read(ref m_read) / length) : 0f;
			}
		}

		/// <summary>Null on success; otherwise what went wrong, e.g. "404 Not Found".</summary>
		public string error { get { return isDone ? m_error : null; } }

		public byte[] bytes { get { return isDone && m_bytes != null ? m_bytes : new byte[0]; } }

		public string text
		{
			get
			{
				byte[] data = bytes;
				int bom = data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF ? 3 : 0;
				return Encoding.UTF8.GetString(data, bom, data.Length - bom);
			}
		}

		/// <summary>A blank texture when data came, as the engine draws nothing.</summary>
		public Texture2D texture { get { return bytes.Length > 0 ? new Texture2D() : null; } }

		/// <summary>A blank clip when data came, as the engine plays nothing.</summary>
		public AudioClip GetAudioClip(bool threeD, bool stream)
		{
			return bytes.Length > 0 ? new AudioClip { name = FileName } : null;
		}

		/// <summary>The bundle the data holds, named after the file; its assets are placeholders. None on an error.</summary>
		public AssetBundle assetBundle
		{
			get
			{
				if (m_assetBundle == null && error == null && bytes.Length > 0)
					m_assetBundle = new AssetBundle(FileName);
				return m_assetBundle;
			}
		}

		private string FileName { get { return Path.GetFileName(url.Split('?')[0]); } }

		public void Dispose() { }

		/// <summary>Form encoding: a space becomes '+'.</summary>
		public static string EscapeURL(string s)
		{
			return WebUtility.UrlEncode(s);
		}

		/// <summary>The inverse of EscapeURL: '+' becomes a space.</summary>
		public static string UnEscapeURL(string s)
		{
			return WebUtility.UrlDecode(s);
		}

		private async Task Load()
		{
			try
			{
				bool local = url.StartsWith("file://", StringComparison.OrdinalIgnoreCase);
				if (local || !Uri.TryCreate(url, UriKind.Absolute, out Uri uri) || uri.IsFile)
				{
					string path = local ? "/" + url.Substring(7).TrimStart('/') : url;
					if (!File.Exists(path))
					{
						m_error = "Couldn't open file " + path;
						return;
					}
					m_bytes = await File.ReadAllBytesAsync(path);
					return;
				}

				Uri to = GameServer.Redirect(uri);
				if (to == null)
				{
					m_error = GameServer.NoNetwork;
					return;
				}
				using (HttpResponseMessage response = await s_http.GetAsync(to, HttpCompletionOption.ResponseHeadersRead))
				{
					m_length = response.Content.Headers.ContentLength ?? -1;

					var body = new MemoryStream();
					using (Stream stream = await response.Content.ReadAsStreamAsync())
					{
						var buffer = new byte[16384];
						int n;
						while ((n = await stream.ReadAsync(buffer, 0, buffer.Length)) > 0)
						{
							body.Write(buffer, 0, n);
							Interlocked.Add(ref m_read, n);
						}
					}
					m_bytes = body.ToArray();
					if (!response.IsSuccessStatusCode)
						m_error = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			}
			catch (Exception e)
			{
				m_error = e.Message;
			}
		}
	}
}
