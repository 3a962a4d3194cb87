// Stands in for the Appodeal ads SDK's API and its listener and client interfaces; the client comes from the first commit's AppodealAdsClientFactory.
namespace AppodealAds.Unity.Common {
    public interface IInterstitialAdListener {
        void onInterstitialLoaded();
        void onInterstitialShown();
        void onInterstitialClosed();
    }

    public interface IRewardedVideoAdListener {
        void onRewardedVideoLoaded();
        void onRewardedVideoShown();
        void onRewardedVideoFinished(int amount, string name);
        void onRewardedVideoClosed();
    }

    public interface IAppodealAdsClient {
        void initialize(string appKey, int adTypes);
        bool show(int adTypes);
        bool isLoaded(int adTypes);
        void disableLocationPermissionCheck();
        void setInterstitialCallbacks(IInterstitialAdListener listener);
        void setRewardedVideoCallbacks(IRewardedVideoAdListener listener);
    }
}

namespace AppodealAds.Unity.Api {
    using AppodealAds.Unity.Common;

    public class Appodeal {
        public const int INTERSTITIAL = 1;
        public const int REWARDED_VIDEO = 2;

        static IAppodealAdsClient client;
        static IAppodealAdsClient Client { get { return client ?? (client = AppodealAdsClientFactory.GetAppodealAdsClient()); } }

        public static void initialize(string appKey, int adTypes) { Client.initialize(appKey, adTypes); }
        public static bool show(int adTypes) { return Client.show(adTypes); }
        public static bool isLoaded(int adTypes) { return Client.isLoaded(adTypes); }
        public static void disableLocationPermissionCheck() { Client.disableLocationPermissionCheck(); }
        public static void setInterstitialCallbacks(IInterstitialAdListener listener) { Client.setInterstitialCallbacks(listener); }
        public static void setRewardedVideoCallbacks(IRewardedVideoAdListener listener) { Client.setRewardedVideoCallbacks(listener); }
    }
}
