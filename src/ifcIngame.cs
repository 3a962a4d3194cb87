/*
 * In-game HUD for a round: it tints and shows labels, buttons, the time bar, star progress bars,
 * the header and footer slides and the battle scoreboard. It also handles pause, quit, restart and
 * battle-exit requests. Start caches child components and sets the static instance, so it must run
 * before Setup, Update or ChangeRound, which all use those cached references. Setup builds the
 * working palette and hides the battle labels. ChangeRound resizes the bar and rotates the zone
 * marker for each round. Update then either drives the battle scoreboard and returns early, or
 * refreshes headers, labels, stars and the bar. Quit, FullQuit, Fermer and survival Restart tear
 * game state down inside a veil callback, so the teardown happens while the screen is covered.
 */
using UnityEngine;
using UnityEngine.UI;
using SymmetriaNS;

public class ifcIngame : MonoBehaviour
{
    /// <summary>
    /// Assigned in Start; ChangeRound reaches the multiplayer tutorial through it.
    /// </summary>
    public static ifcIngame instance;
    public GameObject powerup0;

    /// <summary>
    /// Setup copies pallete1 or palleteMP into col using pallete1's length, so palleteMP must have
    /// at least as many entries.
    /// </summary>
    public Color[] pallete1, pallete2, pallete3, pallete4, pallete6, pallete7, palleteMP;
    public Tutorial tutorial1, tutorial2, tutorial3;
    [HideInInspector]
    public Color[] col;
    /// <summary>
    /// Index 0 is used while life is at least .5, index 1 while it is below .5, and index 2 while
    /// it is below .25.
    /// </summary>
    public Color[] barColors;

    public RectTransform cartela;
    public Text cartelaText;

    bool pause;

    RectTransform bar;
    public Text barText;
    /// <summary>
    /// Bar width computed by SetupBar from the model width and scale.
    /// </summary>
    float bart;

    public GameObject fxFullWave;
    public ifcPause ifcPause;

    string cachedLround;
    string cachedLbest;
    string cachedLbest2;

    // multi-purpose buttons
    public GameObject pauseButton, unpauseButton, freeHintsButton, hintsBackButton;
    public Transform hintsButton;
    public Image hintsWave;
    /// <summary>
    /// Clock for the hints pulse. It advances 1.5 units per second while the pulse is active and
    /// drops to 0 as soon as it is not.
    /// </summary>
    float hintParpadeoTime;

    // stars and rewardx
    public GameObject starsParent, starsParent2;
    public Text s1, s2, s3, s4;
    Text p1, p2, p3, p4, p5, p6;
    public GameObject p7, p8;
    /// <summary>
    /// Star progress fills: b0 to b3 form the three-star strip and b4 and b5 the single-target
    /// strip.
    /// </summary>
    public RectTransform b0, b1, b2, b3, b4, b5;

    public Text title, survivalBestLabel, subtitle;
    public GameObject survivalBestLabelIcon;

    public GameObject st1, st2, st3, st4, sto1, sto2, sto3, sto4;
    /// <summary>
    /// Negative widths of b0 to b5, cached in Start, used as the empty offset for each fill.
    /// </summary>
    float so0, so1, so2, so3, so4, so5;

    // show fade headers
    RectTransform footer, header;
    GameObject fermer;
    /// <summary>
    /// Elapsed seconds of each star burst animation; each is reset to 0 once it passes 1.
    /// </summary>
    float wave1, wave2, wave3, wave4;

    /// <summary>
    /// Header and footer slide progress. It climbs to 1 while entering and is clamped to at most .5
    /// while leaving. OnDisable resets it so the slide replays from hidden.
    /// </summary>
    float time = 0.0f;

    /// <summary>
    /// Local y positions of footer and header: hidden off screen versus fully shown.
    /// </summary>
    const float hiddenFooter = -400f, hiddenHeader = 492f;
    const float sFooter = -320f, sHeader = 328f;
    const float pauseShownPos = -216f;

    public Transform zoneColors,zoneMultiplayer;

    /// <summary>
    /// Fill child of the bar and its Image, fetched lazily on the first BarKeepUp call.
    /// </summary>
    RectTransform bartr;
    Image barrd;
    /// <summary>
    /// Model prop size at the last SetupBar call; Update reruns SetupBar whenever the current size
    /// differs.
    /// </summary>
    float lastBarProp;
    /// <summary>
    /// Copy of Game2.instance.inGame taken at the start of each Update.
    /// </summary>
    public bool lastIngame;
    Round lastRound;

    /// <summary>
    /// Prepares the HUD for a new level: it caches localized labels and builds col. It relies on
    /// Start having already cached bar.
    /// </summary>
    public void Setup()
    {
        cachedLround = Localization.GetText(5, false);
        cachedLbest = Localization.GetText(7, false);
        cachedLbest2 = Localization.GetText("interface", 60, false);

        col = new Color[pallete1.Length];
        // True for both the live and the tutorial multiplayer gameplays; either one selects
        // palleteMP.
        bool mode = Game2.instance.currentRound.gameplay == Drawing.GamePlay.Multiplayer || Game2.instance.currentRound.gameplay == Drawing.GamePlay.MultiplayerTuto;
        for (int i = 0; i < col.Length; i++)
        {
            if (mode)
                col[i] = palleteMP[i];
            else
                col[i] = pallete1[i];
        }

        int zoneIndex = Zone.ZoneIndexForLevel(Game2.instance.currentLevel.index);
        // Only single-player levels override slot 7 with the zone's reflex color.
        if (!mode)
            col[7] = Interface.instance.contColors[zoneIndex]; // reflex color
        // The decision uses the level's first round. When it has more than one color, slots 4, 5
        // and 8 all take the zone's comp color.
        if (Game2.instance.currentLevel.rounds[0].colors > 1)
        {
            col[4] = Interface.instance.compColors[zoneIndex];
            col[5] = Interface.instance.compColors[zoneIndex];
            col[8] = Interface.instance.compColors[zoneIndex];
        }

        Interface.instance.mainCamera.backgroundColor = col[0];

        // The battle labels and countdowns are tinted here and then hidden; Update shows them
        // again only in a real battle.
        transform.Find("p1_label").GetComponent<Text>().color = col[3];
        transform.Find("p1_points").GetComponent<Text>().color = col[3];
        transform.Find("p2_points").GetComponent<Text>().color = col[3];
        transform.Find("countdown").GetComponent<Text>().color = col[3];
        transform.Find("countdown2").GetComponent<Text>().color = col[3];
        
        subtitle.color = col[3];

        transform.Find("p1_label").gameObject.SetActive(false);
        transform.Find("p1_points").gameObject.SetActive(false);
        transform.Find("p2_points").gameObject.SetActive(false);
        transform.Find("countdown").gameObject.SetActive(false);
        transform.Find("countdown2").gameObject.SetActive(false);
        bar.gameObject.SetActive(false);

        // Titles, buttons and header positions are set now so they are already correct before the
        // first Update.
        UpBarKeepUp();
        SetupHeaders(0);

        if (!gameObject.activeSelf)
            gameObject.SetActive(true);
    }

    /// <summary>
    /// Spawns a fresh full-screen wave effect. Its color, delay and duration are handed to the
    /// effect's own Setup.
    /// </summary>
    public void FullWave(Color _color, float _delay = 0, float _maxTime = 1)
    {
        GameObject g = Instantiate(fxFullWave);
        g.GetComponent<fxFullWave>().Setup(_color, _delay, _maxTime);
    }

    /// <summary>
    /// Resetting time makes the header and footer start hidden and slide in again on the next
    /// activation.
    /// </summary>
    void OnDisable()
    {
        time = 0;
        SetupHeaders(0);
    }

    /// <summary>
    /// The bar needs both a level that uses it and an active game.
    /// </summary>
    public static bool ShowBar()
    {
        return ShowBarLevel() && Game2.instance.inGame;
    }
    /// <summary>
    /// The notime option hides the bar everywhere. Otherwise it shows when maxTime is positive and
    /// the gameplay is not Ejercito, or in any Survival sequencer level regardless of maxTime.
    /// </summary>
    public static bool ShowBarLevel()
    {
        return !Options.notime.content && ((Game2.instance.maxTime > 0 && Game2.instance.currentRound.gameplay != Drawing.GamePlay.Ejercito) || Game2.instance.currentLevel.sequencer == Level.Sequencer.Survival);
    }

    /// <summary>
    /// Exit button for battles. It does nothing unless duelSequenceTime is negative. Sounds, battle
    /// popup reset and the abort analytics happen at once; game state is cleared only in the veil
    /// callback.
    /// </summary>
    public void Fermer()
    {
        if (Game2.instance.duelSequenceTime < 0)
        {
            MelvovexAudio.WEvent("click_positive");
            MelvovexAudio.WEvent("return_to_menu");

            //Battle
            PopupBattleResult.onBattle = false;
            Interface.instance.popupBattleResult.Reset();

            // The tutorial battle and real battles report their abort through different analytics
            // calls.
            if (Game2.instance.currentRound.gameplay == Drawing.GamePlay.MultiplayerTuto)
                Analytics.AbortGameTutorial(Profile.currentProfile.battle);
            else
                Analytics.AbortGame(Profile.currentProfile.battle);

            Interface.instance.StartUberveil(0.5f, 0.5f, pallete1[0], () =>
            {
                tutorial2.gameObject.SetActive(false);
                tutorial3.gameObject.SetActive(false);

                Game2.instance.aborted = true;
                Game2.instance.inGame = false;
                Game2.instance.Clean();
                Game2.instance.enterTime = -1;
                Interface.instance.UpdateVisible();
                Game2.instance.pause = false;
            });

            // The shake offset and quake sound are cleared immediately rather than after the veil.
            DrawingInstance.shakeOffset = Vector3.zero;
            MelvovexAudio.WEvent("quake_end");
        }
    }

    /// <summary>
    /// Per-frame refresh of the title, round counter, button visibility, hints pulse, both star
    /// strips and the survival best label. Each text or active flag is written only when it differs
    /// from the current value.
    /// </summary>
    void UpBarKeepUp()
    {
        string labelText = string.Empty;
        string nameLevel = ifcPause.LevelName();

        // In survival (index -1) the title becomes the round label plus the rounds done, and the
        // subtitle is empty. For a level of 10 rounds with 3 done and no pause, the subtitle reads
        // "3/10"; while paused it is empty.
        if (Game2.instance.currentLevel.index == -1)
        {
            nameLevel = cachedLround + " " + Game2.instance.roundsDone;
        }
        else if (Game2.instance.currentLevel.index >= 0 && !Game2.instance.pause)
        {
            labelText = Game2.instance.roundsDone + "/" + Game2.instance.currentLevel.maxRounds;
        }

        if (subtitle.text != labelText)
        {
            subtitle.text = labelText;
        }
        if (title.text != nameLevel)
        {
            title.text = nameLevel;
        }

        // Hidden while paused and for any index below -1, which covers the battle and online
        // indexes.
        bool buttonPause = !Game2.instance.pause && !(Game2.instance.currentLevel.index < -1);
        if (pauseButton.activeSelf != buttonPause)
            pauseButton.SetActive(buttonPause);

        // The unpause button needs a regular pause (not hints mode), with neither the pre-level
        // popup nor the premium reward popup active.
        bool buttonunPause = !Interface.instance.popupPreLevel.isActiveAndEnabled &&
                             !Interface.instance.popupPremReward.isActiveAndEnabled &&
                             Game2.instance.pause &&
                             !ifcPause.mode &&
                             !(Game2.instance.currentLevel.index < -1);
        if (unpauseButton.activeSelf != buttonunPause)
            unpauseButton.SetActive(buttonunPause);

        // The index check comes before the records lookup, so the && short-circuit keeps records
        // from being indexed with a negative value.
        bool mostrarFreeHints = !Game2.instance.currentLevel.isTutorial &&
                                !Game2.instance.currentRound.numbers &&
                                !Game2.instance.pause &&
                                Game2.instance.currentLevel.index >= 0
                             && !Profile.currentProfile.records[Game2.instance.currentLevel.index].hints;
        if (freeHintsButton.activeSelf != mostrarFreeHints)
            freeHintsButton.SetActive(mostrarFreeHints);

        if (Game2.instance.currentDrawing != null)
        {
            // The pulse runs when the first tip cell's rstate differs from the map cell at its
            // coordinates, outside tutorials and while no quake is running.
            Cubi c = Game2.instance.currentDrawing.currentTip[0];

            bool parpadeo =
                !Game2.IsOnTutorial() &&
                Game2.instance.currentDrawing.onQuake <= 0 &&
                Game2.instance.currentDrawing.tipSemaphore[0] &&
                c != null && c.rstate != Game2.instance.currentDrawing.map[c.x, c.y].rstate;

            bool mostrarCowFreeHints = parpadeo && mostrarFreeHints && Game2.instance.currentDrawing.currentTip[0] != null;
            // Example with the clock at 1.5: PingPong gives .5, so the button scale is 1.15. r1 is
            // .75, which is past the halfway point, so the wave scale is Lerp(1.3, 2.5, .5) = 1.9
            // and its alpha is (1 - .75) / .5 = .5.
            float easedParpadeo = Mathf.PingPong(hintParpadeoTime, 1);

            float r1 = (hintParpadeoTime % 2) / 2f;
            hintsButton.localScale = Vector3.one * (mostrarCowFreeHints ?
                Mathf.Lerp(1, 1.3f, easedParpadeo) : 1);

            // During the first half of each 2-unit cycle the wave stays at scale 1; it only grows
            // during the second half.
            hintsWave.transform.localScale = Vector3.one * (mostrarCowFreeHints ?
            (r1 > .5f
                ? Mathf.Lerp(1.3f, 2.5f, Mathf.Clamp01((r1 - .5f) / .5f))
                : 1) : 1);
            hintsWave.color = new Color(hintsWave.color.r, hintsWave.color.g, hintsWave.color.b, (1 - r1) / .5f);

            hintParpadeoTime = ((mostrarCowFreeHints) ? (hintParpadeoTime + Time.deltaTime * 1.5f) : 0);
            if (hintParpadeoTime > float.MaxValue)
                hintParpadeoTime = 0;
        }

        // Back button of the hints pause. It shows only in hints mode, on a level with index 0 or
        // above, while the premium reward popup is closed.
        bool mostrarHintsBackButton = !Interface.instance.popupPremReward.isActiveAndEnabled && Game2.instance.pause && ifcPause.mode &&
                                !(Game2.instance.currentLevel.index < 0);
        if (hintsBackButton.activeSelf != mostrarHintsBackButton)
            hintsBackButton.SetActive(mostrarHintsBackButton);

        StarsRefresh();
        StarsRefresh2();

        // The survival best group replaces the star strips whenever starBar is off.
        if (survivalBestLabel.transform.parent.gameObject.activeSelf != !Game2.instance.starBar)
            survivalBestLabel.transform.parent.gameObject.SetActive(!Game2.instance.starBar);

        if (!Game2.instance.starBar)
        {
            bool o = Options.notime.content;

            if (survivalBestLabelIcon.gameObject.activeSelf != !o)
                survivalBestLabelIcon.gameObject.SetActive(!o);

            // Shows the larger of the stored endless best and the current rounds. A best of 12
            // with 15 rounds done shows 15. With notime on, the alternate label is shown and the
            // icon is hidden.
            string s = o ? cachedLbest2 : cachedLbest + ": " + Mathf.Max(Profile.currentProfile.endless.rounds, Game2.instance.roundsDone);
            if (survivalBestLabel.text != s)
                survivalBestLabel.text = s;
        }
    }

    /// <summary>
    /// Registers the singleton and caches child lookups only once, using p1 == null as the marker.
    /// </summary>
    public void Start()
    {
        instance = this;
        if (p1 == null)
        {
            p1 = transform.Find("p1_label").GetComponent<Text>();
            fermer = transform.Find("fermer").gameObject;

            p2 = transform.Find("p1_points").GetComponent<Text>();
            p4 = transform.Find("p2_points").GetComponent<Text>();
            p5 = transform.Find("countdown").GetComponent<Text>();
            p6 = transform.Find("countdown2").GetComponent<Text>();

            // Negating the widths makes each so value the offsetMax that collapses its fill
            // completely.
            so0 = -1 * b0.rect.width;
            so1 = -1 * b1.rect.width;
            so2 = -1 * b2.rect.width;
            so3 = -1 * b3.rect.width;
            so4 = -1 * b4.rect.width;
            so5 = -1 * b5.rect.width;

            footer = transform.Find("footer").GetComponent<RectTransform>();
            header = transform.Find("header").GetComponent<RectTransform>();
            bar = transform.Find("bar").GetComponent<RectTransform>();
        }
    }

    /// <summary>
    /// Maps special level indexes to fixed English names: -1 Survival, -2 Battle, -3 Online
    /// Multiplayer. Every other index gives "Level n".
    /// </summary>
    string levelTitle
    {
        get
        {
            int n = Game2.instance.currentLevel.index;
            string l = string.Empty;
            switch (n)
            {
                case -1:
                    l = "Survival";
                    break;

                case -2:
                    l = "Battle";
                    break;

                case -3:
                    l = "Online Multiplayer";
                    break;

                default:
                    l = "Level " + n;
                    break;
            }
            return l;
        }
    }


    /// <summary>
    /// Seconds value last written to barText; the starting -1 forces the first write.
    /// </summary>
    int lastTime = -1;

    /// <summary>
    /// Per-frame update of the time bar: visibility, fill extent, the mm:ss text and a smoothed
    /// color. Update calls it only while the game is not paused.
    /// </summary>
    public void BarKeepUp()
    {
        if (bartr == null)
        {
            bartr = bar.GetChild(0).GetComponent<RectTransform>();
            barrd = bar.GetChild(0).GetComponent<Image>();
        }

        if (ShowBar())
        {
            if (!bar.gameObject.activeSelf)
                bar.gameObject.SetActive(true);

            // life is time over maxTime, clamped to 0..1.
            float life = Mathf.Clamp01(Game2.instance.time / Game2.instance.maxTime);

            if (Game2.instance.currentLevel.starValue == Level.StarValue.TotalTime)
            {
                // TotalTime levels show elapsed levelTime instead of a draining fill. For example,
                // 125.4 seconds gives minutes 2 and seconds 5, shown as "02:05". The text is
                // rebuilt only when the seconds value changes.
                int seconds = Mathf.FloorToInt(Game2.instance.levelTime % 60);

                if (seconds != lastTime)
                {
                    lastTime = seconds;
                    int minutes = Mathf.FloorToInt(Game2.instance.levelTime / 60);
                    barText.text = (minutes < 10 ? "0" + minutes : minutes.ToString()) + ":" + (seconds < 10 ? "0" + seconds : seconds.ToString());
                }
                // Here the fill is pinned to its collapsed extent, leaving only the 9-unit margin.
                bartr.offsetMax = new Vector2(-1 * (bar.rect.width - 9), bartr.offsetMax.y);
            }
            else
            {
                // With a bar 500 wide, life 1 gives an offset of -9 (full fill), life 0 gives
                // -491, and life .5 gives -250.
                bartr.offsetMax = new Vector2(Mathf.Lerp(-9, -1 * (bar.rect.width - 9), 1 - life), bartr.offsetMax.y);
            }

            Color c = barColors[0];
            if (life < .25f) c = barColors[2];
            else if (life < .5f) c = barColors[1];
            // The color eases toward its target at 5 times deltaTime per frame, so threshold
            // crossings fade in rather than snap.
            barrd.color = Color.Lerp(barrd.color, c, Time.deltaTime * 5f);

            Vector3 p = bartr.parent.localPosition;
            bartr.parent.localPosition = p;
        }
        else if (bar.gameObject.activeSelf)
        {
            bar.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Centers the bar and sizes it to the model width: 1087 times realwidth times prop size,
    /// divided by 8. With realwidth 8 and prop size 1 the offsets become -543.5 and 543.5.
    /// </summary>
    void SetupBar()
    {
        float w = 1087f;
        bart = w * (Game2.instance.model_quad.realwidth * Game2.instance.model_quad.GetPropSize()) / 8;
        lastBarProp = Game2.instance.model_quad.GetPropSize();
        bar.GetComponent<RectTransform>().offsetMin = new Vector2(-.5f * bart, bar.GetComponent<RectTransform>().offsetMin.y);
        bar.GetComponent<RectTransform>().offsetMax = new Vector2(.5f * bart, bar.GetComponent<RectTransform>().offsetMax.y);

        // The timer text exists only for TotalTime levels.
        bool b = Game2.instance.currentLevel.starValue == Level.StarValue.TotalTime;
        if (barText.gameObject.activeSelf != b)
            barText.gameObject.SetActive(b);
    }

    /// <summary>
    /// The color-zone marker shows only in unpaused non-multiplayer play and is rotated about z by
    /// pattern position: Up 0, Left 90, Down 180 and Right 270 degrees. The multiplayer marker
    /// shows only for live Multiplayer, not for the tutorial.
    /// </summary>
    void SetupZone()
    {
        bool b = !Game2.instance.pause && Game2.instance.currentRound.gameplay != Drawing.GamePlay.Multiplayer && Game2.instance.currentRound.gameplay != Drawing.GamePlay.MultiplayerTuto;
        if (zoneColors.gameObject.activeSelf != b)
            zoneColors.gameObject.SetActive(b);

        if (b)
        {
            var r = 0f;
            switch (Game2.instance.currentRound.pattern.position)
            {
                case Sym.Position.Up: r = 0; break;
                case Sym.Position.Down: r = 180; break;
                case Sym.Position.Left: r = 90; break;
                case Sym.Position.Right: r = 270; break;
            }

            zoneColors.localRotation = Quaternion.Euler(0, 0, r);
        }

        bool m = Game2.instance.currentRound.gameplay == Drawing.GamePlay.Multiplayer;
        if (zoneMultiplayer.gameObject.activeSelf != m)
            zoneMultiplayer.gameObject.SetActive(m);
    }

    /// <summary>
    /// Shows or hides both player tutorial panels together, tints them with palleteMP[4] and
    /// selects each panel's message set.
    /// </summary>
    public void StartMultiTutorial(bool _show = true)
    {
        if (tutorial2.gameObject.activeSelf != _show)
        {
            tutorial2.gameObject.SetActive(_show);
            tutorial3.gameObject.SetActive(_show);
        }

        tutorial2.SetColor(palleteMP[4]);
        tutorial3.SetColor(palleteMP[4]);

        SetTutoMessage(true, _show);
        SetTutoMessage(false, _show);
    }
    /// <summary>
    /// With _mode true, every texts2 entry of the chosen panel is shown and every texts3 entry is
    /// hidden; false does the reverse.
    /// </summary>
    public void SetTutoMessage(bool _player1, bool _mode)
    {
        Tutorial t = _player1 ? tutorial2 : tutorial3;
        for (int i = 0; i < t.texts2.Length; i++)
        {
            t.texts2[i].SetActive(_mode);
        }
        for (int i = 0; i < t.texts3.Length; i++)
        {
            t.texts3[i].SetActive(!_mode);
        }
    }
    /// <summary>
    /// Called for each new round. The single-player tutorial starts only on the first round
    /// (roundsDone 0) of level 0 or survival.
    /// </summary>
    public void ChangeRound()
    {
        SetupBar();
        SetupZone();
        if (Game2.instance.currentLevel.index == 0 || Game2.instance.currentLevel.index == -1)
            if (Game2.instance.roundsDone == 0)
                StartTutorial();

        if (Game2.instance.currentRound.gameplay == Drawing.GamePlay.MultiplayerTuto)
        {
            instance.StartMultiTutorial(true);
        }
    }
    public void StartTutorial()
    {
        tutorial1.gameObject.SetActive(true);
        tutorial1.SetColor(pallete1[4]);
    }

    /// <summary>
    /// True for level 0 or survival while fewer than two rounds are done.
    /// </summary>
    bool showingTutorial
    {
        get { return (Game2.instance.currentLevel.index == 0 || Game2.instance.currentLevel.index == -1) && Game2.instance.roundsDone < 2; }
    }
    /// <summary>
    /// Checks the level's first round, not the current one.
    /// </summary>
    bool multituto
    {
        get { return Game2.instance.currentLevel.rounds[0].gameplay == Drawing.GamePlay.MultiplayerTuto; }
    }

    /// <summary>
    /// The zone markers follow the playfield center each frame, and the multiplayer marker also
    /// follows the shake offset. In a battle that is in play the method returns early after the
    /// scoreboard; otherwise it falls through to zone, headers, labels and bar.
    /// </summary>
    public void Update()
    {
        lastIngame = Game2.instance.inGame;
        Rect playfield = DrawingInstance.GetPlayfield();
        zoneColors.position = playfield.center;
        zoneMultiplayer.position = playfield.center + new Vector2(DrawingInstance.shakeOffset.x, DrawingInstance.shakeOffset.y);

        if (Game2.instance.currentDrawing != null)
        {
            // Horizontal patterns use half the drawing height. The subtitle's local y is taken
            // from the midpoint between the drawing top and 6.578, divided by .022222, negated and
            // lowered by a further 34.
            int iHeight = Game2.instance.currentRound.pattern.vertical ? Game2.instance.currentDrawing.height : Game2.instance.currentDrawing.height / 2;
            float height = playfield.center.y + (iHeight * Game2.instance.model_quad.GetPropSize());
            float mCMiddle = ((6.578f - height) / 2f);
            float magicConstant = mCMiddle / .022222f;
            float magicConstant2 = -magicConstant - 34;
            subtitle.transform.localPosition = new Vector3(0, magicConstant2, 0);
        }

        // Battle level: the points and equipment labels sit at the four playfield corners. Each
        // player's pair is mirrored through the center.
        if (Game2.instance.currentLevel.index == -2)
        {
            // labels euipment - player
            float ypoint = playfield.center.y + .5f + (Game2.instance.currentDrawing.height * 1.5f) * Game2.instance.model_quad.GetPropSize();
            float xpoint = playfield.center.x + Game2.instance.currentDrawing.width * .5f * Game2.instance.model_quad.GetPropSize();
            p2.transform.position = new Vector3(xpoint, -ypoint, p2.transform.position.z);
            p4.transform.position = new Vector3(-xpoint, ypoint, p4.transform.position.z);

            p7.transform.position = new Vector3(-xpoint, -ypoint, p7.transform.position.z);
            p8.transform.position = new Vector3(xpoint, ypoint, p8.transform.position.z);
        }

        if (Game2.instance.inGame)
        {
            bool battle = Game2.instance.currentLevel.rounds[0].gameplay == Drawing.GamePlay.Multiplayer || Game2.instance.currentLevel.rounds[0].gameplay == Drawing.GamePlay.MultiplayerTuto;

            // The tutorial battle gets the exit button but none of the scoreboard labels.
            bool realBattle = battle && !multituto;

            // All seven labels are toggled together when p1 or p7 is out of step.
            if (p1.gameObject.activeSelf != realBattle || p7.activeSelf != realBattle)
            {
                p1.gameObject.SetActive(realBattle);
                p2.gameObject.SetActive(realBattle);
                p4.gameObject.SetActive(realBattle);
                p5.gameObject.SetActive(realBattle);
                p6.gameObject.SetActive(realBattle);
                p7.gameObject.SetActive(realBattle);
                p8.gameObject.SetActive(realBattle);
            }

            if (fermer.activeSelf != battle)
                fermer.gameObject.SetActive(battle);

            if (battle)
            {
                zoneMultiplayer.localScale = Vector3.one * Game2.instance.reflex_quad[0].GetPropSize();

                // Uses the same text id as cachedLround, with a "done/total" suffix based on
                // duelRounds.
                string t2 = Localization.GetText(5, false) + " " + Game2.instance.roundsDone + "/" + Game2.duelRounds;
                if (p1.text != t2)
                    p1.text = t2;

                string t1 = Localization.GetText(6, false) + "  " + Game2.instance.p1_points;
                if (p2.text != t1)
                    p2.text = t1;

                string t3 = Localization.GetText(6, false) + "  " + Game2.instance.p2_points;
                if (p4.text != t3)
                    p4.text = t3;

                // The countdown appears only before the first duel round and never in the
                // tutorial. CeilToInt shows 2.3 as "3".
                bool p = Game2.instance.currentDrawing.countDown > 0 && Game2.instance.roundsDone == 0 && !multituto;
                if (p)
                {
                    string t4 = Mathf.CeilToInt(Game2.instance.currentDrawing.countDown).ToString();
                    if (p5.text != t4)
                    {
                        p5.text = t4;
                        p6.text = t4;
                    }
                }
                if (p5.gameObject.activeSelf != p)
                {
                    p5.gameObject.SetActive(p);
                    p6.gameObject.SetActive(p);
                }

                // disable
                if (bar.gameObject.activeSelf)
                    bar.gameObject.SetActive(false);

                return;
            }
        }

        SetupZone();
        SetupHeaders(Time.deltaTime);
        UpBarKeepUp();

        // While paused the bar is neither resized nor refilled.
        if (!Game2.instance.pause)
        {
            if (lastBarProp != Game2.instance.model_quad.GetPropSize())
                SetupBar();
            BarKeepUp();
        }
    }

    /// <summary>
    /// Slides the header and footer between their hidden and shown y values using the shared time
    /// field. Positions are written only while the pause field is false.
    /// </summary>
    void SetupHeaders(float _delta)
    {
        if (Game2.instance.currentLevel == null) return;

        Vector3 v = footer.localPosition;
        Vector3 h = header.localPosition;
        v.y = hiddenFooter;
        h.y = hiddenHeader;

        // Battles keep both bars hidden.
        bool battle = Game2.instance.currentLevel.rounds[0].gameplay == Drawing.GamePlay.Multiplayer || Game2.instance.currentLevel.rounds[0].gameplay == Drawing.GamePlay.MultiplayerTuto;
        if (battle)
        {
            footer.localPosition = v;
            header.localPosition = h;
        }
        else
        {
            float r = 0;
            if (Game2.instance.inGame)
            {
                // && binds tighter than ||, so level 0 and SurvivalMode levels stay hidden until
                // more than one round is done. All other levels slide in over 2 seconds with
                // elastic easing. While the condition is false, the hidden positions are kept.
                if (Game2.instance.currentLevel.sequencer != Level.Sequencer.SurvivalMode &&
                    Game2.instance.currentLevel.index != 0 ||
                    Game2.instance.roundsDone > 1)
                {
                    time = Mathf.Clamp(time + Time.deltaTime * .5f, 0, 1);
                    r = Easing.Elastic3.Out(time);
                    h.y = (1 - r) * hiddenHeader + r * sHeader;
                    v.y = (1 - r) * hiddenFooter + r * sFooter;
                }
            }

            if (!Game2.instance.inGame)
            {
                if (!ExitWinAnim.lockUpBar && !ExitLoseAnim.lockUpBar)
                {
                    // Leaving play, time is capped at .5 and falls at .5 per second, so the exit
                    // slide lasts at most 1 second. While either exit animation holds its lock,
                    // the bars stay fully shown.
                    time = Mathf.Clamp(time - Time.deltaTime * .5f, 0, .5f);
                    r = Easing.Elastic3.In(1 - time);
                    v.y = (1 - r) * sFooter + r * hiddenFooter;
                    h.y = (1 - r) * sHeader + r * hiddenHeader;
                }
                else
                {
                    v.y = sFooter;
                    h.y = sHeader;
                }
            }
        }

        if (!pause)
        {
            footer.localPosition = v;
            header.localPosition = h;
        }
    }

    /// <summary>
    /// Three-star strip, used when the second and third star values differ and hints mode is not
    /// open. Each fill goes from empty to full across its own value range.
    /// </summary>
    void StarsRefresh()
    {
        bool visible = Game2.instance.starBar && Game2.instance.currentLevel.GetStarVal(2) != Game2.instance.currentLevel.GetStarVal(1) && !(ifcPause.mode && Game2.instance.pause);

        if (starsParent.activeSelf != visible)
            starsParent.SetActive(visible);

        if (visible)
        {
            // Ascending means a higher value is better; otherwise a star is earned by staying
            // below its value.
            bool ascending = Game2.instance.currentLevel.GetStarVal(0) <= Game2.instance.currentLevel.GetStarVal(1);

            // The outer ranges are extrapolated by one step. With ascending values 10, 20, 30,
            // i_star is 0 and f_star is 40. With descending values 60, 40, i_star is 60 - (40 -
            // 60) = 80.
            float i_star = ascending ? 0 : (Game2.instance.currentLevel.GetStarVal(0) - (Game2.instance.currentLevel.GetStarVal(1) - Game2.instance.currentLevel.GetStarVal(0)));
            float f_star = ascending ? Game2.instance.currentLevel.GetStarVal(2) + (Game2.instance.currentLevel.GetStarVal(2) - Game2.instance.currentLevel.GetStarVal(1)) : 0;

            float currentVal = Game2.instance.GetVal();

            bool st1r = false, st2r = false, st3r = false;
            if (ascending)
            {
                st1r = currentVal >= Game2.instance.currentLevel.GetStarVal(0);
                st2r = currentVal >= Game2.instance.currentLevel.GetStarVal(1);
                st3r = currentVal >= Game2.instance.currentLevel.GetStarVal(2);
            }
            else
            {
                st1r = currentVal < Game2.instance.currentLevel.GetStarVal(0);
                st2r = currentVal < Game2.instance.currentLevel.GetStarVal(1);
                st3r = currentVal < Game2.instance.currentLevel.GetStarVal(2);
            }

            // Example with 10, 20, 30 and a value of 25: b0 and b1 are full, InverseLerp(20, 30,
            // 25) fills b2 halfway, and b3 stays at so3. InverseLerp accepts reversed ranges, so
            // descending levels fill the same way.
            if (st1r)
            {
                b0.offsetMax = new Vector2(0, b0.offsetMax.y);
            }
            else
            {
                b0.offsetMax = new Vector2(Mathf.Lerp(so0, 0, Mathf.InverseLerp(i_star, Game2.instance.currentLevel.GetStarVal(0), Game2.instance.GetVal())), b0.offsetMax.y);
            }

            // When the first star value is int.MaxValue, b1's range instead starts one step below
            // the second star: star1 minus (star2 minus star1).
            if (Game2.instance.currentLevel.GetStarVal(0) < int.MaxValue)
            {
                b1.offsetMax = new Vector2(Mathf.Lerp(so1, 0, Mathf.InverseLerp(Game2.instance.currentLevel.GetStarVal(0), Game2.instance.currentLevel.GetStarVal(1), Game2.instance.GetVal())), b1.offsetMax.y);
            }
            else
            {
                b1.offsetMax = new Vector2(Mathf.Lerp(so1, 0, Mathf.InverseLerp((Game2.instance.currentLevel.GetStarVal(1) - (Game2.instance.currentLevel.GetStarVal(2) - Game2.instance.currentLevel.GetStarVal(1))), Game2.instance.currentLevel.GetStarVal(1), Game2.instance.GetVal())), b1.offsetMax.y);
            }

            b2.offsetMax = new Vector2(Mathf.Lerp(so2, 0, Mathf.InverseLerp(Game2.instance.currentLevel.GetStarVal(1), Game2.instance.currentLevel.GetStarVal(2), Game2.instance.GetVal())), b2.offsetMax.y);

            b3.offsetMax = new Vector2(Mathf.Lerp(so3, 0, Mathf.InverseLerp(Game2.instance.currentLevel.GetStarVal(2), f_star, Game2.instance.GetVal())), b3.offsetMax.y);

            // A star that is lost just hides. A star that is gained starts its burst, and the wave
            // and sound play only after the first round, so stars already met at the start appear
            // silently.
            if (st1.activeSelf != st1r)
            {
                st1.SetActive(st1r);
                if (st1r)
                {
                    sto1.SetActive(true);
                    if (Game2.instance.roundsDone > 0)
                    {
                        FullWave(sto1.GetComponent<Image>().color);
                        MelvovexAudio.WEvent("get_star");
                    }
                }
            }
            if (st2.activeSelf != st2r)
            {
                st2.SetActive(st2r);
                if (st2r)
                {
                    sto2.SetActive(true);
                    if (Game2.instance.roundsDone > 0)
                    {
                        FullWave(sto2.GetComponent<Image>().color);
                        MelvovexAudio.WEvent("get_star");
                    }
                }
            }
            if (st3.activeSelf != st3r)
            {
                st3.SetActive(st3r);
                if (st3r)
                {
                    sto3.SetActive(true);
                    if (Game2.instance.roundsDone > 0)
                    {
                        FullWave(sto3.GetComponent<Image>().color);
                        MelvovexAudio.WEvent("get_star");
                    }
                }
            }

            // Each active burst runs for 1 second of wave time and is then hidden. Scale between
            // .3 and 1.2 and the fading alpha are driven by SmoothDamp of the elapsed time toward
            // 0 with a zero starting velocity each frame; the alpha call reuses the velocity left
            // by the scale call.
            float star_in = .3f;
            float star_out = 1.2f;
            Color c = sto1.GetComponent<Image>().color;
            if (sto1.gameObject.activeSelf)
            {
                float velo = 0;
                wave1 += Time.deltaTime;

                if (wave1 > 1)
                {
                    sto1.SetActive(false);
                    wave1 = 0;
                }
                sto1.transform.localScale = Vector3.one * Mathf.Lerp(star_in, star_out, Mathf.SmoothDamp(wave1, .0f, ref velo, .25f));
                sto1.GetComponent<Image>().color = new Color(c.r, c.g, c.b, 1 - Mathf.SmoothDamp(wave1, .0f, ref velo, .5f));
            }
            if (sto2.gameObject.activeSelf)
            {
                float velo = 0;
                wave2 += Time.deltaTime;

                if (wave2 > 1)
                {
                    sto2.SetActive(false);
                    wave2 = 0;
                }
                sto2.transform.localScale = Vector3.one * Mathf.Lerp(star_in, star_out, Mathf.SmoothDamp(wave2, .0f, ref velo, .25f));
                sto2.GetComponent<Image>().color = new Color(c.r, c.g, c.b, 1 - Mathf.SmoothDamp(wave2, .0f, ref velo, .5f));
            }
            if (sto3.gameObject.activeSelf)
            {
                float velo = 0;
                wave3 += Time.deltaTime;

                if (wave3 > 1)
                {
                    sto3.SetActive(false);
                    wave3 = 0;
                }
                sto3.transform.localScale = Vector3.one * Mathf.Lerp(star_in, star_out, Mathf.SmoothDamp(wave3, .0f, ref velo, .25f));
                sto3.GetComponent<Image>().color = new Color(c.r, c.g, c.b, 1 - Mathf.SmoothDamp(wave3, .0f, ref velo, .5f));
            }

            // Texts come from the per-level cache, so they are not reformatted every frame.
            string t0 = GetStarText(0);
            if (s1.text != t0)
                s1.text = t0;

            string t1 = GetStarText(1);
            if (s2.text != t1)
                s2.text = t1;

            string t2 = GetStarText(2);
            if (s3.text != t2)
                s3.text = t2;
        }
    }

    /// <summary>
    /// Single-target strip, used when the second and third star values are equal. b4 fills through
    /// offsetMax and b5 through offsetMin from the opposite side (starting at -so5). Both span from
    /// 0 to the third star value.
    /// </summary>
    void StarsRefresh2()
    {
        bool visible2 = Game2.instance.starBar && Game2.instance.currentLevel.GetStarVal(2) == Game2.instance.currentLevel.GetStarVal(1) && !(ifcPause.mode && Game2.instance.pause);

        if (starsParent2.activeSelf != visible2)
            starsParent2.SetActive(visible2);

        if (visible2)
        {
            float i_star = 0;
            float f_star = Game2.instance.currentLevel.GetStarVal(2);

            float currentVal = Game2.instance.GetVal();

            bool st1r = false;
            // Earning this star uses the first star value. Unlike the three-star strip, its wave
            // and sound play even on round 0.
            st1r = currentVal >= Game2.instance.currentLevel.GetStarVal(0);
            b4.offsetMax = new Vector2(Mathf.Lerp(so4, 0, Mathf.InverseLerp(i_star, Game2.instance.currentLevel.GetStarVal(2), Game2.instance.GetVal())), b4.offsetMax.y);
            b5.offsetMin = new Vector2(Mathf.Lerp(-so5, 0, Mathf.InverseLerp(i_star, Game2.instance.currentLevel.GetStarVal(2), Game2.instance.GetVal())), b5.offsetMin.y);

            if (st4.activeSelf != st1r)
            {
                st4.SetActive(st1r);
                if (st1r)
                {
                    sto4.SetActive(true);
                    FullWave(sto4.GetComponent<Image>().color);
                    MelvovexAudio.WEvent("get_star");
                }
            }

            float star_in = .3f;
            float star_out = 1.2f;
            Color c = sto4.GetComponent<Image>().color;
            if (sto4.gameObject.activeSelf)
            {
                float velo = 0;
                wave4 += Time.deltaTime;

                if (wave4 > 1)
                {
                    sto4.SetActive(false);
                    wave4 = 0;
                }
                sto4.transform.localScale = Vector3.one * Mathf.Lerp(star_in, star_out, Mathf.SmoothDamp(wave4, .0f, ref velo, .25f));
                sto4.GetComponent<Image>().color = new Color(c.r, c.g, c.b, 1 - Mathf.SmoothDamp(wave4, .0f, ref velo, .5f));
            }

            string t2 = GetStarText(2);
            if (s4.text != t2)
                s4.text = t2;
        }
    }

    /// <summary>
    /// Rebuilds all three texts when the current level reference changes, then serves them from the
    /// cache. _star must be 0, 1 or 2.
    /// </summary>
    string GetStarText(int _star)
    {
        if (lastLevel != Game2.instance.currentLevel)
        {
            if (starTexts == null) starTexts = new string[3];
            starTexts[0] = MakeStarText(0);
            starTexts[1] = MakeStarText(1);
            starTexts[2] = MakeStarText(2);
            lastLevel = Game2.instance.currentLevel;
        }
        return starTexts[_star];
    }
    /// <summary>
    /// Uses starMarcks when the level has them, otherwise the star value. In TotalTime levels 45.7
    /// becomes "+45s" for star 0 and " 45s" for the others; other levels give "45".
    /// </summary>
    string MakeStarText(int _star)
    {
        string r = string.Empty;
        float val = Game2.instance.currentLevel.starMarcks != null ? Game2.instance.currentLevel.starMarcks[_star] : Game2.instance.currentLevel.GetStarVal(_star);
        if (Game2.instance.currentLevel.starValue == Level.StarValue.TotalTime)
        {
            r = (_star == 0 ? "+" : " ") + Mathf.FloorToInt(val) + "s";
        }
        else
        {
            r = Mathf.FloorToInt(val).ToString("0");
        }
        return r;
    }
    string[] starTexts;
    Level lastLevel;

    /// <summary>
    /// Pairs the game's pause state with the pause panel. FreeHints passes _mode true when it opens
    /// the panel.
    /// </summary>
    public void SetPause(bool _pause, bool _mode = false)
    {
        if (_pause)
        {
            Game2.instance.Pause();
            ifcPause.Show(_mode);
        }
        else
        {
            Game2.instance.UnPause();
            ifcPause.Hide();
        }
    }

    /// <summary>
    /// Ignored unless the timer is running and the game is in play.
    /// </summary>
    public void Pause()
    {
        if (Game2.timerunning && Game2.instance.inGame)
        {
            MelvovexAudio.WEvent("click_positive");
            SetPause(true);
        }
    }

    public void FreeHints()
    {
        if (Game2.timerunning && Game2.instance.inGame)
        {
            MelvovexAudio.WEvent("click_positive");
            SetPause(true, true);
        }
    }

    public void UnPause()
    {
        MelvovexAudio.WEvent("click_negative");
        SetPause(false);
    }

    /// <summary>
    /// Reports the abort against the level record (for non-tutorial levels) or the endless record
    /// (for survival). It sets pause before the veil so play stops during the transition.
    /// </summary>
    public void Quit()
    {
        MelvovexAudio.WEvent("click_negative");
        MelvovexAudio.WEvent("return_to_menu");

        if (Game2.instance.currentLevel.index >= 0 && !Game2.instance.currentLevel.isTutorial)
        {
            Analytics.AbortGame(Profile.currentProfile.records[Game2.instance.currentLevel.index]);
        }
        else if (Game2.instance.currentLevel.index == -1)
        {
            Analytics.AbortGame(Profile.currentProfile.endless);
        }

        Game2.instance.pause = true;

        Interface.instance.StartUberveil(0.5f, 0.5f, pallete1[0], () =>
        {
            // Runs while the veil covers the screen: close, unpause, clean, refresh visible
            // screens and hide the pause panel without animation.
            Game2.instance.Close();
            SetPause(false);
            Game2.instance.Clean();
            Interface.instance.UpdateVisible();
            ifcPause.HideInstant();

            if (Game2.instance.currentLevel.index == -1)
            {
                // Survival shows its result screen and flags whether the score became the new
                // best.
                Record.RecordSyncResult rs = Game2.instance.CloseSurvival(true);
                Interface.instance.survival1.SetScore(Game2.instance.roundsDone, rs == Record.RecordSyncResult.BestNew);
                Interface.instance.survival1.gameObject.SetActive(true);
            }
            else
            {
                if (ifcPremium.videoToll)
                {
                    Interface.instance.premium.Show(null, ifcPremium.PremiumOrigin.EndGame);
                }
            }
        });
    }

    /// <summary>
    /// Same teardown as Quit, but survival hides its result screen instantly. Levels jump straight
    /// to the menu and offer premium with the aborted origin.
    /// </summary>
    public void FullQuit()
    {
        MelvovexAudio.WEvent("click_negative");
        MelvovexAudio.WEvent("return_to_menu");

        if (Game2.instance.currentLevel.index >= 0 && !Game2.instance.currentLevel.isTutorial)
        {
            Analytics.AbortGame(Profile.currentProfile.records[Game2.instance.currentLevel.index]);
        }
        else if (Game2.instance.currentLevel.index == -1)
        {
            Analytics.AbortGame(Profile.currentProfile.endless);
        }

        Game2.instance.pause = true;

        Interface.instance.StartUberveil(0.5f, 0.5f, pallete1[0], () =>
        {
            Game2.instance.Close();
            SetPause(false);
            Game2.instance.Clean();
            Interface.instance.UpdateVisible();
            ifcPause.HideInstant();

            if (Game2.instance.currentLevel.index == -1)
            {
                Game2.instance.CloseSurvival(true);
                Interface.instance.survival1.InstaHide();
            }
            else
            {
                Interface.instance.InstaMenu();
                if (ifcPremium.videoToll)
                {
                    Interface.instance.premium.Show(null, ifcPremium.PremiumOrigin.EndGameAborted);
                }
            }
        });
    }

    /// <summary>
    /// Levels are restarted at once without a veil, through the last clicked level entry. Survival
    /// is restarted inside a veil callback. Other negative indexes only play the click sound.
    /// </summary>
    public void Restart()
    {
        MelvovexAudio.WEvent("click_positive");

        if (Game2.instance.currentLevel.index >= 0)
        {
            Game2.instance.Close();
            Game2.instance.Clean();

            Analytics.RetryGame(Profile.currentProfile.records[Game2.instance.currentLevel.index]);

            SetPause(false);
            IfcZone.StartLevel(Interface.instance.lastLevelClicked);
        }
        else if (Game2.instance.currentLevel.index == -1)
        {
            Interface.instance.StartUberveil(1, 0, pallete1[0], () =>
            {
                Analytics.RetryGame(Profile.currentProfile.endless);

                Game2.instance.Close();
                Game2.instance.Clean();

                SetPause(false);
                ifcPause.HideInstant();
                Game2.instance.SetupSurvival();
                Interface.instance.UpdateVisible();
            });
        }
    }

    /// <summary>
    /// The color getters read slots of col, so their values reflect the palette and zone overrides
    /// chosen in Setup.
    /// </summary>
    public Color GetReflex()
    {
        return col[7];
    }
    public Color GetBaseReflex()
    {
        return col[6];
    }
    public Color GetDraw()
    {
        return col[5];
    }
    public Color GetBaseDraw()
    {
        return col[4];
    }
    /// <summary>
    /// Reads pallete1 directly, so multiplayer palette and zone overrides do not affect it.
    /// </summary>
    public Color GetCorrection()
    {
        return pallete1[5];
    }
    /// <summary>
    /// State 0 reads slot 6, state 1 slot 7 and state 2 slot 8.
    /// </summary>
    public Color GetMulti(int _state)
    {
        return col[6 + _state];
    }

    /// <summary>
    /// Turns a world x into a fraction of the camera's right edge: with the edge at 5, a position
    /// of 2.5 gives .5. The edge is measured on the first call only and kept in the static field.
    /// </summary>
    public static float GetPan(float _position)
    {
        if (cameraLimit < 0)
            cameraLimit = Camera.main.ViewportToWorldPoint(Vector3.one).x;

        return _position / cameraLimit;
    }

    /// <summary>
    /// -1 means the camera edge has not been measured yet.
    /// </summary>
    public static float cameraLimit = -1;
}
