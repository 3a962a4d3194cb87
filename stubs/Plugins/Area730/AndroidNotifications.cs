// Stands in for Area730's Android notifications: the phone's notification service; scheduled notifications are kept and printed, cancel/clear drop them.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Area730.Notifications {
	[Serializable]
	public class NotificationInstance {
		public int id;
		public string title;
		public string body;
		public string ticker;
		public long delay;
		public string largeIcon;
		public string smallIcon;
		public bool autoCancel;

		internal string Text() { return "#" + id + " in " + (delay / 1000) + " s: " + title + " | " + body; }

		public void Print() { Debug.Log("[notification] " + Text()); }
	}

	public class NotificationBuilder {
		NotificationInstance n = new NotificationInstance();

		public NotificationBuilder(int _id, string _title, string _body) {
			n.id = _id;
			n.title = _title;
			n.body = _body;
		}

		public NotificationBuilder setTicker(string _ticker) { n.ticker = _ticker; return this; }
		public NotificationBuilder setDelay(long _delayMs) { n.delay = _delayMs; return this; }
		public NotificationBuilder setLargeIcon(string _icon) { n.largeIcon = _icon; return this; }
		public NotificationBuilder setSmallIcon(string _icon) { n.smallIcon = _icon; return this; }
		public NotificationBuilder setAutoCancel(bool _autoCancel) { n.autoCancel = _autoCancel; return this; }
		public NotificationInstance build() { return n; }
	}

	public static class AndroidNotifications {
		internal static readonly List<NotificationInstance> scheduled = new List<NotificationInstance>();

		public static void scheduleNotification(NotificationInstance _notification) {
			scheduled.Add(_notification);
			Debug.Log("[notification] scheduled " + _notification.Text());
		}

		public static void cancelAll() {
			Debug.Log("[notification] cancelled " + scheduled.Count);
			scheduled.Clear();
		}

		/// <summary>
		/// Here it empties the scheduled list without a log line, just like cancelAll; in Area730's
		/// plugin clearAll removes notifications already shown, while cancelAll cancels pending
		/// ones.
		/// </summary>
		public static void clearAll() {
			scheduled.Clear();
		}
	}
}
