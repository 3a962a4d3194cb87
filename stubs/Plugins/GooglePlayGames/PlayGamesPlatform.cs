// Stands in for the Google Play Games platform: the Social platform whose client comes from the first commit's PlayGamesClientFactory.
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    using BasicApi;

    public class PlayGamesPlatform : ISocialPlatform
    {
        static PlayGamesPlatform sInstance;
        readonly PlayGamesClientConfiguration mConfiguration;
        readonly LocalUser mLocalUser;
        IPlayGamesClient mClient;

        PlayGamesPlatform(PlayGamesClientConfiguration configuration)
        {
            mConfiguration = configuration;
            mLocalUser = new LocalUser(this);
        }

        public static void InitializeInstance(PlayGamesClientConfiguration configuration)
        {
            if (sInstance == null)
            {
                sInstance = new PlayGamesPlatform(configuration);
            }
        }

        public static PlayGamesPlatform Activate()
        {
            InitializeInstance(new PlayGamesClientConfiguration.Builder().Build());
            if (sInstance.mClient == null)
            {
                sInstance.mClient = PlayGamesClientFactory.GetPlatformPlayGamesClient(sInstance.mConfiguration);
            }
            Social.Active = sInstance;
            return sInstance;
        }

        public ILocalUser localUser { get { return mLocalUser; } }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            if (mLocalUser.authenticated) mClient.SubmitScore(board, score, callback);
            else callback(false);
        }

        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            if (mLocalUser.authenticated) mClient.ReportProgress(achievementID, progress, callback);
            else callback(false);
        }

        /// <summary>
        /// No sign-in check here: the real platform logs an error and shows nothing until the
        /// player is signed in, while this calls the client at once.
        /// </summary>
        public void ShowAchievementsUI() { mClient.ShowAchievementsUI(); }

        public void ShowLeaderboardUI() { mClient.ShowLeaderboardUI(); }

        class LocalUser : ILocalUser
        {
            readonly PlayGamesPlatform mPlatform;
            internal LocalUser(PlayGamesPlatform platform) { mPlatform = platform; }

            public string id { get { return authenticated ? mPlatform.mClient.GetUserId() : string.Empty; } }
            public bool authenticated { get { return mPlatform.mClient != null && mPlatform.mClient.IsAuthenticated(); } }
            public void Authenticate(Action<bool> callback) { mPlatform.mClient.Authenticate(callback); }
        }
    }
}
