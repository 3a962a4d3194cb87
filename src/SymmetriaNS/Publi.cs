/*
 * Wraps the Appodeal ad layer. It shows rewarded videos on request and interstitials no more often
 * than a server-configurable interval, and grants hints for the current level when a rewarded
 * video ends.
 */
namespace SymmetriaNS {
    using UnityEngine;
    using System;

    public static class Publi {
        public static bool onVideo;
        public static bool rewarded = true;
        /// <summary>
        /// Minimum seconds between interstitials, replaced by the server's 'interstitial' value,
        /// with 120 when that is unset.
        /// </summary>
        public static float interstitialTime = interstitialTimeOrig;
        public const float interstitialTimeOrig = 2f * 60f;
        
        static float lastInterstitial = 0f;
        static Action doAfterAd;

        public static bool ready {
            get { return Publi_Appodeal.instance.ready; }
        }

        public static bool readyInterstitial {
            get { return Publi_Appodeal.instance.readyInterstitial; }
        }

        public static void ShowRewardedAd(Action _doAfterAd = null) {
            // rewarded is cleared before the ready test, and while it stays false
            // RewardedVideoFinished may grant one reward.
            rewarded = false;
            doAfterAd = _doAfterAd;
            if (ready) {
                Publi_Appodeal.instance.ShowRewardedAd();
                onVideo = true;
            }
        }

        public static bool ShowInterstitial() {
            if (Time.time - lastInterstitial > interstitialTime && readyInterstitial) {
                lastInterstitial = Time.time;
                Publi_Appodeal.instance.ShowInterstitial();
                return true;
            }
            return false;
        }

        public static void RewardedVideoFinished() {
            // This guard grants at most once per ShowRewardedAd, for the record of the level being
            // played, unless the video was started with an action of its own.
            if (!rewarded) {
                onVideo = false;
                rewarded = true;
                if (doAfterAd != null) {
                    doAfterAd();
                    return;
                }
                Record r = Profile.currentProfile.records[Game2.instance.currentLevel.index];
                r.hints = true;
                Options.hints.SetValue(true, false);
                Interface.instance.popupPremReward.Show(false);
                Analytics.GotHints(r.id, r.tries);
            }
        }

        public static void Initialize() {
            Publi_Appodeal.instance.Initialize();
			lastInterstitial = 0f;
            CheckOnline();
            ServerConfigs.RegisterCallback(CheckOnline);
			// Backdating by one interval lets the first interstitial show at once, as long as
			// Time.time is above zero.
			lastInterstitial = -interstitialTime;
        }

        static void CheckOnline() {
            interstitialTime = ServerConfigs.GetInt("interstitial", Mathf.RoundToInt(interstitialTimeOrig));
        }
    }
}
