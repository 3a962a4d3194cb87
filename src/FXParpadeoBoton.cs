using UnityEngine;

public class FXParpadeoBoton : MonoBehaviour {
	
	// Update is called once per frame
	void Update () {
		transform.localScale = Vector3.one * Mathf.Lerp(1, 1.5f, Mathf.Sin(Time.timeSinceLevelLoad * 6.4f) * .5f + .5f);
	}
}
