/*
 * Spawns, animates and recycles a field of small star sprites behind the view, and lets touches
 * spin them. Update emits new stars at `emission` per second and grows and shrinks each one along
 * a sine of its remaining life. When a star's life runs out it moves from `localStars` to the
 * `stars` pool, and `PrepareNewStar` takes stars back out of that pool. `Move` scrolls every live
 * star vertically and wraps it around. Both lists are static, so they are shared by all instances
 * and survive scene loads.
 */
using UnityEngine;
using System.Collections.Generic;

public class FXEstrellitas : MonoBehaviour {

    public static FXEstrellitas instance;

    /// <summary>
    /// Pool of inactive stars; `PrepareNewStar` takes from the front of it before creating any new
    /// GameObject.
    /// </summary>
    public static List<FXStarite> stars;
    /// <summary>
    /// Stars currently alive and animated. `logo.Init` can replace this list with stars of its own
    /// before this component first runs.
    /// </summary>
    public static List<FXStarite> localStars;
    public float emission = 3;
    private float vSize = 8;
    /// <summary>
    /// Lower edge of the spawn and wrap band. It is -4 when no `Interface` exists, otherwise 4
    /// below `zonesT`, clamped so it never goes under -8.
    /// </summary>
    private float vBottom
    {
        get
        {
            if(Interface.instance == null)
                return -4;
            return Mathf.Max(Interface.instance.zonesT.transform.position.y -4 , -8);
        }
    }
    public float hSize = 10;
    public Sprite spr;

    public Color[] colors;

    /// <summary>
    /// `Init` runs before `instance` is set, so the lists exist before anything can reach this
    /// component through `instance`.
    /// </summary>
    void Awake() {
        Init();

        instance = this;
    }

    void OnEnable()
    {
        Init();
    }

    void Init () {
        if(stars == null) stars = new List<FXStarite>(40);
        if(localStars == null) localStars = new List<FXStarite>(40);
        // Seeds stars only when none are alive, so stars handed over by `logo` are kept rather
        // than joined by new ones.
        if(localStars.Count == 0) Poblate();
    }

    void Poblate() {
        // The integer overload excludes the upper bound, so this gives 5 or 6 stars.
        int starCount = Random.Range(5 , 7);
        for(int i = 0; i < starCount; i++)
        {
            PrepareNewStar(true);
        }
    }

    float mod (float x, float m)
    {
        float r = x % m;
        return r < 0 ? r + m : r;
    }

    bool checkedPre;
    
    /// <summary>
    /// On the first call, moves every child of the object kept by `logo` under this transform,
    /// keeping world positions. The flag makes this run once per component.
    /// </summary>
    void CheckPre()
    {
        if(!checkedPre)
        {
            checkedPre = true;
            if(logo.staritesObj != null)
            {
                for (int i = logo.staritesObj.transform.childCount -1 ; i >= 0; i--)
                {
                    // Each move removes the first child, so always taking index 0 walks through
                    // all of them while `i` only counts.
                    logo.staritesObj.transform.GetChild(0).SetParent(transform , true);
                }
            }
        }
    }

    /// <summary>
    /// Shifts every live star by `_deltaY` in world space.
    /// </summary>
    public void Move(float _deltaY)
    {
        CheckPre();
        for (int i = localStars.Count -1; i >=0 ; i--)
        {
            Vector3 pos = localStars[i].transform.position;
            pos.y += _deltaY;
            float max = .25f;
            // Wrapping happens only when `vBottom` has reached its -8 clamp. A star then leaving
            // above 8.25 reappears at `vBottom` - 0.25, and one leaving below the band reappears
            // at 8.25.
            if(vBottom <= -vSize)
            {
                if(pos.y > vSize + max)
                    pos.y = vBottom - max;
                else if(pos.y < vBottom - max)
                    pos.y = vSize + max;
            }
            localStars[i].transform.position = pos;
        }

    }

    float count;

    void Update () {
        CheckPre();
        count += Time.deltaTime;
        float interval = 1 / emission;
        // Emits one star per elapsed interval and keeps the remainder. With `emission` 3 the
        // interval is 0.333 s, so a 0.5 s frame emits one star and carries 0.167 s.
        while(count >= interval)
        {
            count -= interval;
            PrepareNewStar();
        }

        for (int i = localStars.Count -1; i >= 0; i--)
        {
            float life = localStars[i].life / localStars[i].totalLife;
            
            // `life` counts down from `totalLife`, so the fraction goes from 1 to 0 and the sine
            // rises from 0 to 1 at mid-life and falls back to 0.
            float lifeMid = Mathf.Sin(life * Mathf.PI);

            // Peak scale is 0.5 × 0.75 = 0.375. `logo.Init` inverts this value.
            localStars[i].transform.localScale = lifeMid * .5f * Vector3.one * .75f;

            localStars[i].life -= Time.deltaTime;
            if(localStars[i].touch)
            {
                localStars[i].transform.Rotate(0, 0 , lifeMid * 500 * Time.deltaTime * (localStars[i].touchSide ? 1: -1));
            }


            // Expired stars are deactivated and pooled. Iterating backwards keeps `RemoveAt` from
            // skipping entries.
            if(localStars[i].life <= 0) {
                stars.Add(localStars[i]);
                localStars[i].gameObject.SetActive(false);
                localStars.RemoveAt(i);
            }
        }

        for (int i = 0; i < Input.touchCount; i++)
        {
            if(Input.touches[i].phase == TouchPhase.Began)
            {
                PointStar(Input.touches[i].position);
            }
        }
    }

    void PointStar (Vector3 _coord)
    {
        float radius = .5f;
    
        Vector3 worldPos = Interface.instance.mainCamera.ScreenToWorldPoint(_coord);
        for (int i = 0; i < localStars.Count; i++)
        {
            Vector3 diff = localStars[i].transform.position - worldPos;
            // Hit test is a square of ±0.5 world units around the touch point, not a circle.
            if(diff.x < radius && diff.x > -radius && diff.y < radius && diff.y > -radius)
            {
                localStars[i].touch = true;
                localStars[i].touchSide = Random.value < .5f;
                // A star still in its first half is mirrored into its second half at the same
                // scale, because the sine is symmetric. For example, with a total of 8 and a life
                // of 6, life becomes 2, so the touched star dies sooner.
                if(localStars[i].life > localStars[i].totalLife / 2f)
                {
                    localStars[i].life = localStars[i].totalLife - localStars[i].life;
                }
            }
        }
    }

    /// <summary>
    /// Hands all live stars to the pool without deactivating them. `OnEnable` then reseeds because
    /// `localStars` is empty.
    /// </summary>
    void OnDisable()
    {
        for (int i = localStars.Count - 1; i >= 0; i--)
        {
            stars.Add(localStars[i]);
            localStars.RemoveAt(i);
        }
    }

    /// <summary>
    /// Places a star at a random point `hSize` wide and from `vBottom` to `vSize` high, offset by
    /// this transform, and starts it at zero scale. With `_randomLife`, it starts partway through
    /// its life, so seeded stars are out of step with one another.
    /// </summary>
    GameObject PrepareNewStar(bool _randomLife = false)
    {
        Vector3 pos = new Vector3(
            Random.Range(hSize * -.5f , hSize * .5f ) +transform.position.x,
            Random.Range(vBottom , vSize) +transform.position.y,
            transform.position.z);

        GameObject c;
        FXStarite cc;
        // A new star is built with layer 8, sorting order -5 and `colors[0]`. A pooled star keeps
        // whatever renderer settings it had.
        if(stars.Count == 0)
        {
            c = new GameObject("star");
            cc = c.AddComponent<FXStarite>();
            c.layer = 8;
            SpriteRenderer sprR = c.AddComponent<SpriteRenderer>();
            sprR.sprite = spr;
            sprR.sortingOrder = -5;
            sprR.color = colors[0];
            cc.sprRenderer = sprR;
        }
        else
        {
            cc = stars[0];
            c = cc.gameObject;
            stars.RemoveAt(0);
        }

        c.transform.position = pos;
        c.transform.parent = transform;
        c.transform.rotation = Quaternion.Euler(0,0,Random.Range(0,360f));
        c.transform.localScale = Vector3.zero;
        c.SetActive(true);
        cc.touch = false;
        cc.totalLife = Random.Range(6f, 8f);

        if(_randomLife)
            cc.life = Random.Range(0f, cc.totalLife);
        else
            cc.life = cc.totalLife;
        localStars.Add(cc);

        // Uses a random entry from `colors` only when the zone screen is shown and the current
        // zone is finished; otherwise it uses `colors[0]`.
        if(Interface.instance != null && Interface.instance.zoneScreen && Zone.ZoneFinished(Interface.instance.currentZone))
                    cc.sprRenderer.color = colors[Random.Range(0 , colors.Length)];
                    else
                    cc.sprRenderer.color = colors[0];
                    return c;
    }
}
