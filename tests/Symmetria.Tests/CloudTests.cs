// Rules of the cloud save (Octahedron's sync runs, SaveCentral's merge and upload, CloudSave's account login) and of the remote config's fetches.
using System.Collections.Generic;
using System.IO;
using Firebase.Database;
using SymmetriaNS;
using UnityEngine;
using Xunit;

public class CloudTests : TestData
{
	const string script = "lv|T r|0|4|6|30|0|1 1 st|60|40|30 m|2";

	static object Db(string _path) { return FirebaseDatabase.DefaultInstance.GetReference(_path).GetValueAsync().Result.Value; }
	static void SetDb(string _path, object _value) { FirebaseDatabase.DefaultInstance.RootReference.UpdateChildrenAsync(new Dictionary<string, object> { [_path] = _value }); }
	static string Node(string _key) { return "users/" + Octahedron.id.content + "/symmetria/" + _key; }

	// One sync run as Interface starts it; null when no run ended.
	bool? Sync(bool _force = true)
	{
		bool? result = null;
		pump.Run(() => Octahedron.Check(_force, ok => result = ok));
		return result;
	}

	[Fact]
	public void SyncRegistersThenUploadsOrMergesByTheCounters()
	{
		Profile p = Data(script);
		// failure: without a games id no cloud id can be made, and the watchdog ends the run after 10 s
		EngineHost.Step(500);
		bool? result = null;
		pump.Run(() => Octahedron.Check(true, ok => result = ok));
		EngineHost.Step(9);
		Assert.True(Octahedron.processing);
		EngineHost.Step(2);
		Assert.Equal((false, false), (result, Octahedron.processing));

		// register: retried 450 s after the failure; the cloud id is made, referenced from the games id, and every pref uploaded
		Ranking.Authenticate(ok => { });
		EngineHost.Step(449);
		Assert.Null(Sync(false));
		EngineHost.Step(1);
		Assert.True(Sync(false));
		Assert.Equal((Octahedron.id.content, 1L, -1L, true), (Db("references/" + Ranking.id), Db(Node("saveCountServer")), Db(Node("level")), Db(Node("music"))));
		Assert.NotNull(Db("users/" + Octahedron.id.content + "/devices/" + Identifier.unique));
		Assert.True(Octahedron.registeredDevice.content);

		// same counter: nothing to send, then only what changed, with both counters one up
		Assert.True(Sync());
		Assert.Equal(1L, Db(Node("saveCountServer")));
		SaveCentral.SetBool("rateDone", true);
		SaveCentral.SetBool("music", false);
		Assert.True(Sync());
		Assert.Equal((2L, true, false), (Db(Node("saveCountServer")), Db(Node("rateDone")), Db(Node("music"))));

		// differing counter: the cloud's node is merged, then prefs it lacks are sent again and the counters pass the cloud's
		SetDb(Node("saveCountServer"), 5L);
		SetDb(Node("level"), 3L);
		SetDb(Node("music"), true);
		SetDb(Node("hints"), null);
		SetDb(Node("T"), new Dictionary<string, object> { ["rounds"] = 2L, ["time"] = 20.5, ["errors"] = 0L, ["timesPlayed"] = 4L });
		Assert.True(Sync());
		Assert.Equal((3, false, 3, 6L, 6L, true), (SaveCentral.GetInt("level"), Options.music.content, p.records[0].stars, SaveCentral.saveCount.content, Db(Node("saveCountServer")), Db(Node("hints"))));
	}

	[Fact]
	public void CloudFlagsOverrideOrClearThisDevice()
	{
		Profile p = Data(script);
		Ranking.Authenticate(ok => { });
		Assert.True(Sync());
		p.level.SetValue(4);
		p.records[0].UpdateRecord(2, 25, 0);
		Assert.True(Sync());

		// "!": the cloud's values replace this device's even where lower; the flag is removed
		SetDb(Node("!"), true);
		SetDb(Node("level"), 1L);
		SetDb(Node("saveCountServer"), 10L);
		Assert.True(Sync());
		Assert.Equal((1, null, 1L), (SaveCentral.GetInt("level"), Db(Node("!")), Db(Node("level"))));

		// "?": this device's prefs are erased; the flag is removed
		SetDb(Node("?"), true);
		SetDb(Node("saveCountServer"), 20L);
		Assert.True(Sync());
		Assert.Equal((-1, 0, null), (SaveCentral.GetInt("level"), p.records[0].rounds, Db(Node("?"))));
	}

	[Fact]
	public void AccountLoginRegistersWithAPasswordOfItsOwnAndEndsAsASuccess()
	{
		Data(script);
		Ranking.Authenticate(ok => { });
		bool? result = null;
		pump.Run(() => CloudSave.Check(true, ok => result = ok));
		for (int i = 0; i < 5; i++) pump.Run(() => EngineHost.Step(1 / 30f));
		// no account yet: it is registered under the games id, logged in and its info downloaded, well before the 60 s watchdog
		Assert.Equal((true, false), (result, CloudSave.processing));
		Assert.Equal(Ranking.id, Db("as_accounts/" + CloudSave.id + "/username"));
		Assert.NotEqual(Ranking.id, Db("as_accounts/" + CloudSave.id + "/password"));
	}

	[Fact]
	public void FetchAppliesTheFileOnlyWhenReadAndThenWaitsItsInterval()
	{
		Resource("L_EN.txt", "Hello");
		Data(script);
		Localization.Initialize();
		GameObject shown = new GameObject("text");
		UnityEngine.UI.Text text = shown.AddComponent<UnityEngine.UI.Text>();
		shown.AddComponent<LocalizedText>().id = 1;
		int calls = 0;
		ServerConfigs.RegisterCallback(() => calls++);
		calls = 0;
		string file = Path.Combine(dir, "remote-config.json");
		// game time passes, then the game tries to fetch as it does each time it connects
		void After(float _seconds) { EngineHost.Step(_seconds); pump.Run(ServerConfigs.TryConnect); }
		try
		{
			After(100000);
			Assert.Equal((0, 2, "Hello"), (calls, Zone.StarUnlocks(1), text.text));

			File.WriteAllText(file, "{\"symmetria_stars1\": 1, \"symmetria_L_EN_1\": \"Remote\", \"symmetria_archlevel_3\": \"lv|X\\tr|0|4|6|30|0|1\\t1\"}");
			After(1799);
			Assert.Equal(0, calls);
			After(1);
			Assert.Equal((1, 1, "Remote", "X"), (calls, Zone.StarUnlocks(1), text.text, Level.levels[0].id));

			// a fetched config waits the whole interval; an empty one brings the defaults back but keeps the fetched levels
			File.WriteAllText(file, "{}");
			After(3599);
			Assert.Equal(1, calls);
			After(1);
			Assert.Equal((2, 2, "Hello", "X"), (calls, Zone.StarUnlocks(1), text.text, Level.levels[0].id));
		}
		finally
		{
			File.WriteAllText(file, "{}");
			After(100000);
		}
	}
}
