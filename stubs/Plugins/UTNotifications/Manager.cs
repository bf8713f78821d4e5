// Stand-in of the push and local notification plug-in (UTNotifications): it initialises, no
// provider ever registers, nothing is shown, received or clicked.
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

		public bool Initialize(bool willHandleReceivedNotifications, int startId = 0, bool incrementalId = false) { return true; }

		public bool NotificationsEnabled() { return true; }

		public void ScheduleNotification(int triggerInSeconds, string title, string text, int id) { }

		public void CancelNotification(int id) { }
	}
}
