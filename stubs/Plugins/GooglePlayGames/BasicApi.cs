// Stands in for the Google Play Games basic API: the client configuration, the client interface and the editor's DummyClient (never signs in).
using System;

namespace GooglePlayGames.BasicApi
{
    public class PlayGamesClientConfiguration
    {
        public class Builder
        {
            public PlayGamesClientConfiguration Build() { return new PlayGamesClientConfiguration(); }
        }
    }

    public interface IPlayGamesClient
    {
        void Authenticate(Action<bool> callback);
        bool IsAuthenticated();
        string GetUserId();
        void SubmitScore(string leaderboardId, long score, Action<bool> callback);
        void ReportProgress(string achievementId, double progress, Action<bool> callback);
        void ShowAchievementsUI();
        void ShowLeaderboardUI();
    }

    public class DummyClient : IPlayGamesClient
    {
        public void Authenticate(Action<bool> callback) { callback(false); }
        public bool IsAuthenticated() { return false; }
        public string GetUserId() { return string.Empty; }
        public void SubmitScore(string leaderboardId, long score, Action<bool> callback) { callback(false); }
        public void ReportProgress(string achievementId, double progress, Action<bool> callback) { callback(false); }
        public void ShowAchievementsUI() { }
        public void ShowLeaderboardUI() { }
    }
}
