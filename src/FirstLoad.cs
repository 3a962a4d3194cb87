/*
 * Fades in the logo and loading text over half a second, then loads scene index 1 once.
 */
using UnityEngine;
using UnityEngine.UI;

public class FirstLoad : MonoBehaviour {
	bool done;
    public SpriteRenderer logo;
    public Text loading;

	// Update is called once per frame
	void Update () {
		Color colorReal = new Color(1,1,1,Time.timeSinceLevelLoad / .5f);
        logo.color = colorReal;
        loading.color = colorReal;

        // `done` keeps the scene load from being requested again on later frames.
        if(!done && Time.timeSinceLevelLoad > .5f)
        {
            done = true;
            Application.LoadLevel(1);
        }
	}
}
