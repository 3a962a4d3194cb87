/*
 * Lays out one Drawing's grid of Cubi cells as pooled CubiInstance objects at one symmetry slot of
 * the playfield, and drives that slot's per-frame behaviour: entry and exit slides, a timed board
 * rotation, laser audio, bomb zaps, and mine, divider and frame sprites. Set must run first. It
 * calls Clean, computes the slide-in offsets and spawns the cubes, which lazily creates the holder
 * transform everything is parented to. Only then does it call Initialize, whose mines and frame
 * lines attach to that holder. Grid-to-world mapping goes through GetPosition, GetPropSize and
 * GetPlayfield; the last two are cached once per frame, and the playfield cache is shared
 * statically across all instances.
 */
using UnityEngine;
using System.Collections.Generic;
using SymmetriaNS;


public class DrawingInstance : MonoBehaviour
{
    public GameObject cubiObject;
    public GameObject mine;
    public GameObject bomb;
    public GameObject thunder;
    /// <summary>
    /// Mines and bombs that sit on a grid cell; Update re-places and rescales each one every frame
    /// from its cell.
    /// </summary>
    private List<extraItem> extraItems;

    public bool reveal;
    public bool loser;
    public Drawing original;
    public bool reflex;
    public bool mainDraw;

    public int inputIndex;
    public Sym position;
    public AnimationCurve rotateCurve;
    public List<CubiInstance> instances;
    /// <summary>
    /// Static, so one computation per frame serves every DrawingInstance; the rect depends only on
    /// the round and the camera, not on the instance.
    /// </summary>
    private static Rect playFieldfCached = new Rect();
    private static int playFieldfCachedFrame = 0;
    private static Rect ownPlayFieldfCached = new Rect();
    private static int ownPlayFieldfCachedFrame = 0;
    /// <summary>
    /// Drops by one every Update; the laser start and end audio events fire only when it crosses
    /// between positive and non-positive compared with lastLaser from the previous frame.
    /// </summary>
    public int laserActiveCount;
    private bool lastLaser;
    private int lastCursorX;
    private int lastCursorY;
    /// <summary>
    /// Last seen value of each original.bombTime entry, kept index-parallel to bombInstances; a
    /// rise above it triggers that bomb's zap.
    /// </summary>
    private List<float> lastBombTime;

    public HideDrawing hideDrawing;
    public List<Drawing.Mine> mines;
    private List<BombInstance> bombInstances;
    /// <summary>
    /// Parent of this drawing's cubes, mines, bombs, thunder bolts and frame lines; created lazily
    /// by offset or InstantiateCubi at the grid centre, and rotated by the start-rotate animation.
    /// </summary>
    private Transform holder;

    public float generalScale = 1f;
    private float originalGeneralScale = 1f;
    public Vector3 reOffset = Vector3.zero;
    private Vector3 originalReOffset = Vector3.zero;
    /// <summary>
    /// Static, so one shake offset moves every drawing at once.
    /// </summary>
    static public Vector3 shakeOffset = Vector3.zero;
    public Vector3 cubiRot = Vector3.zero;

    /// <summary>
    /// A spawned bomb sprite with the grid cell it was placed on and the cube it follows each
    /// frame.
    /// </summary>
    struct BombInstance
    {
        public GameObject instance;
        public int x;
        public int y;
        public CubiInstance host;
    }

    public int width
    {
        get { return original.width; }
    }
    public int height
    {
        get { return original.height; }
    }

    /// <summary>
    /// Offset subtracted from each cell position when placing children under the holder: the
    /// holder's own local position cancels its placement at the grid centre, with the slide-in
    /// reOffset and the shared shake folded in. Reading it creates the holder if none exists.
    /// </summary>
    public Vector3 offset
    {
        get
        {
            if (holder == null)
            {
                holder = new GameObject().transform;
                holder.parent = transform;
                holder.position = HolderPos();
            }
            Vector3 off = holder.localPosition + reOffset + shakeOffset;
            return off;
        }
        set
        {

        }
    }


    //Cached per frame, because it is computed multiple times each frame

    //Full size of the playfield area
    public static Rect GetPlayfield()
    {
        // Returns the cached rect when it was already computed this frame, so the many GetPosition
        // and GetPropSize calls per frame reuse one result.
        if (playFieldfCachedFrame == Time.frameCount)
        {
            return playFieldfCached;
        }


        Rect playfield = new Rect();
        // Base top and bottom edges for single-player layouts; multiplayer layouts swap in the 7
        // and -7 pair below.
        float mySize = 5.819f;
        float myBottom = -4.711f;

        float otherSize = 7f;
        float otherBottom = -7f;

        float spaceH = 7.8f;

        float size = mySize;
        float bottom = myBottom;
        // Without the level bar, the area extends 0.758 further down.
        if (!ifcIngame.ShowBarLevel())
        {
            bottom -= 0.758f;
        }

        //Adjust for Mine area
        float width = spaceH * Camera.main.aspect / 0.5625f;
        // Width scales with aspect: at a 9:16 portrait aspect (0.5625) it is exactly 7.8, at 16:9
        // about 24.65. In Mines rounds, the Sudoku, Quad and Brick layouts trim the width and pull
        // in the top and bottom.
        if (Game2.instance.currentRound.gameplay == Drawing.GamePlay.Mines)
        {
            if (Game2.instance.currentRound.pattern.symmetry == Sym.Display.Sudoku)
            {
                width -= 1;
                size -= 0.5f;
                bottom += 0.5f;
            }
            if (Game2.instance.currentRound.pattern.symmetry == Sym.Display.Quad)
            {
                width -= 0.5f;
                size -= 0.25f;
                bottom += 0.25f;
            }
            if (Game2.instance.currentRound.pattern.symmetry == Sym.Display.Brick)
            {
                if (Game2.instance.currentRound.pattern.vertical)
                {
                    width -= 0.5f;
                    size -= 0.5f;
                    bottom += 0.5f;
                }
                else
                {
                    width -= 1;
                    size -= 0.25f;
                    bottom += 0.25f;
                }
            }
        }
        // The multiplayer tutorial uses the larger vertical span with a fixed 6.2 width; a
        // multiplayer level changes only the vertical span, and it is recognised by the level's
        // first round rather than the current one.
        if (Game2.instance.currentRound.gameplay == Drawing.GamePlay.MultiplayerTuto)
        {
            size = otherSize;
            bottom = otherBottom;
            width = 6.2f;
        }
        if (Game2.instance.currentLevel.rounds[0].gameplay == Drawing.GamePlay.Multiplayer)
        {
            size = otherSize;
            bottom = otherBottom;
        }
        // Leaves 1.2 of headroom at the top in start-rotate rounds.
        if (Game2.instance.currentRound.startRotate)
        {
            size -= 1.2f;
        }

        // Centred horizontally on zero. With the defaults, the bar shown and a 9:16 aspect, the
        // rect is x -3.9, y -4.711, width 7.8, height 5.819 + 4.711 = 10.53.
        playfield = new Rect(
          width / -2,
          bottom,
          width,
          size - bottom
          );
        playFieldfCached = playfield;
        playFieldfCachedFrame = Time.frameCount;
        return playfield;
    }
    //The current area of the specific Drawing
    public Rect GetOwnPlayfield()
    {
        if (ownPlayFieldfCachedFrame == Time.frameCount)
        {
            return ownPlayFieldfCached;
        }


        // Size is cell count times the current cell size, centred on HolderPos; a 4 by 6 drawing
        // at cell size 1.053 gives a 4.212 by 6.318 rect.
        float width = GetPropSize() * original.width;
        float height = GetPropSize() * original.height;
        Vector2 holderStart = HolderPos() - new Vector3(width, height, 0) * 0.5f;

        Rect ownfield = new Rect(holderStart, new Vector2(width, height));

        return ownfield;
    }

    public void Clean()
    {
        // Destroying the holder also destroys children still parented to it; a null holder makes
        // the next offset read or InstantiateCubi build a fresh one.
        if (holder != null) Destroy(holder.gameObject);
        holder = null;
        reveal = false;
        if (instances != null)
        {
            // Hands each cube back to Overseer, walking from the end, before the list is dropped.
            for (int i = instances.Count - 1; i >= 0; i--)
            {
                Overseer.ReturnCubi(instances[i]);
            }
            instances.Clear();
            instances = null;
        }
        // Only the non-reflex drawing clears CubiNumbers.
        if (!this.reflex)
        {
            CubiNumbers.Clean();
        }
        transform.rotation = Quaternion.identity;

        // Mine objects belong to original.mines, so only their spawned instances are destroyed.
        // Both line lists are nulled so that Update's DoLines check and Initialize rebuild them.
        if (mines != null)
        {
            foreach (Drawing.Mine m in mines)
            {
                Destroy(m.instance);
            }
            mines = null;
        }
        if (lines != null)
        {
            foreach (GameObject line in lines)
            {
                Destroy(line);
            }
            lines = null;
        }
        if (recover != null)
        {
            foreach (GameObject line in recover)
            {
                Destroy(line);
            }
            recover = null;
        }
        // Bomb lists are emptied but kept; SetupBomb appends to them again, so indices restart
        // from zero.
        if (bombInstances != null)
        {
            for (int i = 0; i < this.bombInstances.Count; i++)
            {
                Destroy(bombInstances[i].instance);
            }
            bombInstances.Clear();
            lastBombTime.Clear();
        }
    }

    public void Update()
    {
        laserActiveCount--;
        if (laserActiveCount <= 0 && lastLaser)
        {
            MelvovexAudio.WEvent("laser_end");
        }
        else if (!lastLaser && laserActiveCount > 0)
        {
            MelvovexAudio.WEvent("laser_start");
        }
        lastLaser = laserActiveCount > 0;
        // Board rotation started by StartRotate runs only once the entry animation is over, and it
        // sits above the pause check, so it keeps running whatever pause is. For the first two of
        // its three seconds it calls Pause and blocks interaction each frame. From rotTime 1 it
        // calls UnPause each frame while the last second of the ease plays out.
        if (Game2.instance.enterTime <= 0 && this.rotTime > 0)
        {
            if (holder != null)
            {
                Game2.blockInteractionForce = true;
                Game2.instance.Pause();
                rotTime -= Time.deltaTime;
                // Progress goes from 0 to 1 as rotTime falls from 3 to 0; rotTime 1.5 gives 0.5
                // before easing. The eased value then scales targetRotation into degrees around z.
                float v = Easing.Elastic5.InOut(1 - Mathf.Clamp01(rotTime / 3));
                float val = (1 - v) * 0 + v * targetRotation;
                holder.rotation = Quaternion.Euler(0, 0, val);
                if (rotTime <= 1)
                {
                    Game2.instance.UnPause();
                    Game2.blockInteractionForce = false;
                }
            }
        }

        if (Game2.instance.enterTime >= 0)
        {
            // Entry slide: e rises from 0 to 1 as enterTime counts down, and the 0.2 power
            // front-loads it (0.5 becomes about 0.87). This moves reOffset from the off-screen
            // start to zero and scale from originalGeneralScale to 1.
            float e = Easing.Bounce.Out(1 - Mathf.Clamp01(Game2.instance.enterTime / Game2.maxEnterTime));
            e = Mathf.Pow(e, 0.2f);
            reOffset = Vector3.Lerp(originalReOffset, Vector3.zero, e);
            generalScale = Mathf.Lerp(originalGeneralScale, 1, e);
        }
        else
        {
            // After entry, while in game, offset and scale snap to their resting values every
            // frame.
            if (Game2.instance.inGame)
            {
                reOffset = Vector3.zero;
                generalScale = 1;
            }
        }
        if (Game2.instance.exitTime >= 0)
        {
            // The exit slide reverses the entry: offset and scale ease back toward their starting
            // values while the divider lines fade, with alpha equal to the remaining fraction of
            // exitTime.
            float e = Mathf.SmoothStep(0f, 1, 1 - Game2.instance.exitTime / Game2.maxExitTime);
            reOffset = Vector3.Lerp(Vector3.zero, originalReOffset, e);
            generalScale = Mathf.Lerp(1, originalGeneralScale, e);
            if (lines != null)
            {
                for (int x = 0; x < lines.Count; x++)
                {
                    Color c = lines[x].GetComponent<SpriteRenderer>().color;
                    c.a = Game2.instance.exitTime / Game2.maxExitTime;
                    lines[x].GetComponent<SpriteRenderer>().color = c;
                }
            }
        }
        // Mines and bombs are re-placed from their grid cells each frame, so they follow changes
        // of cell size, reOffset and shake. Their scale is the cell size divided by 1.33, times
        // generalScale, and is assigned only when it differs.
        if (extraItems != null && holder != null)
        {
            for (int i = 0; i < extraItems.Count; i++)
            {
                extraItems[i].transform.localPosition = GetPosition(extraItems[i].x, extraItems[i].y).pos - offset;
                Vector3 s = Vector3.one / 1.33f * GetPropSize() * generalScale;
                if (extraItems[i].transform.localScale != s)
                {
                    extraItems[i].transform.localScale = s;
                }
            }
        }

        // Everything below is game logic and stops while paused.
        if (Game2.instance.pause)
        {
            return;
        }
        if (Game2.instance.inGame && original != null)
        {
            // Divider lines are built by a reflex drawing in a Mines round whose symmetry matches
            // the round pattern; a null lines list is what makes this run, including after Clean.
            if (position.symmetry == Game2.instance.currentRound.pattern.symmetry && this.original.gameplay == Drawing.GamePlay.Mines && this.lines == null && reflex)
            {
                DoLines();
            }
            // Only the main non-reflex drawing spins, by custom_rotation degrees per second, and
            // advances original's timed state while the timer runs.
            if (!reflex && mainDraw)
            {
                transform.Rotate(new Vector3(0, 0, Game2.instance.custom_rotation * Time.deltaTime));

                if (Game2.timerunning)
                {
                    original.DoUpdate(Time.deltaTime);
                }
            }
            if (hasBombs)
            {
                UpdateBomb();
            }
        }
    }
    /// <summary>
    /// True for the non-reflex drawing in Multiplayer rounds and for reflex drawings in every other
    /// round, so the bomb role moves between sides depending on the round.
    /// </summary>
    private bool hasBombs
    {
        get
        {
            return ((Game2.instance.currentRound.gameplay == Drawing.GamePlay.Multiplayer && !reflex) || (Game2.instance.currentRound.gameplay != Drawing.GamePlay.Multiplayer && this.reflex));
        }
    }
    public void UpdateBomb()
    {
        if (instances == null)
        {
            return;
        }
        // Zap candidates exclude skull and bomb cells. The non-reflex drawing takes them from the
        // first two reflex_quad drawings; a reflex drawing uses its own cubes.
        List<CubiInstance> bombChoices = new List<CubiInstance>();
        if (!reflex)
        {
            //Get from both Instances, then filter down by removing skull and bombs
            for (int i = 0; i < 2; i++)
            {
                for (int f = 0; f < Game2.instance.reflex_quad[i].instances.Count; f++)
                {
                    if (Game2.instance.reflex_quad[i].instances[f].original.skull || Game2.instance.reflex_quad[i].instances[f].original.bomb)
                    {
                        continue;
                    }
                    bombChoices.Add(Game2.instance.reflex_quad[i].instances[f]);
                }
            }
        }
        else
        {
            for (int i = 0; i < instances.Count; i++)
            {
                if (instances[i].original.skull || instances[i].original.bomb)
                {
                    continue;
                }
                bombChoices.Add(instances[i]);
            }
        }
        // A bomb fires when its bombTime has risen above the value stored on the last frame.
        // Because SetupBomb seeds lastBombTime with float.MaxValue, the first frame after setup
        // only records the value and never fires.
        for (int i = 0; i < original.bombTime.Length; i++)
        {
            if (original.bombTime[i] > lastBombTime[i])
            {
                List<CubiInstance> randInstances = new List<CubiInstance>();
                // Picks bombZaps distinct cubes: each pick is removed from the candidates, so no
                // cube is hit twice in one frame, even by two bombs.
                for (int j = 0; j < Game2.instance.currentRound.bombZaps; j++)
                {
                    CubiInstance ran;
                    int ri = Game2.instance.rd.Next(0, bombChoices.Count);
                    ran = bombChoices[ri];
                    bombChoices.RemoveAt(ri);
                    randInstances.Add(ran);
                }
                Explode(randInstances, i);
            }
            lastBombTime[i] = original.bombTime[i];
        }
        // Bomb sprites copy their host cube's world position and rotation each frame, so they ride
        // along with spin and slides.
        if (bombInstances != null)
        {
            for (int i = 0; i < bombInstances.Count; i++)
            {
                bombInstances[i].instance.transform.position = bombInstances[i].host.transform.position;
                bombInstances[i].instance.transform.rotation = bombInstances[i].host.transform.rotation;
            }
        }
    }
    /// <summary>
    /// Zaps each chosen cube from bomb _bombIndex, then runs the finish check matching this
    /// drawing's side, refreshes the current drawing's tip search and plays the thunder audio
    /// event.
    /// </summary>
    void Explode(List<CubiInstance> _instances, int _bombIndex)
    {
        for (int i = 0; i < _instances.Count; i++)
        {
            CubiInstance instance = _instances[i];
            Cubi c = instance.originalInput;
            // Toggles rstate: zero becomes a random colour from 1 to colorNum inclusive (Next's
            // upper bound is exclusive, hence the +1), and any nonzero value goes back to 0.
            if (c.rstate == 0)
            {
                c.rstate = Game2.instance.rd.Next(1, original.colorNum + 1);
            }
            else
            {
                c.rstate = 0;
            }
            Vector3 self = instance.transform.position;
            // Half of the vector from the bomb to the cube in holder space; the 0.01 nudge keeps
            // LookRotation from getting a zero vector when they coincide.
            Vector3 ogVector = ((self - offset) - (bombInstances[_bombIndex].instance.transform.localPosition + Vector3.one * 0.01f)) / 2f;
            Quaternion rotation = Quaternion.LookRotation(ogVector);
            // A zero yaw is replaced by 270 degrees, and roll is dropped.
            rotation = Quaternion.Euler(rotation.eulerAngles.x, rotation.eulerAngles.y == 0 ? 270f : rotation.eulerAngles.y, 0);
            GameObject th = Instantiate(thunder, ogVector, rotation);
            th.transform.SetParent(this.holder);
            // Placed at the midpoint between bomb and cube and scaled to the full distance, so the
            // bolt spans from one to the other. Example: bomb at (0,0) and cube 2 units right give
            // ogVector (1,0), a bolt centred at (1,0) and scale 2.
            th.transform.localPosition = ogVector + bombInstances[_bombIndex].instance.transform.localPosition;
            th.transform.localScale = Vector3.one * ogVector.magnitude * 2;
        }
        if (!reflex)
        {
            Game2.instance.CheckMPFinished();
        }
        else
        {
            Game2.instance.CheckFinished();
        }

        Game2.instance.currentDrawing.SearchTip2();
        MelvovexAudio.WEvent("thunder");
    }

    /// <summary>
    /// Off-screen start for Multiplayer: 15 to the right, or 25 below for Up and 25 above for Down.
    /// Other modes get zero.
    /// </summary>
    Vector3 OriginalReOffset()
    {
        Vector3 v = Vector3.zero;
        if (original.gameplay == Drawing.GamePlay.Multiplayer)
        {
            v = Vector3.right * 15;
            if (position.position == Sym.Position.Up)
            {
                v = Vector3.up * -25;
            }
            if (position.position == Sym.Position.Down)
            {
                v = Vector3.up * 25;
            }
        }
        return v;
    }

    /// <summary>
    /// Sets the slide-in start from the slot. Up rows start 20 below, Down rows 20 above, Left
    /// columns 15 right and Right columns 15 left, combined for corners, so UpLeft starts at (15,
    /// -20, 0). Center gets scale 0 and grows in place instead.
    /// </summary>
    void SetupReOffset()
    {
        Vector3 v = Vector3.zero;
        float s = 1;
        if (position.position == Sym.Position.Up || position.position == Sym.Position.UpLeft || position.position == Sym.Position.UpRight)
        {
            v += Vector3.up * -20;
        }
        if (position.position == Sym.Position.Down || position.position == Sym.Position.DownLeft || position.position == Sym.Position.DownRight)
        {
            v += Vector3.up * 20;
        }

        if (position.position == Sym.Position.Left || position.position == Sym.Position.DownLeft || position.position == Sym.Position.UpLeft)
        {
            v += Vector3.right * 15;
        }
        if (position.position == Sym.Position.Right || position.position == Sym.Position.DownRight || position.position == Sym.Position.UpRight)
        {
            v += Vector3.right * -15;
        }
        if (position.position == Sym.Position.Center)
        {
            s = 0;
        }
        else
        {
            s = 1;
        }

        // Applied at once only while an entry animation is pending, so a drawing set up at any
        // other time appears directly at rest.
        if (Game2.instance.enterTime > 0)
        {
            this.reOffset = v;
            this.generalScale = s;
        }

        this.originalReOffset = v;
        this.originalGeneralScale = s;
    }

    /// <summary>
    /// Rebuilds the drawing for a new source and slot. Position and original must be set before
    /// SetupReOffset and InstantiateCubi read them. Initialize comes after the cubes because the
    /// first cube creates the holder that mines and frame lines attach to.
    /// </summary>
    public void Set(Drawing _original, Sym _position)
    {
        Clean();
        position = _position;
        instances = new List<CubiInstance>();
        original = _original;
        extraItems = new List<extraItem>();
        SetupReOffset();

        for (int x = 0; x < original.width; x++)
        {
            for (int y = 0; y < original.height; y++)
            {
                // Cells listed in original.hidden get no cube; bomb sprites are attached only when
                // this drawing has the bomb role.
                if (!original.hidden.Contains(original.GetC(x, y)))
                {
                    CubiInstance ins = InstantiateCubi(original.GetC(x, y));
                    if (hasBombs && original.GetC(x, y).bomb)
                    {
                        SetupBomb(ins);
                    }
                }
            }
        }
        Initialize();
        if (hideDrawing != null)
        {
            hideDrawing.Setup();
            hideDrawing.ResetMask();
        }
    }

    public void Initialize()
    {
        if (original.gameplay == Drawing.GamePlay.Mines)
        {
            SetupMines();
        }
        if (Game2.instance.currentRound.startRotate)
        {
            DoRecover();
        }
    }

    public void SetupMines()
    {
        mines = new List<Drawing.Mine>();
        foreach (Drawing.Mine mine in original.mines)
        {
            // Only mines on this drawing's board slot are spawned; each is also tracked as an
            // extra item so Update keeps it on its cell.
            if (mine.board == position.position)
            {
                mines.Add(mine);
                mine.instance = Instantiate(this.mine);
                mine.instance.transform.SetParent(this.holder);
                mine.instance.transform.localPosition = GetPosition(mine.x, mine.y).pos - offset;
                mine.instance.transform.localScale = Vector3.one * GetPropSize();
                extraItems.Add(new extraItem { transform = mine.instance.transform, x = mine.x, y = mine.y });
            }
        }
    }
    public void SetupBomb(CubiInstance _host)
    {
        if (bombInstances == null)
        {
            bombInstances = new List<BombInstance>();
            lastBombTime = new List<float>();
        }
        BombInstance bInstance = new BombInstance();
        bInstance.instance = Instantiate(bomb);
        bInstance.x = _host.original.x;
        bInstance.y = _host.original.y;
        bInstance.host = _host;
        // The bomb's index is its position in bombInstances, which is the same index UpdateBomb
        // uses for lastBombTime and original.bombTime and passes to Explode.
        bInstance.instance.GetComponent<Bomb>().index = bombInstances.Count;
        bombInstances.Add(bInstance);
        lastBombTime.Add(float.MaxValue);
        bInstance.instance.transform.SetParent(this.holder);
        bInstance.instance.transform.localPosition = GetPosition(_host.original.x, _host.original.y).pos - offset;
        bInstance.instance.transform.localScale = Vector3.one * GetPropSize();
        extraItems.Add(new extraItem { transform = bInstance.instance.transform, x = bInstance.x, y = bInstance.y });
    }

    /// <summary>
    /// Midpoint of the first and last cell, which is the centre of the grid in playfield
    /// coordinates.
    /// </summary>
    private Vector3 HolderPos()
    {
        return (GetPosition(0, 0).pos + GetPosition(original.width - 1, original.height - 1).pos) / 2;
    }

    public CubiInstance InstantiateCubi(Cubi _cubi)
    {
        // The first cube builds the holder; Meteor rounds place it 5 units lower.
        if (holder == null)
        {
            holder = new GameObject().transform;
            holder.parent = transform;
            holder.position = HolderPos();
            if (original.gameplay == Drawing.GamePlay.Meteor)
            {
                holder.position += Vector3.up * -5;
            }
        }
        // Cubes come from Overseer and go back there in Clean.
        CubiInstance instance = Overseer.GetCubi();
        instance.transform.parent = holder;
        instances.Add(instance);
        instance.original = _cubi;
        instance.drawingi = this;
        TransformInfo tInfo = GetPosition(_cubi);
        instance.transform.localRotation = tInfo.rot;
        // Subtracting offset turns the playfield-space cell position into a position relative to
        // the holder.
        instance.transform.localPosition = tInfo.pos - offset;
        instance.LeStart();
        return instance;
    }

    public TransformInfo GetPosition(Cubi _cubi)
    {
        return GetPosition(_cubi.x, _cubi.y);
    }

    /// <summary>
    /// Layout size comes from the round's tWidth and tHeight, not from this drawing's own width and
    /// height.
    /// </summary>
    public float realwidth
    {
        get
        {
            return Game2.instance.currentRound.tWidth;
        }
    }
    public float realheight
    {
        get
        {
            return Game2.instance.currentRound.tHeight;
        }
    }
    //Computed to scale with proper aspect ratios and stay within the main playfield
    int propSizeCachedTime = -1;
    float propSizeCached;
    /// <summary>
    /// Cell size in world units: the largest size that fits both playfield dimensions, with widths
    /// below 5 and heights below 8 clamped up so small drawings stay moderate. Example: a 7.8 by
    /// 10.53 playfield and a 6 by 10 round give min(1.3, 1.053) = 1.053; a 3-wide round divides by
    /// 5.
    /// </summary>
    public float GetPropSize()
    {
        if (Time.frameCount == propSizeCachedTime)
        {
            return propSizeCached;
        }
        Rect playField = GetPlayfield();
        float wSize = playField.width / Mathf.Clamp(realwidth, 5, float.MaxValue);
        float hSize = playField.height / Mathf.Clamp(realheight, 8, float.MaxValue);
        float size = Mathf.Min(wSize, hSize);
        propSizeCached = size;
        propSizeCachedTime = Time.frameCount;
        return size;
    }

    public struct TransformInfo
    {
        public Quaternion rot;
        public Vector3 pos;
    }
    float targetRotation;
    public float rotTime;
    /// <summary>
    /// Picks +90 or -90 degrees at random with a 3-second timer; Update counts rotTime down and
    /// eases the holder toward the target.
    /// </summary>
    public void StartRotate()
    {
        targetRotation = ((float)Game2.instance.rd.NextDouble() > 0.5f ? 90 : -90);
        rotTime = 3;
    }
    public void RefreshCubiInstances(bool _doWave = true)
    {
        for (int i = 0; i < instances.Count; i++)
        {
            instances[i].RefreshGraphic(_doWave);
        }
    }

    public GameObject line;

    /// <summary>
    /// Divider lines from DoLines and frame lines from DoRecover; null means not yet built.
    /// </summary>
    List<GameObject> lines;
    List<GameObject> recover;

    Texture2D fogMask;
    /// <summary>
    /// Spawns divider sprites in world space around the playfield centre, not under the holder, so
    /// only Clean removes them. Quad gets a full cross. Vertical Brick gets a vertical line plus
    /// horizontals a sixth of the height above and below centre. Sudoku gets two verticals and two
    /// horizontals a sixth of the drawing size from centre, giving thirds; a drawing width of 9
    /// puts the verticals at centre x ± 1.5.
    /// </summary>
    public void DoLines()
    {
        if (lines == null)
        {
            lines = new List<GameObject>();
        }


        float lWidth = 0.05f;
        float width = this.GetPropSize() * Game2.instance.currentRound.tWidth;
        float height = this.GetPropSize() * Game2.instance.currentRound.tHeight;
        GameObject line;
        if (position.symmetry == Sym.Display.Quad)
        {
            line = Instantiate(this.line, GetPlayfield().center, Quaternion.identity);
            line.transform.localScale = new Vector3(lWidth, GetPlayfield().height, 1);
            lines.Add(line);
            line = Instantiate(this.line, GetPlayfield().center, Quaternion.identity);
            line.transform.localScale = new Vector3(GetPlayfield().width, lWidth, 1f);
            lines.Add(line);
        }
        if (position.symmetry == Sym.Display.Brick && position.vertical)
        {
            line = Instantiate(this.line, GetPlayfield().center, Quaternion.identity);
            line.transform.localScale = new Vector3(lWidth, GetPlayfield().height, 1);
            lines.Add(line);
            Vector3 pos = new Vector3(GetPlayfield().center.x, GetPlayfield().center.y + (GetPlayfield().height / 6f), 0);
            line = Instantiate(this.line, pos, Quaternion.identity);
            line.transform.localScale = new Vector3(GetPlayfield().width, lWidth, 1f);
            lines.Add(line);
            pos = new Vector3(GetPlayfield().center.x, GetPlayfield().center.y - (GetPlayfield().height / 6f), 0);
            line = Instantiate(this.line, pos, Quaternion.identity);
            line.transform.localScale = new Vector3(GetPlayfield().width, lWidth, 1f);
            lines.Add(line);
        }
        if (position.symmetry == Sym.Display.Sudoku)
        {
            Rect playField = GetPlayfield();
            if (this.original.gameplay == Drawing.GamePlay.Mines)
            {
                // In Mines rounds the Sudoku lines' length and spacing grow by one unit in each
                // direction.
                width += 1;
                height += 1;
            }
            Vector3 pos = new Vector3(playField.center.x + width / 6f, playField.center.y, 0);
            line = Instantiate(this.line, pos, Quaternion.identity);
            line.transform.localScale = new Vector3(lWidth, height, 1);
            lines.Add(line);
            pos = new Vector3(playField.center.x - width / 6f, playField.center.y, 0);
            line = Instantiate(this.line, pos, Quaternion.identity);
            line.transform.localScale = new Vector3(lWidth, height, 1);
            lines.Add(line);

            pos = new Vector3(playField.center.x, playField.center.y + (height / 6), 0);
            line = Instantiate(this.line, pos, Quaternion.identity);
            line.transform.localScale = new Vector3(width, lWidth, 1f);
            lines.Add(line);

            pos = new Vector3(playField.center.x, playField.center.y - (height / 6), 0);
            line = Instantiate(this.line, pos, Quaternion.identity);
            line.transform.localScale = new Vector3(width, lWidth, 1f);


            lines.Add(line);
        }
        foreach (GameObject l in lines)
        {
            l.GetComponent<SpriteRenderer>().color = ifcIngame.instance.col[1];
        }
    }
    /// <summary>
    /// Draws a frame 0.1 units outside the drawing's edges, plus a fifth line over the bottom edge,
    /// rotated 180, for the Up slot, or over the top edge otherwise. Lines are parented to the
    /// holder and keep their world placement, so they turn with the board during the start
    /// rotation. It reads holder.position, so the holder must already exist.
    /// </summary>
    public void DoRecover()
    {
        if (recover == null)
        {
            recover = new List<GameObject>();
        }

        float lWidth = 0.05f;
        GameObject line;
        Vector3 pos;
        float width = original.width * GetPropSize();
        float height = original.height * GetPropSize();
        float offset = 0.1f;

        pos = new Vector3(holder.position.x + width / 2f + offset, holder.position.y, 0);
        line = Instantiate(this.line, pos, Quaternion.identity);
        line.transform.localScale = new Vector3(lWidth, height + offset * 2, 1);
        line.transform.SetParent(this.holder, true);
        recover.Add(line);
        pos = new Vector3(holder.position.x - width / 2f - offset, holder.position.y, 0);
        line = Instantiate(this.line, pos, Quaternion.identity);
        line.transform.localScale = new Vector3(lWidth, height + offset * 2, 1);
        line.transform.SetParent(this.holder, true);
        recover.Add(line);

        pos = new Vector3(holder.position.x, holder.position.y + height / 2f + offset, 0);
        line = Instantiate(this.line, pos, Quaternion.identity);
        line.transform.localScale = new Vector3(width + offset * 2, lWidth, 1f);
        line.transform.SetParent(this.holder, true);
        recover.Add(line);

        pos = new Vector3(holder.position.x, holder.position.y - height / 2f - offset, 0);
        line = Instantiate(this.line, pos, Quaternion.identity);
        line.transform.localScale = new Vector3(width + offset * 2, lWidth, 1f);
        line.transform.SetParent(this.holder, true);
        recover.Add(line);


        if (position.position == Sym.Position.Up)
        {
            pos = new Vector3(holder.position.x, holder.position.y - height / 2f - offset, 0);
        }
        else
        {
            pos = new Vector3(holder.position.x, holder.position.y + height / 2f + offset, 0);
        }
        line = Instantiate(this.line, pos, Quaternion.identity);
        line.transform.localScale = new Vector3(width + offset * 2, lWidth, 1f);
        line.transform.rotation = Quaternion.Euler(0, 0, position.position == Sym.Position.Up ? 180 : 0);
        line.transform.SetParent(this.holder, true);
        recover.Add(line);

        foreach (GameObject l in recover)
        {
            l.GetComponent<SpriteRenderer>().color = ifcIngame.instance.col[1];
        }
    }

    /// <summary>
    /// Maps a grid cell to a playfield position. hori and vert hold the first cell's offset in cell
    /// units: a centred slot starts half the grid from centre, and a side slot sits two or three
    /// half-grids out. Example: a centred 4 by 4 grid gives hori -1.5 and vert 1.5, so x runs from
    /// -1.5 to 1.5 and y from 1.5 down to -1.5, times the cell size.
    /// </summary>
    public TransformInfo GetPosition(int _x, int _y)
    {
        TransformInfo tInfo;
        tInfo = new TransformInfo();
        float hori = original.width / -2f;
        float vert = original.height / 2f;
        // Not centred: with width 4 and no mirror, hori becomes -4, then -3.5 after the half-cell
        // step, so the cells span -3.5 to -0.5, left of centre.
        if (!position.centerHoriz)
        {
            if (position.farHoriz)
            {
                hori *= 3;
            }
            else
            {
                hori *= 2;
            }
            if (position.symHoriz)
            {
                if (!position.negaHoriz)
                {
                    // Plain mirror: hori 4 becomes 3.5 after the half-cell step, and with x
                    // counted leftwards the cells span 3.5 down to 0.5 on the right side.
                    hori *= -1;
                }
                else
                {
                    hori += 1.5f;
                    hori *= 0.5f;
                }
            }
        }
        hori += 0.5f * (position.symHoriz ? -1 : 1);
        if (!position.centerVert)
        {
            if (position.farVert)
            {
                vert *= 3;
            }
            else
            {
                vert *= 2;
            }
            if (position.symVert)
            {
                if (!position.negaVert)
                {
                    vert *= -1;
                }
                else
                {
                    // The vertical variant subtracts 2 for even heights and 1.5 for odd ones
                    // before halving.
                    vert -= original.height % 2 == 0 ? 2 : 1.5f;
                    vert *= 0.5f;
                }
            }
        }
        vert += 0.5f * (position.symVert ? 1 : -1);
        // Mines layouts shift mirrored grids by a further half cell, and vertical or horizontal
        // Brick and Quad layouts by a quarter cell.
        if (original.gameplay == Drawing.GamePlay.Mines)
        {
            if (position.symmetry == Sym.Display.Sudoku)
            {
                if (position.symHoriz)
                {
                    hori += 0.5f * (position.negaHoriz ? -1 : 1);
                }
                if (position.symVert)
                {
                    vert += 0.5f * (position.negaVert ? 1 : -1);
                }
            }

            if (position.symmetry == Sym.Display.Brick || position.symmetry == Sym.Display.Quad)
            {
                if (position.symHoriz)
                {
                    hori += 0.5f * (position.negaHoriz ? -1 : 1);
                }
                if (position.vertical)
                {
                    hori -= 0.25f;
                }
                if (position.symVert)
                {
                    vert += 0.5f * (position.negaVert ? 1 : -1);
                }
                if (position.horizontal)
                {
                    vert += 0.25f;
                }
            }
        }
        // Start-rotate rounds lift the Up slot a full cell and the other slots a tenth.
        if (Game2.instance.currentRound.startRotate)
        {
            if (position.position == Sym.Position.Up)
            {
                vert += 1f;
            }
            else
            {
                vert += 0.1f;
            }
        }
        // In the multiplayer tutorial, the Down and DownRight slots move 1.9 cells down, and the
        // Right and Up slots move 1.9 up.
        if (original.gameplay == Drawing.GamePlay.MultiplayerTuto)
        {
            if (position.position == Sym.Position.DownRight || position.position == Sym.Position.Down)
            {
                vert -= 1.9f;
            }
            if (position.position == Sym.Position.Right || position.position == Sym.Position.Up)
            {
                vert += 1.9f;
            }
        }
        int x = _x;
        int y = _y;
        float xPos = 0;
        float yPos = 0;
        tInfo.rot = Quaternion.identity;
        float propSize = GetPropSize();


        // y grows downward unless the slot mirrors vertically, and x grows rightward unless it
        // mirrors horizontally, so mirrored slots reflect the cell order.
        yPos = (vert - y) * propSize;
        xPos = (hori + x) * propSize;
        if (position.symVert)
        {
            yPos = (vert + y) * propSize;

        }
        if (position.symHoriz)
        {
            xPos = (hori - x) * propSize;
        }
        tInfo.pos = new Vector3(xPos, yPos, 0);
        // Finally shifted by the playfield centre, so the layout follows the playfield rect.
        tInfo.pos.y += centerY;
        tInfo.pos.x += centerX;
        return tInfo;
    }
    private static float centerY
    {
        get
        {
            return GetPlayfield().center.y;
        }
    }
    private static float centerX
    {
        get
        {
            return GetPlayfield().center.x;
        }
    }
    public void Hide()
    {
    }
    /// <summary>
    /// Transform of a mine or bomb sprite plus the grid cell Update re-places it on.
    /// </summary>
    struct extraItem
    {
        public Transform transform;
        public int x;
        public int y;
    }
}
