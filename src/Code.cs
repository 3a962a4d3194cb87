/*
 * Promo-code entry panel: Continue trims and uppercases the typed code and hands it to
 * CodeStats.Redeem, whose server callbacks reach the static instance through Success or Failure to
 * set the message text and colour.
 */
using UnityEngine;
using UnityEngine.UI;

public class Code : MonoBehaviour {

	public InputField field;
	public Text message;

	public Color textError;
	public Color textNormal;
	public Color textSuccess;

	public static Code instance;

	public GameObject codeMode;

	public void OnEnable() {
		// Only the first enabled panel becomes instance and subscribes CodeStats, so callbacks go
		// to it.
		if(instance == null) {
			instance = this;
			CodeStats.Initialize();
		}
	}

	public void Show() {
		codeMode.SetActive(true);
		field.text = string.Empty;
		message.text = Localization.GetText(20);
		message.color = textNormal;
		field.ActivateInputField();
		RefreshMessage(null);
	}

	public void Hide() {
		codeMode.SetActive(false);
		field.DeactivateInputField();
	}

	public void RefreshMessage(string _mes) {
		int code = 21;
		// The prompt depends only on typed length: "ABC" gives text 20, "ABCDEF" gives 21.
		if(field.text.Length < 6) code = 20;
		message.text = Localization.GetText(code);
		message.color = textNormal;
	}

	public void Failure(int _error) {
		message.text = Localization.GetText("codeerrors", _error);
		message.color = textError;
	}

	public void Success(bool _hasPremium) {
		message.text = Localization.GetText(_hasPremium ? 18 : 19);
		message.color = textSuccess;
	}

	public void Continue() {
		MelvovexAudio.WEvent("click_positive");
		string s = field.text;
		s = s.Trim();
		s = s.ToUpper();
		CodeStats.Redeem(s);
	}
}
