// Nova's prompt after a game: asks to share a time that beat most players or, now and then, to rate the game.
using UnityEngine;
using UnityEngine.UI;

public class ifcShare : MonoBehaviour
{
    public enum NovaTypes { Share, Rate, Rate5 }

    public Text message;

    private NovaTypes kind;
    /// <summary>
    /// Static, so the count is shared by every instance and lasts for the session, not across
    /// launches.
    /// </summary>
    private static int wins = 0;
    private const int rateEvery = 4;
    private const float sharePercent = 0.5f, rate5Percent = 0.9f;

    public void CheckNova(float _percent)
    {
        wins++;
        // Every fourth CheckNova call asks for a rating until one is done; otherwise sharing needs
        // _percent of at least 0.5: 0.93 on the eighth call gives Rate5, 0.62 on the fifth gives
        // Share with 62.
        if (!Options.rateDone.content && wins % rateEvery == 0)
        {
            Setup(_percent >= rate5Percent ? NovaTypes.Rate5 : NovaTypes.Rate, 0);
        }
        else if (_percent >= sharePercent)
        {
            Setup(NovaTypes.Share, Mathf.RoundToInt(_percent * 100f));
        }
        else
        {
            gameObject.SetActive(false);
        }
    }

    public void CheckLose()
    {
        gameObject.SetActive(false);
    }

    public void Setup(NovaTypes _kind, int _n)
    {
        // Setup can be called directly too, so rate kinds re-check the flag and hide once the
        // player has rated.
        if (_kind != NovaTypes.Share && Options.rateDone.content)
        {
            gameObject.SetActive(false);
            return;
        }
        kind = _kind;
        // The enum value picks the text: Share 0, Rate 1, Rate5 2.
        message.text = Localization.GetText("nova", (int)_kind).Replace("{0}", _n.ToString());
        gameObject.SetActive(true);
        Analytics.ShownNova(_kind.ToString());
        if (_kind == NovaTypes.Share) Analytics.SeenShare();
        else Analytics.SeenNovaRate();
    }

    public void Tap()
    {
        MelvovexAudio.WEvent("click_positive");
        Analytics.TappedNova(kind.ToString());
        gameObject.SetActive(false);
        if (kind == NovaTypes.Share)
        {
            Interface.instance.hshare.Prepare();
            Analytics.PressedShare();
        }
        else
        {
            // An empty callback: closing the rate popup triggers nothing more here.
            Interface.instance.ifcRate.Show(delegate () { }, kind == NovaTypes.Rate5 ? ifcRate.RateType.Nova5 : ifcRate.RateType.Nova);
        }
    }
}
