/*
 * Runs the lose ending as a timed sequence of steps advanced by repeated DoStep calls after Show:
 * a shake that fades out, an end label sliding in and out, then waits before the result screen.
 * Show blocks interaction and the last step unblocks it; lockUpBar and lockCross stay true until
 * steps 4 and 5 begin.
 */
using UnityEngine;
using UnityEngine.UI;

public static class ExitLoseAnim {

	public static int step = -1;

	private static float[] times;

	public static bool running = false;

	public static bool lockUpBar {
		get {
			return running & step < 4;
		}
	}
	
	public static bool lockCross {
		get {
			return running & step < 5;
		}
	}

	private const float labelHidden = 420;

	//Time
	public static void Show() {
		running = true;
		step = -1;

		Game2.blockInteractionForce = true;

		// Durations are taken fresh each run because DoStep counts them down in place.
		times = InitialTimes();

		ResetStuff();

		DrawingInstance.shakeOffset = Vector3.zero;
	}

	private static void ResetStuff() {
		ifcIngame.instance.cartela.GetComponent<Image>().color = Game2.instance.currentLevel.sequencer == Level.Sequencer.SurvivalMode ? 
			new Color(149f/255f, 165/255f, 166/255f, 1f) :
			new Color(217/255f, 84/255f, 89/255f, 1f);
		ifcIngame.instance.cartelaText.color = Color.white;

		int index = 16;
		if(Game2.instance.endReason == Game2.EndReason.Skull) {
			index = 17;
		}
		ifcIngame.instance.cartelaText.text = Localization.GetText(index);
	}

	private static float[] InitialTimes() {
		return new float[] {0.5f, 1, 0.01f, 1, 1,					0.35f, 0.65f};
	}

	private const float maxMove = 0.4f;

	public static void DoStep(float _delta) {
		if(step >= times.Length) return;

		int _last = step;
		if(step < 0) step = 0;
		float lastTime = times[step];

		if(times[step] > 0) times[step] -= _delta;

		// Progress within the step from 0 to 1; with 0.75 of step 1's one second left it is 0.25.
		float _time = 1-Mathf.Clamp01(times[step]/InitialTimes()[step]);
		float ease = 0;
		float valNumber = 0;

		switch(step) {
		case 0:
			DrawingInstance.shakeOffset = Random.insideUnitCircle * maxMove * (1-_time);
			break;
		case 1:
			ease = Easing.Elastic4.Out(_time);
			// Moves the label from y 420 at progress 0 down to 0 with an elastic ease.
			valNumber = (1-ease) * labelHidden + ease * 0;
			ifcIngame.instance.cartela.localPosition = new Vector3(ifcIngame.instance.cartela.localPosition.x, valNumber, ifcIngame.instance.cartela.localPosition.z);
			break;
		case 2:
			break;
		case 3:
			ease = Easing.Elastic4.In(_time);
			valNumber = (1-ease) * 0 + ease * -1 * labelHidden;
			ifcIngame.instance.cartela.localPosition = new Vector3(ifcIngame.instance.cartela.localPosition.x, valNumber, ifcIngame.instance.cartela.localPosition.z);
			break;
		case 4:
			break;
		case 5:
			break;
		case 6:
			break;
		}

		// Advances only when the timer crosses zero in this call, so each step lasts at least one
		// call and leftover delta is dropped.
		if(lastTime > 0 && times[step] <= 0) {
			step ++;
		}

		if(_last != step) {
			switch(_last) {
			// Runs once on the first call, as step goes from -1 to 0.
			case -1:
				ifcIngame.instance.FullWave(Color.red, 0);
				ifcIngame.instance.FullWave(Color.red, 0.15f);
				ifcIngame.instance.FullWave(Color.red, 0.3f);
				break;
			case 0:
				DrawingInstance.shakeOffset = Vector3.zero;
				break;
			case 3:
				// Leaving step 3 marks every cell of the drawing as revealed.
				Game2.instance.currentDrawing.revealed = Game2.instance.currentDrawing.width * Game2.instance.currentDrawing.height;
				break;
			case 5:
				Game2.instance.exitTime = Game2.maxExitTime;
				break;
			case 6:
				Interface.instance.UberVeilFade();
				Game2.instance.Clean();
				// Level index -1 is the survival run, which shows its score screen instead of the
				// result popup.
				if(Game2.instance.currentLevel.index >= 0) {	//Finish
					Interface.instance.popupResult.Show(false);
				} else if(Game2.instance.currentLevel.index == -1) {	//Survival final
					Interface.instance.survival1.SetScore(Game2.instance.roundsDone, false);
					Interface.instance.survival1.gameObject.SetActive(true);
					MelvovexAudio.WEvent("return_to_menu");
				}
				Interface.instance.UpdateVisible();
				running = false;
				Game2.blockInteractionForce = false;
				break;
			}
		}
	}
}
