/*
 * Runs the logo intro: it fades texts and a background colour over 0.75 s, hands its star sprites
 * to `FXEstrellitas`, and then loads scene index 2. Whether all texts fade or only the third
 * depends on whether a stored flag existed at `Awake`. The stars' parent is kept across the scene
 * load so `FXEstrellitas.CheckPre` can adopt it later.
 */
using UnityEngine;

public class logo : MonoBehaviour {
    public SpriteRenderer renderer;
    public UnityEngine.UI.Text[] texts;
    public FXStarite[] starites;
    bool loading;
    bool first;
    bool initialized;
    float time = .75f;

    public static GameObject staritesObj;
	
	void Awake () {
        
        // `first` is true when the stored key is absent. Update sets the key before leaving.
        first = !PlayerPrefs.HasKey("aaaafir");
	}
    
    public Renderer fondue;
    public Color color1;
    public Color color2;

    void Init ()
    {
        initialized = true;
        // All starites are assumed to share the first one's parent, which is kept alive through
        // the scene change.
        staritesObj = starites[0].transform.parent.gameObject;
        GameObject.DontDestroyOnLoad(staritesObj);


        FXEstrellitas.localStars = new System.Collections.Generic.List<FXStarite>(40);

        for (int i = 0; i < starites.Length; i++)
        {         
            starites[i].totalLife = Random.Range(6f, 8f);

            // Inverts the star scale sin(fraction × π) × 0.375 used by `FXEstrellitas`. For
            // example, a scale of 0.375 gives Asin(1) / π = 0.5, and the random half-offset then
            // makes it 0.5 or 1 (clamped).
            float startLife =  Mathf.Clamp01(Mathf.Asin(starites[i].transform.localScale.x / .375f) / Mathf.PI + (Random.value < .5f ? 0 : .5f));
            
            starites[i].life =startLife * starites[i].totalLife;
            FXEstrellitas.localStars.Add(starites[i]);
        }

    }

	// Update is called once per frame
	void Update () {
        // `time` starts at 0.75, so `Init` runs after about 0.25 s.
        if(!initialized && time <= .5f ) Init();

		if(!loading && time > 0)
        {
            time -= Time.deltaTime;

            
            // Progress is 0 at time 0.75 and 1 at 0.25, and reaches 1.5 at 0. Color values above 1
            // therefore occur in the last quarter second.
            float per = 1 - (time - .25f ) / .5f;
            Color newColor = new Color (1,1,1,per);

            fondue.material.SetColor("_ColorDown" , Color.Lerp(color1 , color2 , per));

            for (int i = 0; i < texts.Length; i++)
            {
                // On a first launch every text fades in; otherwise only index 2 does.
                if(first || i == 2)
                    texts[i].color = newColor;
            }

            if(time <= 0)
            {
                loading = true;
                
                PlayerPrefs.SetInt("aaaafir", 1);
                Application.LoadLevel(2);
            }
        }

    }
}
