// Rules of one round's board in the game scene: taps, the end of a round, what each gameplay and modifier does to it, and where Larry plays next.
using System.Linq;
using UnityEngine;
using Xunit;
using G = Drawing.GamePlay;

public class DrawingRulesTests : TestData
{
	/// <summary>
	/// Every test starts with scene 2 loaded and stepped for one second, so the game scene's
	/// objects exist before a level is set up.
	/// </summary>
	public DrawingRulesTests()
	{
		Scenes.RegisterAll();
		pump.Run(() => EngineHost.LoadScene(2));
		Wait(1);
	}

	/// <summary>
	/// Steps the engine in fixed 1/30 s frames, with the seconds rounded to a whole number of
	/// frames: 1.2 s gives 36 steps, and 1/30 s gives exactly one.
	/// </summary>
	void Wait(float _seconds) { for (int i = 0; i < Mathf.RoundToInt(_seconds * 30); i++) pump.Run(() => EngineHost.Step(1 / 30f)); }

	static Game2 Game { get { return Game2.instance; } }

	/// <summary>
	/// Builds a round of the given gameplay with width 8, height 12, density .3 and a model that
	/// can appear only in the Up position. Colours are set on the round afterwards.
	/// </summary>
	static Round R(G _gameplay, Sym.Display _display = Sym.Display.Simple, int _colors = 1)
	{
		Round r = new Round(_gameplay, 8, 12, .3f, new Sym(new[] { Sym.Position.Up }, _display, true));
		r.SetColors(_colors);
		return r;
	}

	/// <summary>
	/// Sets up a one-off level (index -3) through the pump and returns the drawing the game made
	/// for its first round. A level must be set up this way before any Tick.
	/// </summary>
	Drawing Play(Round _round, int _rounds = 1)
	{
		pump.Run(() => Game.SetupLevel(new Level(-3, "rules", _round) { maxRounds = _rounds }));
		return Game.currentDrawing;
	}

	/// <summary>
	/// Taps one cell by its coordinates on the chosen input board. The input index picks which
	/// board gets the tap, and a drawing can have more than one.
	/// </summary>
	void Tick(Drawing _d, Cubi _c, int _input = 0) { pump.Run(() => _d.Tick(_c.x, _c.y, _input)); }

	/// <summary>
	/// Copies the board's cells first, then taps each one until its state equals the model cell at
	/// the same coordinates. The inGame check stops the loop once the round has ended the level.
	/// </summary>
	void Solve(Drawing _d, int _input)
	{
		foreach (Cubi c in _d.input[_input].Cast<Cubi>().ToList())
			while (Game.inGame && c.rstate != _d.map[c.x, c.y].rstate) Tick(_d, c, _input);
	}

	/// <summary>
	/// Counts the cells whose state is not zero, which means lit or coloured cells.
	/// </summary>
	static int Lit(Cubi[,] _board) { return _board.Cast<Cubi>().Count(c => c.rstate != 0); }

	[Fact]
	public void TapsCycleColoursAndARoundEndsWhenEveryInputMirrorsTheModel()
	{
		// The Line display with two colours gives two input boards, as the next assert checks, and
		// the level allows two rounds.
		Drawing d = Play(R(G.Standard, Sym.Display.Line, 2), 2);
		Game.currentLevel.rounds.Add(R(G.Standard)); // a second round on one board
		Assert.Equal(2, d.input.Count);
		// Picks a cell that is empty in the model. With two colours a tap moves it 0→1→2→0, so
		// three taps bring it back to 0. The first two taps count as errors, and the third matches
		// the model and earns the point: errors 2, sPoints 1, state 0.
		Cubi empty = d.input[0].Cast<Cubi>().First(c => d.map[c.x, c.y].rstate == 0);
		Tick(d, empty); Tick(d, empty); Tick(d, empty);
		Assert.Equal((2, 1f, 0), (Game.errors, d.sPoints, empty.rstate));
		// the taps that step a cell toward the model's second colour are no errors; one more on the right cell is
		Cubi second = d.input[0].Cast<Cubi>().First(c => d.map[c.x, c.y].rstate == 2);
		// From 0, two taps reach the model's colour 2 with no error, and a point is added.
		Tick(d, second); Tick(d, second);
		Assert.Equal((2, 2f), (Game.errors, d.sPoints));
		// The third tap moves the cell past 2 back to 0, so the error count rises to 3.
		Tick(d, second);
		Assert.Equal(3, Game.errors);
		// With only board 0 solved the round is not finished. Board 1 must also match before
		// roundsDone moves.
		Solve(d, 0);
		Assert.Equal((true, 0, false), (Game.inGame, Game.roundsDone, d.CheckFinished()));
		Solve(d, 1);
		Assert.Equal(1, Game.roundsDone);
		// One second later the next round's drawing has replaced the finished one.
		Wait(1);
		Drawing next = Game.currentDrawing;
		Assert.True(next != d && Game.inGame);
		Assert.Equal((1, null), (next.input.Count, Game.reflex_quad[1].instances)); // the board this round does not use holds no cells
		// Solving the single board of the last round ends the level as a win after two rounds.
		Solve(next, 0);
		Assert.Equal((2, false, true), (Game.roundsDone, Game.inGame, Game.win));
	}

	[Fact]
	public void TappingASkullLosesTheLevel()
	{
		Round r = R(G.Standard);
		// With skulls at .5 the model holds at least one skull, which the First call below depends
		// on.
		r.skulls = .5f;
		Drawing d = Play(r);
		Cubi skull = d.map.Cast<Cubi>().First(c => c.skull);
		// Taps the input cell at the skull's coordinates, and this alone loses the level.
		Tick(d, d.input[0][skull.x, skull.y]);
		Assert.Equal((false, false, Game2.EndReason.Skull), (Game.inGame, Game.win, Game.endReason));
	}

	[Fact]
	public void MinesLieOnePerBoardAndFillingOneLoses()
	{
		Drawing d = Play(R(G.Mines));
		// Two mines are placed while there is only one input board.
		Assert.Equal((2, 1), (d.mines.Count, d.input.Count));
		// Filling the input cell at the first mine's coordinates ends play with the same Skull
		// reason as a skull.
		Tick(d, d.input[0][d.mines[0].x, d.mines[0].y]);
		Assert.Equal((false, Game2.EndReason.Skull), (Game.inGame, Game.endReason));
	}

	[Fact]
	public void SimonLightsItsCellsInTurnThenHidesThemAndTheBoardIsMatchedFromMemory()
	{
		Drawing d = Play(R(G.Simon));
		// While it is Simon's turn the model starts with no lit cells.
		Assert.Equal((true, 0), (Drawing.simonTurn, Lit(d.map)));
		Cubi c = d.input[0][0, 0];
		// A tap during Simon's turn: if it changed the cell, a second tap puts the single-colour
		// cell back to 0. Either way the level goes on.
		Tick(d, c);
		if (c.rstate != 0) Tick(d, c);
		Assert.True(Game.inGame);
		// The sequence lights one model cell at a time. The first is lit after one frame, and each
		// next one half a second later.
		for (int k = 0; k < d.simonSequence.Count; k++)
		{
			Cubi s = d.simonSequence[k];
			Wait(k == 0 ? 1 / 30f : .5f);
			Assert.Equal((1, s.rstate), (Lit(d.map), d.map[s.x, s.y].rstate));
		}
		// Half a second after the last cell the turn ends and the model goes dark. Tapping each
		// sequence cell once on the input then wins the round.
		Wait(.5f);
		Assert.Equal((false, 0), (Drawing.simonTurn, Lit(d.map)));
		foreach (Cubi s in d.simonSequence) Tick(d, d.input[0][s.x, s.y]);
		Assert.Equal(1, Game.roundsDone);
	}

	[Fact]
	public void EjercitoLightsItsCountAndNumbersStayInTheirRange()
	{
		Round r = R(G.Ejercito);
		// Three cells are lit. Only lit cells carry a number, and each number lies in 2..5 with
		// both ends included.
		r.ejercito = 3;
		r.numbers = true; r.numbersMin = 2; r.numbersMax = 5;
		Drawing d = Play(r);
		Assert.Equal(3, Lit(d.map));
		Assert.All(d.map.Cast<Cubi>(), c => Assert.True(c.rstate == 0 ? !c.hasNumber : c.hasNumber && c.number >= 2 && c.number <= 5));
	}

	[Fact]
	public void SwapsShuffleTheModelsCellsIntoTheInputAndSwappingSolvesIt()
	{
		Drawing d = Play(R(G.Swaps, Sym.Display.Simple, 2));
		Cubi[,] b = d.input[0];
		// The input has the same states as the model, counted with repeats, but it is not in the
		// same order.
		Assert.Equal(d.map.Cast<Cubi>().Select(c => c.rstate).OrderBy(s => s), b.Cast<Cubi>().Select(c => c.rstate).OrderBy(s => s));
		Assert.NotEqual(d.map.Cast<Cubi>().Select(c => c.rstate), b.Cast<Cubi>().Select(c => c.rstate));
		// For each model cell that the input does not match, this picks an input cell that holds
		// the wanted state but is itself misplaced, and swaps the two. After each swap the board
		// must still be indexed by each cell's own coordinates.
		foreach (Cubi want in d.map)
		{
			Cubi at = b[want.x, want.y];
			if (at.rstate == want.rstate) continue;
			Cubi other = b.Cast<Cubi>().First(c => c.rstate == want.rstate && c.rstate != d.map[c.x, c.y].rstate);
			pump.Run(() => d.Swap(0, at, other));
			Assert.Same(at, b[at.x, at.y]);
		}
		Assert.Equal((false, 1), (Game.inGame, Game.roundsDone));
	}

	[Fact]
	public void LaserSweepEmptiesTheInputBoard()
	{
		Round r = R(G.Standard);
		// The laser is set to single with speed 1.
		r.laser = Drawing.LaserType.Single;
		r.laserSpeed = 1;
		Drawing d = Play(r);
		// Taps only cells that are empty in the model, so the input gets lit cells without the
		// round being solved.
		foreach (Cubi c in d.input[0]) if (d.map[c.x, c.y].rstate == 0) Tick(d, c);
		Assert.True(Lit(d.input[0]) > 0);
		// After 1.2 s the sweep has emptied the input and play goes on.
		Wait(1.2f);
		Assert.Equal((0, true), (Lit(d.input[0]), Game.inGame));
	}

	[Fact]
	public void BombGoingOffFlipsItsZapsOfTheInput()
	{
		Round r = R(G.Standard);
		// Sets one bomb with three zaps going off at 2 s. Nothing is lit at 1.8 s, and three cells
		// are lit by 2.2 s.
		r.SetBombs(1, 3, 2);
		Drawing d = Play(r);
		Assert.Equal((1, 1), (d.bombTime.Length, d.map.Cast<Cubi>().Count(c => c.bomb)));
		Wait(1.8f);
		Assert.Equal(0, Lit(d.input[0]));
		Wait(.4f);
		Assert.Equal(3, Lit(d.input[0]));
	}

	[Fact]
	public void QuakeEvery8sMovesTheInputsCellsAround()
	{
		Round r = R(G.Standard);
		r.quake = true;
		Drawing d = Play(r);
		// Lights the model-empty cells in columns x<4, so a move of the cells changes the string.
		foreach (Cubi c in d.input[0]) if (c.x < 4 && d.map[c.x, c.y].rstate == 0) Tick(d, c);
		// Joins the states in board order. Sorting its characters compares the states as a
		// multiset.
		string States() { return string.Concat(d.input[0].Cast<Cubi>().Select(c => c.rstate)); }
		string before = States();
		// Nothing moves before 8 s. By 8.2 s the cells have moved but keep the same states, and
		// each cell is still stored at its own coordinates.
		Wait(7.8f);
		Assert.Equal(before, States());
		Wait(.4f);
		Assert.NotEqual(before, States());
		Assert.Equal(before.OrderBy(s => s), States().OrderBy(s => s));
		Assert.All(d.input[0].Cast<Cubi>(), c => Assert.Same(c, d.input[0][c.x, c.y]));
	}

	[Fact]
	public void LarryReachesTheLastChunkAndTakesTheLeastExploredWhenNoneWinsItsRoll()
	{
		Larry l = Larry.instance; // at level 0 a one-member chunk wins a quarter of its rolls
		l.identify.chunks = new System.Collections.Generic.List<Larry_Identify.Chunk> { new Larry_Identify.Chunk { members = new System.Collections.Generic.List<Cubi> { new Cubi(2, 1, 0) } } };
		// Each Enter call rolls again. After twenty of them Larry stands on the single member at
		// (2, 1).
		for (int i = 0; i < 20; i++) l.explore.Enter(null);
		Assert.Equal((2, 1), (l.curX, l.curY));
		// nine chunks explored far more than the last one: only the last may be taken, and each visit counts
		l.identify.chunks = Enumerable.Range(0, 10).Select(i => new Larry_Identify.Chunk { explored = i < 9 ? 9 : 0, members = new System.Collections.Generic.List<Cubi> { new Cubi(i, 0, 0), new Cubi(i, 1, 0) } }).ToList();
		// Each of the six entries takes chunk 9, which was explored 0 times, so its count reaches
		// 6 and curX is its x of 9.
		for (int i = 0; i < 6; i++) l.explore.Enter(null);
		Assert.Equal((9, 6), (l.curX, l.identify.chunks[9].explored));
	}
}
