/*
 * Fades the first child's sprite alpha by 1 per second and destroys this object once the alpha
 * drops below 0, about one second from full opacity.
 */
using UnityEngine;

public class FXRayo : MonoBehaviour {
	
	// Update is called once per frame
	void Update () {
        Color fadeColor = transform.GetChild(0).GetComponent<SpriteRenderer>().color;
        fadeColor.a -= Time.deltaTime;
        if(fadeColor.a < 0)
            Destroy(this.gameObject);
        else
            transform.GetChild(0).GetComponent<SpriteRenderer>().color = fadeColor;
	}
}
