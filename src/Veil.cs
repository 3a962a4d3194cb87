/*
 * Fades a dark veil behind a popup and passes taps on it to that popup. SetForPopup starts from
 * the opposite color and sets the target alpha: 0 for PopupResult, ifcOptions and
 * PopupBattleResult, 0.7 for the rest. Update blends toward the target over the given time and
 * switches the veil off when hiding ends.
 */
using UnityEngine;

public class Veil : MonoBehaviour {

	private Color colorShow = new Color(0f,0f,0f,0.7f);
	private Color colorHide = new Color(0f,0f,0f,0f);
	private float transition;
	private float maxTransition;
	private bool show;
	private PopUp currentPopup;

	public void SetForPopup(bool _show, PopUp _popup, float _transitionTime) {
		colorShow.a = (_popup is PopupResult || _popup is ifcOptions || _popup is PopupBattleResult) ? 0 : 0.7f;
		maxTransition = _transitionTime;
		transition = maxTransition;
		show = _show;
		currentPopup = _popup;
		GetComponent<UnityEngine.UI.Image>().color = _show ? colorHide : colorShow;
		this.gameObject.SetActive(true);	
	}

	public void Tap() {
		// Taps are passed on only while showing.
		if (show && currentPopup!=null) {
			currentPopup.ClickedVeil();
		}
	}

	private void Update () {
	
		if (transition>0) {
			transition -= Time.deltaTime;
			GetComponent<UnityEngine.UI.Image>().color = Color.Lerp(show ? colorHide : colorShow, show ? colorShow : colorHide, 1-(transition/maxTransition));
			if (!show && transition<=0) {
				this.gameObject.SetActive(false);
			}
		}
	}
}
