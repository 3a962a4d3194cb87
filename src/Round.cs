/*
 * Holds the board settings for one round and builds the Round actually played. GetRound copies a
 * level's template unless the current level uses SurvivalMode, in which case it builds one from
 * the server survival level. GetSurvivalRound2 builds one from the run's progress alone.
 * Game2.instance supplies roundsDone to all three builders.
 */
using UnityEngine;

public class Round {
	public int colors = 1;

	public Drawing.GamePlay gameplay;

	public int tWidth = 1;
	public int tHeight = 1;

	public bool startRotate = false;
	public bool allMines = false;

	public bool numbers;
	public bool patata;
	public bool quake;
	public int numbersMin;
	public float skulls = 0;

	public float roundTime = -1;

	public float density = 0.25f;

	public int numbersMax = 10;

	public int ejercito = 1;
	public Drawing.LaserType laser;
	public float laserSpeed = 0.1f;
	public int bombNum = 0;
	public int bombZaps = 5;
	public float bombTime = 5;

	public Round(
		Drawing.GamePlay _gameplay,
		int _width, int _height,
		float _density, Sym _pattern) {
		pattern = _pattern;
		roundTime = -1;
		gameplay = _gameplay;
		tWidth = _width;
		tHeight = _height;
		density = _density;
	}

	public Sym pattern;

	/// <summary>
	/// Integer division by the pattern's horizontal size: tWidth 8 with sizeH 2 gives 4, and 9
	/// gives 4 too.
	/// </summary>
	public int width {
		get {
			return tWidth / pattern.sizeH;
		}
		private set {}
	}

	public int height {
		get {
			return tHeight / pattern.sizeV;
		}
		private set {}
	}

	public void SetColors(int _colors) {
		colors = _colors;
	}

	public void SetBombs(int _bombNum, int _bombZaps, float _bombTime) {
		bombNum = _bombNum;
		bombZaps = _bombZaps;
		bombTime = _bombTime;
	}

	public Round GetSurvivalRound2() {
		float playTime = 15;
		// Mathf.Lerp clamps its factor, so density and height stop growing after 25 rounds and
		// width after 20. At 10 rounds, density is 0.37, width 6, and height 7.6, rounded to 8.
		float dens = Mathf.Lerp(0.25f, 0.55f, Game2.instance.roundsDone / 25f);
		int playW = Mathf.RoundToInt(Mathf.Lerp(4, 8, Game2.instance.roundsDone / 20f));
		int playH = Mathf.RoundToInt(Mathf.Lerp(6, 10, Game2.instance.roundsDone / 25f));

		// Adds Game2's lastRoundTime to the base 15 seconds, kept between 0 and 30.
		playTime = Mathf.Clamp(playTime + Game2.instance.lastRoundTime, 0, 30);

		Sym symmetry = new Sym(new Sym.Position[]{Sym.Position.Left, Sym.Position.Right, Sym.Position.Up, Sym.Position.Down}, Sym.Display.Simple, true);

		// The first round uses one mirror direction and a fixed 25 seconds, and the second uses
		// another single direction. Later rounds use all four.
		if (Game2.instance.roundsDone == 0) {
			symmetry = new Sym(Sym.Position.Up, Sym.Display.Simple, true);
			playTime = 25;
		} else if (Game2.instance.roundsDone == 1) {
			symmetry = new Sym(Sym.Position.Left, Sym.Display.Simple, true);
		}

		Round r2 = new Round(
			Drawing.GamePlay.Standard,
			playW,
			playH,
			dens,	
			symmetry) {roundTime = playTime};
		return r2;
	}

	public Round GetSurvivalRound() {
		float dens = Game2.serverSurvival.rounds[0].density;
		// The first two rounds use a 4 by 6 board and a time of -1, the constructor's value. Later
		// rounds take size and time from the server survival level.
		int playW = Game2.instance.roundsDone < 2 ? 4 : Game2.serverSurvival.rounds[0].tWidth;
		int playH = Game2.instance.roundsDone < 2 ? 6 : Game2.serverSurvival.rounds[0].tHeight;
		float playTime = Game2.serverSurvival.GetTime(Game2.instance.roundsDone).newTime;

		Sym symmetry = new Sym(new Sym.Position[]{Sym.Position.Left, Sym.Position.Right, Sym.Position.Up, Sym.Position.Down}, Sym.Display.Simple, true);

		if (Game2.instance.roundsDone == 0) {
			symmetry = new Sym(Sym.Position.Up, Sym.Display.Simple, true);
			playTime = -1;
		} else if (Game2.instance.roundsDone == 1) {
			symmetry = new Sym(Sym.Position.Left, Sym.Display.Simple, true);
			playTime = -1;
		}

		return new Round(
			Drawing.GamePlay.Standard,
			playW,
			playH,
			dens,
			symmetry) {roundTime = playTime};
	}

	public Round GetRound() {
		if (Game2.instance.currentLevel.sequencer == Level.Sequencer.SurvivalMode) {
			return GetSurvivalRound();
		}
		Round r2 = new Round(
			gameplay,
			tWidth,
			tHeight,
			density,
			new Sym(pattern));
			// roundTime, startRotate, allMines and patata are not copied and keep their field
			// defaults in r2.
			r2.SetColors(colors);

		r2.skulls = skulls;
		r2.numbers = numbers;
		r2.numbersMin = numbersMin;
		r2.numbersMax = numbersMax;
		r2.ejercito = ejercito;
		r2.laser = laser;
		r2.laserSpeed = laserSpeed;
		r2.SetBombs(bombNum, bombZaps, bombTime);
		r2.quake = quake;
		return r2;
	}
}
