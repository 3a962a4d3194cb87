/*
 * Shows the premium upgrade offer with its store price and lets the player buy, watch a rewarded
 * video or go back. Show records the origin and the action to run afterwards. Watching the video,
 * failing to reach one and pressing back all end in TryAction, which hides the premium panel and
 * then runs that action. Buying only starts the purchase; HidePurchase swaps in the done view.
 */
using UnityEngine;
using UnityEngine.UI;
using SymmetriaNS;

public class ifcPremium : MonoBehaviour
{
    public Text price;

    public static bool interstitial = false;
    public static bool videoToll = false;

    public enum PremiumOrigin { Unknown, Ingame, NovaCorner, NovaBanner, EndGame, EndGameAborted, GameOverCampaign, GameOverEndless }
    public static PremiumOrigin origin = PremiumOrigin.Unknown;

    public GameObject back;

    public GameObject premium;
    public GameObject premiumDone;

    public Transform main;

    public Image rend1;
    public Image rend2;

    [HideInInspector]
    private bool parpadeo = true;

    private System.Action endAction;

    public void Show(System.Action _action, PremiumOrigin _origin, bool _withBack = false)
    {
        origin = _origin;
        videoToll = false;
        parpadeo = true;
        endAction = _action;

        string priceString = ifcPremium.PriceText();

        price.text = priceString;
        gameObject.SetActive(true);

        Analytics.UpgradeV(true);

        if (premiumDone.activeSelf == true) premiumDone.SetActive(false);
        if (premium.activeSelf == false) premium.SetActive(true);
    }

    /// <summary>
    /// The colored price is appended only when the product list is loaded and contains the premium
    /// product; otherwise only the label text is returned.
    /// </summary>
    public static string PriceText()
    {
        string priceString = string.Empty;

        if (Purchases.products != null && Purchases.products.ContainsKey("symmetria.spremium"))
        {
            priceString = Localization.GetText("interface", 16) + " <color=#ED2024>" + Purchases.products["symmetria.spremium"].metadata.localizedPriceString + "</color>";
        }
        else
        {
            priceString = Localization.GetText("interface", 16);
        }

        return priceString;
    }

    public void Hide()
    {
        gameObject.SetActive(false);

        // Hiding also clears the global zone-interaction lock.
        Interface.disableZoneInteraction = false;
    }

    public void HidePurchase() 
    {
        premiumDone.SetActive(true);
        premium.SetActive(false);
        Analytics.UpgradeVBought();
    }

    public void Purchase()
    {
        parpadeo = false;
        MelvovexAudio.WEvent("click_positive", 0, 1, 1);
        Analytics.UpgradeVBuyPress();
        Purchases.instance.TryPurchase("symmetria.spremium");
    }

    /// <summary>
    /// Flips a flag for each non-tutorial level before _levelIndex and returns true when the count
    /// of flips is odd. With no tutorials, index 3 gives three flips and returns true, and index 2
    /// returns false. Indexes past the end of Level.levels are not counted.
    /// </summary>
    public static bool LevelVideo(int _levelIndex)
    {
        bool video = true;
        for (int n = 0; n < _levelIndex; n++)
        {
            if (Level.levels.Count > n && !Level.levels[n].isTutorial) video = !video;
        }
        return !video;
    }

    public void ViewedVideo()
    {
        TryAction();
    }

    public void NotViewedVideo()
    {
        TryAction();
    }

    /// <summary>
    /// Hides through Interface.instance.premium rather than this instance, then runs the stored
    /// action if one was given.
    /// </summary>
    public void TryAction()
    {
        Interface.instance.premium.Hide();

        if (endAction != null) endAction();
    }

    public void Back()
    {
        MelvovexAudio.WEvent("click_negative",0,1,1);
        TryAction();
    }
    public void SeeVideo()
    {
        MelvovexAudio.WEvent("click_positive", 0, 1, 1);
        Analytics.SeeAd();
        Analytics.UpgradeVVideo();

        // Without a ready ad or a network, the flow goes straight on as if the video had been
        // skipped.
        if (Publi.ready && Application.internetReachability != NetworkReachability.NotReachable)
        {
            Publi.ShowRewardedAd(ViewedVideo);
        }
        else
        {
            NotViewedVideo();
        }
    }
}
