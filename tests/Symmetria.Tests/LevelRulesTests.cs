// Rules of the level script, boards, stars, times, densities and rounds.
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;
using P = Sym.Position;
using D = Sym.Display;

public class LevelRulesTests : TestData
{
	/// <summary>
	/// Entries are separated here by spaces, which become tabs before loading. An x value takes the
	/// default, as level B's asserts show.
	/// </summary>
	const string script = "junk lv|A r|3|5|7|40|1|1 1|2 r|0|4|6|30|2|0 3 st|60|40|32.5 sk|25 c|3 l|2|4 bo|3|4|6 nu|-5|5 rj|4 qu m|2 go|r go|p"
		+ " lv|B r|x|x|x|x|x|x x sr|x|x|x sk|x c|x l|x|x ta|x bo|x|x|x nu|x|x rj|x m|x go|v go|i"
		+ " lv|survival r|0|6|8|30|0|1 1|2|3|4 su|20|6|40"
		+ " lv|C r|0|4|6|30|0|1 1 su|20|6|40 sr|3|6|9 dl|30|45|60 other|entry lv|D r|0|4|6|40|0|1 1 su|x|x|x dl|x|x|x tu m|3";

	/// <summary>
	/// A standard 6x8 round with one model position.
	/// </summary>
	static Round R(float _density = .3f, D _display = D.Simple) { return new Round(Drawing.GamePlay.Standard, 6, 8, _density, new Sym(P.Up, _display)); }

	[Fact]
	public void ScriptGivesEachEntryKindItsValuesAndDefaults()
	{
		Resource("Archlevel/data.txt", script.Replace(' ', '\t'));
		CultureInfo culture = CultureInfo.CurrentCulture;
		CultureInfo.CurrentCulture = new CultureInfo("es-ES"); // a phone whose decimals take a comma
		// Both loads run under es-ES, so a value such as 32.5 must still read as 32.5 and not as a
		// comma decimal.
		try { Level.Initialize(); ArchlevelLevel.Initialize(); }
		finally { CultureInfo.CurrentCulture = culture; }
		// Lists the ids in order and adds "!" to any level whose index differs from its place in
		// the list. The survival entry is kept apart from the list.
		Assert.Equal("A B C D", string.Join(" ", Level.levels.Select(l => l.id + (l.index == Level.levels.IndexOf(l) ? "" : "!"))));
		Assert.Equal("survival", Game2.serverSurvival.id);
		Assert.Equal(Level.Sequencer.Survival, Game2.serverSurvival.sequencer);

		Level a = Level.levels[0], b = Level.levels[1], c = Level.levels[2], d = Level.levels[3];
		Round a0 = a.rounds[0], a1 = a.rounds[1], b0 = b.rounds[0];
		Assert.Equal(2, a.rounds.Count);
		// A's first r entry gives Ejercito on a 5x7 target, with 40 read as density .4 and a
		// vertical Line model that can sit Up or Down.
		Assert.Equal((Drawing.GamePlay.Ejercito, 5, 7, .4f, D.Line, true, "Up Down"), (a0.gameplay, a0.tWidth, a0.tHeight, a0.density, a0.pattern.symmetry, a0.pattern.isVertical, string.Join(" ", a0.pattern.possiblePositions)));
		Assert.Equal((D.Quad, true, "Left"), (a1.pattern.symmetry, a1.pattern.isVertical, string.Join(" ", a1.pattern.possiblePositions)));
		Assert.Equal(new[] { 60f, 40, 32.5f }, a.starMarcks);
		Assert.Equal(Level.StarValue.TotalTime, a.starValue);
		// The modifier entries give the same values to both of A's rounds.
		foreach (Round r in a.rounds)
			Assert.Equal((.25f, 3, Drawing.LaserType.Double, .25f, 3, 4, 6f, true, -5, 5, 4), (r.skulls, r.colors, r.laser, r.laserSpeed, r.bombNum, r.bombZaps, r.bombTime, r.numbers, r.numbersMin, r.numbersMax, r.ejercito));
		Assert.True(a0.quake && !a1.quake);
		Assert.Equal((Level.Sequencer.Standard, 2, true, true, false, false), (a.sequencer, a.maxRounds, a.hasRate, a.hasPremium, a.hasVideo, a.hasInterstitial));

		// B's all-x entries give the defaults: Standard, 6x8, density .4 and a Simple model on the
		// Left.
		Assert.Equal((Drawing.GamePlay.Standard, 6, 8, .4f, D.Simple, false, "Left"), (b0.gameplay, b0.tWidth, b0.tHeight, b0.density, b0.pattern.symmetry, b0.pattern.isVertical, string.Join(" ", b0.pattern.possiblePositions)));
		Assert.Equal(new[] { 10f, 20, 30 }, b.starMarcks);
		Assert.Equal(Level.StarValue.Rounds, b.starValue);
		Assert.Equal((.4f, 2, Drawing.LaserType.Single, 1 / 8f, 2, 2, 5f, true, -10, 10, 2), (b0.skulls, b0.colors, b0.laser, b0.laserSpeed, b0.bombNum, b0.bombZaps, b0.bombTime, b0.numbers, b0.numbersMin, b0.numbersMax, b0.ejercito));
		Assert.Equal((Level.Sequencer.TimeAttack, 120f, 10, false, true, true), (b.sequencer, b.timeLevel, b.maxRounds, b.hasRate, b.hasVideo, b.hasInterstitial));

		// dl starts its densities at the star goals' rounds; su's defaults are 10 s down to 5 s over 20 rounds
		Assert.Equal(new[] { .3f, .3f, .45f, .6f }, new[] { 0, 3, 8, 9 }.Select(n => c.GetDensity(n)));
		Assert.Equal(.3f, d.GetDensity(5)); // dl's defaults, with no star goals all from round 0
		// tu marks D as a tutorial, and m|3 gives it three rounds.
		Assert.Equal((Level.Sequencer.Survival, 10f, 5f, .025, true, false, 3), (d.sequencer, d.timeLevel, d.timeDecreaseMin, System.Math.Round(d.timeDecreaseRatio, 4), d.isTutorial, c.isTutorial, d.maxRounds));
	}

	[Fact]
	public void StarsCountFromTheGoalOfEachKind()
	{
		Level time = new Level(0, "t", R()) { maxRounds = 2 };
		time.SetStars(Level.StarValue.TotalTime, 60, 40, 30);
		// a standard level finished in time gets its first star whatever the time
		Assert.Equal(new[] { 0, 0, 1, 2, 3 }, new[] { time.Stars(20, 1), time.Stars(0, 2), time.Stars(999, 2), time.Stars(40, 2), time.Stars(30, 3) });
		Level attack = new Level(1, "a", R());
		attack.SetTimeAttack(55);
		attack.SetStars(Level.StarValue.TotalTime, 55, 45, 35);
		// Over the 55 s limit gives 0 stars, 55 gives 1 and 35 gives 3.
		Assert.Equal(new[] { 0, 1, 3 }, new[] { attack.Stars(56, 5), attack.Stars(55, 5), attack.Stars(35, 5) });
		Level rounds = new Level(2, "r", R());
		rounds.SetSurvival(20, 6, 40);
		rounds.SetStars(Level.StarValue.Rounds, 3, 6, 9);
		// Goals of 3, 6 and 9 rounds: 2 rounds give 0, 3 give 1, 8 give 2 and 12 give 3.
		Assert.Equal(new[] { 0, 1, 2, 3 }, new[] { rounds.Stars(5, 2), rounds.Stars(5, 3), rounds.Stars(5, 8), rounds.Stars(5, 12) });
		Level tuto = new Level(3, "u", R()) { maxRounds = 3, isTutorial = true };
		tuto.SetStars(Level.StarValue.TotalTime, 1, 1, 1);
		// A tutorial ignores the time goals: 2 of 3 rounds give 0 stars, and all 3 give 3.
		Assert.Equal((Level.StarValue.Rounds, 0, 3), (tuto.starValue, tuto.Stars(99, 2), tuto.Stars(99, 3)));
	}

	[Fact]
	public void TimesAndDensitiesFollowTheSequencer()
	{
		Level standard = new Level(0, "s", R(.3f), R(.5f));
		standard.rounds[0].roundTime = 12;
		standard.rounds[1].roundTime = 8;
		// Each round uses its own time and density. Rounds past the end reuse the last round's
		// values.
		Assert.Equal((12f, 8f, 8f), (standard.GetTime(0).newTime, standard.GetTime(1).newTime, standard.GetTime(5).newTime));
		Assert.Equal((.3f, .5f, .5f), (standard.GetDensity(0), standard.GetDensity(1), standard.GetDensity(4)));

		Level survival = new Level(1, "v", R(.3f));
		survival.SetSurvival(16, 8, 16);
		// Survival goes from 16 s down to 8 s over 16 rounds, so round 8 gets 12 s. The 8 s floor
		// holds after that, as at round 32.
		Assert.Equal(new[] { 16f, 12, 8, 8 }, new[] { 0, 8, 16, 32 }.Select(n => survival.GetTime(n).newTime));
		survival.SetDensityLevels(new[] { new Level.FloatLevel { rounds = 3, density = .4f }, new Level.FloatLevel { rounds = 6, density = .5f } });
		// From round 3 the density is .4, and from round 6 it is .5. Earlier rounds keep the
		// round's own .3.
		Assert.Equal(new[] { .3f, .4f, .4f, .5f }, new[] { 2, 3, 5, 6 }.Select(n => survival.GetDensity(n)));

		Level attack = new Level(2, "a", R());
		attack.SetTimeAttack(55);
		// Time attack writes its 55 s only at round 0. Later rounds leave the clock running.
		Assert.Equal((true, 55f, false), (attack.GetTime(0).write, attack.GetTime(0).newTime, attack.GetTime(1).write));

		Level endless = new Level(-1, "survival", R()) { sequencer = Level.Sequencer.SurvivalMode };
		// The endless sequencer takes the time of the round it is given.
		Assert.Equal(7f, endless.GetTime(4, new Round(Drawing.GamePlay.Standard, 4, 6, .3f, new Sym(P.Up, D.Simple)) { roundTime = 7 }).newTime);
	}

	[Fact]
	public void SurvivalRoundsStartWithTwoUntimedTutorialBoards()
	{
		// The endless level draws its densities and times from serverSurvival, which gives 16 s
		// going down to 8 s.
		Game2.serverSurvival = new Level(-1, "survival", new Round(Drawing.GamePlay.Standard, 6, 8, .35f, new Sym(P.Up, D.Simple)));
		Game2.serverSurvival.SetSurvival(16, 8, 16);
		Game2 g = Idle(new Level(-1, "survival", R()) { sequencer = Level.Sequencer.SurvivalMode });
		string Play(int _done)
		{
			g.roundsDone = _done;
			Round r = g.currentLevel.rounds[0].GetRound();
			return r.pattern.position + " " + r.width + "x" + r.height + " " + r.roundTime + " " + r.density;
		}
		// The first two rounds are fixed tutorial boards with roundTime -1, which means untimed.
		Assert.Equal("Up 4x3 -1 0.35", Play(0));
		Assert.Equal("Left 2x6 -1 0.35", Play(1));
		// At round 8 a random position is picked. Its 12 s is the survival time at round 8.
		Assert.Matches("^(Up 6x4|Down 6x4|Left 3x8|Right 3x8) 12 0.35$", Play(8));
		Assert.Equal(15f, g.currentLevel.rounds[0].GetSurvivalRound2().roundTime); // the other endless builder times its rounds too
	}

	[Fact]
	public void RoundCopyKeepsItsModifiersAndPicksABoardOfItsOwn()
	{
		Level l = new Level(0, "m", new Round(Drawing.GamePlay.Mines, 6, 8, .3f, new Sym(new[] { P.Left, P.Right }, D.Simple, false)));
		l.SetSkulls(.2f); l.SetColors(3); l.SetLasers(Drawing.LaserType.Single, .5f); l.SetBombs(2, 3, 4); l.SetNumbers(true, 1, 9); l.SetEjercito(5);
		l.rounds[0].quake = true;
		Idle(l, 3);
		Round r = l.rounds[0].GetRound();
		// The copy gets a new pattern of its own, placed on Left or Right.
		Assert.NotSame(l.rounds[0].pattern, r.pattern);
		Assert.Contains(r.pattern.position, new[] { P.Left, P.Right });
		// The width is 3 because 6 is split over two boards side by side. Every modifier is copied
		// as it was set.
		Assert.Equal((Drawing.GamePlay.Mines, 3, 8, .3f, .2f, 3, Drawing.LaserType.Single, .5f, 2, 3, 4f, true, 1, 9, 5, true),
			(r.gameplay, r.width, r.height, r.density, r.skulls, r.colors, r.laser, r.laserSpeed, r.bombNum, r.bombZaps, r.bombTime, r.numbers, r.numbersMin, r.numbersMax, r.ejercito, r.quake));
	}

	[Theory]
	[InlineData(D.Simple, P.Up, false, 1, 2, "Up Down:V")]
	[InlineData(D.Simple, P.Right, true, 2, 1, "Left Right:H")]
	[InlineData(D.Line, P.Center, true, 1, 3, "Up:V Down:V Center")]
	[InlineData(D.Line, P.Center, false, 3, 1, "Left:H Right:H Center")]
	[InlineData(D.Quad, P.DownRight, false, 2, 2, "Up Right:H Down:V DownRight:HV")]
	[InlineData(D.Cross, P.Center, false, 3, 3, "Left:H Right:H Up:V Down:V Center")]
	[InlineData(D.Sudoku, P.UpLeft, false, 3, 3, "Left:H Right:H Up:V Down:V Center UpLeft:HV UpRight:HV DownLeft:HV DownRight:HV")]
	[InlineData(D.Brick, P.Up, false, 2, 3, "Center Right:H Down:V DownRight:HV Up:V UpRight:HV")]
	[InlineData(D.Brick, P.Left, true, 3, 2, "Center Right:H Down:V DownRight:HV Left:H DownLeft:HV")]
	public void BoardsOfEachDisplayTheirMirrorsAndSizes(D _display, P _model, bool _preferVertical, int _across, int _down, string _boards)
	{
		Sym s = new Sym(_model, _display, _preferVertical);
		// Each board shows its position and whether it is mirrored Horizontally or Vertically.
		Sym[] all = s.GetAll();
		Assert.Equal(_boards, string.Join(" ", all.Select(b => b.position + (b.symHoriz || b.symVert ? ":" : "") + (b.symHoriz ? "H" : "") + (b.symVert ? "V" : ""))));
		// Exactly one board is the model, the one whose position equals its pposition.
		Assert.Single(all, b => b.position == b.pposition);
		Assert.Equal((_across, _down), (s.sizeH, s.sizeV));
		Round r = new Round(Drawing.GamePlay.Standard, 12, 12, .3f, s);
		// A round splits 12 across and down by the board counts, so Brick's 2 by 3 gives 6x4
		// boards.
		Assert.Equal((12 / _across, 12 / _down), (r.width, r.height));
	}

	[Fact]
	public void BoardIsPickedFromTheScriptsPositionsAndLeftyMirrorsIt()
	{
		Idle(null, 7);
		Sym s = new Sym(new[] { P.Up, P.Down, P.Left }, D.Simple, true);
		// Sixty picks return exactly the script's three positions and no other.
		var picked = Enumerable.Range(0, 60).Select(i => s.ChooseNew()).Distinct().OrderBy(p => p).ToArray();
		Assert.Equal(new[] { P.Up, P.Down, P.Left }, picked);
		// A Left-only model is not vertical even when vertical is preferred.
		Assert.False(new Sym(new[] { P.Left }, D.Simple, true).vertical);
		// With left-handed mode on, a Left model is placed on the Right, while Up stays Up.
		Options.lefty = new PrefBool("lefty", Pref.MergeType.Local, true);
		Assert.Equal((P.Right, P.Up), (new Sym(new[] { P.Left }, D.Simple).position, new Sym(new[] { P.Up }, D.Simple).position));
	}
}
