/*
 * Drives the in-game pause panel, which slides vertically between two fixed y positions. Show
 * chooses between two layouts. The normal one is filled from the current level, zone color and
 * hint settings; the other shows only the premium price. Update advances the slide each frame.
 * After Hide the panel deactivates once the slide ends, while HideInstant deactivates it at once.
 */
using UnityEngine;
using UnityEngine.UI;
using SymmetriaNS;

public class ifcPause : MonoBehaviour
{
    public GameObject button1;
    public GameObject button2;
    public Text title;
    public Text subtitle;
    public Text backText;
    public Button button;
    public GameObject hint;
    public GameObject hintToggle;

    public GameObject normalMode;
    public GameObject hintMode;
    public Text hintText;
    public GameObject colorh;
    public GameObject colorhToggle;
    public Text colorhText;

    public Text buyText;

    public Color[] pressedColors;

    public bool mode = false;

    private RectTransform rt;

    private const float hidePos = 367f, showPos = -361f;
    private const float maxAnimation = 1f;

    /// <summary>
    /// activated sets the slide direction, and animationt counts down from maxAnimation to 0 while
    /// a slide runs.
    /// </summary>
    private bool activated = false;
    private float animationt = 0f;

    /// <summary>
    /// Level index n shows as the level label plus n+1; a negative index shows text 2 instead.
    /// </summary>
    public static string LevelName()
    {
        return Game2.instance.currentLevel.index >= 0 ? string.Concat(Localization.GetText(1), " ", (Game2.instance.currentLevel.index + 1).ToString()) : Localization.GetText(2);
    }

    private void Refresh()
    {
        if (mode == false)
        {
            // zoneIndex indexes both contColors and pressedColors, so both need an entry for every
            // zone this can return.
            int zoneIndex = Zone.ZoneIndexForLevel(Game2.instance.currentLevel.index);
            if (Game2.instance.currentLevel.index >= 0)
            {
                title.text = IfcZone.ConstellationName(zoneIndex);
                backText.text = Localization.GetText("interface", 37);
                subtitle.text = string.Concat(Localization.GetText(1), " ", (Game2.instance.currentLevel.index + 1).ToString());
            }
            else
            {
                title.text = Localization.GetText(2);
                backText.text = Localization.GetText("interface", 40);
            }

            if (subtitle.gameObject.activeSelf != Game2.instance.currentLevel.index >= 0) subtitle.gameObject.SetActive(Game2.instance.currentLevel.index >= 0);

            title.color = Interface.instance.contColors[zoneIndex];

            ColorBlock cb = button.colors;
            cb.normalColor = Interface.instance.contColors[zoneIndex];
            cb.highlightedColor = Interface.instance.contColors[zoneIndex];
            cb.pressedColor = pressedColors[zoneIndex];
            button.colors = cb;

            // The hint button needs a non-number round, a level index of 2 or more and a record
            // with hints. The index check comes before records is read, so a negative index never
            // reaches it.
            bool showHint = !Game2.instance.currentRound.numbers && Game2.instance.currentLevel.index >= 2 && Profile.currentProfile.records[Game2.instance.currentLevel.index].hints;
            if (hint.activeSelf != showHint) hint.SetActive(showHint);

            if (hintToggle.activeSelf != Options.hints.content) hintToggle.SetActive(Options.hints.content);
            hintText.color = Options.hints.content ? Color.white : new Color(1, 1, 1, 0.7f);
            bool showColorHelp = true;
            if (colorh.activeSelf != showColorHelp) colorh.SetActive(showColorHelp);
            // The color-help checkbox shows as on when both music and sound are off.
            bool colorHelpEnabled = !Options.music.content && !Options.sound.content;
            if (colorhToggle.activeSelf != colorHelpEnabled) colorhToggle.SetActive(colorHelpEnabled);
            colorhText.color = colorHelpEnabled ? Color.white : new Color(1, 1, 1, 0.7f);
        }
        else
        {
            buyText.text = ifcPremium.PriceText();
        }
    }
    public void SetToggle()
    {
        Options.hints.SetValue(!Options.hints.content);
        hintToggle.SetActive(Options.hints.content);

        MelvovexAudio.WEvent("click_alternate", 0, 1, 1);
        hintText.color = Options.hints.content ? Color.white : new Color(1, 1, 1, 0.7f);
    }
    /// <summary>
    /// Sets music and sound together: if both were off, both turn on, otherwise both turn off.
    /// Afterwards the checkbox reads on only when both are off, matching Refresh.
    /// </summary>
    public void SetColorh()
    {
        bool setColorHelp = !Options.music.content && !Options.sound.content;
        Options.music.SetValue(setColorHelp);
        Options.sound.SetValue(setColorHelp);
        colorhToggle.SetActive(!setColorHelp);

        MelvovexAudio.WEvent("click_alternate", 0, 1, 1);

        colorhText.color = !setColorHelp ? Color.white : new Color(1, 1, 1, 0.7f);
    }

    public void Show(bool _mode)
    {
        if (rt == null) rt = GetComponent<RectTransform>();

        mode = _mode;

        hintMode.SetActive(_mode);
        normalMode.SetActive(!_mode);

        activated = true;
        // Resetting animationt restarts the slide from the hidden position, even if a previous
        // slide was part-way through.
        animationt = maxAnimation;

        gameObject.SetActive(true);

        Refresh();
    }
    public void Hide()
    {
        activated = false;
        animationt = maxAnimation;
    }

    /// <summary>
    /// Stops any slide and deactivates at once. LeUpdate(0) moves nothing here because animationt
    /// is 0, and button1 is re-enabled.
    /// </summary>
    public void HideInstant()
    {
        activated = false;
        animationt = 0f;

        gameObject.SetActive(false);

        LeUpdate(0);

        button1.gameObject.SetActive(true);
    }

    private void Update()
    {
        LeUpdate(Time.deltaTime);
    }

    public void SeeVideo()
    {
        MelvovexAudio.WEvent("click_positive", 0, 1, 1);

        // The rewarded ad is requested only when Publi reports ready and some network is
        // reachable; otherwise the tap just plays the click.
        if (Publi.ready && Application.internetReachability != NetworkReachability.NotReachable)
        {
            Publi.ShowRewardedAd();
        }
    }
    public void Purchase()
    {
        MelvovexAudio.WEvent("click_positive", 0, 1, 1);
        Purchases.instance.TryPurchase("symmetria.spremium");
    }

    /// <summary>
    /// Progress is 1 minus the remaining fraction, so 0.25 s left gives t = 0.75. It is eased
    /// elastically and lerped unclamped, which lets the panel overshoot. When hiding, the object
    /// deactivates on the frame the countdown reaches zero.
    /// </summary>
    private void LeUpdate(float _delta)
    {
        if (animationt > 0f)
        {
            animationt -= Time.deltaTime;
            float t = Mathf.Clamp01(1f - animationt / maxAnimation);
            float e = Easing.Elastic5.Out(t);
            rt.anchoredPosition = new Vector2(0f, Mathf.LerpUnclamped(activated ? hidePos : showPos, activated ? showPos : hidePos, e));
            if (!activated && animationt <= 0f) gameObject.SetActive(false);
        }
    }
}
