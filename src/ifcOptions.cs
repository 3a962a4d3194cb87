/*
 * Runs the options pop-up. Each toggle flips one Options pref, calls Refresh to redraw every
 * checkbox, label and dimmed color from the prefs, plays a click and logs an analytics event.
 * Social, rating and store URLs are static fields with built-in defaults, which server values
 * overwrite once RegisterUrls has hooked UpdateUrls. Opening a social page tries the native link
 * first and falls back to the web link after two seconds unless leftApp was set in the meantime.
 * The panel slides in and out horizontally through EnterAnim and ExitAnim.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using SymmetriaNS;

public class ifcOptions : PopUp
{
    public GameObject[] languages;
    public Text[] languagest;

    public GameObject music;
    public Text musict;

    public GameObject sound;
    public Text soundt;

    public GameObject code;
    public Code codes;

    public GameObject restore;

    public GameObject back;

    public RectTransform parentRect;

    public ScrollRect scroll;

    public Text textFacebook;
    public Text textTwitter;

    public Text id;
    public Text version;

    public GameObject tips;
    public Text tipst;

    public Text gameCenterTitle;

    public Text gameCenterEnabled;
    public GameObject gcenterEnabled;

    public GameObject gCenterOpen;

    public GameObject colorHelp;

    public GameObject leftyCheck;

    public GameObject notimeCheck;

    public Text colorHelpt;
    public Text leftyt;
    public Text notimet;

    /// <summary>
    /// Set once the enter animation passes 10% and cleared on the first exit frame; being static,
    /// it can be read without an instance.
    /// </summary>
    public static bool deployed = false;

    /// <summary>
    /// These defaults stay in use until UpdateUrls replaces them with server values.
    /// </summary>
    public static string fbNative = "fb://page/100000000000000";
    public static string fbWeb = "https://www.facebook.com/100000000000000/";

    public static string twNative = "twitter:///user?screen_name=ExampleStudio";
    public static string twWeb = "https://www.twitter.com/ExampleStudio/";

    public static string twNativeNova = "twitter:///user?screen_name=ExampleArtist";
    public static string twWebNova = "https://www.twitter.com/ExampleArtist/";

    public static string twNativeVallezo = "twitter:///user?screen_name=ExampleComposer";
    public static string twWebVallezo = "https://www.twitter.com/ExampleComposer/";

    public static string rateWeb = "market://details?id=com.examplestudio.symmetria";
    public static string storeWeb = "https://play.google.com/store/apps/details?id=com.examplestudio.symmetria";

    public static string moreWeb = "https://play.google.com/store/apps/developer?id=Example+Studio";

    /// <summary>
    /// Cleared before a native link opens and checked two seconds later; if it was set by then, the
    /// web fallback is skipped.
    /// </summary>
    public static bool leftApp = false;

    private enum WaitingType { None, Twitter, Facebook, Rate }

    public override void Show()
    {
        // Entry takes 2 seconds and exit 1; both are assigned on every Show, before base.Show
        // runs.
        maxTimeTransition = 2f;
        maxTimeTransitionExit = 1f;
        base.Show();

        Refresh();

        // In ScrollRect's normalized vertical position, 1 is the top, so the list opens scrolled
        // to its start.
        scroll.verticalNormalizedPosition = 1f;
    }

    public void BackToMenu()
    {
        Interface.instance.GoZones(false);
        Analytics.OptionsButton(Analytics.OptionsButtons.BackToMenu);
    }
    /// <summary>
    /// Each toggle below follows the same order: flip the pref, redraw through Refresh, play the
    /// alternate click, then log the button.
    /// </summary>
    public void Sound()
    {
        Options.sound.SetValue(!Options.sound.content);
        Refresh();

        MelvovexAudio.WEvent("click_alternate", 0, 1, 1);
        Analytics.OptionsButton(Analytics.OptionsButtons.Sound);
    }
    public void Music()
    {
        Options.music.SetValue(!Options.music.content);
        Refresh();

        MelvovexAudio.WEvent("click_alternate", 0, 1, 1);
        Analytics.OptionsButton(Analytics.OptionsButtons.Music);
    }
    public void Gcenter()
    {
        Options.gCenter.SetValue(!Options.gCenter.content);
        Refresh();

        MelvovexAudio.WEvent("click_alternate", 0, 1, 1);
        Analytics.OptionsButton(Analytics.OptionsButtons.GCenter);
    }
    public void ColorHelp()
    {
        Options.colorHelp.SetValue(!Options.colorHelp.content);
        Refresh();

        MelvovexAudio.WEvent("click_alternate", 0, 1, 1);
        Analytics.OptionsButton(Analytics.OptionsButtons.ColorHelp);
    }
    public void LeftyToggle()
    {
        Options.lefty.SetValue(!Options.lefty.content);
        Refresh();

        MelvovexAudio.WEvent("click_alternate", 0, 1, 1);
        Analytics.OptionsButton(Analytics.OptionsButtons.Lefty);
    }
    public void NoTimeToggle()
    {
        Options.notime.SetValue(!Options.notime.content);
        Refresh();

        MelvovexAudio.WEvent("click_alternate", 0, 1, 1);
        Analytics.OptionsButton(Analytics.OptionsButtons.NoTime);
    }
    public void Tips()
    {
        Options.hints.SetValue(!Options.hints.content);
        Refresh();

        MelvovexAudio.WEvent("click_alternate", 0, 1, 1);
        Analytics.OptionsButton(Analytics.OptionsButtons.Tips);
    }

    /// <summary>
    /// Deactivates the whole panel and also hides the code entry, so a code panel opened from here
    /// does not stay up on its own.
    /// </summary>
    public override void Gone()
    {
        base.Gone();
        gameObject.SetActive(false);
        Code.instance.Hide();
    }

    public void Quit()
    {
        MelvovexAudio.WEvent("click_negative", 0, 1, 1);
        Application.Quit();
        Analytics.OptionsButton(Analytics.OptionsButtons.Quit);
    }
    /// <summary>
    /// The order matters. The pref is stored first, Localization reloads from it, every
    /// LocalizedText refreshes, and Refresh then rebuilds the texts this panel assembles from
    /// localized pieces.
    /// </summary>
    public void Language(int _language)
    {
        MelvovexAudio.WEvent("click_alternate", 0, 1, 1);
        Code.instance.Hide();
        Options.language.SetValue(_language);
        Localization.Initialize();
        LocalizedText.RefreshAll();
        Refresh();
        
        // Analytics has entries for three languages only; any other index is logged as English.
        Analytics.OptionsButtons lang = Analytics.OptionsButtons.English;
        switch (_language)
        {
            case 0:
                lang = Analytics.OptionsButtons.English;
                break;
            case 1:
                lang = Analytics.OptionsButtons.Spanish;
                break;
            case 2:
                lang = Analytics.OptionsButtons.Portuguese;
                break;
        }

        Analytics.OptionsButton(lang);
    }

    /// <summary>
    /// Redraws the whole panel from the prefs. Enabled items get white text and disabled ones white
    /// at 70% alpha. Several labels take string 49 or 50 by state and replace {0} with the item's
    /// name.
    /// </summary>
    private void Refresh()
    {
        GOActive(music, Options.music.content);
        musict.color = Options.music.content ? Color.white : new Color(1, 1, 1, 0.7f);

        GOActive(sound, Options.sound.content);
        soundt.color = Options.sound.content ? Color.white : new Color(1, 1, 1, 0.7f);

        GOActive(tips, Options.hints.content);
        tipst.color = Options.hints.content ? Color.white : new Color(1, 1, 1, 0.7f);

        gameCenterEnabled.color = Options.gCenter.content ? Color.white : new Color(1, 1, 1, 0.7f);

        // The back button shows only while the zone screen is up.
        GOActive(back, Interface.instance.zoneScreen);

        gcenterEnabled.SetActive(Options.gCenter.content);

        GOActive(colorHelp, Options.colorHelp.content);
        colorHelpt.color = Options.colorHelp.content ? Color.white : new Color(1, 1, 1, 0.7f);
        colorHelpt.text = Localization.GetText("interface", Options.colorHelp.content ? 51 : 52);

        GOActive(leftyCheck, Options.lefty.content);
        leftyt.color = Options.lefty.content ? Color.white : new Color(1, 1, 1, 0.7f);

        string leftys = Localization.GetText("interface", Options.lefty.content ? 49 : 50);
        leftyt.text = leftys.Replace("{0}", Localization.GetText("interface", 28));

        GOActive(notimeCheck, Options.notime.content);
        notimet.color = Options.notime.content ? Color.white : new Color(1, 1, 1, 0.7f);

        string notimes = Localization.GetText("interface", Options.notime.content ? 49 : 50);
        notimet.text = notimes.Replace("{0}", Localization.GetText("interface", 60));

        string gcenterName = "Google Play Games";
        gameCenterTitle.text = gcenterName.ToUpper();

        string gs = Localization.GetText("interface", Options.gCenter.content ? 49 : 50);
        gameCenterEnabled.text = gs.Replace("{0}", gcenterName);

        // A null or empty stored ID shows as ???.
        id.text = "ID: " + (!string.IsNullOrEmpty(Octahedron.id.content) ? Octahedron.id.content : "???");
        version.text = "v" + Application.version;

        tipst.text = Localization.GetText("interface", Options.hints.content ? 47 : 48);

        GOActive(restore, false);

        gCenterOpen.SetActive(Options.gCenter.content);

        // languagest is indexed with the bounds of languages, so it needs at least as many
        // entries. The entry whose index equals the language pref is highlighted.
        for (int n = 0; n < languages.Length; n++)
        {
            GOActive(languages[n], Options.language.content == n);
            languagest[n].color = Options.language.content == n ? Color.white : new Color(1, 1, 1, 0.7f);
        }

        // Once the page has been visited or premium is owned, the label switches to the alternate
        // string. The text is assigned only when it actually changes.
        string twitText = Localization.GetText("interface", Options.twitterDone.content || Purchases.premium.content ? 34 : 1);
        if (textTwitter.text != twitText) textTwitter.text = twitText;

        string faceText = Localization.GetText("interface", Options.facebookDone.content || Purchases.premium.content ? 33 : 0);
        if (textFacebook.text != faceText) textFacebook.text = faceText;
    }

    /// <summary>
    /// Calls SetActive only when the state differs, avoiding redundant activation changes.
    /// </summary>
    private static void GOActive(GameObject _gameObject, bool _active)
    {
        if (_gameObject.activeSelf != _active) _gameObject.SetActive(_active);
    }

    /// <summary>
    /// _prog runs from 0 to 1 while the anchored x eases from 316 to 0 on an elastic curve;
    /// LerpUnclamped lets the overshoot pass 0.
    /// </summary>
    public override void EnterAnim(float _prog)
    {
        // Keeps the scroll pinned to the top during the first 10% of the entry.
        if (_prog < 0.1f)
        {
            scroll.verticalNormalizedPosition = 1f;
        }

        float x = Mathf.LerpUnclamped(316f, 0f, Easing.Elastic4.Out(_prog));
        Vector2 parentAp = parentRect.anchoredPosition;
        parentAp.x = x;
        parentRect.anchoredPosition = parentAp;
        if (_prog >= 0.1f)
        {
            deployed = true;
        }
    }

    /// <summary>
    /// Mirrors EnterAnim from 0 back out to 316 and marks the panel undeployed from the first exit
    /// frame.
    /// </summary>
    public override void ExitAnim(float _prog)
    {
        deployed = false;

        float x = Mathf.LerpUnclamped(0f, 316f, Easing.Elastic4.Out(_prog));
        Vector2 parentAp = parentRect.anchoredPosition;
        parentAp.x = x;
        parentRect.anchoredPosition = parentAp;
    }

    /// <summary>
    /// Snaps the panel to its fully exited position right after requesting the hide.
    /// </summary>
    public void FullHide()
    {
        Hide();
        ExitAnim(1f);
    }

    public override void ClickedVeil()
    {
        Hide(false);
    }

    /// <summary>
    /// Called from Options.Initialize, so UpdateUrls runs when ServerConfigs invokes its registered
    /// callbacks.
    /// </summary>
    public static void RegisterUrls()
    {
        ServerConfigs.RegisterCallback(UpdateUrls);
    }

    /// <summary>
    /// Each URL is looked up by its own key, with its current value passed as the fallback.
    /// </summary>
    private static void UpdateUrls()
    {
        fbNative = ServerConfigs.GetString("fbNative", fbNative);
        fbWeb = ServerConfigs.GetString("fbWeb", fbWeb);

        twNative = ServerConfigs.GetString("twNative", twNative);
        twWeb = ServerConfigs.GetString("twWeb", twWeb);

        twNativeNova = ServerConfigs.GetString("twNativeNova", twNativeNova);
        twWebNova = ServerConfigs.GetString("twWebNova", twWebNova);

        twNativeVallezo = ServerConfigs.GetString("twNativeVallezo", twNativeVallezo);
        twWebVallezo = ServerConfigs.GetString("twWebVallezo", twWebVallezo);

        rateWeb = ServerConfigs.GetString("rateWeb", rateWeb);
        storeWeb = ServerConfigs.GetString("storeWeb", storeWeb);

        moreWeb = ServerConfigs.GetString("moreWeb", moreWeb);
    }

    /// <summary>
    /// Static, so it runs as a coroutine on Interface.instance. It opens the native link, waits two
    /// seconds and opens the web link unless leftApp became true. It then resets leftApp and marks
    /// the page visited, whether or not either link opened.
    /// </summary>
    private static IEnumerator OpenFacebookPage()
    {
        leftApp = false;

        Application.OpenURL(fbNative);
        yield return new WaitForSeconds(2f);

        if (!leftApp) Application.OpenURL(fbWeb);
        leftApp = false;

        Options.facebookDone.SetValue(true);
    }

    private static IEnumerator OpenTwitterPage()
    {
        leftApp = false;

        Application.OpenURL(twNative);
        yield return new WaitForSeconds(2f);

        if (!leftApp) Application.OpenURL(twWeb);
        leftApp = false;

        Options.twitterDone.SetValue(true);
    }

    /// <summary>
    /// Hides the options and disables their parent while the rate dialog is up. The dialog's
    /// completion callback re-enables the parent and sets up the rating share.
    /// </summary>
    public void OpenRatePage()
    {
        FullHide();
        transform.parent.gameObject.SetActive(false);

        Interface.instance.ifcRate.Show(delegate () { transform.parent.gameObject.SetActive(true); Interface.instance.novaShare.Setup(ifcShare.NovaTypes.Rate, 0); }, ifcRate.RateType.Opciones);

        Analytics.OptionsButton(Analytics.OptionsButtons.RateUs);
        MelvovexAudio.WEvent("click_positive", 0, 1, 1);
    }

    public void OpenFacebook()
    {
        SOpenFacebook();
        Analytics.OptionsButton(Analytics.OptionsButtons.Facebook);
    }
    /// <summary>
    /// The static versions play the click but log no options event; the instance wrappers add that
    /// event.
    /// </summary>
    public static void SOpenFacebook()
    {
        Interface.instance.StartCoroutine(OpenFacebookPage());
        MelvovexAudio.WEvent("click_positive", 0, 1, 1);
    }
    public void OpenTwitter()
    {
        SOpenTwitter();
        Analytics.OptionsButton(Analytics.OptionsButtons.Twitter);
    }
    public static void SOpenTwitter()
    {
        Interface.instance.StartCoroutine(OpenTwitterPage());
        MelvovexAudio.WEvent("click_positive", 0, 1, 1);
    }

    public void MoreGames()
    {
        SMoreGames();
        Analytics.OptionsButton(Analytics.OptionsButtons.MoreGames);
    }
    public static void SMoreGames()
    {
        Application.OpenURL(moreWeb);
        MelvovexAudio.WEvent("click_positive", 0, 1, 1);
    }

    public void Credits()
    {
        Interface.instance.Credits();
        Analytics.OptionsButton(Analytics.OptionsButtons.Credits);
        MelvovexAudio.WEvent("click_positive", 0, 1, 1);
    }

    public void Codes()
    {
        MelvovexAudio.WEvent("click_positive", 0, 1, 1);
        codes.Show();
        Analytics.OptionsButton(Analytics.OptionsButtons.Code);
    }

    public void Restore()
    {
        MelvovexAudio.WEvent("click_positive", 0, 1, 1);
        Purchases.instance.RestorePurchases();
        Analytics.OptionsButton(Analytics.OptionsButtons.Code);
    }

    public void OpenLeaderboards()
    {
        MelvovexAudio.WEvent("click_positive", 0, 1, 1);
        Ranking.OpenRanking();
        Analytics.OptionsButton(Analytics.OptionsButtons.Ranking);
    }

    public void OpenAchievements()
    {
        MelvovexAudio.WEvent("click_positive", 0, 1, 1);
        Ranking.OpenAchievements();
        Analytics.OptionsButton(Analytics.OptionsButtons.Achievement);
    }

    private static System.Action sh;
}
