// Stands in for Appodeal's Android client: no ad network; an ad of each initialized type is loaded at once, and showing it runs the listener's callbacks.
using UnityEngine;
using AppodealAds.Unity.Api;
using AppodealAds.Unity.Common;

namespace AppodealAds.Unity.Android {
    public class AndroidAppodealClient : IAppodealAdsClient {
        int loaded;
        IInterstitialAdListener interstitial;
        IRewardedVideoAdListener rewarded;

        public void initialize(string appKey, int adTypes) {
            loaded |= adTypes;
            Debug.Log("[ads] initialized, ads loaded");
        }

        public bool isLoaded(int adTypes) { return (loaded & adTypes) != 0; }

        public void disableLocationPermissionCheck() { }

        public void setInterstitialCallbacks(IInterstitialAdListener listener) {
            interstitial = listener;
            if (listener != null && isLoaded(Appodeal.INTERSTITIAL)) listener.onInterstitialLoaded();
        }

        public void setRewardedVideoCallbacks(IRewardedVideoAdListener listener) {
            rewarded = listener;
            if (listener != null && isLoaded(Appodeal.REWARDED_VIDEO)) listener.onRewardedVideoLoaded();
        }

        public bool show(int adTypes) {
            // The real SDK calls these later, with Finished only if the video was watched; this
            // stub runs all of them inside show and always grants 1.
            if ((adTypes & Appodeal.REWARDED_VIDEO) != 0 && isLoaded(Appodeal.REWARDED_VIDEO)) {
                Debug.Log("[ads] rewarded video shown");
                if (rewarded != null) {
                    rewarded.onRewardedVideoShown();
                    rewarded.onRewardedVideoFinished(1, "reward");
                    rewarded.onRewardedVideoClosed();
                }
                return true;
            }
            if ((adTypes & Appodeal.INTERSTITIAL) != 0 && isLoaded(Appodeal.INTERSTITIAL)) {
                Debug.Log("[ads] interstitial shown");
                if (interstitial != null) {
                    interstitial.onInterstitialShown();
                    interstitial.onInterstitialClosed();
                }
                return true;
            }
            Debug.Log("[ads] nothing loaded to show");
            return false;
        }
    }
}
