/*
 * Runs the game session as a singleton, set in Awake, which also calls the Initialize methods of
 * the other systems. SetupLevel, SetupSurvival and SetupMultiplayer build a Level and call
 * SetupRound. SetupRound picks the Round, sets density and timer, notifies onSetupRound and has
 * MakeDrawing bind a new Drawing to the model_quad and reflex_quad boards. Update advances the
 * exit animations, entry delay, duel sequence and timers, and feeds touches to ProcessTouch.
 * CheckFinished and CheckMPFinished call Finished, which either schedules the next round through
 * DelayedRound or DuelRoundSequence or ends the level through DoFinishTask.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SymmetriaNS;

public class Game2 : MonoBehaviour {
	public DrawingInstance model_quad;
	public DrawingInstance[] reflex_quad;
	/// <summary>
	/// SetupRound invokes this with no null check, so a handler must be attached before any round
	/// is set up. It runs before MakeDrawing, while currentDrawing still holds the previous
	/// drawing.
	/// </summary>
	public static Action<Round> onSetupRound;

	public int custom_width = 8;
	public int custom_height = 6;
	public int custom_colors = 1;

	public int custom_rounds = 1;
	public float custom_roundTime = 15;
	public float custom_timeAttackTime = 60;
	public float custom_density = 0.25f;

	/// <summary>
	/// A negative value means no duel sequence is running. DuelRoundSequence sets it to 3 seconds
	/// on its first call, and Update keeps calling it while the value stays above zero.
	/// </summary>
	public float duelSequenceTime = -1;

	public static Game2 instance;

	public const int duelRounds = 7;

	/// <summary>
	/// Remaining round time. Update counts it down only while inGame and timerunning are set and
	/// the no-time option is off; maxTime is the value it restarts from.
	/// </summary>
	public float time;
	public float maxTime;

	public int roundsDone;
	public int errors;
	public float timeDebug;
	public float timeRoundDebug;
	public bool delayedRound;

	List<float> times;

	public enum Mode {
		Normal,
		TimeAttack,
		Survival
	}

	public Mode mode;
	public int custom_type;
	public float custom_rotation;

	public float enterTime;
	public const float maxEnterTime = .65f;
	public float exitTime;
	public const float maxExitTime = .65f;

	public enum EndReason {
		Ended,
		Timeout,
		Skull
	}

	public EndReason endReason;
	public bool inGame;
	public bool win;

	public int points;

	public System.Random rd;

	public Level currentLevel;

	public static Level serverSurvival;

	public float lastRoundTime;
	public static bool timerunning = true ;
	public bool starBar { get { return currentLevel.sequencer != Level.Sequencer.SurvivalMode && currentLevel.index >= 0; } }

	Drawing.GamePlay custom_gameplay;
	public Round currentRound;
	public static bool blockInteractionAuto;
	public static bool blockInteractionForce;
	/// <summary>
	/// Reads true if either flag is set, but the setter writes only the automatic flag, so
	/// blockInteractionForce stays set until it is cleared directly.
	/// </summary>
	public static bool blockInteraction {
		get { return blockInteractionAuto || blockInteractionForce; }
		set { blockInteractionAuto = value; }
	}

	void Awake() {
		instance = this;
		ServerConfigs.Initialize();
		if (!SaveCentral.initialized) {
			LevelSystem.Initialize();
			SaveCentral.Initialize();
		}
		AverageSystem.Initialize();
		Options.Initialize();
		Purchases.Initialize();
		Profile.Initialize();
		Analytics.Initialize();
		if (Options.gCenter.content) {
			Ranking.Authenticate();
		}
	}

	void Start() {
		Publi.Initialize();
		MelvovexAudio.WEvent("start_program", 0, 1, 1);
	}

	public int previousRounds;

	public int p1_points, p2_points;

	bool lastWonP1;

	public bool frames;

	public void Clean() {
		model_quad.Clean();
		foreach (DrawingInstance d in reflex_quad) {
			d.Clean();
		}
	}

	/// <summary>
	/// Points and Rounds both report roundsDone, TotalTime reports levelTime, and any other star
	/// value gives 0.
	/// </summary>
	public float GetVal() {
		float wVal = 0;
		switch (currentLevel.starValue) {
			case Level.StarValue.Points:
			case Level.StarValue.Rounds:
				wVal = roundsDone;
				break;
			case Level.StarValue.TotalTime:
				wVal = levelTime;
				break;
		}
		return wVal;
	}

	public int CalcPoints() {
		return currentLevel.Stars(levelTime, roundsDone);
	}

	/// <summary>
	/// Resets every per-level counter before SetupRound runs. time is refilled from the previous
	/// maxTime, which SetupRound replaces only if the level's time config says to write it.
	/// </summary>
	public void SetupLevel(Level _level) {
		rd = new System.Random();
		lastRoundTime = 0;
		timeDebug = 0;
		timeRoundDebug = 0;
		endReason = EndReason.Ended;
		aborted = false;
		levelTime = 0;
		errors = 0;
		currentLevel = _level;
		mode = Mode.Normal;
		roundsDone = 0;
		time = maxTime;
		timerunning = true;
		times = new List<float>();
		currentRound = currentLevel.rounds[0];
		inGame = true;
		// roundsDone was just zeroed, so only the index matters here. Levels above 0 start with a
		// 0.65 s entry delay during which Update does nothing else; -1, -2 and 0 get no delay.
		if (currentLevel.index > 0 && roundsDone == 0) {
			enterTime = maxEnterTime;
		} else {
			enterTime = -1;
		}
		// When FilterStartGame returns true, no round is set up here, so currentRound stays
		// rounds[0] and this call builds no drawing.
		if (!Interface.instance.FilterStartGame()) {
			SetupRound();
		}
		MelvovexAudio.WEvent("enter_game", 0, 1, 1);
	}

	public void SetupMultiplayerTutorial() {
		p1_points = 0;
		p2_points = 0;
		// Battle levels use index -2 and id "battle"; DoFinishTask recognises them by that id and
		// calls ProcessBattle.
		Level l = new Level(-2, "battle", new Round(Drawing.GamePlay.MultiplayerTuto, 6, 8, 0.25f, new Sym(Sym.Position.DownRight, Sym.Display.Quad, true)));
		l.standardSequencerRounds = 1;
		SetupLevel(l);
		Profile.currentProfile.battle.tries++;
		Analytics.StartGame(Profile.currentProfile.battle);
	}

	public void SetupSurvival() {
		// Survival uses index -1, which DoFinishTask routes to CloseSurvival; its id depends on
		// the no-time option.
		Level l = new Level(-1, Options.notime.content ? "z_survival" : "survival", new Round(Drawing.GamePlay.Standard, 4, 6, 0.25f, new Sym(Sym.Position.Up, Sym.Display.Simple, true)));
		l.standardSequencerRounds = 1;
		l.sequencer = Level.Sequencer.SurvivalMode;
		SetupLevel(l);
		Profile.currentProfile.endless.tries++;
		Analytics.StartGame(Profile.currentProfile.endless);
	}

	public void SetupMultiplayer() {
		p1_points = 0;
		p2_points = 0;
		Level l = new Level(-2, "battle", new Round(Drawing.GamePlay.Multiplayer, 8, 12, 0.25f, new Sym(Sym.Position.Center, Sym.Display.Line, true)));
		l.standardSequencerRounds = duelRounds;
		l.multiplayer = true;
		SetupLevel(l);
		ifcIngame.instance.StartMultiTutorial(false);
	}

	/// <summary>
	/// Multiplayer levels reuse the stored Round object itself, the standard sequencer takes
	/// rounds[roundsDone] through GetRound, and other sequencers always start from rounds[0]. An
	/// index past the end of the list wraps to 0: with 3 rounds and roundsDone 3, the first round
	/// is played again.
	/// </summary>
	public Round SetupRound() {
		DrawingInstance.shakeOffset = Vector3.zero;
		Round nRound;
		if (currentLevel.multiplayer) {
			nRound = currentLevel.rounds[roundsDone >= currentLevel.rounds.Count ? 0 : roundsDone];
		} else if (currentLevel.sequencer == Level.Sequencer.Standard) {
			nRound = currentLevel.rounds[roundsDone >= currentLevel.rounds.Count ? 0 : roundsDone].GetRound();
		} else {
			nRound = currentLevel.rounds[0].GetRound();
		}
		// Each duel round gets one modifier at roughly equal odds: a quake, bombs (SetBombs with 2
		// and 3, or 1 and 5, each with 5), or none. patata is turned off in every branch.
		if (nRound.gameplay == Drawing.GamePlay.Multiplayer) {
			float rval = UnityEngine.Random.value;
			if (rval < 0.33f) {
				nRound.bombNum = 0;
				nRound.quake = true;
				nRound.patata = false;
			} else if (rval < 0.66f) {
				bool a = UnityEngine.Random.value < 0.5f;
				nRound.SetBombs(a ? 2 : 1, a ? 3 : 5, 5);
				nRound.quake = false;
				nRound.patata = false;
			} else {
				nRound.bombNum = 0;
				nRound.quake = false;
				nRound.patata = false;
			}
		}
		timeRoundDebug = 0;

		blockInteraction = false;
		currentRound = nRound;
		custom_width = nRound.width;
		custom_height = nRound.height;
		// Survival ignores the level's density and takes the density stored on the round.
		custom_density = currentLevel.GetDensity(roundsDone, null);
		if (currentLevel.sequencer == Level.Sequencer.SurvivalMode) {
			custom_density = nRound.density;
		}
		// Survival and level 0 get the entry delay again on their third round, when roundsDone is
		// 2.
		if (currentLevel.index == -1 || currentLevel.index == 0) {
			if (roundsDone == 2) {
				enterTime = maxEnterTime;
			}
		}

		// maxTime and time are replaced only when write is set; otherwise the previous round's
		// remaining time carries over.
		Level.TimeConfig sTime = currentLevel.GetTime(roundsDone, nRound);
		if (sTime.write) {
			maxTime = sTime.newTime;
			time = maxTime;
		}
		custom_gameplay = nRound.gameplay;
		if (nRound.gameplay == Drawing.GamePlay.Simon) {
			Interface.instance.transform.Find("ingame/banner").gameObject.SetActive(true);
		}
		onSetupRound(nRound);
		MakeDrawing(nRound);
		ifcIngame.instance.ChangeRound();
		return nRound;
	}

	/// <summary>
	/// Runs a duel's between-round animation over 3 seconds. Finished calls it first, while
	/// duelSequenceTime is negative; that call sets reveal on both boards and marks the trailing
	/// player as loser. After that, Update calls it each frame. The area ratio rises from 0 to 1 in
	/// the first second and holds at 1. In the last 0.75 s it falls back to 0 with inverse set. At
	/// 2.5 s left the ratio is 0.5; at 0.375 s left it is 0.5 inverted.
	/// </summary>
	void DuelRoundSequence() {
		float maxTime = 3;
		bool inverse = false;
		if (duelSequenceTime < 0) {
			duelSequenceTime = maxTime;
			reflex_quad[0].reveal = true;
			reflex_quad[1].reveal = true;
			reflex_quad[0].loser = p1_points < p2_points;
			reflex_quad[1].loser = p1_points > p2_points;
		}
		float temp = duelSequenceTime;
		duelSequenceTime -= Time.deltaTime;
		float smaxTime = 1;
		float ratio = 0;
		if (duelSequenceTime > maxTime - smaxTime) {
			ratio = (maxTime - duelSequenceTime) / smaxTime;
			inverse = false;
		} else {
			ratio = 1;
		}
		float afterTime = 0.75f;
		if (duelSequenceTime < afterTime) {
			ratio = duelSequenceTime / afterTime;
			inverse = true;
		}
		// Fires only on the frame that crosses 1 second remaining, preparing every cubi on both
		// reflex boards and the model board.
		if (duelSequenceTime < 1 && temp > 1) {
			foreach (CubiInstance c in reflex_quad[0].instances) {
				c.Prepare(0);
			}
			foreach (CubiInstance c in reflex_quad[1].instances) {
				c.Prepare(0);
			}
			foreach (CubiInstance c in model_quad.instances) {
				c.Prepare(0);
			}
		}
		// After the sequence, the duel ends if a player can no longer catch up or all 7 rounds are
		// played. With p1 at 4 and p2 at 1, 2 rounds remain and 1 + 2 < 4, so DoFinishTask ends
		// it. With 3 and 1, 3 rounds remain and 1 + 3 is not below 3, so another round is set up.
		if (duelSequenceTime < 0) {
			bool nextRound = false;
			int roundsToPlay = duelRounds - (p1_points + p2_points);
			if (p1_points + roundsToPlay < p2_points) {
				nextRound = true;
			}
			if (p2_points + roundsToPlay < p1_points) {
				nextRound = true;
			}
			if (roundsToPlay == 0) {
				nextRound = true;
			}
			if (!nextRound) {
				SetupRound();
				timerunning = true;
			} else {
				DoFinishTask(true);
			}
		}

		Interface.instance.SetArea(ratio, lastWonP1, inverse);
	}

	/// <summary>
	/// Reached through Invoke by name 0.5 s after a won round, so the string in Invoke must match
	/// this method's name. It unblocks input and restarts the timer before building the round.
	/// </summary>
	void DelayedRound() {
		MelvovexAudio.WEvent("round_done", 0, 1, 1);
		blockInteraction = false;
		timerunning = true;
		delayedRound = false;
		SetupRound();
	}

	/// <summary>
	/// Records the remaining time and blocks input first. A win raises roundsDone and then ends the
	/// level, runs the duel sequence or schedules DelayedRound. A loss always ends the level.
	/// DoFinishTask runs only if one of these branches cleared inGame.
	/// </summary>
	public void Finished(bool _win, bool _death = false) {
		lastRoundTime = time;
		blockInteraction = true;
		win = _win;
		if (_win) {
			roundsDone++;
			times.Add(currentDrawing.tTime);
			if (currentLevel.sequencer == Level.Sequencer.Standard) {
				// A GetMaxRounds value of int.MaxValue means no round limit. Multiplayer rounds
				// never end here; they go to the duel sequence, which decides the end itself.
				if (currentLevel.GetMaxRounds() != int.MaxValue && roundsDone >= currentLevel.GetMaxRounds() && currentRound.gameplay != Drawing.GamePlay.Multiplayer) {
					inGame = false;
					timerunning = false;
					// Setting revealed to width * height shows the whole drawing, e.g. 48 cells on
					// an 8 by 6 board.
					instance.currentDrawing.revealed = instance.currentDrawing.width * instance.currentDrawing.height;
				} else {
					timerunning = false;
					if (currentRound.gameplay == Drawing.GamePlay.Multiplayer) {
						DuelRoundSequence();
					} else {
						blockInteraction = true;
						Invoke("DelayedRound", 0.5f);
						delayedRound = true;
						instance.currentDrawing.revealed = instance.currentDrawing.width * instance.currentDrawing.height;
						model_quad.RefreshCubiInstances(false);
						ifcIngame.instance.FullWave(ifcIngame.instance.col[7]);
					}
				}
			} else {
				// For other sequencers the round limit is ignored in survival. Every win here adds
				// a point and stops the timer until DelayedRound restarts it.
				if (currentLevel.GetMaxRounds() != int.MaxValue && roundsDone >= currentLevel.GetMaxRounds() && currentLevel.sequencer != Level.Sequencer.SurvivalMode) {
					inGame = false;
					instance.currentDrawing.revealed = instance.currentDrawing.width * instance.currentDrawing.height;
				} else {
					delayedRound = true;
					instance.currentDrawing.revealed = instance.currentDrawing.width * instance.currentDrawing.height;
					Invoke("DelayedRound", 0.5f);
					model_quad.RefreshCubiInstances(false);
					ifcIngame.instance.FullWave(ifcIngame.instance.col[7]);
				}
				blockInteraction = true;
				timerunning = false;
				points++;
			}
		} else {
			inGame = false;
			instance.currentDrawing.revealed = instance.currentDrawing.width * instance.currentDrawing.height;
		}
		if (!inGame) {
			DoFinishTask(_win, _death);
		}
	}
	

	/// <summary>
	/// Sets the premium prompts only for non-premium players whose level ended normally. It then
	/// stores the result by kind of level, updates the mode records, and plays the win or lose exit
	/// animation for indexed levels and survival; battle gets no exit animation here.
	/// </summary>
	void DoFinishTask(bool _win = true, bool _death = false) {
		inGame = false;
		Record.RecordSyncResult rsr = Record.RecordSyncResult.Same;
		bool pshow = !Purchases.premium.content && endReason == EndReason.Ended;
		bool vshow = currentLevel.hasPremium;
		bool ishow = currentLevel.hasInterstitial;
		ifcPremium.videoToll = pshow && vshow;
		ifcPremium.interstitial = pshow && ishow;
		if (currentLevel.index >= 0) {
			// The stored record values are read before RefreshRecord is called with this result,
			// so they hold what was saved before it.
			previousTime = Profile.currentProfile.records[currentLevel.index].time;
			previousRounds = Profile.currentProfile.records[currentLevel.index].rounds;
			previousErrors = Profile.currentProfile.records[currentLevel.index].errors;
			rsr = Profile.currentProfile.RefreshRecord(currentLevel.index, endReason == EndReason.Ended, roundsDone, levelTime, errors);
		} else if (currentLevel.index == -1) {
			rsr = CloseSurvival();
		} else if (currentLevel.id == "battle") {
			Profile.currentProfile.ProcessBattle();
		}
		DoGameOver();

		if (currentLevel.index >= 0 || currentLevel.index == -1) {
			if (!_death) {
				// A death always shows the losing animation. Otherwise, winning means earning at
				// least one star from CalcPoints or the level being a tutorial.
				if (CalcPoints() > 0 || currentLevel.isTutorial) {//win
					ExitWinAnim.Show(rsr == Record.RecordSyncResult.BestNew);
					MelvovexAudio.WEvent("game_end_win", 0, 1, 1);
				} else {//lose
					ExitLoseAnim.Show();
					MelvovexAudio.WEvent("game_end_lose", 0, 1, 1);
				}
			} else {
				ExitLoseAnim.Show();
				MelvovexAudio.WEvent("game_end_lose", 0, 1, 1);
			}
		}
		DrawingInstance.shakeOffset = Vector3.zero;
		MelvovexAudio.WEvent("quake_end", 0, 1, 1);
		Ranking.Refresh();
	}

	/// <summary>
	/// Reports the score to the ranking only for an aborted run with timing enabled. DoFinishTask
	/// calls this without aborting, so a finished run is recorded only through ProcessSurvival.
	/// </summary>
	public Record.RecordSyncResult CloseSurvival(bool _aborted = false) {
		Record.RecordSyncResult rsr = Profile.currentProfile.ProcessSurvival(roundsDone, levelTime, errors);
		if (_aborted && !Options.notime.content) {
			Ranking.ReportScore(roundsDone);
			Ranking.Refresh();
		}
		return rsr;
	}

	/// <summary>
	/// Compares the solution map cell by cell with each player's input. A full match of input 1
	/// scores for player 1 and a full match of input 0 scores for player 2; if both match in the
	/// same frame, player 1 gets the point.
	/// </summary>
	public void CheckMPFinished() {
		bool malla = true;
		bool malla2 = true;
		for (int x = 0; x < currentDrawing.width; x++) {
			for (int y = 0; y < currentDrawing.height; y++) {
				malla &= currentDrawing.map[x, y].rstate == currentDrawing.input[0][x, y].rstate;
				malla2 &= currentDrawing.map[x, y].rstate == currentDrawing.input[1][x, y].rstate;
			}
		}
		if (malla || malla2) {
			if (malla2) {
				p1_points++;
				lastWonP1 = true;
			} else {
				p2_points++;
				lastWonP1 = false;
			}
			Finished(true);
		}
	}

	/// <summary>
	/// Sets each side's tutorial message from whether its input still differs. Once both inputs
	/// match, it clears the boards and starts the real duel with SetupMultiplayer.
	/// </summary>
	public void CheckMPTuto() {
		bool malla = true;
		bool malla2 = true;
		for (int x = 0; x < currentDrawing.width; x++) {
			for (int y = 0; y < currentDrawing.height; y++) {
				malla &= currentDrawing.map[x, y].rstate == currentDrawing.input[0][x, y].rstate;
				malla2 &= currentDrawing.map[x, y].rstate == currentDrawing.input[1][x, y].rstate;
			}
		}
		ifcIngame.instance.SetTutoMessage(true, !malla2);
		ifcIngame.instance.SetTutoMessage(false, !malla);
		if (malla && malla2) {
			Clean();
			Game2.instance.SetupMultiplayer();
		}
	}

	/// <summary>
	/// Every active reflex board must report done before Finished(true) is called. The board count
	/// comes from BoardsInDisplay, called with the display value one below the pattern's symmetry
	/// value.
	/// </summary>
	public bool CheckFinished() {
		bool malla = true;
		for (int i = 0; i < Sym.BoardsInDisplay((Sym.Display)((int)currentRound.pattern.symmetry - 1)); i++) {
			malla &= reflex_quad[i].original.CheckFinished();
		}
		if (malla) {
			Finished(true);
		}
		return malla;
	}
	public float record_normal;
	public int record_timeattack;
	public int record_survival;

	/// <summary>
	/// A record_normal of 0 counts as unset; otherwise the shortest elapsed time, maxTime - time,
	/// is kept. The other modes keep the highest points.
	/// </summary>
	void DoGameOver() {
		switch (mode) {
			case Mode.Normal:
				if (record_normal == 0 || record_normal > maxTime - time) {
					record_normal = maxTime - time;
				}
				break;
			case Mode.TimeAttack:
				if (record_timeattack < points) {
					record_timeattack = points;
				}
				break;
			case Mode.Survival:
				if (record_survival < points) {
					record_survival = points;
				}
				break;
		}
	}

	/// <summary>
	/// Copies length items starting at index; the source must hold index + length items or the
	/// indexing throws.
	/// </summary>
	public static T[] SubArray<T>(T[] data, int index, int length) {
		T[] result = new T[length];
		for (int i = 0; i < length; i++) {
			result[i] = data[i + index];
		}
		return result;
	}

	public GameObject InstantiateCubi(Cubi _cubi) {
		return model_quad.InstantiateCubi(_cubi).gameObject;
	}

	public int GetScore() {
		float val = 0;
		switch (currentLevel.starValue) {
			case Level.StarValue.Rounds:
				val = roundsDone;
				break;
			case Level.StarValue.TotalTime:
				val = levelTime;
				break;
			case Level.StarValue.Points:
				val = currentDrawing.sPoints;
				break;
		}
		return GetScore(currentLevel, val);
	}

	/// <summary>
	/// Maps a value onto a scale where star value 2 gives 300. The lower anchor lies as far below
	/// star 0 as star 1 lies above it. When star 0 is int.MaxValue or more, it is first
	/// extrapolated as star1 - (star2 - star1). With stars 10, 20 and 30 the anchor is 0, so 25
	/// scores 250 and 40 scores 400, because only negatives are clamped.
	/// </summary>
	public int GetScore(Level _level, float _value) {
		float minRevealVal = _level.GetStarVal(0);
		if (minRevealVal >= int.MaxValue) {
			minRevealVal = _level.GetStarVal(1) - (_level.GetStarVal(2) - _level.GetStarVal(1));
		}
		float realMinRevealVal = minRevealVal - (_level.GetStarVal(1) - minRevealVal);
		float maxRevealVal = _level.GetStarVal(2);
		float cpoints = Mathf.Clamp(((_value - realMinRevealVal) / (maxRevealVal - realMinRevealVal)) * 300, 0, float.MaxValue);
		return Mathf.RoundToInt(cpoints);
	}

	/// <summary>
	/// Builds the round's Drawing with custom_density and turns on its features, then spreads the
	/// pattern's symmetries over the boards. Each symmetry whose position differs from pposition
	/// goes to the next reflex board; the rest go to model_quad. In Mines every symmetry goes to a
	/// reflex board, which takes input only where position equals pposition or allMines is set.
	/// Input-taking boards get their own slot from NewInput, and unused boards are cleaned.
	/// </summary>
	void MakeDrawing(Round _r) {
		inGame = true;
		int width = _r.width;
		int height = _r.height;
		Drawing _d = new Drawing(width, height, _r.colors, custom_density);
        currentDrawing = _d;

		if (currentRound.gameplay == Drawing.GamePlay.Ejercito) {
			_d.SetEjercito();
		}

		_d.SetSkulls(currentRound.skulls);
		_d.SetLaser(currentRound.laser, currentRound.laserSpeed);

		if (custom_gameplay == Drawing.GamePlay.Mines) {
			_d.SetMines();
		}
		if (custom_gameplay == Drawing.GamePlay.Multiplayer) {
			_d.SetMultiplayer();
		}
		if (custom_gameplay == Drawing.GamePlay.MultiplayerTuto) {
			_d.SetMultiplayerTuto();
		}
		_d.SetBomb(currentRound.bombNum);
		if (currentRound.numbers) {
			_d.SetupNums();
		}
		if (currentRound.patata) {
			_d.SetupPatata();
		}
		if (currentRound.quake) {
			_d.SetupQuake();
		}

		Sym[] sym = _r.pattern.GetAll();
		int sid = 0;
		for (int i = 0; i < sym.Length; i++) {
			if (sym[i].position != sym[i].pposition || currentRound.gameplay == Drawing.GamePlay.Mines) {
				reflex_quad[sid].reflex = true;
				reflex_quad[sid].mainDraw = false;
				// In the multiplayer tutorial, the board in the Up position is shown without
				// taking input.
				if (currentRound.gameplay == Drawing.GamePlay.MultiplayerTuto && sym[i].position == Sym.Position.Up) {
					reflex_quad[sid].reflex = false;
				}
				if (currentRound.gameplay == Drawing.GamePlay.Mines) {
					reflex_quad[sid].reflex = sym[i].position == sym[i].pposition || _r.allMines;
				}
				if (reflex_quad[sid].reflex) {
					reflex_quad[sid].inputIndex = _d.NewInput();
				}
				reflex_quad[sid].Set(_d, sym[i]);
				sid++;
			} else {
				model_quad.reflex = false;
				model_quad.mainDraw = true;
				model_quad.Set(_d, sym[i]);
			}
		}
		for (; sid < reflex_quad.Length; sid++) {
			reflex_quad[sid].Clean();
		}
		if (_r.startRotate) {
			model_quad.StartRotate();
		}
		if (custom_gameplay == Drawing.GamePlay.Swaps) {
			_d.SetSwap(_r.colors);
		}
		_d.SearchTip2();
	}

	public bool pause;
	public bool aborted;
	public float levelTime;

	public void Pause() {
		pause = true;
	}

	public void UnPause() {
		pause = false;
	}

	public void Close() {
		aborted = true;
		inGame = false;
		pause = false;
		Clean();
	}

	public bool inTimeout;

	/// <summary>
	/// Exit animations and the end of the timeout sound still run while paused; pause stops
	/// everything else. A running entry delay also skips the rest of the frame, so timers and
	/// touches resume only once it drops below zero.
	/// </summary>
	public void Update() {
		if (ExitWinAnim.running) {
			ExitWinAnim.DoStep(Time.deltaTime);
		}
		if (ExitLoseAnim.running) {
			ExitLoseAnim.DoStep(Time.deltaTime);
		}
		if (inTimeout) {
			if (!inGame || maxTime <= 0 || time > 0.1f * maxTime) {
				MelvovexAudio.WEvent("timeout_end", 0, 1, 1);
				inTimeout = false;
			}
		}
		if (pause) {
			return;
		}
		if (enterTime >= 0) {
			enterTime -= Time.deltaTime;
			return;
		}
		if (exitTime >= 0) {
			exitTime -= Time.deltaTime;
		}
		if (duelSequenceTime > 0) {
			DuelRoundSequence();
		}
		if (inGame && timerunning) {
			levelTime += Time.deltaTime;
			timeRoundDebug += Time.deltaTime;
		}
		if (inGame && time > 0 && timerunning && !Options.notime.content) {
			float temp = time;
			time -= Time.deltaTime;
			// The timeout warning starts on the frame time crosses 10% of maxTime, e.g. at 1.5 s
			// in a 15 s round. The check near the start of Update ends it once time is back above
			// that mark or the game stops.
			if (temp > 0.1f * maxTime && time <= 0.1f * maxTime) {
				MelvovexAudio.WEvent("timeout_start", 0, 1, 1);
				inTimeout = true;
			}
			// At zero the board is checked once more, so a drawing completed on the last frame
			// still counts as a win; otherwise the level ends as a timeout loss.
			if (time <= 0 && !CheckFinished()) {
				inGame = false;
				instance.endReason = EndReason.Timeout;
				Finished(false);
				DoGameOver();
			}
		}
		bool multiCd = false;
		if (currentRound != null && currentRound.gameplay == Drawing.GamePlay.Multiplayer) {
			// The multiplayer countdown blocks touches only before the first round.
			multiCd = instance.currentDrawing.countDown > 0 && instance.roundsDone == 0;
		}
		if (inGame && !multiCd) {
			for (int i = 0; i < Input.touches.Length; i++) {
				ProcessTouch(Input.touches[i].fingerId, Input.touches[i].phase, Input.touches[i].position, Input.touches[i].deltaPosition);
			}
		}
	}

	/// <summary>
	/// Survival counts as a tutorial for its first two rounds.
	/// </summary>
	public static bool IsOnTutorial() {
		return instance.currentLevel.index == 0 || instance.currentRound.gameplay == Drawing.GamePlay.MultiplayerTuto || (instance.currentLevel.sequencer == Level.Sequencer.SurvivalMode && instance.roundsDone < 2);
	}

	Dictionary<int, NewTouch> touches;
	List<NewTouch> allTouches;
	/// <summary>
	/// Per-finger touch state, kept in the allTouches pool and reused by GetTouch instead of
	/// allocating a new one.
	/// </summary>
	class NewTouch {
		public int id;
		public TouchPhase phase;
		public Vector2 position;
		public Vector2 deltaPosition;
		public CubiInstance ci, lastci;
		public TouchLayer layer;
	}
	public enum TouchLayer {
		Cubis,
		Mold
	}

	/// <summary>
	/// Keeps one NewTouch per finger id and returns it to the pool when the finger ends or is
	/// cancelled. The layer is fixed when the finger begins. It is the mold if the patata has
	/// exploded, the tapped board is the patata input and HideDrawing's check fails; otherwise it
	/// is the cubis. A cubi gets MDown only when the finger reaches a new one, and in Ejercito only
	/// on first contact.
	/// </summary>
	void ProcessTouch(int _id, TouchPhase _phase, Vector2 _position, Vector2 _delta) {
		if (touches == null) {
			touches = new Dictionary<int, NewTouch>(10);
		}
		NewTouch nt;
		if (touches.ContainsKey(_id)) {
			nt = touches[_id];
		} else {
			nt = GetTouch();
			touches.Add(_id, nt);
		}

		TapInfo ci = LookForTick(_position);
		CubiInstance my_tick = ci.ci;
		if (_phase == TouchPhase.Ended || _phase == TouchPhase.Canceled) {
			touches.Remove(_id);
			// GetTouch has already run for this id, so allTouches exists here.
			allTouches.Add(nt);
		} else {
			bool toMold = currentDrawing.patataExploded && ci.input == currentDrawing.patataInput && !HideDrawing.instance.Check(_position);
			if (_phase == TouchPhase.Began) {
				nt.lastci = null;
				nt.ci = null;
				nt.layer = (toMold) ? TouchLayer.Mold : TouchLayer.Cubis;
			}
			nt.lastci = nt.ci;
			nt.ci = my_tick;
			if (nt.layer == TouchLayer.Cubis) {
				if (!toMold && nt.ci != null && nt.lastci != nt.ci) {
					if (instance.currentRound.gameplay != Drawing.GamePlay.Ejercito || _phase == TouchPhase.Began) {
						my_tick.MDown();
					}
				}
			} else {
				HideDrawing.instance.Touch(_position, _delta);
			}
		}
	}

	NewTouch GetTouch() {
		if (allTouches == null) {
			allTouches = new List<NewTouch>(10);
		}
		if (allTouches.Count == 0) {
			return new NewTouch();
		} else {
			NewTouch res = allTouches[0];
			allTouches.RemoveAt(0);
			return res;
		}
	}

	/// <summary>
	/// Returns 0 for a diagonal offset and 1 for an offset along an axis; an offset of (3, 1) gives
	/// 2 / 4 = 0.5. Equal points give 0 / 0.
	/// </summary>
	float Phase(Vector3 _origin, Vector3 _mousePos) {
		float phase = 0;
		Vector3 dif = _mousePos - _origin;
		float pos = Mathf.Abs(Mathf.Abs(dif.x) - Mathf.Abs(dif.y));
		float neg = Mathf.Abs(dif.x) + Mathf.Abs(dif.y);
		phase = pos / neg;
		return phase;
	}

	public Vector3 lastMousePosition;

	public void Error() {
		errors++;
	}

	struct TapInfo {
		public int input;
		public CubiInstance ci;
	}

	TapInfo LookForTick(Vector3 _screenPoint) {
		Vector3 worldPoint = Camera.main.ScreenToWorldPoint(_screenPoint);
		worldPoint.z = 0;
		CubiInstance bp = null;
		int ir = 0;
		float minDist = float.MaxValue;
		for (int i = 0; i < reflex_quad.Length; i++) {
			DrawingInstance inst = reflex_quad[i];
			if (inst.instances != null && inst.reflex) {
				for (int j = 0; j < inst.instances.Count; j++) {
					CubiInstance ci = inst.instances[j];
					if (ci != null) {
						float dist = (worldPoint - ci.transform.position).sqrMagnitude;
						if (dist < minDist) {
							bp = ci;
							ir = i;
							minDist = dist;
						}
					}
				}
			}
		}
		// A cubi counts only if its squared distance is below 2, i.e. within about 1.41 world
		// units; otherwise ci is null and input is 0.
		return minDist < 2.0f ? new TapInfo() { ci = bp, input = ir } : new TapInfo() { ci = null };
	}

	public int previousErrors = int.MaxValue;

	public float previousTime = float.MaxValue;

	public Drawing currentDrawing;
}
