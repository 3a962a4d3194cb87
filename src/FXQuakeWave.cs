/*
 * Draws a rectangular frame around the playfield that swells and fades while the current drawing's
 * quake counter is positive. `Make` builds four line sprites once and then repositions them for
 * the current round's size. Update scales the frame from 1 to 1.15 and fades it by the counter's
 * fraction of its maximum. When no quake is running, the frame is parked at (-20, -20).
 */
using UnityEngine;

public class FXQuakeWave : MonoBehaviour {

    public static FXQuakeWave instance;
	public GameObject line;
    GameObject[] lines; 
	public Color color;
	const float wwidth = .05f;

	bool constructed;

	/// <summary>
	/// Exposes the component through the static `instance`.
	/// </summary>
	public void Awake() {
        instance = this;
    }
	
	/// <summary>
	/// `Make` resets the local scale to one before the frame is measured, and the object is then
	/// placed at the world origin.
	/// </summary>
	public void Setup ()
	{
		Make();
		transform.position = Vector3.zero; 
	}
	
	Round lastRound;

	void Make ()
	{
		transform.localScale = Vector3.one;
        // The four sprites are created only once. Later calls only move, recolor and resize them.
        if(lines == null)
        {
            lines = new GameObject [4];
            lines[0] =  GameObject.Instantiate (line, Vector3.zero, Quaternion.identity);
            lines[0].transform.SetParent(transform);

            lines[1] =  GameObject.Instantiate (line, Vector3.zero, Quaternion.identity);
            lines[1].transform.SetParent(transform);

            lines[2] =  GameObject.Instantiate (line, Vector3.zero, Quaternion.identity);
            lines[2].transform.SetParent(transform);

            lines[3] =  GameObject.Instantiate (line, Vector3.zero, Quaternion.identity);
            lines[3].transform.SetParent(transform);
        }
        Rect playfield = DrawingInstance.GetPlayfield ();
		
		// Frame size is the round's tile count times the model quad's size.
		float width = (Game2.instance.currentRound.tWidth * Game2.instance.model_quad.GetPropSize());
		float height = (Game2.instance.currentRound.tHeight * Game2.instance.model_quad.GetPropSize());
		Vector3 pos = new Vector3(width /2f  ,playfield.center.y  , 0);
		lines[0].transform.localPosition = pos;
		lines[0].GetComponent<SpriteRenderer>().color = color;
		// Side lines are shortened by one line width and top and bottom lines lengthened by one,
		// so the corners overlap.
		lines[0].transform.localScale = new Vector3 (wwidth, height - wwidth, 0);


		pos = new Vector3(-1 * width /2f  ,playfield.center.y  , 0);
		lines[1].transform.localPosition = pos;
		lines[1].GetComponent<SpriteRenderer>().color = color;
		lines[1].transform.localScale = new Vector3 (wwidth, height - wwidth, 0);

		pos = new Vector3(playfield.center.x, height / 2f + playfield.center.y , 0);
		lines[2].transform.localPosition = pos;
		lines[2].GetComponent<SpriteRenderer>().color = color;
		lines[2].transform.localScale = new Vector3 (width + wwidth, wwidth, 0);

		pos = new Vector3(playfield.center.x, -1 * height / 2f + playfield.center.y , 0);
		lines[3].transform.localPosition = pos;
		lines[3].GetComponent<SpriteRenderer>().color = color;
		lines[3].transform.localScale = new Vector3 (width + wwidth, wwidth, 0);

		constructed = true;
	}

	void Update () {
        if(Game2.instance.inGame && !Game2.instance.pause && Game2.timerunning && Game2.instance.currentDrawing != null && Game2.instance.currentDrawing.onInterQuake > 0)
        {
            // Rebuilds when nothing is built yet or when `currentRound` differs from `lastRound`.
            if(!constructed || Game2.instance.currentRound != lastRound)
            {
                Setup();
            }

            float per = 0;
            if(Game2.instance.currentDrawing.onInterQuake > 0)
			    per = Game2.instance.currentDrawing.onInterQuake / Game2.instance.currentDrawing.onInterQuakeMax;
    		
			
                // For example, a fraction of 0.4 gives scale 1.06 and alpha 0.6.
                transform.localScale = Vector3.one * Mathf.Lerp (1, 1.15f, per);
                
                Color newColor = color; 
                newColor.a = Mathf.Lerp (1, 0, per);


                for (int i = 0; i < lines.Length; i++)
                {
                    lines[i].GetComponent<SpriteRenderer>().color = newColor;
                }
            }
        else
        {
            gameObject.transform.position = new Vector3(-20, -20, 0);
        }
		
	}
}
