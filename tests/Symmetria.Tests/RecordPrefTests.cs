// Rules of records (which result is the best, what is kept) and of each pref merge with the cloud's value.
using System;
using System.Collections.Generic;
using System.Linq;
using SymmetriaNS;
using Xunit;
using M = Pref.MergeType;

/// <summary>
/// Play returns the sync result followed by the stars and the stored rounds/time/errors after the
/// update, so each string shows both the verdict and the record that was kept.
/// </summary>
public class RecordPrefTests : TestData
{
	static string Play(Record _r, int _rounds, float _time, int _errors)
	{
		Record.RecordSyncResult res = _r.UpdateRecord(_rounds, _time, _errors);
		return res + " " + _r.stars + " " + _r.rounds + "/" + _r.time + "/" + _r.errors;
	}

	[Fact]
	public void BestRecordIsMoreStarsThenTheLevelsOwnMeasure()
	{
		Profile p = Data("lv|T r|0|4|6|30|0|1 1 st|60|40|30 m|2 lv|R r|0|4|6|30|0|1 1 su|16|8|16 sr|3|6|9");
		Record t = p.records[0], r = p.records[1];
		// On T, equal rounds compare by time first and errors second: 45/9 beats 50/3, and 46/0
		// loses to 45/2. The one-round game at 10 still loses to 2/30/5. The seven times sum to
		// 271 for the average checked below.
		Assert.Equal(new[] { "BestNew 1 2/50/3", "BestNew 1 2/45/9", "Same 1 2/45/9", "BestNew 1 2/45/2", "BestPrev 1 2/45/2", "BestNew 3 2/30/5", "BestPrev 3 2/30/5" },
			new[] { Play(t, 2, 50, 3), Play(t, 2, 45, 9), Play(t, 2, 45, 9), Play(t, 2, 45, 2), Play(t, 2, 46, 0), Play(t, 2, 30, 5), Play(t, 1, 10, 0) });
		// On R, rounds decide (6 and then 7 win even at time 99), and equal rounds fall back to
		// time. The five rounds average 27/5 = 5.4.
		Assert.Equal(new[] { "BestNew 1 5/30/0", "BestNew 1 5/25/4", "BestPrev 1 5/25/4", "BestNew 2 6/99/9", "BestNew 2 7/99/9" },
			new[] { Play(r, 5, 30, 0), Play(r, 5, 25, 4), Play(r, 4, 10, 0), Play(r, 6, 99, 9), Play(r, 7, 99, 9) });
		// every game counts in the plays and the average of the level's measure (time or rounds), and the record is saved
		Assert.Equal((7, Math.Round(271 / 7.0, 4), 5, 5.4), (t.timesPlayed, Math.Round(t.pref.m_average, 4), r.timesPlayed, Math.Round(r.pref.m_average, 4)));
		// A fresh PrefRecord for key T reads what was stored: the best 2/30/5, not the last game's
		// 1/10/0.
		PrefRecord saved = new PrefRecord("T", true);
		Assert.Equal((2, 30f, 5, 7), (saved.m_rounds, saved.m_time, saved.m_errors, saved.m_timesPlayed));
	}

	/// <summary>
	/// The rows encode each rule. Greater keeps the max unless override takes the cloud. Lower
	/// keeps the min. Local keeps its own value but takes the cloud when none was set. Server takes
	/// the cloud. SpecialUnlock keeps a positive local only against a negative cloud. Incremental
	/// adds 3+10=13, keeps the local 3 when this device saved later, and takes the cloud 10 on
	/// override.
	/// </summary>
	[Theory]
	[InlineData(M.Greater, 3, 5, false, false, 5)]
	[InlineData(M.Greater, 7, 5, false, false, 7)]
	[InlineData(M.Greater, 7, 5, true, false, 5)]
	[InlineData(M.Lower, 3, 5, false, false, 3)]
	[InlineData(M.Lower, 7, 5, false, false, 5)]
	[InlineData(M.Local, 3, 5, false, false, 3)]
	[InlineData(M.Local, null, 5, false, false, 5)]
	[InlineData(M.Server, 3, 5, false, false, 5)]
	[InlineData(M.SpecialUnlock, -3, -5, false, false, -5)]
	[InlineData(M.SpecialUnlock, 3, 5, false, false, 5)]
	[InlineData(M.SpecialUnlock, 3, -5, false, false, 3)]
	[InlineData(M.SpecialUnlock, -3, 5, false, false, 5)]
	[InlineData(M.Incremental, 3, 10, false, false, 13)]
	[InlineData(M.Incremental, 3, 10, false, true, 3)]
	[InlineData(M.Incremental, 3, 10, true, false, 10)]
	public void IntMergeOfEachType(M _merge, int? _local, long _cloud, bool _override, bool _localNewer, int _expected)
	{
		// Local saveCount 2 against server 1 marks this device as newer, which only changes the
		// Incremental rows' results.
		SaveCentral.saveCount = new PrefLong("saveCount", M.Local, _localNewer ? 2 : 1);
		SaveCentral.saveCountServer = new PrefLong("saveCountServer", M.Server, 1);
		PrefInt pref = new PrefInt("k", _merge, 0);
		if (_local.HasValue) pref.SetValue(_local.Value);
		pref.Merge(_cloud, _override);
		pref.Save();
		// A new PrefInt with the same key must read the merged value, so Save stored it.
		Assert.Equal((_expected, _expected), (pref.content, new PrefInt("k", _merge, 0).content));
	}

	[Fact]
	public void BoolMergeKeepsTheGreaterAndMarksWhatTheCloudLacks()
	{
		PrefBool premium = new PrefBool("premium", M.Greater, false), cloudOnly = new PrefBool("rateDone", M.Greater, false);
		premium.SetValue(true);
		premium.Merge(false);
		cloudOnly.Merge(true);
		// premium keeps true over the cloud's false and turns dirty so it is sent up; cloudOnly
		// takes the cloud's true and stays clean.
		Assert.Equal((true, true, true, false), (premium.content, premium.GetDirty(), cloudOnly.content, cloudOnly.GetDirty()));
		PrefBool sound = new PrefBool("sound", M.Local, true);
		sound.SetValue(false);
		sound.Merge(true);
		Assert.False(sound.content);
	}

	/// <summary>
	/// Only rounds, time and errors vary; plays 10, average 20, tries 4 and hints 1 are the same
	/// for every call.
	/// </summary>
	static Dictionary<string, object> Cloud(long _rounds, double _time, long _errors) =>
		new Dictionary<string, object> { ["rounds"] = _rounds, ["time"] = _time, ["errors"] = _errors, ["timesPlayed"] = 10L, ["average"] = 20.0, ["tries"] = 4L, ["unlockedHints"] = 1L };

	[Fact]
	public void RecordMergeTakesTheBestAndAddsUpThePlays()
	{
		PrefRecord Local(string _key)
		{
			PrefRecord l = new PrefRecord(_key, true) { m_rounds = 5, m_time = 30, m_errors = 2, m_tries = 1 };
			l.StackGame(30);
			l.StackGame(40);
			l.Save();
			// Clearing the flags means any dirty state seen after a merge comes from the merge
			// itself.
			l.SetDirty(false, false);
			return l;
		}
		PrefRecord better = Local("a"), worse = Local("b"), over = Local("c");
		// Cloud 6 rounds beats the local 5, so the cloud's record is taken.
		better.Merge(Cloud(6, 40, 1));
		worse.Merge(Cloud(4, 10, 0));
		// With override the cloud is taken whole and the local plays are dropped, leaving 10 plays
		// and average 20.
		over.Merge(Cloud(4, 10, 0), true);
		// The average trace is (10×20 + 30 + 40) / 12 = 22.5; tries are 1 + 4 = 5.
		string Show(PrefRecord _p) => _p.m_rounds + "/" + _p.m_time + "/" + _p.m_errors + " played " + (_p.m_timesPlayed + _p.m_timesPlayedBase) + " avg " + Math.Round(_p.m_averageBase, 3) + " tries " + (_p.m_tries + _p.m_triesBase) + " hints " + _p.m_unlockedHints + (_p.GetDirty() ? " dirty" : "");
		// plays and tries of this device since its last upload are added to the cloud's, the average weighted by them
		Assert.Equal(new[] { "6/40/1 played 12 avg 22.5 tries 5 hints 1", "5/30/2 played 12 avg 22.5 tries 5 hints 1 dirty", "4/10/0 played 10 avg 20 tries 4 hints 1" },
			new[] { Show(better), Show(worse), Show(over) });
		// The first 16 characters of a reloaded "a" show the merged best and plays were saved.
		Assert.Equal("6/40/1 played 12", Show(new PrefRecord("a", true)).Substring(0, 16));
		// the dirty record goes up whole, the hints a video unlocked with it
		Dictionary<string, object> up = new Dictionary<string, object>();
		worse.UploadReq(up, "p");
		// Keys are the prefix, the record key and the field joined by slashes.
		Assert.Equal((5, 1, 12), ((int)up["p/b/rounds"], (int)up["p/b/unlockedHints"], (int)up["p/b/timesPlayed"]));
	}
}
