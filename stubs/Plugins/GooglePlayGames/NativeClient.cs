// Stands in for the Google Play Games native client on Android: no games service; a local player signs in, scores and progress are kept and printed.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

namespace GooglePlayGames.Native
{
    using BasicApi;
    using Android;

    public class NativeClient : IPlayGamesClient
    {
        readonly AndroidClient mAndroidClient;
        string mUserId;
        internal readonly Dictionary<string, long> scores = new Dictionary<string, long>();
        internal readonly Dictionary<string, double> progress = new Dictionary<string, double>();

        public NativeClient(PlayGamesClientConfiguration configuration, AndroidClient androidClient)
        {
            mAndroidClient = androidClient;
        }

        public void Authenticate(Action<bool> callback)
        {
            if (mUserId == null)
            {
                mUserId = mAndroidClient.PlayerId();
                Debug.Log("[games] signed in " + mUserId);
            }
            // Always succeeds here; the real client can report a failed sign-in.
            callback(true);
        }

        public bool IsAuthenticated() { return mUserId != null; }

        public string GetUserId() { return mUserId; }

        public void SubmitScore(string leaderboardId, long score, Action<bool> callback)
        {
            // Keeps the last score sent; a Play Games leaderboard keeps the player's best, so a
            // lower score does not replace a higher one there.
            scores[leaderboardId] = score;
            Debug.Log("[games] score " + score + " on " + leaderboardId);
            callback(true);
        }

        public void ReportProgress(string achievementId, double progress, Action<bool> callback)
        {
            this.progress[achievementId] = progress;
            Debug.Log("[games] progress " + achievementId + " " + progress.ToString(CultureInfo.InvariantCulture) + "%");
            callback(true);
        }

        public void ShowAchievementsUI() { Debug.Log("[games] achievements UI"); }

        public void ShowLeaderboardUI() { Debug.Log("[games] leaderboard UI"); }
    }
}

namespace GooglePlayGames.Android
{
    public class AndroidClient
    {
        // The signed-in account of this machine: a stable id, "g" and 20 digits.
        internal string PlayerId()
        {
            ulong h = 14695981039346656037UL;
            foreach (char c in Environment.MachineName + "/" + Environment.UserName) h = (h ^ c) * 1099511628211UL;
            return "g" + h.ToString("D20");
        }
    }
}

namespace GooglePlayGames.OurUtils
{
    public class Logger
    {
        // Debug lines are off, as the plugin's default.
        public static void d(string msg) { }
    }
}
