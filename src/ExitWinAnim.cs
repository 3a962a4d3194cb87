/*
 * Runs the win ending as timed steps advanced by DoStep calls after Show: the end label drops in,
 * pauses, leaves, then the drawing is revealed and the result or survival screen appears. Show
 * blocks interaction and stores whether a record was set for the survival screen; lockUpBar and
 * lockCross stay true until steps 3 and 4 begin. AllWave is separate and waves every filled cell.
 */
using UnityEngine;
using UnityEngine.UI;

public static class ExitWinAnim {

	public static int step = -1;

	public static bool lockUpBar {
		get {
			return running & step < 3;
		}
	}
	
	public static bool lockCross {
		get {
			return running & step < 4;
		}
	}

	public static bool running = false;

	private static float[] times;

	private const float labelHidden = 420;

	private static bool lastRecord;

	public static void Show(bool _lastRecord) {
		running = true;
		step = -1;

		Game2.blockInteractionForce = true;

		times = InitialTimes();

		ResetStuff();

		lastRecord = _lastRecord;

		DrawingInstance.shakeOffset = Vector3.zero;
	}

	private static void ResetStuff() {
		// Parks the label at the hidden height 420 so step 0 slides it down from there.
		ifcIngame.instance.cartela.localPosition = new Vector3(ifcIngame.instance.cartela.localPosition.x, labelHidden, ifcIngame.instance.cartela.localPosition.z);
		ifcIngame.instance.cartela.GetComponent<Image>().color = new Color(149f/255f, 165/255f, 166/255f, 1f);
		ifcIngame.instance.cartelaText.color = Color.white;

		int reward = Game2.instance.CalcPoints();

		// Random.Range with ints excludes the upper bound: reward 2 picks text 2 to 4, reward 3
		// picks 5 to 13, anything else 0 or 1, and survival always 14.
		int index = 0 + Random.Range(0, 2);

		if(reward == 2) index = 2 + Random.Range(0, 3);
		else if(reward == 3) index = 5 + Random.Range(0, 9);

		if(Game2.instance.currentLevel.index == -1) {
			index = 14;
		}

		string text = Localization.GetText("endgame", index);
		ifcIngame.instance.cartelaText.text = text;
	}

	public static void AllWave() {
		if(Game2.instance.model_quad.instances != null) {
			for(int i = 0; i < Game2.instance.model_quad.instances.Count; i++) {
				// Only cells whose original tone is above zero wave, in the main model and in each
				// reflected copy, one per drawing input.
				if(Game2.instance.model_quad.instances[i].original.rstate > 0)
					Game2.instance.model_quad.instances[i].DoWave();
			}
		}
		for(int k = 0; k < Game2.instance.currentDrawing.input.Count; k++) {
			for(int i = 0; i < Game2.instance.reflex_quad[k].instances.Count; i++) {
				if(Game2.instance.reflex_quad[k].instances[i].original.rstate > 0)
					Game2.instance.reflex_quad[k].instances[i].DoWave();
			}
		}
	}

	private static float[] InitialTimes() {
		return new float[] {1, 0.01f, 1, 1,			0.35f, 0.65f};
	}

	//Time
	public static void DoStep(float _delta) {
		// Past the last step it only clears running; the final transition already cleared it.
		if(step >= times.Length) {
			running = false;
			return;
		}

		int _last = step;
		if(step < 0) step = 0;

		float lastTime = times[step];

		if(times[step] > 0) times[step] -= _delta;

		float _time = 1-Mathf.Clamp01(times[step]/InitialTimes()[step]);
		float easeButton = 0;
		float valButton = 0;

		switch(step) {
		case 0:
			easeButton = Easing.Elastic4.Out(_time);
			valButton = (1-easeButton) * labelHidden + easeButton * 0;
			ifcIngame.instance.cartela.localPosition = new Vector3(ifcIngame.instance.cartela.localPosition.x, valButton, ifcIngame.instance.cartela.localPosition.z);

			break;
		case 1:
			break;
		case 2:
			easeButton = Easing.Elastic4.In(_time);
			valButton = (1-easeButton) * 0 + easeButton * -1 * labelHidden;
			ifcIngame.instance.cartela.localPosition = new Vector3(ifcIngame.instance.cartela.localPosition.x, valButton, ifcIngame.instance.cartela.localPosition.z);
			break;
		case 3:
			break;
		case 4:
			break;
		case 5:
			break;
		}

		// Step changes only when the timer crosses zero in this call, so each step lasts at least
		// one call.
		if(lastTime > 0 && times[step] <= 0) {
			step ++;
		}

		if(_last != step) {
			switch(_last) {
			case 2:
				Game2.instance.currentDrawing.revealed = Game2.instance.currentDrawing.width * Game2.instance.currentDrawing.height;
				break;
			case 4:
				Game2.instance.exitTime = Game2.maxExitTime;
				break;
			case 5:
				Interface.instance.UberVeilFade();
				// Index -1 is the survival run; the score screen shows lastRecord from Show.
				if(Game2.instance.currentLevel.index >= 0) {
					Interface.instance.popupResult.Show(true);
				} else if(Game2.instance.currentLevel.index == -1) {
					Interface.instance.survival1.SetScore(Game2.instance.roundsDone, lastRecord);
					Interface.instance.survival1.gameObject.SetActive(true);
					MelvovexAudio.WEvent("return_to_menu");
				}
				Game2.instance.Clean();
				Interface.instance.UpdateVisible();
				running = false;
				Game2.blockInteractionForce = false;
				break;
			}
		}
	}
}
