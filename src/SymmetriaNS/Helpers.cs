/*
 * Reads the Android device ID through the Java bridge on each access, and combines it with the
 * current tick count to give IDs that differ between calls on the same device.
 */
namespace SymmetriaNS {
    using System;
    using System.Linq.Expressions;
    using UnityEngine;

    public static class Helpers {
        public static string uniqueID {
            get {
                using (AndroidJavaClass up = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
                using (AndroidJavaObject currentActivity = up.GetStatic<AndroidJavaObject>("currentActivity"))
                using (AndroidJavaObject contentResolver = currentActivity.Call<AndroidJavaObject>("getContentResolver"))
                using (AndroidJavaClass secure = new AndroidJavaClass("android.provider.Settings$Secure")) {
                    string deviceID = secure.CallStatic<string>("getString", contentResolver, "android_id");
                    return deviceID;
                }
            }
        }

        public static string uniqueID_time {
            // Ticks count 100-nanosecond steps of local time, so two calls rarely share a value.
            get { return uniqueID + "_" + DateTime.Now.Ticks.ToString(); }
        }
    }
}
