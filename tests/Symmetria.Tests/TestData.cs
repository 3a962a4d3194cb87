// Shared set-up: each test gets a fresh data folder, a reset engine and the game's statics cleared; Data() loads levels and prefs.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using SymmetriaNS;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class TestData : IDisposable
{
	static readonly string resources = EngineHost.resourcesPath;
	static readonly ISocialPlatform social = Social.Active;
	protected readonly string dir = Path.Combine(Path.GetTempPath(), "symmetria-test-" + Guid.NewGuid().ToString("N"));
	protected readonly Pump pump = Commands.pump;

	protected TestData()
	{
		Directory.CreateDirectory(dir);
		EngineHost.dataPath = dir;
		EngineHost.resourcesPath = resources;
		EngineHost.systemLanguage = SystemLanguage.English;
		EngineHost.Reset();
		Social.Active = social;
		Statics();
		if (Octahedron.id != null)
		{
			Octahedron.id.Erase(); Octahedron.gc_id.Erase(); Octahedron.registeredDevice.Erase();
			if (Octahedron.processing) Octahedron.SetProcessing(false, false);
		}
	}

	// the game's statics as a new process starts with them (all tests share one process)
	protected static void Statics()
	{
		SaveCentral.initialized = false;
		Game2.instance = null;
		Game2.onSetupRound = null;
		Profile.currentProfile = null;
		Options.language = null;
		Options.lefty = null;
		Interface.disableZoneInteraction = PopupBattleResult.onBattle = PopupResult.enteredRate = ifcOptions.deployed = Publi.onVideo = false;
		ifcPremium.interstitial = ifcPremium.videoToll = Game2.blockInteractionAuto = Game2.blockInteractionForce = Drawing.simonTurn = false;
		Game2.timerunning = true;
		typeof(ServerConfigs).GetField("initialized", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, false);
	}

	public virtual void Dispose()
	{
		EngineHost.Reset();
		// the bundled texts back, where a test loaded texts of its own
		EngineHost.resourcesPath = resources;
		EngineHost.systemLanguage = SystemLanguage.English;
		Options.language = null;
		Localization.Initialize();
		try { Directory.Delete(dir, true); } catch (IOException) { }
	}

	// A resource of this test's own: Resources.Load then reads this test's folder only.
	protected void Resource(string _path, string _text)
	{
		EngineHost.resourcesPath = Path.Combine(dir, "Resources");
		string file = Path.Combine(EngineHost.resourcesPath, _path);
		Directory.CreateDirectory(Path.GetDirectoryName(file));
		File.WriteAllText(file, _text);
	}

	// The game's data as Game2.Awake builds it, from a level script whose entries are separated by spaces here.
	protected Profile Data(string _script)
	{
		Resource("Archlevel/data.txt", _script.Replace(' ', '\t'));
		LevelSystem.Initialize();
		SaveCentral.Initialize();
		Options.Initialize();
		Purchases.Initialize();
		Profile.Initialize();
		return Profile.currentProfile;
	}

	// Game2 without Awake (inactive), for rules that only read its round state.
	protected static Game2 Idle(Level _level, int _seed = 1)
	{
		GameObject go = new GameObject("Game2");
		go.SetActive(false);
		Game2.instance = go.AddComponent<Game2>();
		Game2.instance.rd = new System.Random(_seed);
		Game2.instance.currentLevel = _level;
		Game2.instance.currentRound = _level == null ? null : _level.rounds[0];
		return Game2.instance;
	}
}
