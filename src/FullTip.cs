/*
 * Blinks the first child sprite, tinted col, on a one-second cycle and destroys the object when
 * the cycle ends or the game's current round changes; while an exit animation holds its cross lock
 * the cycle stops restarting and the sprite stays shown.
 */
using UnityEngine;

public class FullTip : MonoBehaviour {
	const float maxTime = 1;
	Round thisRound;
	float wave;
	bool done;
	public float scale = 2;
	public Color col = Color.white;

	void Start() {
		transform.localScale = Vector3.one * scale;
		DoWave(true);
		thisRound = Game2.instance.currentRound;
	}

	void Update() {
		if (thisRound != Game2.instance.currentRound) {
			Destroy(gameObject);
		}
		DoWave();
	}

	public void DoWave(bool reset = false) {
		Transform t = transform.GetChild(0);
		Color c = col;
		if (wave <= 0 || reset) {
			if (!done) {
				t.localScale = Vector3.one;
				t.gameObject.SetActive(true);
				t.GetComponent<SpriteRenderer>().color = c;
				wave = maxTime;
			}
		}

		wave -= Time.deltaTime;
		// The sprite is visible while wave is under 0.25 or between 0.5 and 0.75.
		bool act = wave < 0.25f || wave > 0.5f && wave < 0.75f;
		if (t.gameObject.activeSelf != act) {
			t.gameObject.SetActive(act);
		}
		if (wave <= 0 && !ExitLoseAnim.lockCross && !ExitWinAnim.lockCross) {
			t.gameObject.SetActive(false);
			Destroy(gameObject);
		} else if (wave <= 0) {
			if (ExitLoseAnim.lockCross || ExitWinAnim.lockCross) {
				done = true;
				t.gameObject.SetActive(true);
			}
		}
	}
}
