/*
 * One pooled ripple. LeStart places it on a CubiInstance with that cube's colour and x scale, and
 * WaveGeneric then calls DoWave every frame. The ring grows and fades until the timer ends, and
 * then the wave marks itself free again.
 */
using UnityEngine;

public class Wave : MonoBehaviour {

    [HideInInspector]
    public bool active;
    [HideInInspector]
    public CubiInstance cubi;
    public Transform twave;
    float wave = 0;
	const float timeWave = 0.5f;
    float scale=2;
    Color col = Color.white;

    public void LeStart(CubiInstance _cubi)
    {
        active = true;
        cubi = _cubi;
        col = _cubi.GetColor();
        scale = _cubi.transform.localScale.x;
        var info = cubi.Position();

        transform.position = info.pos;
        transform.localScale = Vector3.one * scale;

        DoWave(0,true);
    }

    public void DoWave(float _delta,bool reset=false)
    {
        Color wc = col;
        // A fresh start, or a timer that has run out, restarts the 0.5 second cycle.
        if (wave <= 0f || reset)
        {
            twave.localScale = Vector3.one;
            twave.gameObject.SetActive(true);
            twave.GetComponent<SpriteRenderer>().color = wc;

			wave = timeWave;
        }

        wave -= _delta;
        // The ratio wave/timeWave falls from 1 to 0 over the cycle. px, one minus its eased value,
        // drives the scale from 1 toward 2 and the alpha from 1 toward 0.
        float px = 1 - Easing.Cubic.In(wave / timeWave);

		twave.localScale = Vector3.one * Mathf.Lerp(1f, 2f, px);
        wc.a = Mathf.Lerp(1,0,px);
        twave.GetComponent<SpriteRenderer>().color = wc;

        if (wave <= 0)
        {
            twave.gameObject.SetActive(false);
            active = false;
            // Parked away from play while inactive, until NewWave reuses it.
            transform.position = new Vector3(20, -22, 0);
        }

    }
}
