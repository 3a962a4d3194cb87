/*
 * Makes each flare sprite's height wander around the y scale it had at start. Every 1 to 2 seconds
 * a flare picks a new random offset within ±0.5 and eases from its previous offset toward it.
 */
using UnityEngine;

public class FlareFX : MonoBehaviour {

    public SpriteRenderer[] flares;

    float[] prev, target,orig;
    float[] time, timeMax;

    const float range = -0.5f;

	// Update is called once per frame
	void Update () {
        // Arrays are built on the first Update and sized to flares at that moment. time starts at
        // 0, so every flare picks a fresh target on that same frame.
        if (target == null)
        {
            target = new float[flares.Length];
            prev = new float[flares.Length];
            time = new float[flares.Length];
            timeMax = new float[flares.Length];
            orig = new float[flares.Length];
            for (int i = 0; i < flares.Length; i++)
            {
                target[i] = Random.Range(-range, range);
                orig[i] = flares[i].transform.localScale.y;
            }
        }
        for (int i = 0; i < flares.Length; i++)
        {
            time[i] -= Time.deltaTime;
            if (time[i] <= 0f)
            {
                time[i] = Random.Range(1, 2f);
                timeMax[i] = time[i];
                prev[i] = target[i];
                target[i] = Random.Range(-range, range);
            }
            // Example: with orig 1, prev 0.2 and target -0.4, the y scale moves from 1.2 toward
            // 0.6.
            float px = Mathf.LerpUnclamped(prev[i], target[i], Easing.Quadratic.Out(1 - time[i] / timeMax[i]));
            
            flares[i].transform.localScale = new Vector3(flares[i].transform.localScale.x, orig[i]+px, flares[i].transform.localScale.z);
        }
	}

}
