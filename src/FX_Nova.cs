using UnityEngine;

public class FX_Nova : MonoBehaviour {

	public Transform patitas;
	
	// Update is called once per frame
	void Update () {
		patitas.RotateAround(transform.position, Vector3.forward, Time.deltaTime * -20);
	}
}
