/*
 * Sends gameplay, menu, rating, sharing, upgrade and session events to GameAnalytics, and uses
 * persisted prefs so that "first time" events go out only once per save. AddPrefs must run before
 * anything else, because it creates every pref field and registers it with SaveCentral; until then
 * the fields are null. Initialize flushes the previous session's counters and then sends one-time
 * install events. The gameplay hooks (StartGame, Finished*, AbortGame, RetryGame) update the
 * session counters and end time, which ProcessSession later turns into per-session events. Several
 * pairs of methods pass an in-memory flag from a "seen" call to a later "button" call, so a
 * player's first reaction to a screen is reported once.
 */
using UnityEngine;
using GameAnalyticsSDK;
using SymmetriaNS;

public static class Analytics
{
	/// <summary>
	/// Persisted once-only flag: Initialize sends "Primer:Testigo" while it is false, then sets it.
	/// </summary>
	static PrefBool testigo;

	static PrefBool hasTappedGameplay;

    static PrefBool changedConstellation;

	static PrefBool openOptions;
	static PrefBool optionsButton;
	static PrefBool optionsFacebook;
	static PrefBool optionsTwitter;
	static PrefBool optionsRateus;
	static PrefBool optionsMoregames;

	/// <summary>
	/// Once-only flag for the install event that Initialize sends through GoogleAnalyticsHelper
	/// with a platform label.
	/// </summary>
	static PrefBool googleAnalyticsInstall;

	static PrefBool rateComun;
	static PrefBool rateOptions;
	static PrefBool rateForzado;
	static PrefBool rateNova5;
	static PrefBool rateNova;

	static PrefBool firstRateNova;
	static PrefBool firstRateNova5;
	static PrefBool firstRateComun;

	/// <summary>
	/// Counters of rate-related screens shown, reported as "Previos" values when the player first
	/// presses Rate.
	/// </summary>
	static PrefInt novasSeen;
	static PrefInt ratesSeen;

	static PrefBool bajarCampana;

	static PrefBool firstPrelevel;

	static PrefBool menuButton;

	static PrefBool firstSharePressed;
	static PrefBool firstShareSeen;
	/// <summary>
	/// Number of share prompts shown so far; PressedShare reports it on the first press.
	/// </summary>
	static PrefInt sharesSeen;

	static PrefInt notifs;
	static PrefInt bootups;

	static PrefBool firstUpgradeV;
	/// <summary>
	/// Counts every upgrade screen, with or without a video; PurcheasedPremium reports it on the
	/// first purchase.
	/// </summary>
	static PrefInt upgradesSeen;
	static PrefBool firstBought;

    /// <summary>
    /// Number of sessions reported so far; it is incremented only when ProcessSession finds that at
    /// least one game was finished.
    /// </summary>
    static PrefInt totalSessions;
    /// <summary>
    /// Per-session counters and timestamps, registered with MergeType.Local; ProcessSession reports
    /// them and then resets them.
    /// </summary>
    public static PrefInt sessionCampaigns;
    public static PrefInt sessionEndless;
    public static PrefInt sessionBattles;
    static PrefLong sessionTimeInit;
    static PrefLong sessionTimeEnd;
    static PrefInt sessionUpgrades;

    const bool isAmazon = false;

    /// <summary>
    /// In-memory only: true between the first share prompt ever shown and the next PressedShare
    /// call in the same run.
    /// </summary>
    static bool onfirstShareSeen;

    /// <summary>
    /// Looked up lazily from SaveCentral on the first SeeAd call rather than created in AddPrefs.
    /// </summary>
    static PrefInt adCount = null;

    /// <summary>
    /// The UI passes these enums in; each method maps a member to a literal text suffix in a
    /// switch, so renaming a member does not change the event name.
    /// </summary>
    public enum MenuButtons
    {
        Campana,
        Endless,
        Battle
    }
    public enum CampanaButtons
    {
        Bateria,
        Opciones,
        Swipe,
        Flechita,
        Nivel1
    }
    public enum PrelevelButtons
    {
        Back,
        Continue
    }
    public enum ChangedConstellationType
    {
        Swipe,
        GameOver,
        Flechita,
        Menu
    }
    public enum OptionsButtons
    {
        BackToMenu,
        Music,
        Sound,
        English,
        Spanish,
        RateUs,
        Facebook,
        Twitter,
        MoreGames,
        Credits,
		Ranking,
        Achievement,
        Code,
        Restore,
        Exit,
        Tips,
        GCenter,
        Quit,
        ColorHelp,
        Lefty,
		NoTime,
		Portuguese
    }
    public enum RateButtons
    {
        Rate,
        Back
    }

	/// <summary>
	/// Creates each tracked pref with an "AN_" key and registers it with SaveCentral; must be
	/// called before Initialize or any event method. Flags use MergeType.Greater with default
	/// false, lifetime counters MergeType.Incremental and per-session values MergeType.Local, all
	/// starting at 0 or false.
	/// </summary>
	public static void AddPrefs()
	{
		testigo = new PrefBool("AN_testigo", Pref.MergeType.Greater, false, true);
		SaveCentral.AddPref(testigo);

		hasTappedGameplay = new PrefBool("AN_tappedGameplay", Pref.MergeType.Greater, false, true);
		SaveCentral.AddPref(hasTappedGameplay);

        changedConstellation = new PrefBool("AN_changedConstellation", Pref.MergeType.Greater, false, true);
        SaveCentral.AddPref(changedConstellation);

        openOptions = new PrefBool("AN_openOptions", Pref.MergeType.Greater, false, true);
        SaveCentral.AddPref(openOptions);

        optionsButton = new PrefBool("AN_optionsButton", Pref.MergeType.Greater, false, true);
        SaveCentral.AddPref(optionsButton);

        optionsFacebook = new PrefBool("AN_optionsFacebook", Pref.MergeType.Greater, false, true);
        SaveCentral.AddPref(optionsFacebook);
        optionsTwitter = new PrefBool("AN_optionsTwitter", Pref.MergeType.Greater, false, true);
        SaveCentral.AddPref(optionsTwitter);
        optionsRateus = new PrefBool("AN_optionsRateus", Pref.MergeType.Greater, false, true);
        SaveCentral.AddPref(optionsRateus);
        optionsMoregames = new PrefBool("AN_optionsMoregames", Pref.MergeType.Greater, false, true);
        SaveCentral.AddPref(optionsMoregames);

        rateComun = new PrefBool("AN_rateComun", Pref.MergeType.Greater, false, true);
        SaveCentral.AddPref(rateComun);

        rateOptions = new PrefBool("AN_rateOptions", Pref.MergeType.Greater, false, true);
        SaveCentral.AddPref(rateOptions);

        rateForzado = new PrefBool("AN_rateForzado", Pref.MergeType.Greater, false, true);
        SaveCentral.AddPref(rateForzado);

        rateNova = new PrefBool("AN_rateNova", Pref.MergeType.Greater, false, true);
        SaveCentral.AddPref(rateNova);

        rateNova5 = new PrefBool("AN_rateNova5", Pref.MergeType.Greater, false, true);
        SaveCentral.AddPref(rateNova5);

        novasSeen = new PrefInt("AN_novasSeen", Pref.MergeType.Incremental, 0, true);
        SaveCentral.AddPref(novasSeen);

        ratesSeen = new PrefInt("AN_ratesSeen", Pref.MergeType.Incremental, 0, true);
        SaveCentral.AddPref(ratesSeen);

        firstRateNova = new PrefBool("AN_firstRateNova", Pref.MergeType.Greater, false, true);
        SaveCentral.AddPref(firstRateNova);

        firstRateNova5 = new PrefBool("AN_firstRateNova5", Pref.MergeType.Greater, false, true);
        SaveCentral.AddPref(firstRateNova5);

        firstRateComun = new PrefBool("AN_firstRateComun", Pref.MergeType.Greater, false, true);
        SaveCentral.AddPref(firstRateComun);


        bajarCampana = new PrefBool("AN_bajarCampana", Pref.MergeType.Greater, false, true);
        SaveCentral.AddPref(bajarCampana);

        firstPrelevel = new PrefBool("AN_firstPrelevel", Pref.MergeType.Greater, false, true);
        SaveCentral.AddPref(firstPrelevel);

        menuButton = new PrefBool("AN_menuButton", Pref.MergeType.Greater, false, true);
        SaveCentral.AddPref(menuButton);

        firstSharePressed = new PrefBool("AN_firstSharePressed", Pref.MergeType.Greater, false, true);
        SaveCentral.AddPref(firstSharePressed);
        firstShareSeen = new PrefBool("AN_firstShareSeen", Pref.MergeType.Greater, false, true);
        SaveCentral.AddPref(firstShareSeen);
        sharesSeen = new PrefInt("AN_sharesSeen", Pref.MergeType.Incremental, 0, true);
        SaveCentral.AddPref(sharesSeen);

        firstUpgradeV = new PrefBool("AN_firstUpgradeV", Pref.MergeType.Greater, false, true);
        SaveCentral.AddPref(firstUpgradeV);
        upgradesSeen = new PrefInt("AN_upgradesSeen", Pref.MergeType.Incremental, 0, true);
        SaveCentral.AddPref(upgradesSeen);
        firstBought = new PrefBool("AN_firstBought", Pref.MergeType.Greater, false, true);
        SaveCentral.AddPref(firstBought);

        notifs = new PrefInt("AN_notifs", Pref.MergeType.Incremental, 0, true);
        SaveCentral.AddPref(notifs);
        bootups = new PrefInt("AN_bootups", Pref.MergeType.Incremental, 0, true);
        SaveCentral.AddPref(bootups);

		googleAnalyticsInstall = new PrefBool("AN_googleAnalytics", Pref.MergeType.Greater, false, true);
		SaveCentral.AddPref(googleAnalyticsInstall);

        totalSessions = new PrefInt("AN_totalSessions", Pref.MergeType.Incremental, 0, true);
        SaveCentral.AddPref(totalSessions);
        sessionCampaigns = new PrefInt("AN_sessionCampaigns", Pref.MergeType.Local, 0, true);
        SaveCentral.AddPref(sessionCampaigns);
        sessionEndless = new PrefInt("AN_sessionEndless", Pref.MergeType.Local, 0, true);
        SaveCentral.AddPref(sessionEndless);
        sessionBattles = new PrefInt("AN_sessionBattles", Pref.MergeType.Local, 0, true);
        SaveCentral.AddPref(sessionBattles);
        sessionUpgrades = new PrefInt("AN_sessionUpgrades", Pref.MergeType.Local, 0, true);
        SaveCentral.AddPref(sessionUpgrades);
        sessionTimeInit = new PrefLong("AN_sessionTimeInit", Pref.MergeType.Local, 0, true);
        SaveCentral.AddPref(sessionTimeInit);
        sessionTimeEnd = new PrefLong("AN_sessionTimeEnd", Pref.MergeType.Local, 0, true);
        SaveCentral.AddPref(sessionTimeEnd);
	}

	/// <summary>
	/// Startup hook. ProcessSession comes first, so counters left over from the last run are
	/// reported before being reset for the new session.
	/// </summary>
	public static void Initialize()
	{
		ProcessSession();

        if (testigo.content == false)
        {
			GameAnalyticsSDK.GameAnalytics.NewDesignEvent("Primer:Testigo");
            testigo.SetValue(true, false);
        }


		// The platform label stays "unknown" on any platform other than Android, iOS or the two
		// editors; the event is sent once per save.
		if (googleAnalyticsInstall.content == false)
		{
			string platform = "unknown";
			switch (Application.platform)
			{
			case RuntimePlatform.Android:
				{
					platform = "googlePlay";
					break;
				}
			case RuntimePlatform.IPhonePlayer:
				{
					platform = "ios";
					break;
				}
			case RuntimePlatform.OSXEditor:
				{
					platform = "editor";
					break;
				}
			case RuntimePlatform.WindowsEditor:
				{
					platform = "editor";
					break;
				}
			}
			GoogleAnalyticsHelper.SendEvent("users", platform, 0);
			googleAnalyticsInstall.SetValue(true, false);
		}

		// NotifHH checks run after the analytics state is ready, both here and in
		// ReturnFromBackground.
		NotifHH.CheckLaunch();
        NotifHH.CheckNotif();
	}

	/// <summary>
	/// Counts each launch and labels events with the launch number, capped at "100e": the 7th
	/// launch sends "NotifArranque:Testigo:7", and the 100th and every later one send "…:100e". The
	/// notification events and the notifs count are added only when the launch came from a
	/// notification, with _index as the notification type.
	/// </summary>
	public static void Notif(bool _withNotif, int _index)
	{
		bootups.SetValue(bootups.content + 1, false);
		string stringboot = bootups.content >= 100 ? "100e" : bootups.content.ToString();

		GameAnalytics.NewDesignEvent("NotifArranque:Testigo:" + stringboot);
		if (_withNotif == true)
		{
			GameAnalytics.NewDesignEvent("NotifArranque:Notif:" + stringboot);
			GameAnalytics.NewDesignEvent("NotifArranque:NotifTipo:" + _index);
			notifs.SetValue(notifs.content + 1, false);
		}
	} 

	/// <summary>
	/// Tags the event with the A/B group from SaveCentral.abtest: B when true, A when false.
	/// </summary>
	public static void NotifOpened(int _days, string _type)
	{
		GameAnalytics.NewDesignEvent("NotifsDay:Day" + _days + ":" + _type + ":" + (SaveCentral.abtest.content ? "B" : "A"));
	}

	/// <summary>
	/// Sends one event per level and one with the try count, capped so that 50 and above all become
	/// "50e".
	/// </summary>
	public static void GotHints(string _levelId, int _tries)
	{
		GameAnalytics.NewDesignEvent("GotHints:" + _levelId);
		GameAnalytics.NewDesignEvent("GotHints:Tries:" + _levelId + ":" + (_tries >= 50 ? "50e" : _tries.ToString()));
	}

    /// <summary>
    /// Closes the stored session and opens a new one. A session is reported only if at least one
    /// campaign, endless or battle game finished in it; upgrade screens alone do not count.
    /// </summary>
    public static void ProcessSession()
    {
        // SESSIONS
        if (sessionCampaigns.content > 0 || sessionEndless.content > 0 || sessionBattles.content > 0)
        {
            totalSessions.SetValue(totalSessions.content + 1, false);
            // From the 50th session on, the label becomes "50e"; the Cantidad event is sent up to
            // and including session 50 and never after, while the other per-session events keep
            // going out under "50e".
            string total = totalSessions.content >= 50 ? "50e" : totalSessions.content.ToString();
            if (totalSessions.content <= 50)
            {
                GameAnalytics.NewDesignEvent("Sesiones:Cantidad:" + total);
            }
            // Session length in seconds from session start to the last game event, since
            // sessionTimeEnd is updated only by the game hooks and here. For example, an init of
            // 1000 and an end of 1600 report 600.
            GameAnalytics.NewDesignEvent("Sesiones:TiempoMedio:" + total, sessionTimeEnd.content - sessionTimeInit.content);
            GameAnalytics.NewDesignEvent("Sesiones:UpgradeVScreens:" + total + ":" + sessionUpgrades.content);
            GameAnalytics.NewDesignEvent("Sesiones:Campanas:" + total + ":" + sessionCampaigns.content);
            GameAnalytics.NewDesignEvent("Sesiones:Infinitos:" + total + ":" + sessionEndless.content);
            GameAnalytics.NewDesignEvent("Sesiones:Battles:" + total + ":" + sessionBattles.content);
        }
        // The reset and the fresh timestamps run even when nothing was reported, so an idle
        // session simply restarts its clock.
        sessionBattles.SetValue(0, false);
        sessionCampaigns.SetValue(0, false);
        sessionEndless.SetValue(0, false);
        sessionUpgrades.SetValue(0, false);
        sessionTimeInit.SetValue(NowSeconds(), false);
        sessionTimeEnd.SetValue(NowSeconds(), false);
    }

    /// <summary>
    /// Treats a return after more than 900 seconds (15 × 60) since the last recorded game event as
    /// a new session. A shorter absence keeps the current one.
    /// </summary>
    public static void ReturnFromBackground()
    {
        if (NowSeconds() - sessionTimeEnd.content > 15 * 60)
        {
            ProcessSession();
        }

        NotifHH.CheckLaunch();
        NotifHH.CheckNotif();
    }

    /// <summary>
    /// Whole seconds since the Unix epoch in UTC, with the fraction truncated by the long cast.
    /// Used for every session timestamp, so all differences are in seconds.
    /// </summary>
    public static long NowSeconds()
    {
        System.DateTime epochStart = new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);
        System.TimeSpan timeSpan = System.DateTime.Now.ToUniversalTime() - epochStart;
        return (long)timeSpan.TotalSeconds;
    }

	/// <summary>
	/// Only a record's first try is reported. For the survival, battle and z_survival ids, the
	/// profile level is also sent as content plus one, so a stored 0 is reported as Nivel:1.
	/// </summary>
	public static void StartGame(Record _record)
	{
		if (_record.tries == 1)
		{
			GameAnalytics.NewDesignEvent("PrimerIntento:" + _record.id + ":Comenzado");
            if (_record.id == "survival" || _record.id == "battle" || _record.id == "z_survival")
            {
                GameAnalytics.NewDesignEvent("PrimerIntento:" + _record.id + ":Nivel:" + (Profile.currentProfile.level.content + 1));
            }
		}
	}

	/// <summary>
	/// Updates the session end time even for later tries, so the session length still covers
	/// aborted games.
	/// </summary>
	public static void AbortGame(Record _record)
	{
        sessionTimeEnd.SetValue(NowSeconds(), false);

		if (_record.tries == 1)
		{
			GameAnalytics.NewDesignEvent("PrimerIntento:" + _record.id + ":Abortado");
		}
	}

    /// <summary>
    /// Same as AbortGame, but labels the first-try event as aborted during the tutorial.
    /// </summary>
    public static void AbortGameTutorial(Record _record)
    {
        sessionTimeEnd.SetValue(NowSeconds(), false);

        if (_record.tries == 1)
        {
            GameAnalytics.NewDesignEvent("PrimerIntento:" + _record.id + ":AbortadoTutorial");
        }
    }

	/// <summary>
	/// Counts every share prompt shown; the first one ever also arms onfirstShareSeen, so
	/// PressedShare can tell whether the player pressed it during that same run.
	/// </summary>
	public static void SeenShare()
	{
		sharesSeen.SetValue(sharesSeen.content + 1, false);
		if (firstShareSeen.content == false)
		{
			GameAnalytics.NewDesignEvent("Primer:ShareVisto:Testigo");
			firstShareSeen.SetValue(true, false);
			onfirstShareSeen = true;
		}
	}

	/// <summary>
	/// The first press ever reports how many prompts were seen before it. The "ShareVisto:Pulsado"
	/// event is sent only for a press that follows the very first prompt shown in this run, and the
	/// flag is then cleared so it fires at most once.
	/// </summary>
	public static void PressedShare()
	{
		if (firstSharePressed.content == false)
		{
			firstSharePressed.SetValue(true, false);
			GameAnalytics.NewDesignEvent("Primer:Share:Testigo");
			GameAnalytics.NewDesignEvent("Primer:Share:Previos:" + sharesSeen.content);
		}
		if (onfirstShareSeen == true)
		{
			GameAnalytics.NewDesignEvent("Primer:ShareVisto:Pulsado");
			onfirstShareSeen = false;
		}
	}

	/// <summary>
	/// Unconditional counters of Nova game-over prompts shown and tapped, keyed by the kind string.
	/// </summary>
	public static void ShownNova(string _novaKind)
	{
		GameAnalytics.NewDesignEvent("NovaGameOver:" + _novaKind + ":Testigo");
	}

	public static void TappedNova(string _novaKind)
	{
		GameAnalytics.NewDesignEvent("NovaGameOver:" + _novaKind + ":Tapped");
	}

	/// <summary>
	/// Runs once per save. It takes a snapshot at the first purchase: upgrade screens seen,
	/// campaign level plus one, try counts of endless, no-time endless and battle, and
	/// ifcPremium.origin.
	/// </summary>
	public static void PurcheasedPremium()
	{
		if (firstBought.content == false)
		{
			firstBought.SetValue(true, false);
			GameAnalytics.NewDesignEvent("Premium:Testigo");
			GameAnalytics.NewDesignEvent("Premium:UpgradesVistos:" + upgradesSeen.content);
            GameAnalytics.NewDesignEvent("Premium:NivelCampana:" + (Profile.currentProfile.level.content + 1));
			GameAnalytics.NewDesignEvent("Premium:Infinitos:" + Profile.currentProfile.endless_normal.tries);
            GameAnalytics.NewDesignEvent("Premium:Infinitos_Notime:" + Profile.currentProfile.endless_notime.tries);
            GameAnalytics.NewDesignEvent("Premium:Battles:" + Profile.currentProfile.battle.tries);
			GameAnalytics.NewDesignEvent("Premium:Origin:" + ifcPremium.origin);
		}
	}

	/// <summary>
	/// Together these form a small funnel for the first upgrade screen offering a video: UpgradeV
	/// arms onFirstUpgradeV, then UpgradeVVideo sends Video, or UpgradeVBuyPress sends Comprar and
	/// moves on to onFirstUpgradeVBuy, which is ended by UpgradeVBought (Comprado) or by
	/// UpgradeVVideo (NoComprado).
	/// </summary>
	static bool onFirstUpgradeV = false;
    static bool onFirstUpgradeVBuy = false;
    public static void UpgradeV(bool _withVideo)
    {
        // sessionUpgrades counts only screens with a video, while upgradesSeen counts every
        // screen.
        if (_withVideo == true) sessionUpgrades.SetValue(sessionUpgrades.content + 1, false);
        upgradesSeen.SetValue(upgradesSeen.content + 1, false);
        // Screens 1 to 9 send their number, the 10th sends "10e", and later screens send nothing.
        if (upgradesSeen.content < 11)
        {
            GameAnalytics.NewDesignEvent("UpgradeScreens:" + (upgradesSeen.content == 10 ? "10e" : upgradesSeen.content.ToString()));
        }

		// The funnel is armed only by the first video-enabled screen ever, because firstUpgradeV
		// is persisted.
		if (_withVideo == true && firstUpgradeV.content == false)
		{
			GameAnalytics.NewDesignEvent("Primer:UpgradeV:Testigo");
			firstUpgradeV.SetValue(true, false);
			onFirstUpgradeV = true;
		}
	}

	/// <summary>
	/// Either branch can fire, but UpgradeVBuyPress clears onFirstUpgradeV when it sets
	/// onFirstUpgradeVBuy, so a single call sends at most one of Video and NoComprado.
	/// </summary>
	public static void UpgradeVVideo()
	{
		if (onFirstUpgradeV == true)
		{
			onFirstUpgradeV = false;
			GameAnalytics.NewDesignEvent("Primer:UpgradeV:Video");
		}
        if (onFirstUpgradeVBuy == true)
        {
            onFirstUpgradeVBuy = false;
            GameAnalytics.NewDesignEvent("Primer:UpgradeV:NoComprado");
        }
	}

    /// <summary>
    /// Does nothing unless the first video upgrade screen is still pending.
    /// </summary>
    public static void UpgradeVBuyPress()
    {
        if (onFirstUpgradeV == true)
        {
            onFirstUpgradeV = false;
            onFirstUpgradeVBuy = true;
            GameAnalytics.NewDesignEvent("Primer:UpgradeV:Comprar");
        }
    }

	public static void UpgradeVBought()
	{
		if (onFirstUpgradeVBuy == true)
		{
			onFirstUpgradeVBuy = false;
			GameAnalytics.NewDesignEvent("Primer:UpgradeV:Comprado");
		}
	}

	static bool onFirstPrelevel = false;
	/// <summary>
	/// The first pre-level screen ever arms onFirstPrelevel, which is kept in memory only, so
	/// PreLevelButton reports the button pressed on that screen and nothing else.
	/// </summary>
	public static void PreLevel()
	{
		if (firstPrelevel.content == false)
		{
			GameAnalytics.NewDesignEvent("Primer:Prelevel:Testigo");
			firstPrelevel.SetValue(true, false);
			onFirstPrelevel = true;
		}
	}

	public static void PreLevelButton(PrelevelButtons _button)
	{
		if (onFirstPrelevel == true)
		{
			onFirstPrelevel = false;
			string send = "Primer:Prelevel:";
			switch (_button)
			{
			case PrelevelButtons.Back:
				send += "Back";
				break;
			case PrelevelButtons.Continue:
				send += "Continue";
				break;
			}
			GameAnalytics.NewDesignEvent(send);
		}
	}

	/// <summary>
	/// Reports only the first menu button ever pressed, using the persisted menuButton flag, so no
	/// pairing call is needed.
	/// </summary>
	public static void MenuButton(MenuButtons _button)
	{
		if (menuButton.content == false)
		{
			string send = "Primer:Menu:";
			switch (_button)
			{
			case MenuButtons.Campana:
				send += "Campana";
				break;
			case MenuButtons.Battle:
				send += "Battle";
				break;
			case MenuButtons.Endless:
				send += "Endless";
				break;
			}
			GameAnalytics.NewDesignEvent(send);
			menuButton.SetValue(true, false);
		}
	}

	/// <summary>
	/// In-memory flag linking the first BajarCampana call to the next BajarCampanaButton call; if
	/// the app restarts in between, the button is never reported.
	/// </summary>
	static bool firstCampana = false;
	public static void BajarCampana()
	{
		if (bajarCampana.content == false)
		{
			GameAnalytics.NewDesignEvent("Primer:BCampana:Testigo");
			bajarCampana.SetValue(true, false);
			firstCampana = true;
		}
	}

	public static void BajarCampanaButton(CampanaButtons _button)
	{
		if (firstCampana == true)
		{
			firstCampana = false;
			string send = "Primer:BCampana:";
			switch (_button)
			{
			case CampanaButtons.Bateria:
				send += "Bateria";
				break;
			case CampanaButtons.Opciones:
				send += "Opciones";
				break;
			case CampanaButtons.Flechita:
				send += "Flechita";
				break;
			case CampanaButtons.Nivel1:
				send += "Nivel1";
				break;
			case CampanaButtons.Swipe:
				send += "Swipe";
				break;
			}
			GameAnalytics.NewDesignEvent(send);
		}
	}

	static bool currentFirstRateComun = false;
	static bool currentFirstRateSpecific = false;
	static ifcRate.RateType currentRateType;
	/// <summary>
	/// Called when a rate prompt is shown. It clears the per-prompt flags, then arms
	/// currentFirstRateComun if this is the first prompt of any type and currentFirstRateSpecific
	/// if it is the first of its own type, so RateButton knows what to report.
	/// </summary>
	public static void Rateus(ifcRate.RateType _type)
	{
		currentFirstRateComun = false;
		currentFirstRateSpecific = false;

		currentRateType = _type;

		ratesSeen.SetValue(ratesSeen.content + 1, false);
		if (rateComun.content == false)
		{
			GameAnalytics.NewDesignEvent("Primer:RateComun:Testigo");
			currentFirstRateComun = true;
			rateComun.SetValue(true, false);
		}
		if (_type == ifcRate.RateType.Forzado && rateForzado.content == false)
		{
			GameAnalytics.NewDesignEvent("Primer:RateForzado:Testigo");
			currentFirstRateSpecific = true;
			rateForzado.SetValue(true, false);
		}
		// A Nova5 prompt also counts as a Nova prompt, so the first Nova5 shown can send both the
		// RateNova and the RateNova5 first events.
		if (_type == ifcRate.RateType.Nova || _type == ifcRate.RateType.Nova5)
		{
			if (rateNova.content == false)
			{
				GameAnalytics.NewDesignEvent("Primer:RateNova:Testigo");
				currentFirstRateSpecific = true;
				rateNova.SetValue(true, false);
			}
		}
		if (_type == ifcRate.RateType.Nova5 && rateNova5.content == false)
		{
			GameAnalytics.NewDesignEvent("Primer:RateNova5:Testigo");
			currentFirstRateSpecific = true;
			rateNova5.SetValue(true, false);
		}
        if (_type == ifcRate.RateType.Opciones && rateOptions.content == false)
        {
            GameAnalytics.NewDesignEvent("Primer:RateOptions:Testigo");
            currentFirstRateSpecific = true;
            rateOptions.SetValue(true, false);
        }
	}

	/// <summary>
	/// Uses the currentRateType stored by the last Rateus call. The first block reports Back or
	/// Rate for the first prompt ever, the Previos blocks run once per save on the first Rate press
	/// and send the counters as they stand, and the last block reports the button for the first
	/// prompt of a specific type.
	/// </summary>
	public static void RateButton(RateButtons _button)
	{
		if (currentFirstRateComun == true)
		{
			GameAnalytics.NewDesignEvent("Primer:RateComun:" + (_button == RateButtons.Back ? "Back" : "Rate"));
			currentFirstRateComun = false;
		}
		if (firstRateNova.content == false && _button == RateButtons.Rate)
		{
			if (currentRateType == ifcRate.RateType.Nova || currentRateType == ifcRate.RateType.Nova5)
			{
				// Nova Previos uses novasSeen, which only SeenNovaRate increments, while the Nova5
				// and common Previos use ratesSeen.
				GameAnalytics.NewDesignEvent("Primer:RateNova:Previos:" + novasSeen.content);
				firstRateNova.SetValue(true, false);
			}
		}
		if (firstRateNova5.content == false && _button == RateButtons.Rate && currentRateType == ifcRate.RateType.Nova5)
		{
			GameAnalytics.NewDesignEvent("Primer:RateNova5:Previos:" + ratesSeen.content);
			firstRateNova5.SetValue(true, false);
		}
		if (firstRateComun.content == false && _button == RateButtons.Rate)
		{
			GameAnalytics.NewDesignEvent("Primer:RateComun:Previos:" + ratesSeen.content);
			firstRateComun.SetValue(true, false);
		}
		if (currentFirstRateSpecific == true)
		{
			switch (currentRateType)
			{
			case ifcRate.RateType.Forzado:
				GameAnalytics.NewDesignEvent("Primer:RateForzado:" + (_button == RateButtons.Back ? "Back" : "Rate"));
				break;
			case ifcRate.RateType.Nova:
				GameAnalytics.NewDesignEvent("Primer:RateNova:" + (_button == RateButtons.Back ? "Back" : "Rate"));
				break;
			// For Nova5, the button is reported under both RateNova and RateNova5.
			case ifcRate.RateType.Nova5:
				GameAnalytics.NewDesignEvent("Primer:RateNova:" + (_button == RateButtons.Back ? "Back" : "Rate"));
				GameAnalytics.NewDesignEvent("Primer:RateNova5:" + (_button == RateButtons.Back ? "Back" : "Rate"));
				break;
            case ifcRate.RateType.Opciones:
                GameAnalytics.NewDesignEvent("Primer:RateOptions:" + (_button == RateButtons.Back ? "Back" : "Rate"));
                break;
            }
			currentFirstRateSpecific = false;
		}
	}

	/// <summary>
	/// Incremented only by callers; Rateus does not touch it.
	/// </summary>
	public static void SeenNovaRate()
	{
		novasSeen.SetValue(novasSeen.content + 1, false);
	}

	public static void TappedGameplay()
	{
		if (hasTappedGameplay.content == false)
		{
			GameAnalytics.NewDesignEvent("Primer:BotonGameplay");
			hasTappedGameplay.SetValue(true, false);
		}
	}

    /// <summary>
    /// Once per save: reports the current level plus one and how the player first changed
    /// constellation.
    /// </summary>
    public static void ChangedConstellation(ChangedConstellationType _type)
    {
        if (changedConstellation.content == false)
        {
            GameAnalytics.NewDesignEvent("Primer:Constelacion:Testigo");
            GameAnalytics.NewDesignEvent("Primer:Constelacion:Nivel:" + (Profile.currentProfile.level.content + 1));
            switch (_type)
            {
            case ChangedConstellationType.Flechita:
                GameAnalytics.NewDesignEvent("Primer:Constelacion:Tipo:Flechita");
                break;
            case ChangedConstellationType.GameOver:
                GameAnalytics.NewDesignEvent("Primer:Constelacion:Tipo:GameOver");
                break;
            case ChangedConstellationType.Menu:
                GameAnalytics.NewDesignEvent("Primer:Constelacion:Tipo:Menu");
                break;
            case ChangedConstellationType.Swipe:
                GameAnalytics.NewDesignEvent("Primer:Constelacion:Tipo:Swipe");
                break;
            }
            changedConstellation.SetValue(true, false);
        }
    }


	/// <summary>
	/// Once-only marker for the options screen; it is independent of OptionsButton's own flags.
	/// </summary>
	public static void EnterOptions()
	{
		if (openOptions.content == false)
		{
			GameAnalytics.NewDesignEvent("Primer:Opciones:Testigo");
			openOptions.SetValue(true, false);
		}
	}

	/// <summary>
	/// Two independent once-only reports. The first is the first options button ever pressed. The
	/// second fires the first time each of Facebook, Twitter, RateUs or MoreGames is pressed.
	/// </summary>
	public static void OptionsButton(OptionsButtons _options)
	{
		if (optionsButton.content == false)
		{
			string send = "Primer:Opciones:PrimerBoton:";
			switch (_options)
			{
			case OptionsButtons.Achievement:
				send += "Achievement";
				break;
			case OptionsButtons.BackToMenu:
				send += "BackToMenu";
				break;
			case OptionsButtons.Code:
				send += "Code";
				break;
			case OptionsButtons.Credits:
				send += "Credits";
				break;
			case OptionsButtons.English:
				send += "English";
				break;
            case OptionsButtons.Facebook:
                send += "Facebook";
                break;
            case OptionsButtons.MoreGames:
                send += "MoreGames";
                break;
            case OptionsButtons.Music:
                send += "Music";
                break;
            case OptionsButtons.Ranking:
                send += "Ranking";
                break;
            case OptionsButtons.RateUs:
                send += "RateUs";
                break;
            case OptionsButtons.Restore:
                send += "Restore";
                break;
            case OptionsButtons.Sound:
                send += "Sound";
                break;
            case OptionsButtons.Spanish:
                send += "Spanish";
                break;
            case OptionsButtons.Twitter:
                send += "Twitter";
                break;
            case OptionsButtons.Exit:
                send += "Exit";
                break;
            case OptionsButtons.Tips:
                send += "Tips";
                break;
            case OptionsButtons.GCenter:
                send += "GCenter";
                break;
            case OptionsButtons.Quit:
                send += "Quit";
                break;
            case OptionsButtons.ColorHelp:
                send += "ColorHelp";
                break;
            case OptionsButtons.Lefty:
                send += "Lefty";
                break;
            case OptionsButtons.NoTime:
                send += "NoTime";
                break;
            case OptionsButtons.Portuguese:
                send += "Portuguese";
                break;
            }
			GameAnalytics.NewDesignEvent(send);
			optionsButton.SetValue(true, false);
		}

        if ((optionsFacebook.content == false && _options == OptionsButtons.Facebook) ||
            (optionsMoregames.content == false && _options == OptionsButtons.MoreGames) || 
            (optionsTwitter.content == false && _options == OptionsButtons.Twitter) ||
            (optionsRateus.content == false && _options == OptionsButtons.RateUs))
        {
			string first = "Primer:Opciones:PrimerBotonSp:";
			switch (_options)
			{
			case OptionsButtons.Facebook:
				optionsFacebook.SetValue(true, false);
				break;
			case OptionsButtons.MoreGames:
				optionsMoregames.SetValue(true, false);
				break;
			case OptionsButtons.RateUs:
				optionsRateus.SetValue(true, false);
				break;
			case OptionsButtons.Twitter:
				optionsTwitter.SetValue(true, false);
				break;
			}
            // The suffix lists every special button pressed so far, always in F, T, R, M order,
            // not in press order. For example, Twitter first gives "PrimerBotonSp:T", and Facebook
            // later gives "PrimerBotonSp:FT".
            if (optionsFacebook.content == true) first += "F";
            if (optionsTwitter.content == true) first += "T";
            if (optionsRateus.content == true) first += "R";
            if (optionsMoregames.content == true) first += "M";

			GameAnalytics.NewDesignEvent(first);
        }
	}

	/// <summary>
	/// Updates the session end time on every retry; only a first try sends an event.
	/// </summary>
	public static void RetryGame(Record _record)
	{
        sessionTimeEnd.SetValue(NowSeconds(), false);
		if (_record.tries == 1)
		{
			GameAnalytics.NewDesignEvent("PrimerIntento:" + _record.id + ":Retry");
		}
	}

	/// <summary>
	/// Counts the game toward the current session before the shared reporting in Finished.
	/// </summary>
	public static void FinishedCampaign(Record _record, bool _win, int _rounds, float _time, int _errors)
	{
        sessionCampaigns.SetValue(sessionCampaigns.content + 1, false);

		Finished(_record, _win, _rounds, _time, _errors);
	}

	/// <summary>
	/// Shared end-of-game reporting used by the campaign, survival and battle wrappers. It sets the
	/// session end time, sends death, win, progress and first-try events, a GameAnalytics
	/// progression event with the zone index of the record's level, one set of events per newly
	/// earned star, and finally runs NotifHH.CheckNotif.
	/// </summary>
	public static void Finished(Record _record, bool _win, int _rounds, float _time, int _errors)
	{
        sessionTimeEnd.SetValue(NowSeconds(), false);
        // Death events depend on Game2.instance.endReason, not on _win, so a survival or battle
        // game passed in as a win can still report Muertes.
        if (Game2.instance.endReason != Game2.EndReason.Ended)
        {
            GameAnalytics.NewDesignEvent("Muertes:" + _record.id + ":" + _rounds);
        }

		if (_win == true)
		{
			if (_record.timesPlayed == 1)
			{
				// Progress:First is sent only when the record has been played exactly once.
				GameAnalytics.NewDesignEvent("Progress:First:" + _record.id, _rounds);
			}
			GameAnalytics.NewDesignEvent("Progress:Win:" + _record.id, _rounds);

			// Play counts of 25 and above are grouped under "25e".
			string times = (_record.timesPlayed >= 25 ? "25e" : _record.timesPlayed.ToString());
			GameAnalytics.NewDesignEvent("Tiempos:Partida:" + _record.id + ":" + times, _time);
            GameAnalytics.NewDesignEvent("Tiempos:" + _record.id, _time);
		}

		GameAnalytics.NewDesignEvent("Progress:All:" + _record.id, _rounds);
		GameAnalytics.NewDesignEvent("Progress:SuccessRatio:" + _record.id, (_win == true ? 1 : 0));
		GameAnalytics.NewDesignEvent("Progress:Errors:" + _record.id, _errors);
		GameAnalytics.NewDesignEvent("Progress:Time:" + _record.id, _time);

		if (_record.tries == 1)
		{
			GameAnalytics.NewDesignEvent("PrimerIntento:" + _record.id + ":Terminado");
			if (_win == false)
			{
				GameAnalytics.NewDesignEvent("PrimerIntento:" + _record.id + ":Fallado");
			}
		}

		GameAnalytics.NewProgressionEvent((_win == true ? GameAnalyticsSDK.GAProgressionStatus.Complete : GameAnalyticsSDK.GAProgressionStatus.Fail), "Campaign", Zone.ZoneIndexForLevel(_record.level).ToString(), _record.id, _rounds);

		// Sends events only for stars gained in this game. With prevStars 1 and stars 3, the loop
		// sends star 2 and star 3, each with the try count (above 9 reported as "10e") and the
		// game time.
		if (_record.prevStars < _record.stars)
		{
			for (int i = _record.prevStars + 1; i <= _record.stars; i++)
			{
				GameAnalytics.NewDesignEvent("Estrellas:" + _record.id + ":" + i);
                GameAnalytics.NewDesignEvent("Estrellas:Intentos:" + _record.id + ":Star" + i + ":" + (_record.tries > 9 ? "10e" : _record.tries.ToString()));
                GameAnalytics.NewDesignEvent("Estrellas:Tiempos:" + _record.id + ":Star" + i, _time);
			}
		}

        NotifHH.CheckNotif();
	}

	/// <summary>
	/// Endless mode always reports through Finished as a win. The event prefixes switch to
	/// z_Survival and z_Infinito when Options.notime is on, so the two modes are kept apart.
	/// </summary>
	public static void FinishedSurvival(Record _record, int _rounds, float _time, int _errors)
	{
        sessionEndless.SetValue(sessionEndless.content + 1, false);

		string all = Options.notime.content ? "z_Survival" : "Survival";
        string first = Options.notime.content ? "z_Infinito" : "Infinito";

		if (_record.timesPlayed == 1)
		{
			GameAnalytics.NewDesignEvent(all + ":First", _rounds);
		}

		if (_record.timesPlayed <= 50)
		{
			// Plays 1 to 49 send their number, the 50th sends "50e", and later plays send nothing.
			GameAnalytics.NewDesignEvent(first + ":Cantidad:" + (_record.timesPlayed == 50 ? "50e" : _record.timesPlayed.ToString()));
		}

		GameAnalytics.NewDesignEvent(first + ":Media", _rounds);

		GameAnalytics.NewDesignEvent(all + ":Ended", _rounds);

		// Integer division buckets the rounds into tens: 37 rounds gives decaden 3 and tier
		// "30-40", and 40 rounds gives "40-50".
		int decaden = _rounds / 10;
		string tier = (10 * decaden).ToString() + "-" + (10 * (decaden + 1)).ToString();
		GameAnalytics.NewDesignEvent(all + ":EndTiers:" + tier, _rounds);


		Finished(_record, true, _rounds, _time, _errors);
	}

	/// <summary>
	/// Battles send a play-count event and then reuse Finished as a win with zero rounds, time and
	/// errors, so their Progress and Tiempos values are 0.
	/// </summary>
	public static void FinishedBattle(Record _record)
	{
        sessionBattles.SetValue(sessionBattles.content + 1, false);

		if (_record.timesPlayed <= 50)
		{
			GameAnalytics.NewDesignEvent("Battle:Cantidad:" + (_record.timesPlayed == 50 ? "50e" : _record.timesPlayed.ToString()));
		}
        sessionEndless.SetValue(sessionEndless.content, false);

		Finished(_record, true, 0, 0f, 0);
	}

    /// <summary>
    /// Requires a pref registered under "ad_count" as a PrefInt in SaveCentral before the first
    /// call; the reference is cached in adCount after that.
    /// </summary>
    public static void SeeAd()
    {
        if (adCount == null) adCount = SaveCentral.GetPref("ad_count") as PrefInt;
        adCount.SetValue(adCount.content + 1, false);
        GameAnalytics.NewDesignEvent("Ads:Seen");
    }
}
