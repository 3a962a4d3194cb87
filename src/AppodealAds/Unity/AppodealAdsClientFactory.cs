/*
 * Hands out a new Android Appodeal client on every request; no other client type is ever built.
 */
using AppodealAds.Unity.Android;
using AppodealAds.Unity.Common;

namespace AppodealAds.Unity {

    internal class AppodealAdsClientFactory {

        internal static IAppodealAdsClient GetAppodealAdsClient() {
            return new AndroidAppodealClient();
        }
    }
}
