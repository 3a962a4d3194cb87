/*
 * Shows a reward notice in one of two modes. Show(bool) stores the mode and then calls Show, which
 * hides the pause panel and picks the text from the mode: 62 when true, 61 when false. The crown
 * and scepter objects are shown only in the true mode. The banners slide with the same staggered
 * curve as the other popups. A tap on the veil or on Continue, once the transition is over, hides
 * the popup and unpauses the game.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopupPremReward : PopUp {

	public RectTransform[] banners;
	private const float distBanners = 0.1f;
    public Text mainText;
    public GameObject novaCrown;
    public GameObject novaScepter;

    public static PopupPremReward instance;
    private bool mode;

    /// <summary>
    /// Calling the parameterless Show directly keeps the last stored mode, which is false until
    /// this overload has been called.
    /// </summary>
    public void Show(bool _premium) {
		mode = _premium;
		Show();
	}

	public override void Show() {
        instance = this;
        ifcIngame.instance.ifcPause.Hide();
		goneTime = 0.5f;
		maxTimeTransition = 1f;
		maxTimeTransitionExit = maxTimeTransition;
        mainText.text = Localization.GetText("interface", mode ? 62 : 61);

        novaCrown.SetActive(mode);
        novaScepter.SetActive(mode);

        base.Show();
	}

	public override void EnterAnim(float _prog) {
		float width = banners[1].rect.width;
		float time = maxTimeTransition - timeTransition;
		for (int i=0; i<banners.Length; i++) {
			// Banner i starts i*distBanners seconds later; with 3 banners and a 1 second
			// transition each moves for 0.8 s.
			float trans = Mathf.Clamp01((time - i*distBanners) / (maxTimeTransition - (banners.Length-1)*distBanners));
			trans = Easing.Quartic.Out(trans);
			var pos = banners[i].localPosition;
			pos.x = Mathf.Lerp(showing ? -width : 0, showing ? 0 : width, trans);
			banners[i].localPosition = pos;
		}
	}

	public override void ExitAnim(float _prog) {
		EnterAnim(_prog);
	}

	public override void ClickedVeil() {
		Continue();
	}

	public override void Gone() {

	}

	public void Continue() {
        if (timeTransition>0) {
            return;
        }
        MelvovexAudio.WEvent("click_positive");
        Hide(false);
        // The game is unpaused here rather than in Gone, which does nothing.
        Game2.instance.UnPause();
	}
}
