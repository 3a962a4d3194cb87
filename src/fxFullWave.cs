/*
 * Creates a one-shot frame around the playfield that waits for a delay, then swells to 1.15 scale
 * and fades out over `maxTime` before destroying itself. `Setup` must be called first: `time`
 * starts at 0, and the fade runs only while `time` is positive.
 */
using UnityEngine;

public class fxFullWave : MonoBehaviour {
	
	public GameObject line;
    GameObject[] lines;
	 Color color;
	float delay;
	 
	const float wwidth = .05f;
	bool constructed;
	public void Setup (Color _color, float _delay = 0, float _maxTime = 2)
	{
		color = _color;
		delay = _delay;
		maxTime = _maxTime;
		// The countdown starts at full duration.
		time = _maxTime;
	}
	
	void Make ()
	{
		// Unlike the quake frame, lines are placed in world space at the playfield centre and then
		// parented to this object.
		lines = new GameObject [4];
		Rect playfield = DrawingInstance.GetPlayfield ();
		
		float width = (Game2.instance.currentRound.tWidth * Game2.instance.model_quad.GetPropSize());
		float height = (Game2.instance.currentRound.tHeight * Game2.instance.model_quad.GetPropSize());
		Vector3 pos = new Vector3(playfield.center.x + width /2f  ,playfield.center.y  , 0);
		lines[0] = GameObject.Instantiate (line, pos, Quaternion.identity);
		lines[0].GetComponent<SpriteRenderer>().color = color;
		lines[0].transform.localScale = new Vector3 (wwidth, height - wwidth, 0);
		lines[0].transform.SetParent(this.transform);	
		
		pos = new Vector3(playfield.center.x - width /2f  ,playfield.center.y  , 0);
		lines[1] = GameObject.Instantiate (line, pos, Quaternion.identity);
		lines[1].GetComponent<SpriteRenderer>().color = color;
		lines[1].transform.localScale = new Vector3 (wwidth, height - wwidth, 0);
		lines[1].transform.SetParent(this.transform);	

		pos = new Vector3(playfield.center.x, height / 2f + playfield.center.y , 0);
		lines[2] = GameObject.Instantiate (line, pos, Quaternion.identity);
		lines[2].GetComponent<SpriteRenderer>().color = color;
		lines[2].transform.localScale = new Vector3 (width + wwidth, wwidth, 0);
		lines[2].transform.SetParent(this.transform);	

		pos = new Vector3(playfield.center.x, -1 * height / 2f + playfield.center.y , 0);
		lines[3] = GameObject.Instantiate (line, pos, Quaternion.identity);
		lines[3].GetComponent<SpriteRenderer>().color = color;
		lines[3].transform.localScale = new Vector3 (width + wwidth, wwidth, 0);
		lines[3].transform.SetParent(this.transform);	

		constructed = true;
	}

	float time;
	float maxTime = 2;

	void Update () {
		if(!constructed)
		{
			delay -= Time.deltaTime;
			// The lines are built only once the delay runs out, so their size reflects the round
			// at that moment.
			if(delay <= 0) Make ();
		}
		else if (time > 0)
		{
			time -= Time.deltaTime;
			float per = 0;
			// Linear progress from 0 to 1 is eased before it drives both scale and alpha.
			per = Easing.Circular.Out( 1 - time / maxTime );
			transform.localScale = Vector3.one * Mathf.Lerp (1, 1.15f, per);
			Color newColor = color; 
			newColor.a = Mathf.Lerp (1, 0, per);
			for (int i = 0; i < lines.Length; i++)
			{
				lines[i].GetComponent<SpriteRenderer>().color = newColor;
			}
			if(time <= 0) 
				Destroy(this.gameObject);
		}
	}
}
