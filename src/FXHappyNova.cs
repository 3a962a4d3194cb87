/*
 * Makes an object breathe by scaling X and Y along paired animation curves, choosing the next
 * curve at random each time one ends. On its first Update it starts with `motivation1` and records
 * the current X scale as the base. After `motivation1`, breathing follows 75% of the time; after
 * breathing, breathing repeats 60% of the time.
 */
using UnityEngine;

public class FXHappyNova : MonoBehaviour {
    public AnimationCurve breathing;
    public AnimationCurve breathingAux;
    public AnimationCurve motivation1;
    public AnimationCurve motivation1Aux;
    AnimationCurve current;
    AnimationCurve currentAux;
    float time;
    float scale;

	// Update is called once per frame
	void Update () {
        if(current == null)
        {
            current = motivation1;
            currentAux = motivation1Aux;
            scale = transform.localScale.x;
        }
        time += Time.deltaTime;
        // A cycle's length is the time of its curve's last key. Subtracting it rather than zeroing
        // carries any overshoot into the next cycle.
        if(time >= current.keys[current.length - 1].time)
        {
            time -= current.keys[current.length - 1].time;
            if(current == motivation1)
                current =  Random.value < .75f ? breathing : motivation1;
            else
                current = Random.value < .6f ? breathing : motivation1;
            
            // The aux curve drives X and the main curve drives Y.
            currentAux = current == motivation1 ? motivation1Aux : breathingAux;
        }
        transform.localScale = scale * new Vector3(currentAux.Evaluate(time) , current.Evaluate(time) , 1);
	}
}
