using UnityEngine;
using SymmetriaNS;

#if UNITY_ANDROID 
using GooglePlayGames;
  using GooglePlayGames.BasicApi;
#endif

public static class Ranking
{	
    public static bool ready 
    {
        get
        {
            return Social.localUser != null
                && !string.IsNullOrEmpty(Social.localUser.id)
                && Social.localUser.id.Length > 5;
        }
    }
    public static string id
    {
        get
        {
            return Social.localUser == null ? null : Social.localUser.id;
        }
    }

    const string leaderboardID = "LEADERBOARD_ID";
    static readonly string[] achievementIDs =
    {
        "ACHIEVEMENT_ID_01",
        "ACHIEVEMENT_ID_02",

        "ACHIEVEMENT_ID_03",
        "ACHIEVEMENT_ID_04",

        "ACHIEVEMENT_ID_05",
        "ACHIEVEMENT_ID_06",

        "ACHIEVEMENT_ID_07",
        "ACHIEVEMENT_ID_08",

        "ACHIEVEMENT_ID_09",
        "ACHIEVEMENT_ID_10",

        "ACHIEVEMENT_ID_11",
        "ACHIEVEMENT_ID_12",

        "ACHIEVEMENT_ID_13",
        "ACHIEVEMENT_ID_14",
    };
    public static void Authenticate()
    {
        Authenticate(   (bool success)=>
                        {
                            if(success)
                            {
                                Octahedron.Connected();
                                Refresh();
                            }
                        });
    }
    public static void Authenticate(System.Action<bool> _callback)
    {
        #if UNITY_ANDROID 
            PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder().Build();

            // Initialize and activate the platform
            PlayGamesPlatform.InitializeInstance(config);
            PlayGamesPlatform.Activate();

            Social.localUser.Authenticate( _callback );
        #endif
    }

    public static void Refresh()
    {
        if(Options.gCenter.content &&
            Social.localUser.authenticated)
        {
            SubmitAchievements();
            CheckScore();
        }
    }
    public static void ReportScore(int _points)
    {
        if(!Options.gCenter.content)
            return;

        if(_points < 2 || !Social.localUser.authenticated)
            return;

        Social.ReportScore(_points, leaderboardID, (bool success)=>
                                                    {
                                                        if(success)
                                                        {
                                                            SaveCentral.SetInt("sub_survival", _points, false);
                                                        }
                                                    });
    }
    public static void CheckScore()
    {
        if(!Options.gCenter.content)
            return;

        if(Profile.currentProfile.endless_normal.rounds > SaveCentral.GetInt("sub_survival"))
        {
            Social.ReportScore(Profile.currentProfile.endless_normal.rounds, leaderboardID, (bool success)=>
                                                                                            {
                                                                                                if(success)
                                                                                                {
                                                                                                    SaveCentral.SetInt("sub_survival", Profile.currentProfile.endless_normal.rounds, false);
                                                                                                }
                                                                                            });
        }
    }

    public static void OpenRanking()
    {
        if(!Social.localUser.authenticated)
        {
            Authenticate((bool success)=>
                        {
                            if(success)
                            {
                                Refresh();
                                Social.ShowLeaderboardUI();
                            }
                        });
        }
        else
        {
            Refresh();
            Social.ShowLeaderboardUI();
        }
    }
    public static void OpenAchievements()
    {
        if(!Social.localUser.authenticated)
        {
            Authenticate((bool success)=>
                        {
                            if(success)
                            {
                                Refresh();
                                Social.ShowAchievementsUI();
                            }
                        });
        }
        else
        {
            Refresh();
            Social.ShowAchievementsUI();
        }
    }
    public static void SubmitAchievements()
    {
        if(!Options.gCenter.content)
            return;

        for (int i = 0; i < Zone.maxZones; i++) 
        {
            Social.ReportProgress(achievementIDs[i * 2], Zone.ZoneCompletion(i) * 100f, (bool success)=>{});
            Social.ReportProgress(achievementIDs[i * 2 + 1], Zone.ZoneGoldCompletion(i) * 100f, (bool success)=>{});
        }

        Social.ReportProgress(achievementIDs[10], Mathf.Clamp01((Profile.currentProfile.endless_normal.rounds / 10f)) * 100f, (bool success)=>{});
        Social.ReportProgress(achievementIDs[11], Mathf.Clamp01((Profile.currentProfile.endless_normal.rounds / 20f)) * 100f, (bool success)=>{});
        Social.ReportProgress(achievementIDs[12], Mathf.Clamp01((Profile.currentProfile.endless_normal.rounds / 40f)) * 100f, (bool success)=>{});
        
        Social.ReportProgress(achievementIDs[13], Mathf.Clamp01((Profile.currentProfile.battle.timesPlayed / 1f)) * 100f, (bool success)=>{});
    }
}
