// One test per job of the player (issue 8): the game started and played through the player's scenes and commands.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using SymmetriaNS;
using UnityEngine;
using Xunit;

public class JobTests : TestData
{
	/// <summary>
	/// Keeps the real console writer so Dispose can put it back. The log gathers everything the
	/// game and the commands print.
	/// </summary>
	readonly TextWriter console = Console.Out;
	readonly StringWriter log = new StringWriter();

	public JobTests()
	{
		// Sends the console to the log, so lines such as "[audio] ..." can be asserted.
		Console.SetOut(log);
		Scenes.RegisterAll();
		// Each test starts from scene 0, the first-load screen.
		pump.Run(() => EngineHost.LoadScene(0));
	}

	public override void Dispose()
	{
		// Puts the console back before the base class cleans up.
		Console.SetOut(console);
		base.Dispose();
	}

	// the player's commands, which run the SDKs' continuations between frames; what they printed
	string Run(params string[] _lines)
	{
		// Marks the log length, so only what these lines print is returned.
		int start = log.GetStringBuilder().Length;
		foreach (string line in _lines) Commands.Run(line, log);
		string output = log.ToString().Substring(start);
		// In multiline mode ^ matches at each line start, so any output line beginning "error: "
		// or "unknown command: " fails the test.
		Assert.DoesNotMatch("(?m)^(error|unknown command): ", output);
		return output;
	}

	string Show() { return Run("show"); }

	// the menu, then the campaign map; then a level from its button, started from its pre-level popup
	string Menu() { return Run("wait 2"); }
	/// <summary>
	/// Waits 2 s on the menu, presses Campaign, then waits 6 s for the map.
	/// </summary>
	string Campaign() { return Run("wait 2", "send World/menu Campaign", "wait 6"); }
	/// <summary>
	/// Opens the map again each time and clicks the k-th level button of the zone, counting from
	/// zero. Only the output of starting the level is returned.
	/// </summary>
	string Play(int _zone, int _k) { Campaign(); return Run("send World/zones/slide/zone" + _zone + "/level(Clone)#" + _k + " Click", "wait 2", "send Interface/preLevel Continue", "wait 3"); }

	// the first level, opened from its button on the map (it has no pre-level popup), won round by round with the needed taps
	void WinFirstLevel()
	{
		Campaign();
		// The first level is opened with a touch on its button and then an Interface Tap.
		Run("touch World/zones/slide/zone0/level(Clone)#0", "send Interface Tap", "wait 3");
		// The level has three rounds. Each is solved, then 2 s let the next round's board appear.
		for (int i = 0; i < 3; i++) { Solve(); Run("wait 2"); }
	}

	// taps the cells of the input boards (or of one board) that differ from the model, again while some taps find the board still turning in
	void Solve(int _board = -1)
	{
		Game2 g = Game2.instance;
		Drawing d = g.currentDrawing;
		// Makes up to 20 passes, stopping once the game ends or a new drawing replaces this one.
		for (int tries = 0; tries < 20 && g.inGame && g.currentDrawing == d; tries++)
		{
			var taps = new System.Collections.Generic.List<string>();
			for (int b = 0; b < g.reflex_quad.Length; b++)
			{
				DrawingInstance r = g.reflex_quad[b];
				// Skips boards that do not mirror this drawing, and every board but the chosen one
				// when a board is given.
				if (!r.reflex || r.original != d || (_board >= 0 && b != _board)) continue;
				// inputIndex maps the board on screen to its input array in the drawing.
				Cubi[,] input = d.input[r.inputIndex];
				for (int x = 0; x < d.width; x++)
					for (int y = 0; y < d.height; y++)
						for (int n = (d.map[x, y].rstate - input[x, y].rstate + d.colorNum + 1) % (d.colorNum + 1); n > 0; n--) taps.Add("cell " + b + " " + x + " " + y);
			}
			// No taps left means every board matches.
			if (taps.Count == 0) return;
			// A repeat pass waits 0.1 s first, giving a board that is still turning in time to
			// accept taps.
			if (tries > 0) Run("wait 0.1");
			Run(taps.ToArray());
		}
	}

	// a restart of the app on the same data folder
	void Restart()
	{
		// The data folder is left as it is, so saved prefs and files carry over into the new
		// start.
		EngineHost.Reset();
		Statics();
		pump.Run(() => EngineHost.LoadScene(0));
	}

	/// <summary>
	/// activeInHierarchy is false when any parent is inactive, not only when the object itself is.
	/// </summary>
	static bool Active(string _path) { return Commands.Find(_path).activeInHierarchy; }
	static Game2 G { get { return Game2.instance; } }

	[Fact]
	public void Job01_StartShowsSplashLogoThenMenu()
	{
		// On the first frame the loading label shows. The logo follows after 0.6 s, and the menu 2
		// s later with music playing.
		Assert.Contains("FirstLoad/loading: Loading...", Show());
		Assert.Contains("logo/title: SYMMETRIA", Run("wait 0.6", "show"));
		string menu = Run("wait 2", "show");
		Assert.Contains("World/menu/campaign/label: Campaign", menu);
		Assert.Contains("World/menu/survival/label: Endless", menu);
		Assert.Contains("Interface/optionsButton/label: Options", menu);
		Assert.Contains("[audio] play music", menu);
		Assert.Equal(76, Level.levels.Count(l => l.index >= 0));
		// The sound pref is on and the prefs file already exists in the data folder.
		Assert.True(Options.sound.content && File.Exists(Path.Combine(dir, "playerprefs.json")));
	}

	[Fact]
	public void Job02_CampaignMapMovesBetweenConstellations()
	{
		Campaign();
		Assert.Matches("World/zones/slide/title\\d: ARIES", Show());
		// On a fresh profile only the first level's button can be pressed.
		Assert.True(Commands.Find("World/zones/slide/zone0/level(Clone)#0").GetComponent<ifcLevel>().interactable);
		Assert.False(Commands.Find("World/zones/slide/zone0/level(Clone)#1").GetComponent<ifcLevel>().interactable);
		// RightFlechita moves the map to the next zone. Taurus is still locked, so it shows the
		// stars it needs and its price.
		string taurus = Run("send Interface RightFlechita", "wait 3", "show");
		Assert.Matches("World/zones/slide/title\\d: TAURUS", taurus);
		Assert.Matches("starsLeft\\d/box/count: 2 more gold stars needed", taurus);
		Assert.Contains("Interface/premiumLabel/price: Unlock for <color=#ED2024>$1.99</color>", taurus);
		Assert.Matches("World/zones/slide/title\\d: ARIES", Run("send Interface LeftFlechita", "wait 3", "show"));
	}

	[Fact]
	public void Job03_CampaignLevelWonThenTheNext()
	{
		Campaign();
		Run("touch World/zones/slide/zone0/level(Clone)#0", "send Interface Tap", "wait 3");
		// roundsDone is checked at the start of each round: 0, 1, then 2.
		for (int i = 0; i < 3; i++) { Assert.Equal(i, G.roundsDone); Solve(); Run("wait 2"); }
		// The result panel shows after 10 s, with a score between 3 and 6 seconds and a new
		// record.
		string result = Run("wait 10", "show");
		Assert.Contains("Interface/result/title: Level complete!", result);
		Assert.Matches("Interface/result/score: 00:0[3-6]", result);
		Assert.Contains("Interface/result/best: New record!", result);
		Assert.Contains("Interface/result/averageTime: 00:16", result);
		// The record of level 0 gets three stars, and the profile's level is 0.
		Assert.Equal((0, 3), (Profile.currentProfile.level.content, Profile.currentProfile.records[0].stars));
		// Back on the map the second level can be pressed. Unlike the first, it opens a pre-level
		// popup before play.
		Run("send Interface/result Continue", "wait 6");
		Assert.True(Commands.Find("World/zones/slide/zone0/level(Clone)#1").GetComponent<ifcLevel>().interactable);
		Run("touch World/zones/slide/zone0/level(Clone)#1", "send Interface Tap", "wait 2");
		Assert.True(Active("Interface/preLevel"));
		Run("send Interface/preLevel Continue", "wait 3");
		Assert.Equal(("ari02", true, false), (G.currentLevel.id, G.inGame, G.pause));
	}

	[Fact]
	public void Job04_LevelsLostOnTimeAndOnASkull()
	{
		// Opens the eighth level of zone 0. Left untouched for 58 s, it ends with reason Timeout.
		Play(0, 7);
		Assert.Contains("Interface/result/title: Try again", Run("wait 58", "show"));
		Assert.Equal((false, Game2.EndReason.Timeout), (G.inGame, G.endReason));
		// Returns to the map, moves to zone 1 and starts its fourth level, which has skulls.
		Run("send Interface/result Back", "wait 3", "send Interface RightFlechita", "wait 3",
			"send World/zones/slide/zone1/level(Clone)#3 Click", "wait 2", "send Interface/preLevel Continue", "wait 3");
		Drawing d = G.currentDrawing;
		Cubi skull = d.map.Cast<Cubi>().First(c => c.skull);
		// Finds the screen board that mirrors this drawing, so the skull can be tapped through the
		// cell command.
		int board = Array.FindIndex(G.reflex_quad, r => r.reflex && r.original == d);
		Assert.Contains("Interface/result/title: Try again", Run("cell " + board + " " + skull.x + " " + skull.y, "wait 8", "show"));
		// The level is lost to the skull and no stars are recorded for it.
		Assert.Equal(("tau04", Game2.EndReason.Skull, 0), (G.currentLevel.id, G.endReason, Profile.currentProfile.records[13].stars));
	}

	[Fact]
	public void Job05_EachVariantFromItsLevel()
	{
		Campaign();
		foreach (var v in new (int zone, int k, string id, Func<Drawing, bool> shows)[] {
			(0, 0, "ari01", d => Active("Interface/ingame/tutorial1")),
			(0, 7, "ari08", d => G.currentLevel.sequencer == global::Level.Sequencer.TimeAttack && G.time < 55 && G.time > 50),
			(1, 0, "tau01", d => d.colorNum == 2),
			(1, 2, "tau03", d => G.currentLevel.sequencer == global::Level.Sequencer.Survival && G.time > 0),
			(1, 3, "tau04", d => d.map.Cast<Cubi>().Any(c => c.skull)),
			(1, 8, "tau09", d => d.map.Cast<Cubi>().Any(c => c.hasNumber)),
			(2, 0, "gem01", d => d.laserProg > 0),
			(2, 2, "gem03", d => d.gameplay == Drawing.GamePlay.Ejercito),
			(2, 3, "gem04", d => d.bombTime.Length == 1 && d.map.Cast<Cubi>().Count(c => c.bomb) == 1),
			(2, 4, "gem05", d => d.gameplay == Drawing.GamePlay.Simon && d.simonSequence.Count > 0),
			(3, 0, "can01", d => G.currentRound.quake && d.onInterQuakeMax > 0),
			(3, 1, "can02", d => d.gameplay == Drawing.GamePlay.Mines && d.mines.Count > 0),
			(3, 2, "can03", d => d.gameplay == Drawing.GamePlay.Swaps),
			(4, 0, "leo01", d => d.gameplay == Drawing.GamePlay.Meteor) })
		{
			while (Interface.instance.currentZone < v.zone) Run("send Interface RightFlechita", "wait 2");
			// The while loop above only moves right, so the entries must stay sorted by zone.
			// ari01 opens with no pre-level popup.
			Run("send World/zones/slide/zone" + v.zone + "/level(Clone)#" + v.k + " Click", "wait 2");
			if (v.id != "ari01") Run("send Interface/preLevel Continue", "wait 3");
			Assert.Equal(v.id, G.currentLevel.id);
			// Each entry's check shows that the variant is active on the drawing the level started
			// with.
			Assert.True(v.shows(G.currentDrawing), v.id);
			// Pausing and quitting returns to the map at the same zone, ready for the next entry.
			Run("send Interface/ingame Pause", "wait 1", "send Interface/ingame Quit", "wait 3");
		}
	}

	[Fact]
	public void Job06_PauseResumeRestartQuitAndBackKey()
	{
		Play(0, 1);
		Run("send Interface/ingame Pause", "wait 1");
		Assert.True(G.pause && Active("Interface/ingame/pauseMenu"));
		Run("send Interface/ingame UnPause", "wait 1");
		Assert.False(G.pause);
		// Escape pauses a running level, and a second Escape resumes it.
		Run("key Escape", "wait 1");
		Assert.True(G.pause);
		Run("key Escape", "wait 1");
		Assert.False(G.pause);
		// Restart from the pause menu shows the pre-level popup again while inGame stays true.
		Run("send Interface/ingame Pause", "wait 1", "send Interface/ingame Restart", "wait 3");
		Assert.True(G.inGame && Active("Interface/preLevel"));
		Run("send Interface/preLevel Continue", "wait 3", "send Interface/ingame Pause", "wait 1", "send Interface/ingame Quit", "wait 3");
		Assert.False(G.inGame);
		Assert.Matches("World/zones/slide/title\\d: ARIES", Show());
		// the back key closes each screen in turn, then leaves the game
		Action<string, string> back = (_open, _screen) =>
		{
			Run(_open, "wait 2");
			Assert.True(Active(_screen), _screen);
			Run("key Escape", "wait 6");
			Assert.False(Active(_screen), _screen);
		};
		back("send World/zones/slide/zone0/level(Clone)#1 Click", "Interface/preLevel");
		// The map is already open, so "wait 0" only checks it before Escape leaves it.
		back("wait 0", "World/zones");
		back("send Interface GoOptions", "Interface/optionsPanel/options");
		back("send Interface/optionsPanel/options Credits", "Interface/credits");
		back("send World/menu Survival", "Interface/survival");
		// The last Escape, on the menu, prints Application.Quit and sets quitRequested.
		Assert.Contains("Application.Quit", Run("key Escape"));
		Assert.True(EngineHost.quitRequested);
	}

	[Fact]
	public void Job07_FreeHintsForAVideo()
	{
		Play(0, 2);
		// FreeHints pauses the game and shows the hints panel of the pause menu.
		Run("send Interface/ingame FreeHints", "wait 1");
		Assert.True(Active("Interface/ingame/pauseMenu/hints"));
		string reward = Run("send Interface/ingame/pauseMenu SeeVideo", "wait 1", "show");
		Assert.Contains("[ads] rewarded video shown", reward);
		Assert.Contains("Interface/premReward/text: Hints unlocked for this level!", reward);
		Run("send Interface/premReward Continue", "wait 2");
		// After the rewarded video, this level's record holds its hints.
		Assert.True(Profile.currentProfile.records[2].hints);
	}

	[Fact]
	public void Job08_EndlessUntilTimeRunsOut()
	{
		Menu();
		Run("send World/menu Survival", "wait 2", "send Interface/survival Play", "wait 3");
		// Four rounds are solved, then 50 s without taps let the timer run out.
		for (int i = 0; i < 4; i++) { Solve(); Run("wait 1"); }
		string end = Run("wait 50", "show");
		// Four rounds set a new best, which is also sent to the leaderboard.
		Assert.Contains("Interface/survival/panel/score: Rounds: 4", end);
		Assert.Contains("Interface/survival/panel/best: Best: 4", end);
		Assert.Contains("Interface/survival/panel/record: New record!", end);
		Assert.Contains("[games] score 4 on LEADERBOARD_ID", end);
		Run("send Interface/survival Play", "wait 3");
		for (int i = 0; i < 2; i++) { Solve(); Run("wait 1"); }
		// A second run of two rounds is below the best, so no record message is shown.
		string below = Run("wait 50", "show");
		Assert.Contains("Interface/survival/panel/score: Rounds: 2", below);
		Assert.DoesNotContain("New record!", below);
	}

	[Fact]
	public void Job09_BattleTutorialDuelRetryAndBack()
	{
		Menu();
		Run("send World/menu Battle", "wait 3");
		// The first battle starts on the tutorial gameplay.
		Assert.Equal(Drawing.GamePlay.MultiplayerTuto, G.currentRound.gameplay);
		Func<string> duel = () =>
		{
			int mark = log.GetStringBuilder().Length;
			// Solves the tutorial board, then for four rounds solves only board 1. The result
			// gives p1 four points and the win.
			Solve();
			Run("wait 6");
			for (int i = 0; i < 4; i++) { Solve(1); Run("wait 4"); }
			Run("wait 4", "show");
			return log.ToString().Substring(mark);
		};
		string result = duel();
		Assert.Contains("Interface/battleResult/p1_label: Winner!", result);
		Assert.Contains("Interface/battleResult/p1_points: 4", result);
		Assert.Contains("[ads] interstitial shown", result);
		// Retry starts the duel again, and Back returns to the battle menu. timesPlayed counts
		// both duels.
		Run("send Interface/battleResult Retry", "wait 3");
		Assert.True(G.inGame);
		Assert.Contains("Interface/battleResult/p1_points: 4", duel());
		Run("send Interface/battleResult Back", "wait 4");
		Assert.True(Active("World/menu/battle"));
		Assert.Equal(2, Profile.currentProfile.battle.timesPlayed);
	}

	[Fact]
	public void Job09_BattleLeftBeforeAnyResultReturnsToTheMenu()
	{
		Menu();
		Run("send World/menu Battle", "wait 3");
		// Fermer closes the battle before any result. No exception is logged and the menu comes
		// back.
		Run("send Interface/ingame Fermer", "wait 2");
		Assert.Empty(EngineHost.exceptions);
		Assert.False(G.inGame);
		Assert.True(Active("World/menu/battle"));
	}

	[Fact]
	public void Job10_OptionsLanguagesLinksKeptAfterRestart()
	{
		Menu();
		Run("send Interface GoOptions", "wait 2");
		// Presses each toggle once. Sound and Music start on, so both end off.
		foreach (string b in new[] { "Sound", "Music", "Tips", "ColorHelp", "LeftyToggle", "NoTimeToggle", "Gcenter" }) Run("send Interface/optionsPanel/options " + b);
		string[] labels = { "tips/label: Hints: off", "colorHelp/label: Color-blind mode: on", "lefty/label: Left-handed: on", "notime/label: No time limit: on", "gameCenter/label: Google Play Games: off" };
		// Besides returning the panel text, checks that the sound and music checkmarks are hidden.
		Func<string> options = () => { string o = Show(); Assert.False(Active("Interface/optionsPanel/options/scroll/sound/check") || Active("Interface/optionsPanel/options/scroll/music/check")); return o; };
		foreach (string l in labels) Assert.Contains("Interface/optionsPanel/options/scroll/" + l, options());
		// Language 1 and 2 change the shown texts, and Language 0 puts them back before the checks
		// that follow.
		Assert.Contains("scroll/tips/label: Pistas: desactivadas", Run("send Interface/optionsPanel/options Language 1", "wait 1", "show"));
		Assert.Contains("Interface/optionsButton/label: Opções", Run("send Interface/optionsPanel/options Language 2", "wait 1", "show"));
		Run("send Interface/optionsPanel/options Language 0", "wait 1");
		Assert.Contains("Interface/credits/text: Credits", Run("send Interface/optionsPanel/options Credits", "wait 1", "show"));
		Assert.Contains("OpenURL: http://", Run("send Interface/credits Web", "send Interface/credits Back", "wait 1"));
		string links = Run("send Interface GoOptions", "wait 2", "send Interface/optionsPanel/options OpenFacebook", "send Interface/optionsPanel/options OpenTwitter", "send Interface/optionsPanel/options MoreGames",
			"send Interface/optionsPanel/options OpenLeaderboards", "send Interface/optionsPanel/options OpenAchievements", "send Interface/optionsPanel/options Restore", "wait 1");
		// Three of the buttons open a link with one of these schemes. The leaderboard and
		// achievements buttons print their UI lines instead.
		Assert.Equal(3, Regex.Matches(links, "OpenURL: (fb|twitter|https)://").Count);
		Assert.Contains("[games] leaderboard UI", links);
		Assert.Contains("[games] achievements UI", links);
		// After a restart on the same data, sound and music stay off and every label keeps its
		// value.
		Restart();
		Assert.DoesNotContain("[audio]", Run("wait 2", "send Interface GoOptions", "wait 2")); // sound and music are off: nothing is heard
		foreach (string l in labels) Assert.Contains("Interface/optionsPanel/options/scroll/" + l, options());
	}

	[Fact]
	public void Job11_PremiumPurchaseRefusedAndItsVideoClosesIt()
	{
		Menu();
		// From the menu, the premium popup closes once its video has been shown.
		Assert.Contains("[ads] rewarded video shown", Run("send Interface Purchase", "wait 1", "send Interface/premium SeeVideo", "wait 1"));
		Assert.False(Active("Interface/premium"));
		Campaign();
		Run("send Interface RightFlechita", "wait 3");
		// On locked Taurus, purchasing fails. The video still closes the popup, premium stays off,
		// and the stars are still needed.
		Assert.Contains("Interface/premium/price: Unlock for <color=#ED2024>$1.99</color>", Run("send Interface Purchase", "wait 1", "show"));
		Assert.Contains("Purchase failed", Run("send Interface/premium Purchase", "wait 1"));
		Run("send Interface/premium SeeVideo", "wait 1");
		Assert.False(Active("Interface/premium"));
		Assert.Empty(EngineHost.exceptions);
		Assert.False(Purchases.premium.content);
		Assert.Matches("starsLeft\\d/box/count: 2 more gold stars needed", Show());
	}

	[Fact]
	public void Job12_PromoCodeRefused()
	{
		Menu();
		const string codes = "Interface/optionsPanel/options/scroll/codes";
		Assert.Contains(codes + "/panel/message: Enter your code", Run("send Interface GoOptions", "wait 2", "send Interface/optionsPanel/options Codes", "wait 0.5", "show"));
		// set_text fills the field and RefreshMessage updates the message for that text. This
		// first code leaves the prompt as it is.
		Run("send " + codes + "/panel/field set_text ABC", "send " + codes + " RefreshMessage ABC");
		Assert.Contains(codes + "/panel/message: Enter your code", Show());
		Run("send " + codes + "/panel/field set_text PROMO2024", "send " + codes + " RefreshMessage PROMO2024");
		Assert.Contains(codes + "/panel/message: Ready to redeem", Show());
		// Continue on the code shown as ready is refused, and premium stays off.
		string refused = Run("send " + codes + " Continue", "wait 1", "show");
		Assert.Contains(codes + "/panel/message: This code is no longer available", refused);
		Assert.False(Purchases.premium.content);
	}

	[Fact]
	public void Job13_RateNovaAndShare()
	{
		Menu();
		string rate = Run("send Interface GoOptions", "wait 2", "send Interface/optionsPanel/options OpenRatePage", "wait 1", "show");
		Assert.Contains("Interface/rate/title: Rate us", rate);
		// Rate opens a market link. The next lines win the first level so the result panel can
		// offer a share.
		Assert.Contains("OpenURL: market://details?id=", Run("send Interface/rate Rate", "wait 1"));
		WinFirstLevel();
		Assert.Matches("Interface/result/nova/message: You beat \\d+% of players! Share it\\?", Run("wait 10", "show"));
		// Tapping the share message prints a share line that ends with the store link.
		Assert.Matches("\\[share\\] .+\\| https://play.google.com/store/apps/details\\?id=", Run("send Interface/result/nova Tap", "wait 1"));
	}

	[Fact]
	public void Job14_CloudSaveRegistersUploadsAndMerges()
	{
		// Clears an id, registration or processing flag left by an earlier test, so this start
		// registers anew.
		if (Octahedron.id != null) { Octahedron.id.Erase(); Octahedron.gc_id.Erase(); Octahedron.registeredDevice.Erase(); if (Octahedron.processing) Octahedron.SetProcessing(false, false); }
		Menu();
		// The start wrote the database file. It maps the ranking id to this id, registers the
		// device, and holds save count 1 and level -1.
		string db = File.ReadAllText(Path.Combine(dir, "firebase-db.json"));
		string id = Octahedron.id.content;
		Assert.Contains("\"references\":{\"" + Ranking.id + "\":\"" + id + "\"}", db);
		Assert.Contains("\"devices\":{\"" + Identifier.unique + "\"", db);
		Assert.Matches("\"saveCountServer\":1\\b", db);
		Assert.Contains("\"level\":-1", db);
		// Raises the server's save count to 7 and its level to 2. After a restart the merge takes
		// the server's data, and the local count becomes 8.
		File.WriteAllText(Path.Combine(dir, "firebase-db.json"), db.Replace("\"saveCountServer\":1", "\"saveCountServer\":7").Replace("\"level\":-1", "\"level\":2"));
		Restart();
		Assert.Contains("SAVECENTRAL MERGE", Menu());
		Assert.Equal((2, 8L), (Profile.currentProfile.level.content, SaveCentral.saveCount.content));
	}

	[Fact]
	public void Job15_RemoteConfigUnlocksTaurus()
	{
		string file = Path.Combine(dir, "remote-config.json");
		// Remote config sets symmetria_stars1 to "0", after which Taurus needs no stars and counts
		// as unlocked.
		File.WriteAllText(file, "{\"symmetria_stars1\":\"0\"}");
		try
		{
			Assert.Contains("Remote data loaded and ready.", Campaign());
			string taurus = Run("send Interface RightFlechita", "wait 3", "show");
			Assert.Matches("World/zones/slide/title\\d: TAURUS", taurus);
			Assert.DoesNotContain("gold stars needed", taurus);
			Assert.True(Zone.ZoneUnlocked(1));
		}
		finally
		{
			// Putting the defaults back and reinitialising the remote config keeps later tests on
			// Taurus's usual requirement.
			File.WriteAllText(file, "{}"); // the defaults again for the tests after this one
			Statics();
			pump.Run(() => { ServerConfigs.Initialize(); ServerConfigs.TryConnect(); });
		}
	}

	[Fact]
	public void Job16_ProgressKeptAcrossRestart()
	{
		WinFirstLevel();
		Run("wait 10");
		// Keeps the best time of the first level, then turns music off before restarting.
		float best = Profile.currentProfile.records[0].time;
		Run("send Interface/result Back", "wait 3", "send Interface GoOptions", "wait 2", "send Interface/optionsPanel/options Music");
		Restart();
		Campaign();
		// After the restart the level, stars, best time and music setting are the same, and the
		// second level can still be pressed.
		Assert.Equal((0, 3, best, false), (Profile.currentProfile.level.content, Profile.currentProfile.records[0].stars, Profile.currentProfile.records[0].time, Options.music.content));
		Assert.True(Commands.Find("World/zones/slide/zone0/level(Clone)#1").GetComponent<ifcLevel>().interactable);
	}

	[Fact]
	public void Job17_NotificationsAnalyticsAndAudioPrinted()
	{
		// on a phone set to Arabic (Saudi Arabia), whose calendar is not the Gregorian one
		CultureInfo culture = CultureInfo.CurrentCulture;
		// Only the menu start runs under this culture. The finally block restores the previous one
		// even if the start throws.
		CultureInfo.CurrentCulture = new CultureInfo("ar-SA");
		string start;
		try { start = Menu(); } finally { CultureInfo.CurrentCulture = culture; }
		Assert.Empty(EngineHost.exceptions);
		// The start schedules notification #101 and logs an analytics event.
		Assert.Matches("\\[notification\\] scheduled #101 in \\d+ s: ", start);
		Assert.Contains("[analytics] design event Primer:Testigo", start);
		Assert.Contains("[audio] play music", start);
		string game = Play(0, 1);
		Assert.Contains("[analytics] design event Primer:Prelevel:Continue", game);
		Assert.Contains("[audio] play popup_enter", game);
		Solve();
		Assert.Contains("[audio] play round_done", Run("wait 1"));
	}

	[Fact]
	public void Job18_LarryWinsALevelWhoseBoardsChangeSize()
	{
		Campaign();
		// Larry StartGame lets Larry play the first level alone. The loop waits at most 100 s for
		// the level to end.
		Run("touch World/zones/slide/zone0/level(Clone)#0", "send Interface Tap", "wait 3", "send Larry StartGame");
		for (int i = 0; i < 100 && G.inGame; i++) Run("wait 1");
		Assert.Equal(("ari01", false, true, 3), (G.currentLevel.id, G.inGame, G.win, G.roundsDone));
		Assert.Empty(EngineHost.exceptions);
	}

	[Fact]
	public void Job19_RoundWithFewerBoardsWonWithOnlyTheNeededTaps()
	{
		Play(0, 6); // ari07: its third round has fewer boards than its second
		// Up to ten passes, one per round. The zero error count shows Solve tapped only cells that
		// needed it when the number of boards dropped.
		for (int i = 0; i < 10 && G.inGame; i++) { Solve(); Run("wait 1"); }
		Assert.Equal((false, true, 0), (G.inGame, G.win, G.errors));
	}

	[Fact]
	public void Job20_WinsReachANewDeviceThroughTheCloud()
	{
		WinFirstLevel();
		// Wins the second level too, then returns to the map.
		Run("wait 10", "send Interface/result Continue", "wait 6", "send World/zones/slide/zone0/level(Clone)#1 Click", "wait 2", "send Interface/preLevel Continue", "wait 3");
		for (int i = 0; i < 3; i++) { Solve(); Run("wait 2"); }
		Run("wait 10", "send Interface/result Back true", "wait 900"); // the next unforced upload
		string db = File.ReadAllText(Path.Combine(dir, "firebase-db.json"));
		Assert.Matches("\"ari01\":\\{\"rounds\":3,.*\"ari02\":\\{\"rounds\":3,", db);
		// Deletes every file in the data folder except the database contents, which are written
		// back, so the restart acts as a new device.
		foreach (string f in Directory.GetFiles(dir)) File.Delete(f);
		File.WriteAllText(Path.Combine(dir, "firebase-db.json"), db);
		Restart();
		Run("wait 10", "send World/menu Campaign", "wait 6");
		// The third level can be pressed, so both wins came back from the cloud data.
		Assert.True(Commands.Find("World/zones/slide/zone0/level(Clone)#2").GetComponent<ifcLevel>().interactable);
	}
}
