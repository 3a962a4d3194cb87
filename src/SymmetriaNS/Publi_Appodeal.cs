/*
 * Connects to the Appodeal SDK for interstitial and rewarded-video ads and listens for both. It is
 * reached through the static instance set in Awake, and Initialize starts the SDK only for players
 * without premium. Most callbacks only log. Closing a rewarded video sets doReward, and the next
 * Update hands that to Publi.RewardedVideoFinished, so the reward follows the close callback
 * rather than the finished one.
 */
namespace SymmetriaNS {
    using UnityEngine;
    using AppodealAds.Unity.Api;
    using AppodealAds.Unity.Common;

    public class Publi_Appodeal : MonoBehaviour, AppodealAds.Unity.Common.IInterstitialAdListener, AppodealAds.Unity.Common.IRewardedVideoAdListener {
        public static Publi_Appodeal instance;
        [HideInInspector] public bool onVideo;
        private bool rewarded;
        private bool doReward;
        
        string appKey = "YOUR_APPODEAL_APP_KEY";

        public Publi_Appodeal() { }

        /// <summary>
        /// Both readiness checks ask the SDK whether an ad of that type has loaded.
        /// </summary>
        public bool ready { get { return Appodeal.isLoaded(Appodeal.REWARDED_VIDEO); } }
        public bool readyInterstitial { get { return Appodeal.isLoaded(Appodeal.INTERSTITIAL); } }

        public void Awake() {
            instance = this;
        }

        public void onInterstitialLoaded() {
            Debug.Log("Interstitial loaded");
        }

        public void onInterstitialFailedToLoad() {
            Debug.Log("Interstitial failed");
        }

        public void onInterstitialShown() {
            Debug.Log("Interstitial opened");
        }

        public void onInterstitialClosed() {
            Debug.Log("Interstitial closed");
        }

        public void onInterstitialClicked() {
            Debug.Log("Interstitial clicked");
        }

        public void onRewardedVideoLoaded() {
            Debug.Log("Video loaded");
        }

        public void onRewardedVideoFailedToLoad() {
            Debug.Log("Video failed");
        }

        public void onRewardedVideoShown() {
            Debug.Log("Video shown");
        }
        public void onRewardedVideoClosed() {
            Debug.Log("Video closed");
            // Only a flag is set here; the reward is granted later from Update.
            doReward = true;
        }

        public void onRewardedVideoFinished(int amount, string name) {
        }

        public void Initialize() {
			// Premium players never initialize the SDK or register these callbacks.
			if (!Purchases.premium.content) {
				Appodeal.disableLocationPermissionCheck();
				Appodeal.initialize(appKey, Appodeal.INTERSTITIAL | Appodeal.REWARDED_VIDEO);
				Appodeal.setRewardedVideoCallbacks(this);
				Appodeal.setInterstitialCallbacks(this);
				Debug.Log("initializing APPODEAL");
			}
        }

        public void ShowRewardedAd() {
            Appodeal.show(Appodeal.REWARDED_VIDEO);
        }

        public void ShowInterstitial() {
            Appodeal.show(Appodeal.INTERSTITIAL);
        }

        void Update() {
            // The flag is reset before the call, so one close event gives one call.
            if (doReward) {
                doReward = false;
                Publi.RewardedVideoFinished();
            }
        }
    }
}
