// Engine stand-in: the GAME_SERVER setting shared by WWW and the plug-ins' network clients.
using System;
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Plugins")]

namespace UnityEngine.Networking
{
	/// <summary>
	/// When the environment variable GAME_SERVER is set (http://127.0.0.1:PORT), every request goes
	/// to that address instead of the host that the code names, path and query kept; unset, there
	/// is no network.
	/// </summary>
	internal static class GameServer
	{
		internal const string NoNetwork = "Cannot resolve destination host";

		/// <summary>The address a request for url goes to, or null when there is no network.</summary>
		internal static Uri Redirect(Uri url)
		{
			string server = Environment.GetEnvironmentVariable("GAME_SERVER");
			if (string.IsNullOrEmpty(server))
				return null;
			var to = new Uri(server);
			return new UriBuilder(url) { Scheme = to.Scheme, Host = to.Host, Port = to.Port }.Uri;
		}
	}
}
