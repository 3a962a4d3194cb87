/*
 * Sways the local yaw toward a random angle between -15 and 15 degrees, choosing a new angle every
 * 3 to 10 seconds.
 */
using UnityEngine;

public class RainFX : MonoBehaviour {
	float time;
	float force;
	
	// Update is called once per frame
	void Update () {
	
		time -= Time.deltaTime;
		if(time <= 0)
		{
			force = Random.Range(-15, 15f);
			time = Random.Range(3 , 10f);
		}	
		// Lerp by `deltaTime` closes a share of the remaining gap each frame, so the motion slows
		// as it approaches the angle.
		transform.localRotation = Quaternion.Lerp(transform.localRotation, Quaternion.Euler(0, force , 0), Time.deltaTime);	
	}
}
