// Rules of the texts (sections, plurals, languages, capitals), the code screen's errors, the averages' percent, the constellations' unlocks
// and their sky's stars, and the sound mixer's instances and fades.
using System;
using System.Linq;
using SymmetriaNS;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class TextZoneTests : TestData
{
	/// <summary>
	/// Entries are tab-separated and "## name" opens a section. "#one|many#" holds both plural
	/// forms, and "\\n" is an escaped line break.
	/// </summary>
	const string english = "Hello\tYou have #one star|many stars# in #one zone|many zones#\tLine\\nTwo\t## interface\tPlay\tOptions\t## codeerrors\tBad code\tUsed on this device\tExpired";

	[Fact]
	public void TextsByIdSectionPluralAndLanguage()
	{
		Resource("L_EN.txt", english);
		Resource("L_ES.txt", "Hola");
		Localization.Initialize();
		// Index 0 gives "ERR" and index 12, past the end, gives "NOT FOUND". Section indices count
		// from 0 after their header.
		Assert.Equal(("Hello", "You have one star in one zone", "You have many stars in many zones", "Line\nTwo", "Play", "Options", "Expired", "ERR", "NOT FOUND"),
			(Localization.GetText(1), Localization.GetText(2), Localization.GetText(2, true), Localization.GetText(3), Localization.GetText("interface", 0),
			Localization.GetText("interface", 1), Localization.GetText("codeerrors", 2), Localization.GetText(0), Localization.GetText(12)));
		// a capitalized label of a section
		LocalizedText label = new GameObject("label").AddComponent<LocalizedText>();
		// Refresh writes into this Text component.
		label.gameObject.AddComponent<Text>();
		label.index = "interface";
		label.capitalized = true;
		label.capitalizedSize = 10;
		label.Refresh();
		// Only the first letter is wrapped in a size tag of capitalizedSize.
		Assert.Equal("<size=10>P</size>lay", label.GetComponent<Text>().text);
		// Switching the system language makes Initialize load L_ES instead.
		EngineHost.systemLanguage = SystemLanguage.Spanish;
		Assert.True(Localization.Initialize());
		Assert.Equal("Hola", Localization.GetText(1));
	}

	[Fact]
	public void CodeScreenShowsTheErrorTheServerNames()
	{
		Resource("L_EN.txt", english);
		Localization.Initialize();
		GameObject go = new GameObject("code");
		Code code = go.AddComponent<Code>();
		code.message = go.AddComponent<Text>();
		code.textError = Color.red;
		// Fail feeds a server message to CodeStats.Failure and returns what the screen then shows.
		string Fail(string _message) { CodeStats.Failure(_message); return code.message.text; }
		Assert.Equal(("Bad code", "Used on this device", "Expired"), (Fail("Invalid code"), Fail("Already redeemed on this device"), Fail("This code is no longer available")));
		code.message.text = string.Empty;
		CodeStats.Redeem("ABCDEF");
		// After Redeem the screen shows "Expired" in the textError color.
		Assert.Equal(("Expired", Color.red), (code.message.text, code.message.color));
	}

	[Fact]
	public void PercentIsHalfAtTheAverageTime()
	{
		// Level A averages 40; survival averages 18.
		Resource("average.txt", "A|40\tsurvival|18");
		Data("lv|A r|0|4|6|30|0|1 1 st|60|40|30 m|2");
		AverageSystem.Initialize();
		AverageSystem avg = new GameObject("avg").AddComponent<AverageSystem>();
		avg.curve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
		avg.curveSurvival = new AnimationCurve(new Keyframe(0, 0), new Keyframe(.5f, .5f), new Keyframe(1, .8f));
		// On this linear curve the values follow 1 − t/80: at t=20 it is 1 − 0.25 = .75, and the
		// average 40 gives .5.
		Assert.Equal(new[] { 1, .75, .5, 0 }, new[] { 0, 20, 40, 80 }.Select(t => Math.Round(avg.GetPercent(0, t), 3)));
		// Index -1 reads the survival average and its curve: 18 of 36 gives .5 and 36 reaches the
		// last key .8.
		Assert.Equal(new[] { 0, .5, .8 }, new[] { 0, 18, 36 }.Select(t => Math.Round(avg.GetPercent(-1, t), 3)));
	}

	[Fact]
	public void ConstellationsOpenByGoldStarsOrPremiumAndCountTheirLevels()
	{
		Profile p = Data("lv|A r|0|4|6|30|0|1 1 st|60|40|30 m|1 lv|B r|0|4|6|30|0|1 1 st|60|40|30 m|1");
		string Open() => string.Concat(Enumerable.Range(0, 5).Select(z => Zone.ZoneUnlocked(z) ? "o" : "-"));
		Assert.Equal("o----", Open());
		p.records[0].UpdateRecord(1, 20, 0);
		p.records[1].UpdateRecord(1, 50, 0);
		// B's time of 50 leaves zone 1 closed; its 30 below opens it.
		Assert.Equal("o----", Open());
		p.records[1].UpdateRecord(1, 30, 0);
		Assert.Equal("oo---", Open());
		Purchases.premium.SetValue(true);
		Assert.Equal("ooooo", Open());

		// Zone edges: 9 is zone 0, 10 to 27 zone 1, 28 zone 2; -1 maps to 0 and 75 to 4.
		Assert.Equal(new[] { 0, 0, 1, 1, 2, 4, 4 }, new[] { -1, 9, 10, 27, 28, 62, 75 }.Select(Zone.ZoneIndexForLevel));
		p.level.SetValue(18);
		// At level 18, zone 1 is done but not finished, with completion .5.
		Assert.Equal((true, true, false, .5f, false), (Zone.ZoneFinished(0), Zone.ZoneDone(1), Zone.ZoneFinished(1), Zone.ZoneCompletion(1), Zone.ZoneDone(2)));

		// the sky's stars come up even when they wake before the interface
		FXEstrellitas.localStars = FXEstrellitas.stars = null;
		GameObject sky = new GameObject("stars");
		// The component is added while inactive, so its start-up only runs at SetActive(true).
		sky.SetActive(false);
		sky.AddComponent<FXEstrellitas>().colors = new[] { Color.white };
		sky.SetActive(true);
		Assert.InRange(FXEstrellitas.localStars.Count, 5, 6);
	}

	[Fact]
	public void MixerKeepsEachSoundItsInstanceAndFadesBackSmoothly()
	{
		Resource("MelvovexAudio/data.json", "{\"triggers\": [\"hum\", \"hum_stop\", \"blip\", \"blip_stop\"], \"sounds\": ["
			+ "{\"clip\": \"hum\", \"version\": 1, \"loop\": true, \"cancel\": true, \"triggers\": [{\"trigger\": \"hum\", \"fade\": true}], \"triggerCancels\": [{\"trigger\": \"hum_stop\", \"fade\": true}]},"
			+ "{\"clip\": \"blip\", \"version\": 1, \"cancel\": true, \"triggers\": [{\"trigger\": \"blip\"}], \"triggerCancels\": [{\"trigger\": \"blip_stop\"}]}]}");
		(float music, float sfx) = (MelvovexAudio.musicVolume, MelvovexAudio.sfxVolume);
		// Full volumes make a full fade-in read exactly 1; the finally block restores them.
		MelvovexAudio.musicVolume = MelvovexAudio.sfxVolume = 1;
		try
		{
			new GameObject("MelvovexAudio").AddComponent<MelvovexAudio>();
			void Frames(int _n) { for (int i = 0; i < _n; i++) EngineHost.Step(1 / 30f); }
			// the blip ends and its instance goes back to the pool; the hum takes it, and the blip's cancel leaves the hum playing
			MelvovexAudio.WEvent("blip");
			Frames(1);
			MelvovexAudio.WEvent("hum");
			MelvovexAudio.WEvent("blip_stop");
			// The hum is the first sound in the JSON, hence sounds[0].
			AudioSource hum = MelvovexAudio.instance.sounds[0].instances[0].source;
			Assert.True(hum.isPlaying);
			// faded in; a tenth of a second into its fading cancel the hum comes back from where its volume was
			Frames(40);
			Assert.Equal(1f, hum.volume);
			MelvovexAudio.WEvent("hum_stop");
			// 3 frames of 1/30 s is the tenth of a second into the fade-out.
			Frames(3);
			MelvovexAudio.WEvent("hum");
			Frames(1);
			Assert.InRange(hum.volume, .9f, 1f);
		}
		finally { (MelvovexAudio.musicVolume, MelvovexAudio.sfxVolume) = (music, sfx); }
	}
}
