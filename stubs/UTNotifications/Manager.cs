// Stand-in for UTNotifications' Manager: scheduled notifications are kept in a list and never shown.
using System;
using System.Collections.Generic;

namespace UTNotifications
{
	public class Manager
	{
		public class ScheduledNotification
		{
			public int id;
			public string title;
			public string text;
			public DateTime triggerAt;
			public IDictionary<string, string> userData;
			public string notificationProfile;
		}

		private static Manager sInstance;
		public static Manager Instance { get { return sInstance ?? (sInstance = new Manager()); } }

		public readonly List<ScheduledNotification> notifications = new List<ScheduledNotification>();
		public bool initialized { get; private set; }
		public bool notificationsEnabled { get; private set; } = true;

		public bool Initialize(bool willHandleReceivedNotifications, int startId = 0, bool incrementalId = false)
		{
			initialized = true;
			return true;
		}

		public void SetNotificationsEnabled(bool enabled)
		{
			notificationsEnabled = enabled;
		}

		// A notification with the same id replaces the earlier one; none is kept while notifications are disabled.
		public void ScheduleNotification(int triggerInSeconds, string title, string text, int id, IDictionary<string, string> userData = null, string notificationProfile = null)
		{
			notifications.RemoveAll(n => n.id == id);
			if (!notificationsEnabled)
				return;
			notifications.Add(new ScheduledNotification {
				id = id, title = title, text = text, triggerAt = DateTime.UtcNow.AddSeconds(triggerInSeconds),
				userData = userData, notificationProfile = notificationProfile });
		}

		// The ones whose time has come count as shown; hiding drops them.
		public void HideAllNotifications()
		{
			DateTime now = DateTime.UtcNow;
			notifications.RemoveAll(n => n.triggerAt <= now);
		}

		public void CancelAllNotifications()
		{
			DateTime now = DateTime.UtcNow;
			notifications.RemoveAll(n => n.triggerAt > now);
		}
	}
}
