// The endless mode's screen: the best rounds and the last game's, and the button that starts an endless game.
using UnityEngine;
using UnityEngine.UI;
using SymmetriaNS;

public class ifcSurvival1 : MonoBehaviour
{
    public Text title;
    public Text best;
    public Text score;
    public Text newRecord;
    public RectTransform panel;

    /// <summary>
    /// Anchored y: −1920 when hidden, 0 when shown.
    /// </summary>
    private const float hidePos = -1920f, showPos = 0f;
    private const float maxAnimation = 1f;

    private bool showing = false;
    private float animationt = 0f;

    public bool active { get { return gameObject.activeSelf; } }

    public void Show()
    {
        // Opens without a score line, sliding in from hidden.
        Refresh(0, false, false);
        showing = true;
        animationt = maxAnimation;
        gameObject.SetActive(true);
    }

    public void SetScore(int _rounds, bool _newRecord)
    {
        Refresh(_rounds, true, _newRecord);
        showing = true;
        // After a game the panel snaps to its shown position with no slide.
        animationt = 0f;
        panel.anchoredPosition = new Vector2(0f, showPos);
    }

    private void Refresh(int _rounds, bool _withScore, bool _newRecord)
    {
        title.text = Localization.GetText(2);
        best.text = Localization.GetText(7) + ": " + Profile.currentProfile.endless.rounds;
        score.text = Localization.GetText("survival", 0).Replace("{0}", _rounds.ToString());
        score.gameObject.SetActive(_withScore);
        newRecord.text = Localization.GetText("survival", 1);
        newRecord.gameObject.SetActive(_newRecord);
    }

    public void Play()
    {
        MelvovexAudio.WEvent("click_positive");
        MelvovexAudio.WEvent("enter_game");
        Interface.instance.StartUberveil(1f, 1f, ifcIngame.instance.pallete1[0], delegate () {
            // The veil's callback hides the menu at once, then sets up the endless game.
            InstaHide();
            Game2.instance.SetupSurvival();
            Interface.instance.UpdateVisible();
        });
    }

    public void Hide()
    {
        // Repeated Hide calls do nothing, so the click sound and slide run once.
        if (!showing) return;
        MelvovexAudio.WEvent("click_negative");
        showing = false;
        animationt = maxAnimation;
    }

    public void InstaHide()
    {
        showing = false;
        animationt = 0f;
        gameObject.SetActive(false);
    }

    private void Update()
    {
        if (animationt > 0f)
        {
            animationt -= Time.deltaTime;
            // t climbs from 0 to 1 as animationt drains; with 0.75 s left, t is 0.25.
            float t = Mathf.Clamp01(1f - animationt / maxAnimation);
            // Elastic4.Out overshoots the shown spot before settling; Elastic4.In wobbles at the
            // shown spot before dropping away.
            float e = showing ? Easing.Elastic4.Out(t) : Easing.Elastic4.In(t);
            // LerpUnclamped keeps the elastic values beyond 0..1, so the overshoot reaches the
            // panel.
            panel.anchoredPosition = new Vector2(0f, Mathf.LerpUnclamped(showing ? hidePos : showPos, showing ? showPos : hidePos, e));
            // Only a finished hide deactivates the object; a finished show leaves it on.
            if (!showing && animationt <= 0f) gameObject.SetActive(false);
        }
    }
}
