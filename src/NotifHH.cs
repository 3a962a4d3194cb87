/*
 * Schedules Android local notifications through the Area730 plugin, and reports to Analytics when
 * the app is launched within a day after one should have fired. CheckNotif clears everything,
 * advances a once-per-day rotation of message pairs and schedules three reminders. CheckLaunch
 * compares the current minute with the stored scheduling minute. lastDay, lastNotif and
 * lastNotifMinutes are saved prefs, loaded on first use by CheckL or Schedule.
 */
using UnityEngine;

using System;


public static class NotifHH {
	static long[] Pattern() {
		int pattern = 200;
		int bar = 500;
		long[] v = new long[]{0, pattern, pattern, pattern, pattern, bar, pattern, pattern, pattern, pattern};

		return v;
	}

	static bool inited = false;

	public static void ClearNotifs() {
		scheduled = false;
		Area730.Notifications.AndroidNotifications.cancelAll();
		Area730.Notifications.AndroidNotifications.clearAll();
	}

	public static void CheckNotif() {
		if (!inited) {
			inited = true;
		}
		// ClearNotifs resets scheduled, so every call cancels and reschedules all three
		// notifications.
		ClearNotifs();
		if (!scheduled) {
			long actualDay = NowDays();
			if (actualDay > lastDay.content) {
				lastDay.SetValue(actualDay, false);
				// Rotates through notifNum message pairs, at most one step per new UTC day. Pair n
				// uses entries 2n and 2n+1, which covers entries 0 to 19, while 20 to 23 belong to
				// the fixed reminders.
				lastNotif.SetValue((lastNotif.content + 1 ) % notifNum, false);
			}
			string notifKey = "notifs";
			if (SaveCentral.abtest.content) {
				notifKey = "notifsAlt";
			}

			// 17100 × 5 is 85500 seconds, 15 minutes short of a day; the other two are three and
			// ten days minus 900 seconds.
			Schedule(17100 * 5, Localization.GetText(notifKey, lastNotif.content * 2), Localization.GetText(notifKey, lastNotif.content * 2 + 1), 101);
			Schedule(86400 * 3 - 900, Localization.GetText(notifKey, 20), Localization.GetText(notifKey, 21), 102);
			Schedule(86400 * 10 - 900, Localization.GetText(notifKey, 22), Localization.GetText(notifKey, 23), 103);
			scheduled = true;
		}
	}

	public static void CheckLaunch() {
		CheckL();
	}

	static void CheckL() {
		if (lastDay == null) {
			lastDay = SaveCentral.GetPref("lastDay") as PrefLong;
			lastNotif = SaveCentral.GetPref("lastNotif") as PrefInt;
			lastNotifMinutes = SaveCentral.GetPref("lastNotifMinutes") as PrefLong;
		}

		CheckNotifUsed(1);
		CheckNotifUsed(3);
		CheckNotifUsed(notifNum);
		// Storing 15 minutes before now makes the stored minute plus 1, 3 or 10 days equal the
		// moment each scheduled notification fires.
		lastNotifMinutes.SetValue(NowMinutes() - 15, false);
	}

	private static void CheckNotifUsed(int _days) {
		long elapsedMinutes = NowMinutes() - lastNotifMinutes.content;
		long minutesPastDay = elapsedMinutes - _days * 24 * 60;
		// Counts only launches within a day after the expected firing. Ten minutes in reports
		// 15min, five hours reports 12h, and twenty hours reports 24h.
		if (minutesPastDay >= 0 && minutesPastDay <= 24 * 60) {
			if (minutesPastDay <= 15) {
				Analytics.NotifOpened(_days, "15min");
			} else if (minutesPastDay <= 12 * 60) {
				Analytics.NotifOpened(_days, "12h");
			} else {
				Analytics.NotifOpened(_days, "24h");
			}
		}
	}

	/// <summary>
	/// Whole UTC days since the Unix epoch, truncated.
	/// </summary>
	public static long NowDays() {
		DateTime dateTime = new System.DateTime(1970, 1, 1, 0, 0, 0, 0);
		TimeSpan timeSpan = (DateTime.Now.ToUniversalTime() - dateTime);
		return (long)timeSpan.TotalDays;
	}

	public static long NowMinutes() {
		DateTime dateTime = new System.DateTime(1970, 1, 1, 0, 0, 0, 0);
		TimeSpan timeSpan = (DateTime.Now.ToUniversalTime() - dateTime);
		return (long)timeSpan.TotalMinutes;
	}

	static PrefLong lastDay;
	static PrefLong lastNotifMinutes;
	static PrefInt lastNotif;
	static bool scheduled = false;

	const int notifNum = 10;
	private static int Schedule(int _seconds, string _text1, string _text2, int _id) {
		if (lastDay == null) {
			lastDay = SaveCentral.GetPref("lastDay") as PrefLong;
			lastNotif = SaveCentral.GetPref("lastNotif") as PrefInt;
			lastNotifMinutes = SaveCentral.GetPref("lastNotifMinutes") as PrefLong;
		}
		int id = -1;
		// Non-positive delays schedule nothing, and the delay is passed in milliseconds.
		if (_seconds > 0) {
			lastNotifMinutes.SetValue(NowMinutes() - 15, false);
			Area730.Notifications.NotificationBuilder nb = 
				new Area730.Notifications.NotificationBuilder(_id, _text1, _text2);
	        nb.setTicker(_text1)
	            .setDelay(_seconds * 1000)
	            .setLargeIcon("main")
	            .setSmallIcon("small")
	            .setAutoCancel(true);

			Area730.Notifications.AndroidNotifications.scheduleNotification(nb.build());
		}
		return id;
	}
}
