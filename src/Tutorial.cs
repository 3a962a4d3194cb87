/*
 * Shows one tutorial step while Game2.instance.roundsDone equals round, flipping the vertical
 * scale of symmetry. Once the round changes, it hides itself and activates tutorial2 with the same
 * text colour.
 */
using UnityEngine;

using UnityEngine.UI;

public class Tutorial : MonoBehaviour {
    public Tutorial tutorial2;
    public int round;
    public Text[] texts;
    public GameObject[] texts2;
    public GameObject[] texts3;
    public Transform symmetry;
    Color col;


    const float maxTime = 3f;
    float time = maxTime;

    private void OnEnable() {
        time = maxTime;
    }

    public void SetColor(Color _col) {
        col = _col;
        foreach (var t in texts) {
            t.color = _col;
            // The text named "5" keeps the tint but at 0.65 alpha.
            if (t.name == "5")
                t.color = new Color(col.r, col.g, col.b, 0.65f);
        }
    }

    void LateUpdate() {
        time -= Time.deltaTime;
        if (symmetry != null) {
            // time counts down from 3, so the easing input stays 0 for the first second and then
            // reaches 1 two seconds later; at time 1 it is 0.5.
            float px = Easing.Elastic3.Out(1 - Mathf.Clamp01(time / 2));
            symmetry.localScale = new Vector3(1, Mathf.LerpUnclamped(1, -1, px), 1);
        }

        if (Game2.instance.roundsDone != round) {
            gameObject.SetActive(false);
            if (tutorial2 != null) {
                tutorial2.gameObject.SetActive(true);
                tutorial2.SetColor(col);
            }
        }
    }
}
