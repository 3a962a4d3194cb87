/*
 * Reads the Android device's ANDROID_ID through the Settings.Secure content resolver via JNI; the
 * using blocks release each Java reference after the call.
 */
using UnityEngine;

public static class Identifier
{
    public static string unique
    {
        get
        {
			using (AndroidJavaClass up = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
			using (AndroidJavaObject currentActivity = up.GetStatic<AndroidJavaObject>("currentActivity"))
			using (AndroidJavaObject contentResolver = currentActivity.Call<AndroidJavaObject>("getContentResolver"))
			using (AndroidJavaClass secure = new AndroidJavaClass("android.provider.Settings$Secure"))
			{
				return secure.CallStatic<string>("getString", contentResolver, "android_id");
			}
        }
    }
}
