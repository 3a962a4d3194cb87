/*
 * Holds, as a Unity asset, a list of notification entries and an activity class name, and prints
 * each entry on request.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Area730.Notifications {
	[System.Serializable]
	public class DataHolder : ScriptableObject
	{
		public List<NotificationInstance> notifications = new List<NotificationInstance>();

		public string unityClass = "com.unity3d.player.UnityPlayerNativeActivity";

		public void print() {
			foreach( NotificationInstance ins in notifications) {
				ins.Print();
			}
		}
	}
}
