/*
 * Plays a one-shot pulse: the first child grows from half to one and a half times size while both
 * children fade out over timeWave seconds, then the object destroys itself, or earlier once the
 * game's current round changes.
 */
using UnityEngine;

public class EmptyTip : MonoBehaviour {

	public float scale = 2;
	public Color col = Color.white;
	private Round thisRound;

	private float wave;
	private const float timeWave = 0.5f;

	// Use this for initialization
	void Start () {
		transform.localScale = Vector3.one * scale;
		// Passing reset starts the countdown at full length on the first frame.
		DoWave( true );
		thisRound = Game2.instance.currentRound;
	}

	// Update is called once per frame
	void Update () { 
		if ( thisRound != Game2.instance.currentRound ) Destroy( gameObject );
		DoWave();
	}

	public void DoWave( bool reset = false )
	{
		Transform mid = transform.GetChild(0);
		Transform end = transform.GetChild(1);
		Color col1 = col;
		
		if ( wave <= 0 || reset ) {
			mid.gameObject.SetActive( true );
			mid.GetComponent<SpriteRenderer>().color = col1;
			end.GetComponent<SpriteRenderer>().color = col1;
			wave = timeWave;
		}
		wave -= Time.deltaTime;
		
		// wave counts down from timeWave, so wave_ rises toward 1 as time runs out, driving scale
		// up and alpha down.
		float wave_ = 1f - Easing.Cubic.In(wave / timeWave);
		mid.localScale = Vector3.one * Mathf.Lerp ( .5f, 1.5f, wave_ );
		
		col1.a = Mathf.Lerp(1, 0, wave_);
		mid.GetComponent<SpriteRenderer>().color = col1;
		end.GetComponent<SpriteRenderer>().color = col1;
		
		if ( wave <= 0 ) { mid.gameObject.SetActive( false );
			Destroy( gameObject );
		}
	}
}
