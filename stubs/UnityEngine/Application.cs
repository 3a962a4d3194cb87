// Stand-in for Unity's Application, Screen and Resolution on an Android phone (1080x1920 portrait unless EngineHost sets another).
using System;
using System.IO;

namespace UnityEngine
{
	public static class Application
	{
		public static bool isEditor { get { return false; } }
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static SystemLanguage systemLanguage { get { return EngineHost.systemLanguage; } }
		/// <summary>
		/// Always a local network here; Unity reports NotReachable when the device is offline.
		/// </summary>
		public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }
		/// <summary>
		/// Fixed; Unity gives the version set in the player settings.
		/// </summary>
		public static string version { get { return "1.0"; } }
		public static string loadedLevelName { get; internal set; } = "";
		public static string persistentDataPath { get { return Directory.CreateDirectory(Path.GetFullPath(EngineHost.dataPath)).FullName; } }
		public static void LoadLevel(int index) { EngineHost.pendingLevel = index; }
		public static void OpenURL(string url) { Console.WriteLine("OpenURL: " + url); }
		public static void Quit() { Console.WriteLine("Application.Quit"); EngineHost.quitRequested = true; }
	}

	public enum RuntimePlatform { OSXEditor = 0, WindowsEditor = 7, IPhonePlayer = 8, Android = 11 }
	public enum SystemLanguage { English = 10, Portuguese = 28, Spanish = 34 }
	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public struct Resolution
	{
		public int width { get; set; }
		public int height { get; set; }
	}

	public static class Screen
	{
		public static int width { get { return EngineHost.screenWidth; } }
		public static int height { get { return EngineHost.screenHeight; } }
		public static bool fullScreen { get; set; } = true;
		public static Resolution currentResolution { get { return new Resolution { width = width, height = height }; } }
	}
}
