// Stand-in of the push and local notification plug-in (UTNotifications): it initialises and, as a
// device's push provider does, hands the game a registration id for this device; a local
// notification scheduled or cancelled is printed, and nothing is shown, received or clicked.
using System;
using System.Collections.Generic;

namespace UTNotifications
{
	public class ReceivedNotification { }

	public class Manager
	{
		public static Manager Instance { get; } = new Manager();

		public event Action<string, string> OnSendRegistrationId;
		public event Action<ReceivedNotification> OnNotificationClicked;
		public event Action<IList<ReceivedNotification>> OnNotificationsReceived;

		public bool Initialize(bool willHandleReceivedNotifications, int startId = 0, bool incrementalId = false)
		{
			OnSendRegistrationId?.Invoke("stand-in", "push-" + UnityEngine.SystemInfo.deviceUniqueIdentifier);
			return true;
		}

		public bool NotificationsEnabled() { return true; }

		public void ScheduleNotification(int triggerInSeconds, string title, string text, int id)
		{
			UnityEngine.Debug.Log("notification " + id + " scheduled in " + triggerInSeconds + " s: " + title + " / " + text);
		}

		public void CancelNotification(int id)
		{
			UnityEngine.Debug.Log("notification " + id + " cancelled");
		}
	}
}
