// Stand-in for Unity's Social API (UnityEngine.Social, UnityEngine.SocialPlatforms): forwards to Social.Active;
// the default platform is a local one whose user never signs in.
using System;

namespace UnityEngine.SocialPlatforms
{
	public interface ISocialPlatform
	{
		ILocalUser localUser { get; }
		void ReportProgress(string id, double progress, Action<bool> callback);
		void ReportScore(long score, string board, Action<bool> callback);
		void ShowAchievementsUI();
		void ShowLeaderboardUI();
	}

	public interface ILocalUser
	{
		string id { get; }
		bool authenticated { get; }
		void Authenticate(Action<bool> callback);
	}
}

namespace UnityEngine
{
	using UnityEngine.SocialPlatforms;

	public static class Social
	{
		public static ISocialPlatform Active { get; set; } = new Local();
		public static ILocalUser localUser { get { return Active.localUser; } }
		public static void ReportProgress(string id, double progress, Action<bool> callback) { Active.ReportProgress(id, progress, callback); }
		public static void ReportScore(long score, string board, Action<bool> callback) { Active.ReportScore(score, board, callback); }
		public static void ShowAchievementsUI() { Active.ShowAchievementsUI(); }
		public static void ShowLeaderboardUI() { Active.ShowLeaderboardUI(); }

		/// <summary>
		/// Every sign-in and report answers false at once, unlike the local platform Unity falls
		/// back to, which signs in a local user and accepts reports.
		/// </summary>
		class Local : ISocialPlatform, ILocalUser
		{
			public ILocalUser localUser { get { return this; } }
			public string id { get { return ""; } }
			public bool authenticated { get { return false; } }
			public void Authenticate(Action<bool> callback) { if (callback != null) callback(false); }
			public void ReportProgress(string id, double progress, Action<bool> callback) { if (callback != null) callback(false); }
			public void ReportScore(long score, string board, Action<bool> callback) { if (callback != null) callback(false); }
			public void ShowAchievementsUI() { }
			public void ShowLeaderboardUI() { }
		}
	}
}
