// The rate-us popup: asks for a rating on the store and reports what the player chose.
using UnityEngine;
using UnityEngine.UI;

public class ifcRate : MonoBehaviour
{
    public enum RateType { Forzado, Nova, Nova5, Opciones }

    public Text title;
    public Text message;

    private System.Action onClosed;

    public void Show(System.Action _onClosed, RateType _type)
    {
        onClosed = _onClosed;
        // Set as soon as the popup opens, whichever button the player later presses.
        PopupResult.enteredRate = true;
        title.text = Localization.GetText("rate", 0);
        // Nova5 takes message 2 of the rate texts; every other type takes message 1.
        message.text = Localization.GetText("rate", _type == RateType.Nova5 ? 2 : 1);
        gameObject.SetActive(true);
        Analytics.Rateus(_type);
    }

    public void Rate()
    {
        MelvovexAudio.WEvent("click_positive");
        Application.OpenURL(ifcOptions.rateWeb);
        // Marking the rating done stops ifcShare from offering rate prompts again.
        Options.rateDone.SetValue(true);
        Analytics.RateButton(Analytics.RateButtons.Rate);
        Close();
    }

    public void Back()
    {
        MelvovexAudio.WEvent("click_negative");
        Analytics.RateButton(Analytics.RateButtons.Back);
        Close();
    }

    /// <summary>
    /// Shared by both buttons: hides first, then runs the callback Show stored, if any.
    /// </summary>
    private void Close()
    {
        gameObject.SetActive(false);
        if (onClosed != null) onClosed();
    }
}
