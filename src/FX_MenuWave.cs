/*
 * Pulses a sprite from scale 0.5 to 2 while fading it out, repeating every 1 / 0.78 ≈ 1.28 s.
 * After `Wave` is called, it plays one pulse and then deactivates.
 */
using UnityEngine;

public class FX_MenuWave : MonoBehaviour {

    public SpriteRenderer waveSprite;

    float wave;
    float waveSingle;

	void Update () {
        // Once `waveSingle` is set, it drives a single pulse from 1 to 0 and overrides the loop.
        if(waveSingle > 0)
        {
            waveSingle -= Time.deltaTime * .78f;
            transform.localScale = Vector3.one * Mathf.Lerp(.5f , 2 , Easing.Circular.Out((1-waveSingle) / 1));
            waveSprite.color = new Color(1,1,1 , 1 - Easing.Circular.Out((1-waveSingle) / 1));
            if(waveSingle <= 0)
                gameObject.SetActive(false);
        }
        else
        {
            wave = (wave + Time.deltaTime * .78f) % 1;
            transform.localScale = Vector3.one * Mathf.Lerp(.5f , 2 , Easing.Circular.Out(wave/ 1));
            waveSprite.color = new Color(1,1,1 , 1 - Easing.Circular.Out(wave / 1));
        }
	}

    public void Wave()
    {
        // Zero scale hides the sprite until the next Update sets the pulse's first frame.
        transform.localScale = Vector3.zero;
        waveSingle = 1;
        gameObject.SetActive(true);
    }
}
