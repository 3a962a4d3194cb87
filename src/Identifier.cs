using UnityEngine;

public static class Identifier
{
    public static string unique
    {
        get
        {
			AndroidJavaClass up = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			AndroidJavaObject currentActivity = up.GetStatic<AndroidJavaObject>("currentActivity");
			AndroidJavaObject contentResolver = currentActivity.Call<AndroidJavaObject>("getContentResolver");
			AndroidJavaClass secure = new AndroidJavaClass("android.provider.Settings$Secure");
			string id = secure.CallStatic<string>("getString", contentResolver, "android_id");
			return id;
        }
    }
}
