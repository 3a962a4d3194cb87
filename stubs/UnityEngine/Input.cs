// Stand-in for Unity's Input, Touch, TouchPhase and KeyCode: fed by EngineHost (SetTouches, mousePosition, PressKey).
namespace UnityEngine
{
	public static class Input
	{
		public static Touch[] touches { get { return (Touch[])EngineHost.touches.Clone(); } }
		public static int touchCount { get { return EngineHost.touches.Length; } }
		public static Vector3 mousePosition { get { return EngineHost.mousePosition; } }
		public static bool GetKeyDown(KeyCode key) { return EngineHost.keys.Contains(key); }
	}

	public struct Touch
	{
		public int fingerId { get; set; }
		public TouchPhase phase { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
	/// <summary>
	/// Only five keys are declared; Unity's KeyCode has many more, with these same values.
	/// </summary>
	public enum KeyCode { None = 0, Escape = 27, I = 105, L = 108, P = 112 }
}
