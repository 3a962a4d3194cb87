// Stand-in for Unity's WWW (sends nothing; real URL escaping) and the Android Java bridge (AndroidJavaClass/Object):
// the device id is a stable id of this machine, other calls answer a blank object or default(T).
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
	public class WWW
	{
		public WWW(string url) { }
		public static string EscapeURL(string s) { return s == null ? null : Uri.EscapeDataString(s).Replace("%20", "+"); }
	}

	public class AndroidJavaObject : IDisposable
	{
		static string s_DeviceId;
		internal AndroidJavaObject() { }
		public void Dispose() { }

		public T Call<T>(string methodName, params object[] args) { return Answer<T>(methodName, args); }
		public T GetStatic<T>(string fieldName) { return Answer<T>(fieldName, null); }
		public T CallStatic<T>(string methodName, params object[] args) { return Answer<T>(methodName, args); }

		static T Answer<T>(string member, object[] args)
		{
			if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject();
			if (typeof(T) == typeof(string) && member == "getString" && args != null && Array.IndexOf(args, "android_id") >= 0) return (T)(object)DeviceId();
			return default(T);
		}

		static string DeviceId()
		{
			if (s_DeviceId == null)
			{
				string seed = File.Exists("/etc/machine-id") ? File.ReadAllText("/etc/machine-id").Trim() : Environment.MachineName;
				s_DeviceId = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(seed))).Substring(0, 16).ToLowerInvariant();
			}
			return s_DeviceId;
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) { }
	}
}
