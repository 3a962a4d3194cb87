/*
 * Each frame shows the bomb timer at slot index of the current drawing, rounded up to whole
 * seconds, and picks one of three sprites by time left.
 */
using UnityEngine;

public class Bomb : MonoBehaviour {

	public Sprite[] sprites;

	private int lastSecond = -1;

	public int index = -1;

	void Update () {
		int second = Mathf.CeilToInt(Game2.instance.currentDrawing.bombTime[index]);
		UnityEngine.UI.Text t = transform.GetChild(0).GetChild(0).GetComponent<UnityEngine.UI.Text>();
		if(second.ToString() != t.text) {
			transform.GetChild(0).GetChild(0).GetComponent<UnityEngine.UI.Text>().text = second.ToString();

			// Ticks only when the shown second is exactly one below the last, so the first display
			// stays silent.
			if(lastSecond == (second+1)) {
				MelvovexAudio.WEvent("bomb_tick");
			}
			lastSecond = second;
		}

		if(second >= 4) GetComponent<SpriteRenderer>().sprite = sprites[0];
		else if(second >= 2) GetComponent<SpriteRenderer>().sprite = sprites[1];
		else GetComponent<SpriteRenderer>().sprite = sprites[2];
	}
}
