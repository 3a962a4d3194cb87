// The game's model of one round's board.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds one round's model map and one input board per NewInput call, changes boards in response to
/// taps, swaps and timers in DoUpdate, and reports to Game2; every random choice comes from
/// Game2.instance.rd.
/// </summary>
public class Drawing {
	public enum GamePlay {
		Standard,
		Simon,
		Mines,
		Ejercito,
		Swaps,
		Meteor,
		Multiplayer,
		MultiplayerTuto
	}

	public enum LaserType {
		Off,
		Single,
		Double
	}

	public class Mine {
		public GameObject instance;
		public int x, y;
		public Sym.Position board;
	}

	public GamePlay gameplay;
	public int width, height, colorNum;
	public int revealed = -1;
	public Cubi[,] map;
	public List<Cubi[,]> input = new List<Cubi[,]>();
	public List<Cubi> hidden = new List<Cubi>();
	public List<Mine> mines = new List<Mine>();
	public List<Cubi> simonSequence = new List<Cubi>();
	/// <summary>
	/// Static, so every Drawing shares it; the constructor sets it and DoUpdate clears it once the
	/// pattern has been shown.
	/// </summary>
	public static bool simonTurn;
	public float[] bombTime = new float[0];
	/// <summary>
	/// One tip and one semaphore slot per input board; NewInput resizes both arrays.
	/// </summary>
	public Cubi[] currentTip = new Cubi[1];
	public bool[] tipSemaphore = new bool[1];
	public int tip1 = 0, tip2 = 1;
	public float tTime, sPoints, countDown, laserProg;
	public float onQuake, onInterQuake, onInterQuakeMax;
	public float patataTime, patataTimeMax, patataTransition, patataTransitionMax;
	public int patataInput, patataX, patataY;
	public bool patataExploded;

	LaserType laser;
	float laserSpeed;
	int simonShown;

	System.Random rd { get { return Game2.instance.rd; } }

	/// <summary>
	/// Game2.instance and its currentRound must be set before construction.
	/// </summary>
	public Drawing(int _width, int _height, int _colors, float _density) {
		width = _width;
		height = _height;
		colorNum = _colors;
		gameplay = Game2.instance.currentRound.gameplay;
		map = new Cubi[width, height];
		for (int x = 0; x < width; x++) {
			for (int y = 0; y < height; y++) {
				// Each cell gets a colour from 1 to colorNum with a chance equal to _density, or
				// else stays empty (0).
				map[x, y] = new Cubi(x, y, rd.NextDouble() < _density ? rd.Next(1, colorNum + 1) : 0);
			}
		}
		List<Cubi> all = Cells(map, false);
		// The list is shuffled, so if every cell came out empty, a random cell gets a colour.
		if (!all.Exists(c => c.rstate != 0)) {
			all[0].rstate = rd.Next(1, colorNum + 1);
		}
		simonTurn = gameplay == GamePlay.Simon;
		foreach (Cubi c in all) {
			// In a Simon round the coloured cells move into simonSequence in the shuffled order,
			// which becomes the order they are shown in, and the map is left empty.
			if (simonTurn && c.rstate != 0) {
				simonSequence.Add(new Cubi(c.x, c.y, c.rstate));
				c.rstate = 0;
			}
		}
	}

	/// <summary>
	/// Returns the cells in random order, each inserted at a random index from 0 to Count; with
	/// _emptyOnly it keeps only cells with state 0, no skull, no bomb and no place in the Simon
	/// pattern.
	/// </summary>
	List<Cubi> Cells(Cubi[,] _board, bool _emptyOnly) {
		List<Cubi> r = new List<Cubi>();
		foreach (Cubi c in _board) {
			if (!_emptyOnly || (c.rstate == 0 && !c.skull && !c.bomb && !simonSequence.Exists(s => s.x == c.x && s.y == c.y))) {
				r.Insert(rd.Next(r.Count + 1), c);
			}
		}
		return r;
	}

	public Cubi GetC(int _x, int _y) {
		return map[_x, _y];
	}

	public int NewInput() {
		Cubi[,] b = new Cubi[width, height];
		for (int x = 0; x < width; x++) {
			for (int y = 0; y < height; y++) {
				b[x, y] = new Cubi(x, y, 0);
			}
		}
		input.Add(b);
		Array.Resize(ref currentTip, input.Count);
		Array.Resize(ref tipSemaphore, input.Count);
		return input.Count - 1;
	}

	/// <summary>
	/// A skull on the model ends the round before the tap changes anything. With 3 colours and a
	/// goal of 2, a tap from 1 to 2 scores a point, a tap from 2 to 3 is an error, a tap from 1 to
	/// 2 against a goal of 3 is neither, and any tap on a cell whose goal is 0 is an error.
	/// </summary>
	public void Tick(int _x, int _y, int _inputIndex) {
		if (map[_x, _y].skull) {
			Lose();
			return;
		}
		Cubi c = input[_inputIndex][_x, _y];
		int goal = Goal(_x, _y);
		bool wasRight = c.rstate == goal;
		c.rstate = (c.rstate + 1) % (colorNum + 1);
		// a tap that steps toward the model's colour is no error; one on a right cell, or that fills an empty model cell, is
		if (c.rstate == goal) {
			sPoints++;
		} else if (wasRight || goal == 0) {
			Game2.instance.Error();
		}
		// A mine is matched by x and y only, and only when the tap leaves the cell coloured.
		if (c.rstate != 0 && mines.Exists(m => m.x == _x && m.y == _y)) {
			Lose();
			return;
		}
		Check();
		SearchTip2();
	}

	public void Swap(int _inputIndex, Cubi _a, Cubi _b) {
		// The swap is ignored unless both cells sit at the coordinates they hold on that board;
		// after that, their coordinates and slots are exchanged.
		if (_a.x >= width || _a.y >= height || input[_inputIndex][_a.x, _a.y] != _a || input[_inputIndex][_b.x, _b.y] != _b) {
			return;
		}
		int x = _a.x, y = _a.y;
		_a.x = _b.x;
		_a.y = _b.y;
		_b.x = x;
		_b.y = y;
		input[_inputIndex][_a.x, _a.y] = _a;
		input[_inputIndex][x, y] = _b;
		Check();
		SearchTip2();
	}

	void Lose() {
		Game2.instance.endReason = Game2.EndReason.Skull;
		Game2.instance.Finished(false, true);
	}

	void Check() {
		if (gameplay == GamePlay.Multiplayer) {
			Game2.instance.CheckMPFinished();
		} else if (gameplay == GamePlay.MultiplayerTuto) {
			Game2.instance.CheckMPTuto();
		} else {
			Game2.instance.CheckFinished();
		}
	}

	// the state a cell must reach: the model's, or in a Simon round the pattern, which the model shows only in turn
	int Goal(int _x, int _y) {
		if (gameplay != GamePlay.Simon) {
			return map[_x, _y].rstate;
		}
		Cubi s = simonSequence.Find(c => c.x == _x && c.y == _y);
		return s == null ? 0 : s.rstate;
	}

	public bool CheckFinished() {
		// Never finished while the Simon pattern is still being shown; after that, every cell of
		// every board must equal its goal.
		if (simonTurn) {
			return false;
		}
		foreach (Cubi[,] b in input) {
			foreach (Cubi c in b) {
				if (c.rstate != Goal(c.x, c.y)) {
					return false;
				}
			}
		}
		return true;
	}

	/// <summary>
	/// A board keeps its tip while that cell still differs from its goal; otherwise the tip becomes
	/// the first differing cell in array order, or null, and the semaphore records whether one was
	/// found.
	/// </summary>
	public void SearchTip2() {
		for (int i = 0; i < input.Count; i++) {
			Cubi t = currentTip[i];
			if (t != null && t.rstate != Goal(t.x, t.y)) {
				continue;
			}
			currentTip[i] = null;
			foreach (Cubi c in input[i]) {
				if (currentTip[i] == null && c.rstate != Goal(c.x, c.y)) {
					currentTip[i] = c;
				}
			}
			tipSemaphore[i] = currentTip[i] != null;
		}
	}

	public void DoUpdate(float _dt) {
		// While the countdown runs, nothing else advances, not even tTime.
		if (countDown > 0) {
			countDown -= _dt;
			return;
		}
		tTime += _dt;
		// the pattern's cells light one at a time, every half second; then the model shows none of it
		while (simonTurn && simonShown < tTime * 2) {
			foreach (Cubi s in simonSequence) {
				map[s.x, s.y].rstate = simonShown < simonSequence.Count && s == simonSequence[simonShown] ? s.rstate : 0;
			}
			simonTurn = simonShown++ < simonSequence.Count;
		}
		for (int i = 0; i < bombTime.Length; i++) {
			bombTime[i] -= _dt;
			if (bombTime[i] <= 0) {
				bombTime[i] = Game2.instance.currentRound.bombTime;
			}
		}
		if (laser != LaserType.Off) {
			float last = laserProg;
			// PingPong sweeps laserProg from 0 to 1 and back; Zap clears the band crossed since
			// the last frame, and Double mode also sweeps the mirrored band.
			laserProg = Mathf.PingPong(tTime * laserSpeed, 1);
			Zap(last, laserProg);
			if (laser == LaserType.Double) {
				Zap(1 - last, 1 - laserProg);
			}
		}
		if (onQuake > 0) {
			onQuake -= _dt;
			DrawingInstance.shakeOffset = onQuake > 0 ? new Vector3((float)rd.NextDouble() - 0.5f, (float)rd.NextDouble() - 0.5f, 0) * 0.2f : Vector3.zero;
			if (onQuake <= 0) {
				onInterQuake = onInterQuakeMax;
			}
		} else if (onInterQuake > 0) {
			onInterQuake -= _dt;
			if (onInterQuake <= 0) {
				Quake();
			}
		}
		if (patataTime > 0) {
			patataTransition -= _dt;
			if (patataTransition <= 0) {
				patataTransition = patataTransitionMax;
				patataInput = rd.Next(input.Count);
				patataX = rd.Next(width);
				patataY = rd.Next(height);
			}
			patataTime -= _dt;
			patataExploded = patataTime <= 0;
		}
	}

	/// <summary>
	/// n is rows + 0.2 and the band is (min·n − 0.6, max·n − 0.6]; with a horizontal pattern,
	/// height 5 and a sweep from 0.3 to 0.5, n = 5.2 and the band is (0.96, 2.0], which clears
	/// coloured cells in rows 1 and 2.
	/// </summary>
	void Zap(float _from, float _to) {
		bool h = Game2.instance.currentRound.pattern.horizontal;
		float n = (h ? height : width) + 0.2f;
		float a = Mathf.Min(_from, _to) * n - 0.6f, b = Mathf.Max(_from, _to) * n - 0.6f;
		for (int i = 0; i < input.Count; i++) {
			bool hit = false;
			foreach (Cubi c in input[i]) {
				int k = h ? c.y : c.x;
				if (a < k && k <= b && c.rstate != 0) {
					c.rstate = 0;
					hit = true;
				}
			}
			if (hit) {
				foreach (DrawingInstance d in Game2.instance.reflex_quad) {
					if (d.reflex && d.inputIndex == i) {
						// Marks every reflex board that shows this input, so its laser effect is
						// active.
						d.laserActiveCount = 2;
					}
				}
				Check();
				SearchTip2();
			}
		}
	}

	/// <summary>
	/// Each board's cells are shuffled and laid out column by column; with height 4, the cell at i
	/// = 5 moves to x 1, y 1. When onQuake runs out, DoUpdate restarts the interval.
	/// </summary>
	void Quake() {
		onQuake = 1;
		foreach (Cubi[,] b in input) {
			List<Cubi> cells = Cells(b, false);
			for (int i = 0; i < cells.Count; i++) {
				cells[i].x = i / height;
				cells[i].y = i % height;
				b[cells[i].x, cells[i].y] = cells[i];
			}
		}
		SearchTip2();
	}

	public void SetSkulls(float _part) {
		List<Cubi> e = Cells(map, true);
		// The rounded share of empty cells gets skulls; 10 empty cells at 0.3 give 3.
		for (int i = 0; i < Mathf.RoundToInt(e.Count * _part); i++) {
			e[i].skull = true;
		}
	}

	public void SetBomb(int _n) {
		List<Cubi> e = Cells(map, true);
		// Capped at the number of empty cells, with each bomb timer starting at the round's
		// bombTime.
		bombTime = new float[Mathf.Min(_n, e.Count)];
		for (int i = 0; i < bombTime.Length; i++) {
			e[i].bomb = true;
			bombTime[i] = Game2.instance.currentRound.bombTime;
		}
	}

	public void SetLaser(LaserType _type, float _speed) {
		laser = _type;
		laserSpeed = _speed;
	}

	public void SetupNums() {
		foreach (Cubi c in map) {
			if (c.rstate != 0) {
				c.hasNumber = true;
				c.number = rd.Next(Game2.instance.currentRound.numbersMin, Game2.instance.currentRound.numbersMax + 1);
			}
		}
	}

	public void SetupQuake() {
		onInterQuakeMax = 8;
		onInterQuake = onInterQuakeMax;
	}

	public void SetEjercito() {
		List<Cubi> all = Cells(map, false);
		for (int i = 0; i < all.Count; i++) {
			// The first max(1, ejercito) shuffled cells get random colours and every other cell is
			// cleared, so at least one cell is always coloured.
			all[i].rstate = i < Mathf.Max(1, Game2.instance.currentRound.ejercito) ? rd.Next(1, colorNum + 1) : 0;
		}
	}

	public void SetMines() {
		// Each symmetry in the round's pattern gets one mine, at a random empty model cell when
		// there is one.
		foreach (Sym s in Game2.instance.currentRound.pattern.GetAll()) {
			List<Cubi> e = Cells(map, true);
			if (e.Count > 0) {
				mines.Add(new Mine() { x = e[0].x, y = e[0].y, board = s.position });
			}
		}
	}

	public void SetSwap(int _colors) {
		foreach (Cubi[,] b in input) {
			// Each board gets the model's states in a fresh random order: the same colours in
			// shuffled places.
			List<Cubi> cells = Cells(map, false);
			int i = 0;
			foreach (Cubi c in b) {
				c.rstate = cells[i++].rstate;
			}
		}
	}

	public void SetMultiplayer() {
		// The 3-second countdown applies only before the first round.
		countDown = Game2.instance.roundsDone == 0 ? 3 : 0;
	}

	public void SetMultiplayerTuto() {
		countDown = 0;
	}

	public void SetupPatata() {
		patataTimeMax = 10;
		patataTime = patataTimeMax;
		patataTransitionMax = 1;
		patataTransition = patataTransitionMax;
		patataX = rd.Next(width);
		patataY = rd.Next(height);
	}
}
