// Stand-in of the analytics service's plug-in (FlurryAnalytics): sessions, users and events go nowhere.
using System.Collections.Generic;

public class FlurryAnalytics
{
	public static FlurryAnalytics Instance { get; } = new FlurryAnalytics();

	public void SetDebugLogEnabled(bool enabled) { }

	public void StartSession(string iosApiKey, string androidApiKey, bool sendCrashReports) { }

	public void SetUserId(string userId) { }

	public void LogEvent(string eventName) { }

	public void LogEventWithParameters(string eventName, Dictionary<string, string> parameters) { }
}
