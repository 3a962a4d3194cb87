using UnityEngine;

public class BackStar : MonoBehaviour {

	private float pos;

	// Use this for initialization
	void Start () {
		pos = Random.Range(0f, Mathf.PI*2);
	}
	
	// Update is called once per frame
	void Update () {
		pos = (pos + Time.deltaTime)%(Mathf.PI*2);
		GetComponent<UnityEngine.UI.Image>().color = new Color(1, 1, 1, Mathf.Lerp(0.1f, 1, (Mathf.Sin(pos)+1)*0.5f));
	}
}
