// Stand-in of the sign-in service's SDK (Facebook.Unity): it initialises, nobody is ever logged in,
// a log-in or an app request is cancelled and a graph call fails; as the SDK's answers come from
// its native side, each callback runs on a later frame, not inside the call.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
	public delegate void InitDelegate();
	public delegate void HideUnityDelegate(bool isUnityShown);
	public delegate void FacebookDelegate<T>(T result) where T : IResult;

	public enum HttpMethod { GET, POST, DELETE }

	public interface IResult
	{
		string Error { get; }
		string RawResult { get; }
		bool Cancelled { get; }
	}

	public interface ILoginResult : IResult
	{
		AccessToken AccessToken { get; }
	}

	public interface IGraphResult : IResult { }

	public interface IAppRequestResult : IResult { }

	public class AccessToken
	{
		/// <summary>Nobody is logged in, so there is no token.</summary>
		public static AccessToken CurrentAccessToken { get { return null; } }
	}

	public static class FB
	{
		public static bool IsInitialized { get; private set; }

		public static bool IsLoggedIn { get { return false; } }

		public static void Init(InitDelegate onInitComplete = null, HideUnityDelegate onHideUnity = null, string authResponse = null)
		{
			Later(() => { IsInitialized = true; onInitComplete?.Invoke(); });
		}

		public static void ActivateApp() { }

		public static void LogOut() { }

		public static void LogInWithReadPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
		{
			Later(() => callback?.Invoke(new Result(null, true)));
		}

		public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback = null, IDictionary<string, string> formData = null)
		{
			Later(() => callback?.Invoke(new Result("not logged in", false)));
		}

		public static void AppRequest(string message, IEnumerable<string> to = null, IEnumerable<object> filters = null, IEnumerable<string> excludeIds = null,
			int? maxRecipients = null, string data = "", string title = "", FacebookDelegate<IAppRequestResult> callback = null)
		{
			Later(() => callback?.Invoke(new Result(null, true)));
		}

		// the SDK's own object, kept across scenes, answers on the frame after the call's (a call
		// made between frames, as a Player's send, belongs to the frame that follows)
		private static void Later(Action answer)
		{
			if (s_answers == null)
			{
				var go = new GameObject("UnityFacebookSDKPlugin");
				UnityEngine.Object.DontDestroyOnLoad(go);
				s_answers = go.AddComponent<Answers>();
			}
			s_answers.StartCoroutine(Answers.Next(answer));
		}

		private static Answers s_answers;

		private sealed class Answers : MonoBehaviour
		{
			internal static IEnumerator Next(Action answer)
			{
				yield return new WaitForEndOfFrame();
				yield return null;
				answer();
			}
		}

		private sealed class Result : ILoginResult, IGraphResult, IAppRequestResult
		{
			public Result(string error, bool cancelled)
			{
				Error = error;
				Cancelled = cancelled;
				RawResult = cancelled ? "{\"cancelled\":true}" : "{}";
			}

			public string Error { get; }
			public string RawResult { get; }
			public bool Cancelled { get; }
			public AccessToken AccessToken { get { return null; } }
		}
	}
}
