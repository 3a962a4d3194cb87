// Stand-in for Unity's Time and Debug: game time advanced by EngineHost.Step, log lines to the console.
using System;

namespace UnityEngine
{
	public static class Time
	{
		public static float deltaTime { get; internal set; }
		public static float time { get; internal set; }
		public static float timeScale { get; set; } = 1f;
		public static float timeSinceLevelLoad { get; internal set; }
		public static int frameCount { get; internal set; }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogError(object message) { Console.WriteLine("ERROR: " + message); }
		public static void LogFormat(string format, params object[] args) { Console.WriteLine(format, args); }
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration) { }
	}
}
