/*
 * Describes one playable level as a list of Round templates plus the rules that turn a count of
 * finished rounds into that round's time and density, and a finished run into stars. The Sequencer
 * value picks how GetTime paces rounds. The Set* helpers configure a level after construction,
 * either switching the sequencer or pushing one setting into every Round already in the list.
 * GetDensity and GetTime read per-round values, optionally overridden by privately copied
 * threshold tables. Stars combines maxRounds, starMarcks and starValue to grade a run, and static
 * Initialize resets the shared levels list and rebuilds levelShapes.
 */
using UnityEngine;
using System.Collections.Generic;

public class Level {
	public List<Round> rounds;
	public bool showConnection;
	public int[] fakeConnected;
	public int index;
	public string id;
	public bool multiplayer = false;
	public bool isTutorial;
	public bool isFakeTutorial;

	/// <summary>
	/// The default of -1 means no minimum; GetMaxRounds turns any negative value into 0.
	/// </summary>
	public int maxRounds = -1;
	public Sequencer sequencer = Sequencer.Standard;
	public float timeDecreaseRatio = 1;
	public float timeDecreaseMin;

	/// <summary>
	/// Base time read by the Survival and TimeAttack branches of GetTime, set through SetSurvival
	/// or SetTimeAttack.
	/// </summary>
	public float timeLevel = -1;

	public bool hasVideo;
	public bool hasRate;
	public bool hasInterstitial;
	public bool hasPremium;

	/// <summary>
	/// Both tables stay null until SetDensityLevels or SetTimeSteps stores a private copy;
	/// GetDensity and GetTime check for null before using them.
	/// </summary>
	private FloatLevel[] densityLevels;
	private TimeStep[] timeSteps;

	private System.DateTime t;

	public int standardSequencerRounds = 1;
	public float wakaMaxTime = 3;
	public float wakaMinTime = 1;
	public float wakaRounds = 20;
	public StarValue m_starValue = StarValue.TotalTime;

	public class LevelShape {
		public int[] fakeConnected;
		public bool showConnection = true;

	}

	public static List<Level> levels;

	public static List<LevelShape> levelShapes;

	/// <summary>
	/// The params rounds are added to a fresh list, so later changes to this level's list leave the
	/// caller's array alone.
	/// </summary>
	public Level(int _index, string _id, params Round[] _rounds) {
		id = _id;
		index = _index;
		rounds = new List<Round>();
		rounds.AddRange(_rounds);
	}

	/// <summary>
	/// A non-negative index is used as the offset under the leveltexts section header; a negative
	/// index has no title.
	/// </summary>
	public string specialTitle {
		get {
			if (index >= 0) {
				return Localization.GetText("leveltexts", index, false);
			}
			return null;
		}
	}

	/// <summary>
	/// Null and empty titles both come back as string.Empty, so callers never receive null.
	/// </summary>
	public string GetTitle() {
		string gotTitle = specialTitle;
		if (gotTitle != null && gotTitle.Length > 0) {
			return gotTitle;
		}
		return string.Empty;
	}

	/// <summary>
	/// Returns a time multiplier that starts at 1 and, for each round after the first, drops by the
	/// active step's timeDecrease, clamped between that step's minimal and 1. Example: steps {0,
	/// 0.1, 0.5} and {3, 0.05, 0.3} with _rounds 5 give 0.9, 0.8, then the second step applies from
	/// round 3: 0.75, 0.7, so 0.7. _rounds of 1 or less returns 1.
	/// </summary>
	private float GetPercentTimeStep(int _rounds) {
		int step = 0;
		float v = 1;
		for (int rr = 1; rr < _rounds; rr++) {
			// The step advances at most once per round, when rr reaches the next step's start.
			// timeSteps must hold at least one entry once _rounds exceeds 1.
			if (step < timeSteps.Length - 1 && rr >= timeSteps[step + 1].rounds) {
				step++;
			}
			v = Mathf.Clamp(v - timeSteps[step].timeDecrease, timeSteps[step].minimal, 1);
		}
		Debug.Log("TIME: " + v);
		return v;
	}
	public struct TimeConfig {
		public bool write;
		public float newTime;
	}

	/// <summary>
	/// Builds the timer setting for the next round from the number of rounds already finished.
	/// newTime starts at timeLevel and write at true. Only TimeAttack clears write, and only after
	/// its first round.
	/// </summary>
	public TimeConfig GetTime(int _roundsDone, Round r = null) {
		TimeConfig timeConfig = new TimeConfig();
		timeConfig.write = true;
		timeConfig.newTime = timeLevel;
		if (sequencer == Sequencer.Survival) {
			timeConfig.write = true;
			if (timeSteps == null) {
				// Linear decline floored at timeDecreaseMin. With SetSurvival(30, 10, 20), round
				// 10 gets 30 × (1 − 0.333) = 20 and round 20 onward gets 10. When steps are set,
				// the GetPercentTimeStep multiplier scales timeLevel instead.
				timeConfig.newTime = Mathf.Clamp(timeLevel * (1 - timeDecreaseRatio * _roundsDone), timeDecreaseMin, float.MaxValue);
			} else {
				timeConfig.newTime = GetPercentTimeStep(_roundsDone) * timeLevel;
			}
		} else if (sequencer == Sequencer.SurvivalMode) {
			timeConfig.write = true;
			// r is required here; with the default null this line throws.
			timeConfig.newTime = r.roundTime;
		} else if (sequencer == Sequencer.Waka) {
			timeConfig.write = true;
			// Mathf.Lerp clamps its factor, so time slides from wakaMaxTime to wakaMinTime and
			// then stays there. With 3, 1 and 20 rounds, 5 rounds done gives 2.5.
			timeConfig.newTime = Mathf.Lerp(wakaMaxTime, wakaMinTime, _roundsDone / wakaRounds);
		} else if (sequencer == Sequencer.TimeAttack) {
			if (_roundsDone == 0) {
				timeConfig.write = true;
				timeConfig.newTime = timeLevel;
			} else  {
				// Later rounds return write = false with newTime still at timeLevel.
				timeConfig.write = false;
			}
		} else {
			timeConfig.write = true;
			// Clamping the index repeats the last round's time once _roundsDone passes the list.
			// An empty rounds list makes the index -1 and the lookup throws.
			timeConfig.newTime = rounds[Mathf.Clamp(_roundsDone, 0, rounds.Count -1 )].roundTime;
		}
		return timeConfig;
	}

	/// <summary>
	/// Starts from the density of the round at the clamped index. When densityLevels is set, it
	/// replaces that with the entry whose rounds threshold is the largest not above _roundsDone,
	/// whatever the table order. Example: entries {0, 0.3} and {5, 0.45} give 0.3 for four rounds
	/// done and 0.45 from five on. Of two entries with the same threshold the first wins, because
	/// the comparison is strict.
	/// </summary>
	public float GetDensity(int _roundsDone, Round r = null) {
		float actual = rounds[Mathf.Clamp(_roundsDone, 0, rounds.Count - 1)].density;
		if (densityLevels != null) {
			int lastLevel = -1;
			foreach (FloatLevel fl in densityLevels) {
				if (_roundsDone >= fl.rounds && fl.rounds > lastLevel) {
					lastLevel = fl.rounds;
					actual = fl.density;
				}
			}
		}
		return actual;
	}

	/// <summary>
	/// Copying the struct array means later edits to the caller's array do not change this level; a
	/// null argument throws.
	/// </summary>
	public void SetDensityLevels(FloatLevel[] _levels) {
		densityLevels = new FloatLevel[_levels.Length];
		_levels.CopyTo(densityLevels, 0);
	}

	public void SetTimeSteps(TimeStep[] _steps) {
		timeSteps = new TimeStep[_steps.Length];
		_steps.CopyTo(timeSteps, 0);
	}

	public struct FloatLevel {
		public int rounds;
		public float density;
	}

	public enum Sequencer {
		Standard = 0,
		Survival = 1,
		TimeAttack = 2,
		Waka = 3,
		SurvivalMode = 4
	}

	public struct TimeStep {
		public int rounds;
		public float timeDecrease;
		public float minimal;
	}

	/// <summary>
	/// Like the other Set* helpers below, this writes to every Round already in rounds; rounds
	/// added afterwards keep their own values.
	/// </summary>
	public void SetSkulls(float _skullQty) {
		for (int rr = 0; rr < rounds.Count; rr++ ) {
			rounds[rr].skulls = _skullQty;
		}
	}

	public void SetEjercito(int _nums) {
		for (int rr = 0; rr < rounds.Count; rr++ ) {
			rounds[rr].ejercito = _nums;
		}
	}

	/// <summary>
	/// Sum of every round's roundTime; rounds left at the -1 default each subtract one. Assignments
	/// are ignored.
	/// </summary>
	public float time {
		get {
			float t = 0;
			foreach (Round r in rounds) {
				t += r.roundTime;
			}
			return t;
		}
		set {}
	}

	/// <summary>
	/// Discards any previous levels and shapes and starts levels empty. Each LevelShape's position
	/// in the list is its index. Entries without inline settings keep showConnection true and
	/// fakeConnected null.
	/// </summary>
	public static void Initialize() {
		Debug.Log("Levels initialized");
		levels = new List<Level>();
		levelShapes = new List<LevelShape>();
		levelShapes.Add(new LevelShape());
		levelShapes.Add(new LevelShape());
		levelShapes.Add(new LevelShape());
		levelShapes.Add(new LevelShape());
		levelShapes.Add(new LevelShape());
		levelShapes.Add(new LevelShape());
		levelShapes.Add(new LevelShape(){ fakeConnected = new int[1]{4}});
		levelShapes.Add(new LevelShape());
		levelShapes.Add(new LevelShape());
		levelShapes.Add(new LevelShape());
		levelShapes.Add(new LevelShape());
		levelShapes.Add(new LevelShape());
		levelShapes.Add(new LevelShape());
		levelShapes.Add(new LevelShape());
		levelShapes.Add(new LevelShape());
		levelShapes.Add(new LevelShape());

		levelShapes.Add(new LevelShape());
		levelShapes.Add(new LevelShape());
		levelShapes.Add(new LevelShape());
		levelShapes.Add(new LevelShape());
		levelShapes.Add(new LevelShape());
		levelShapes.Add(new LevelShape());
		levelShapes.Add(new LevelShape() {showConnection = false});
		levelShapes.Add(new LevelShape());
		levelShapes.Add(new LevelShape());
		levelShapes.Add(new LevelShape(){ fakeConnected = new int[1]{13}});
		levelShapes.Add(new LevelShape());
		levelShapes.Add(new LevelShape());
		levelShapes.Add(new LevelShape());
		levelShapes.Add(new LevelShape(){ fakeConnected = new int[1]{4}});
		levelShapes.Add(new LevelShape() {showConnection = false});
		levelShapes.Add(new LevelShape());
		levelShapes.Add(new LevelShape());
		levelShapes.Add(new LevelShape());
		levelShapes.Add(new LevelShape());
		levelShapes.Add(new LevelShape());
		levelShapes.Add(new LevelShape(){ fakeConnected = new int[2]{13, 14}});
		levelShapes.Add(new LevelShape());
		levelShapes.Add(new LevelShape());
		levelShapes.Add(new LevelShape() {showConnection = false});
		levelShapes.Add(new LevelShape() {showConnection = false, fakeConnected = new int[1]{15}});
		levelShapes.Add(new LevelShape());
		levelShapes.Add(new LevelShape());
		levelShapes.Add(new LevelShape(){ fakeConnected = new int[1]{18}});
		levelShapes.Add(new LevelShape() {showConnection = false});
		levelShapes.Add(new LevelShape(){ fakeConnected = new int[1]{21}});
		levelShapes.Add(new LevelShape());
		levelShapes.Add(new LevelShape() {showConnection = false});
		levelShapes.Add(new LevelShape());
		levelShapes.Add(new LevelShape());
		levelShapes.Add(new LevelShape());
		levelShapes.Add(new LevelShape());
		levelShapes.Add(new LevelShape());
		levelShapes.Add(new LevelShape());
		levelShapes.Add(new LevelShape());
		levelShapes.Add(new LevelShape());
		levelShapes.Add(new LevelShape());
		levelShapes.Add(new LevelShape());
		levelShapes.Add(new LevelShape() {showConnection = false});
		levelShapes.Add(new LevelShape() {fakeConnected = new int[1]{8}});
		levelShapes.Add(new LevelShape());
		levelShapes.Add(new LevelShape(){ fakeConnected = new int[1]{1}});
		levelShapes.Add(new LevelShape());
		levelShapes.Add(new LevelShape());
		levelShapes.Add(new LevelShape());
		levelShapes.Add(new LevelShape());
		levelShapes.Add(new LevelShape());
		levelShapes.Add(new LevelShape());
		levelShapes.Add(new LevelShape());
		levelShapes.Add(new LevelShape());
		levelShapes.Add(new LevelShape());
		levelShapes.Add(new LevelShape());
		levelShapes.Add(new LevelShape() {showConnection = false});
		levelShapes.Add(new LevelShape() {fakeConnected = new int[1]{9}});
		levelShapes.Add(new LevelShape());
		levelShapes.Add(new LevelShape());
		levelShapes.Add(new LevelShape());
		levelShapes.Add(new LevelShape());
		levelShapes.Add(new LevelShape());
		levelShapes.Add(new LevelShape());
		levelShapes.Add(new LevelShape());
		levelShapes.Add(new LevelShape());
		levelShapes.Add(new LevelShape());
		levelShapes.Add(new LevelShape());
		levelShapes.Add(new LevelShape());
		levelShapes.Add(new LevelShape());
		levelShapes.Add(new LevelShape());
		levelShapes.Add(new LevelShape());
		levelShapes.Add(new LevelShape());
		levelShapes.Add(new LevelShape());
		levelShapes.Add(new LevelShape());
		levelShapes.Add(new LevelShape());
		levelShapes.Add(new LevelShape());
		levelShapes.Add(new LevelShape());
		levelShapes.Add(new LevelShape());
		levelShapes.Add(new LevelShape(){ fakeConnected = new int[1]{15}});
		levelShapes.Add(new LevelShape());
		levelShapes.Add(new LevelShape());
		levelShapes.Add(new LevelShape());
		levelShapes.Add(new LevelShape());
	}

	/// <summary>
	/// Derives the per-round fraction so that GetTime's linear decline reaches _endTime after
	/// _rounds rounds. Start 30, end 10 and 20 rounds give a ratio of 20 / 30 / 20 ≈ 0.0333. Zero
	/// for _startTime or _rounds yields a non-finite ratio.
	/// </summary>
	public void SetSurvival(float _startTime, float _endTime, int _rounds) {
		sequencer = Sequencer.Survival;
		float time = _startTime - _endTime;
		timeDecreaseRatio = time / _startTime / _rounds;
		timeDecreaseMin = _endTime;
		timeLevel = _startTime;
	}

	public void SetBombs(int _bombNum, int _bombZaps, float _bombTime) {
		for (int rr = 0; rr < rounds.Count; rr++ ) {
			rounds[rr].SetBombs(_bombNum, _bombZaps, _bombTime);
		}
	}

	public void SetNumbers(bool _value, int _min, int _max) {
		for (int rr = 0; rr < rounds.Count; rr++ ) {
			rounds[rr].numbers = _value;
			rounds[rr].numbersMin = _min;
			rounds[rr].numbersMax = _max;
		}
	}

	public void SetColors(int _colors) {
		for (int rr = 0; rr < rounds.Count; rr++ ) {
			rounds[rr].SetColors(_colors);
		}
	}

	public void SetLasers(Drawing.LaserType _lasers, float _speed) {
		for (int rr = 0; rr < rounds.Count; rr++ ) {
			rounds[rr].laser = _lasers;
			rounds[rr].laserSpeed = _speed;
		}
	}

	public void SetRotate() {
		for (int rr = 0; rr < rounds.Count; rr++ ) {
			rounds[rr].startRotate = true;
		}
	}

	public enum StarValue {
		Rounds = 0,
		TotalTime = 1,
		Points = 2
	}

	//your marcks for stars, 0, 1 or 2 min ... less stars
	public float[] starMarcks = null;

	/// <summary>
	/// Stores the range and span that GetTime interpolates across and switches the sequencer to
	/// Waka.
	/// </summary>
	public void SetWaka(float _startTime, float _endTime, int _roundsTransition) {
		sequencer = Sequencer.Waka;
		wakaRounds = _roundsTransition;
		wakaMaxTime = _startTime;
		wakaMinTime = _endTime;
	}

	public void SetTimeAttack(float _startTime) {
		sequencer = Sequencer.TimeAttack;
		timeLevel = _startTime;
	}

	/// <summary>
	/// Tutorials and levels without starMarcks always grade by rounds, whatever m_starValue holds.
	/// </summary>
	public StarValue starValue {
		get {
			if (isTutorial || starMarcks == null) {
				return StarValue.Rounds;
			}
			return m_starValue;
		}
		set {
			m_starValue = value;
		}
	}

	/// <summary>
	/// Marks are stored in star order: index 0 for the first star through index 2 for the third.
	/// </summary>
	public void SetStars(StarValue _value, float _v1, float _v2, float _v3) {
		starMarcks = new float[3]{_v1, _v2, _v3};
		starValue = _value;
	}

	/// <summary>
	/// Threshold for star _star, 0 to 2. Without marks, or in a tutorial, every star uses
	/// GetMaxRounds. In the Standard sequencer the first star's threshold is float.MaxValue, which
	/// any time passes under TotalTime and no round count reaches under Rounds.
	/// </summary>
	public float GetStarVal(int _star) {
		if (isTutorial || starMarcks == null) {
			return GetMaxRounds();
		}
		if (_star == 0 && sequencer == Sequencer.Standard) {
			return float.MaxValue;
		}
		return starMarcks[_star];
	}

	public float GetMaxRounds() {
		if (maxRounds >= 0) {
			return maxRounds;
		}
		return 0;
	}

	/// <summary>
	/// Returns 0 for no rounds, zero time, or fewer rounds than the minimum. Otherwise the highest
	/// passing star index sets the result, not the count of passes: with TotalTime marks {90, 60,
	/// 45} in a non-Standard level, a time of 50 passes stars 1 and 2 and returns 2. Points leaves
	/// 0.
	/// </summary>
	public int Stars(float _time, int _rounds) {
		if (_rounds == 0) {
			return 0;
		}
		if (_time == 0) {
			return 0;
		}
		if (_rounds < GetMaxRounds()) {
			return 0;
		}
		int stars = 0;
		if (starValue == StarValue.Rounds) {
			for (int sr = 0; sr < 3; sr++) {
				if (_rounds >= GetStarVal(sr)) {
					stars = sr + 1;
				}
			}
		} else if (starValue == StarValue.TotalTime) {
			for (int sr = 0; sr < 3; sr++) {
				if (_time <= GetStarVal(sr)) {
					stars = sr + 1;
				}
			}
		}
		return stars;
	}
}
