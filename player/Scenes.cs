// The game's three scenes built in code, as Unity loads them from its scene files: 0 FirstLoad, 1 logo, 2 the game.
// Roots are made in the order Unity wakes them; a component's Start follows the order it was added in.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Audio;
using SymmetriaNS;

public static class Scenes
{
	public static void RegisterAll()
	{
		EngineHost.RegisterScene(0, Scene0);
		EngineHost.RegisterScene(1, Scene1);
		EngineHost.RegisterScene(2, Scene2);
	}

	// ---- helpers: a child object, a child with a component, a RectTransform of a given width, a Text
	static Transform Node(string name, Transform parent = null, bool active = true, float width = -1)
	{
		var g = new GameObject(name);
		if (parent != null) g.transform.SetParent(parent, false);
		// A width of -1, the default, adds no RectTransform; any width of zero or more adds one
		// whose rect is that width by 100 at the origin.
		if (width >= 0) g.AddComponent<RectTransform>().rect = new Rect(0, 0, width, 100);
		g.SetActive(active);
		return g.transform;
	}
	/// <summary>
	/// Builds the node and adds T through Add, so the component is recorded for FillBlanks.
	/// </summary>
	static T C<T>(string name, Transform parent = null, bool active = true, float width = -1) where T : Component
	{
		return Add<T>(Node(name, parent, active, width).gameObject);
	}
	/// <summary>
	/// Components recorded by Add since the last FillBlanks; FillBlanks walks the list and then
	/// clears it, so each scene builder handles only its own components.
	/// </summary>
	static readonly System.Collections.Generic.List<Component> made = new System.Collections.Generic.List<Component>();
	static T Add<T>(GameObject g) where T : Component { T c = g.AddComponent<T>(); made.Add(c); return c; }
	static GameObject G(string name, Transform parent, bool active = true) { return Node(name, parent, active).gameObject; }
	/// <summary>
	/// The cast depends on Node's width branch having added a RectTransform, so the width passed
	/// here must not be negative.
	/// </summary>
	static RectTransform R(string name, Transform parent, float width = 100) { return (RectTransform)Node(name, parent, true, width); }
	/// <summary>
	/// Makes a Text with an initial string; an id of zero or more also adds a LocalizedText with
	/// that id, and a null index is stored as an empty string.
	/// </summary>
	static Text Tx(string name, Transform parent, string text = "", string index = null, int id = -1)
	{
		var t = C<Text>(name, parent);
		t.text = text;
		// For example, index "rate" with id 0 gives index "rate" and id 0, while a null index with
		// id 15 gives index "" and id 15.
		if (id >= 0) { var l = Add<LocalizedText>(t.gameObject); l.index = index ?? ""; l.id = id; }
		return t;
	}
	/// <summary>
	/// Makes n objects named name0 to name(n-1) under parent; Many("laser", t, 4, ...) gives laser0
	/// to laser3, whose distinct names Commands.Find can reach without a #k suffix.
	/// </summary>
	static T[] Many<T>(string name, Transform parent, int n, Func<string, Transform, T> make) { return Enumerable.Range(0, n).Select(i => make(name + i, parent)).ToArray(); }
	/// <summary>
	/// Each scene builder starts with its own root Main Camera, with orthographicSize 8 and placed
	/// at z = -10.
	/// </summary>
	static Camera MainCamera()
	{
		var c = C<Camera>("Main Camera");
		c.orthographicSize = 8;
		c.transform.position = new Vector3(0, 0, -10);
		return c;
	}

	// fills the asset references of every behaviour built (sprites, materials, textures, clips, curves, palettes) with blank objects
	static void FillBlanks()
	{
		// Components that are not MonoBehaviours are skipped. The loop climbs from each
		// behaviour's type through its base types and stops at the first type from MonoBehaviour's
		// assembly, so engine fields are left alone; DeclaredOnly keeps a field from being visited
		// again at each level.
		foreach (var c in made.OfType<MonoBehaviour>())
			for (Type t = c.GetType(); t.Assembly != typeof(MonoBehaviour).Assembly; t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && f.GetValue(c) == null) f.SetValue(c, Blank(f.FieldType, f.Name));
		// Cleared so the next builder starts empty and does not blank components from an earlier
		// scene.
		made.Clear();
	}
	static object Blank(Type t, string name)
	{
		// Colour arrays get 13 entries: red and green step through thirds and blue falls from 1;
		// for i = 5 that is (1/3, 1/3, 1 - 5/13).
		if (t == typeof(Color[])) return Enumerable.Range(0, 13).Select(i => new Color((i % 4) / 3f, ((i / 4) % 4) / 3f, 1 - i / 13f)).ToArray();
		if (t == typeof(AnimationCurve)) return new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
		// Sprite arrays get 11 sprites named after the field with an index, so a field named
		// digits gets digits0 to digits10.
		if (t == typeof(Sprite[])) return Enumerable.Range(0, 11).Select(i => new Sprite { name = name + i }).ToArray();
		if (t == typeof(Texture2D)) return new Texture2D(8, 8, TextureFormat.Alpha8, false) { name = name };
		// Any other type gives null. Only Sprite, Material, AudioClip and AudioMixerGroup reach
		// Activator, which needs a public parameterless constructor on each of them.
		if (t != typeof(Sprite) && t != typeof(Material) && t != typeof(AudioClip) && t != typeof(AudioMixerGroup)) return null;
		var o = (UnityEngine.Object)Activator.CreateInstance(t);
		o.name = name;
		return o;
	}

	// ---- scene 0: the splash
	static void Scene0()
	{
		MainCamera();
		// FirstLoad gets its logo renderer and Loading text as children; FillBlanks then fills the
		// asset fields still left null.
		var f = C<FirstLoad>("FirstLoad");
		f.logo = C<SpriteRenderer>("logo", f.transform);
		f.loading = Tx("loading", f.transform, "Loading...");
		FillBlanks();
	}

	// ---- scene 1: the logo, its texts, the starites kept for scene 2 and the background
	static void Scene1()
	{
		MainCamera();
		var l = C<logo>("logo");
		l.renderer = C<SpriteRenderer>("symbol", l.transform);
		l.texts = new[] { Tx("title", l.transform, "SYMMETRIA"), Tx("studio", l.transform, "Example Studio"), Tx("loading", l.transform, "Loading...") };
		l.fondue = C<SpriteRenderer>("background", l.transform);
		l.color1 = new Color(0.05f, 0.05f, 0.2f);
		l.color2 = new Color(0.2f, 0.1f, 0.4f);
		// The starites get their own root node rather than sitting under the logo object.
		var stars = Node("starites");
		l.starites = Many("starite", stars, 12, (n, p) => C<FXStarite>(n, p));
		for (int i = 0; i < l.starites.Length; i++)
		{
			var s = l.starites[i];
			// Each starite's renderer sits on the starite's own object and is recorded through
			// Add.
			s.sprRenderer = Add<SpriteRenderer>(s.gameObject);
			// These formulas scatter the twelve over x -4.5 to 3.5 and y -8 to 7; for i = 1, 37 %
			// 9 = 1 gives x = -3.5 and 53 % 16 = 5 gives y = -3.
			s.transform.position = new Vector3((i * 37) % 9 - 4.5f, (i * 53) % 16 - 8, 0);
			// Scales run 0.05 to 0.30 in steps of 0.05 and repeat every six starites.
			s.transform.localScale = Vector3.one * (0.05f + (i % 6) * 0.05f);
		}
		FillBlanks();
	}

	// ---- scene 2: the game
	static void Scene2()
	{
		// statics an earlier load of this scene left behind (tests load it again after EngineHost.Reset)
		IfcZone.zoneInstances = null;
		// The ?. operator skips a list that is null; otherwise entries that compare equal to null
		// are dropped before this load adds its own.
		FXEstrellitas.stars?.RemoveAll(s => s == null);
		FXEstrellitas.localStars?.RemoveAll(s => s == null);
		var cam = MainCamera();
		C<MelvovexAudio>("MelvovexAudio");

		// prefabs, under an inactive root so that only their clones wake
		var pre = Node("Prefabs", null, false);
		// This one line object serves as the line prefab for fxFullWave, FXQuakeWave and every
		// board.
		var line = G("line", pre); Add<SpriteRenderer>(line);
		var wave = C<Wave>("wave", pre);
		wave.twave = C<SpriteRenderer>("ring", wave.transform).transform;
		var empty = C<EmptyTip>("emptyTip", pre);
		C<SpriteRenderer>("mid", empty.transform); C<SpriteRenderer>("end", empty.transform);
		var full = C<FullTip>("fullTip", pre);
		C<SpriteRenderer>("cross", full.transform);
		var cubi = C<CubiInstance>("cubi", pre);
		cubi.ownObj = Add<SpriteRenderer>(cubi.gameObject);
		// The cubi renderer gets a named Material of its own.
		cubi.ownObj.sharedMaterial = new Material { name = "cubi" };
		cubi.voidObj = C<SpriteRenderer>("void", cubi.transform);
		cubi.fullObj = C<SpriteRenderer>("full", cubi.transform);
		// These point at the prefab objects above, which sit under the inactive Prefabs root.
		cubi.waveObj = wave.gameObject; cubi.emptyTipObj = empty.gameObject; cubi.fullTipObj = full.gameObject;
		var fullWave = C<fxFullWave>("fullWave", pre);
		fullWave.line = line;
		var bomb = C<Bomb>("bomb", pre);
		Add<SpriteRenderer>(bomb.gameObject);
		C<Text>("count", Node("clock", bomb.transform));
		var thunder = C<FXRayo>("thunder", pre);
		C<SpriteRenderer>("ray", thunder.transform);
		var mine = G("mine", pre); Add<SpriteRenderer>(mine);

		// systems reached through their static instance
		C<Overseer>("Overseer").cubiPrefab = cubi.gameObject;
		C<Publi_Appodeal>("Publi_Appodeal");
		C<Publi_Unity>("Publi_Unity");
		C<AverageSystem>("AverageSystem");
		C<Purchases>("Purchases");
		C<CubiNumbers>("CubiNumbers");
		C<WaveGeneric>("WaveGeneric").waveObj = wave.gameObject;
		var hide = C<HideDrawing>("HideDrawing");
		hide.rend = Add<SpriteRenderer>(hide.gameObject);
		// HideDrawing's renderer gets a sprite built on a 64x64 texture.
		hide.rend.sprite = new Sprite(new Texture2D(64, 64, TextureFormat.Alpha8, false));
		var larry = C<Larry>("Larry");
		larry.renderers = new Renderer[] { Add<SpriteRenderer>(larry.gameObject) };
		C<FXQuakeWave>("FXQuakeWave").line = line;
		var laser = C<LaserFX>("LaserFX");
		// Four laser nodes and two beam nodes as children of LaserFX.
		laser.lasers = Many("laser", laser.transform, 4, (n, p) => Node(n, p));
		laser.beams = Many("beam", laser.transform, 2, (n, p) => Node(n, p));
		C<PatataBomb>("PatataBomb");

		// the interface; ifcIngame is added first so that its Start (which sets its instance) runs before Interface's
		var ui = Node("Interface");
		var ing = Ingame(ui, fullWave.gameObject);
		var itf = Add<Interface>(ui.gameObject);
		// Interface fields are set after Add but before FillBlanks, which sees them set and leaves
		// them as they are.
		itf.mainCamera = cam;
		itf.ingameObject = ing.gameObject;
		Node("banner", ing.transform, false);
		itf.popupVeil = C<Veil>("veil", ui, false);
		Add<Image>(itf.popupVeil.gameObject);
		itf.backgroundGrad = G("background", ui);
		itf.optionsButton = G("optionsButton", ui);
		itf.leftFlechita = G("left", ui);
		itf.rightFlechita = G("right", ui);
		itf.rateMain = G("rateMain", ui);
		itf.premiumLabel = R("premiumLabel", ui);
		itf.premiumLabelText = Tx("price", itf.premiumLabel);
		itf.premiumLabelNova = R("premiumLabelNova", ui);
		itf.logoRenderer = C<Image>("logo", ui);
		Add<Gradient>(itf.logoRenderer.gameObject);
		// The renderer sits on an active child of the inactive uberVeil node, so it is not in the
		// active hierarchy until uberVeil is turned on.
		itf.uberVeil = C<SpriteRenderer>("veil", Node("uberVeil", ui, false));
		itf.p1Area = C<SpriteRenderer>("p1Area", ui).transform;
		itf.p2Area = C<SpriteRenderer>("p2Area", ui).transform;
		itf.mpLineMark = Node("mpLineMark", ui);
		itf.contColors = new[] { new Color(0.2f, 0.7f, 1f), new Color(1f, 0.6f, 0.2f), new Color(0.5f, 1f, 0.4f), new Color(1f, 0.3f, 0.6f), new Color(0.8f, 0.5f, 1f) };
		// The chained assignment makes both disabledColor and disabledText grey.
		itf.disabledColor = itf.disabledText = Color.grey;
		itf.disabledTextCurrent = Color.white;
		itf.menuBackgroundColor = new Color(0.05f, 0.05f, 0.2f);
		Popups(itf, ui);

		// the stars behind the menu (they need Interface awake), the menu and the constellations
		var stars = C<FXEstrellitas>("stars");
		itf.stars = stars.gameObject;
		stars.colors = new[] { Color.white, new Color(1f, 0.9f, 0.5f), new Color(0.6f, 0.8f, 1f) };
		var world = Node("World");
		var menu = C<ifcMainMenu>("menu", world);
		// menuT and mainMenu both hold the menu's transform.
		itf.menuT = itf.mainMenu = menu.transform;
		itf.main_menu = menu;
		menu.campaign = C<Button>("campaign", menu.transform); menu.survival = C<Button>("survival", menu.transform);
		menu.battle = C<Button>("battle", menu.transform); menu.facebook = C<Button>("facebook", menu.transform);
		// The multiplayer button starts inactive; the other four menu buttons start active.
		menu.multiplayer = C<Button>("multiplayer", menu.transform, false);
		Add<Image>(C<BackStar>("backStar", menu.transform).gameObject);
		// patitas is made as a child of the menu, next to nova rather than under it.
		C<FX_Nova>("nova", menu.transform).patitas = Node("patitas", menu.transform);
		// Zones goes under World after the menu has been built.
		Zones(itf, world);
		var mountains = C<FXMountain>("mountains");
		itf.mountains = mountains.transform;
		mountains.mountains = Many("mountain", mountains.transform, 13, (n, p) => Node(n, p));

		// the game and its boards
		var game = Node("Game");
		// Every board is a DrawingInstance under Game, wired to the shared cubi, mine, bomb,
		// thunder and line prefabs.
		Func<string, DrawingInstance> board = n =>
		{
			var d = C<DrawingInstance>(n, game);
			d.cubiObject = cubi.gameObject; d.mine = mine; d.bomb = bomb.gameObject; d.thunder = thunder.gameObject; d.line = line;
			return d;
		};
		var g2 = Add<Game2>(game.gameObject);
		g2.model_quad = board("model");
		// Nine boards named board0 to board8; board0 is also the one the laser effect and
		// HideDrawing get.
		g2.reflex_quad = Many("board", game, 9, (n, p) => board(n));
		laser.laserDrawing = g2.reflex_quad[0];
		hide.drawing = g2.reflex_quad[0];
		// button labels (LocalizedText, ids of L_EN.txt); a button that has no object yet gets one
		foreach (var l in ("World/menu/campaign 26,World/menu/survival 2,World/menu/battle 22,World/menu/facebook interface:0,Interface/optionsButton 4,"
			+ "Interface/preLevel/continue 24,Interface/preLevel/back 23,Interface/result/winButtons/continue 24,Interface/result/back 23,Interface/result/repeat 12,"
			+ "Interface/battleResult/retry 12,Interface/battleResult/back 23,Interface/survival/panel/play 3,Interface/premium/back 23,Interface/rate/rate rate:0,"
			+ "Interface/rate/back 23,Interface/credits/back 23,Interface/premReward/continue 24,Interface/ingame/pauseMenu/normal/resume 24,"
			+ "Interface/ingame/pauseMenu/normal/restart 12,Interface/optionsPanel/options/scroll/credits 15").Split(','))
		{
			// Each entry is "path id" or "path index:id"; "Interface/rate/rate rate:0" gives index
			// rate and id 0, while "World/menu/campaign 26" gives a null index and id 26.
			string[] w = l.Split(' '), id = w[1].Split(':');
			// k splits the path at its last slash into the parent path and the button's name, such
			// as Interface/rate and rate.
			int k = w[0].LastIndexOf('/');
			// The parent has to exist already, because only the last part of the path is ever
			// created.
			var p = EngineHost.Find(w[0].Substring(0, k)).transform;
			// p.Find looks for the named direct child; where there is none, as with
			// Interface/preLevel/continue, which Popups never makes, Node creates it, and the
			// label Text goes under it.
			Tx("label", p.Find(w[0].Substring(k + 1)) ?? Node(w[0].Substring(k + 1), p), "", id.Length > 1 ? id[0] : null, int.Parse(id[id.Length - 1]));
		}
		// FillBlanks comes last, so it reaches every component added above, the labels included.
		FillBlanks();
	}

	// ---- the in-game interface: bar, headers, stars, buttons, tutorials and the pause menu
	static ifcIngame Ingame(Transform ui, GameObject fullWave)
	{
		var ig = C<ifcIngame>("ingame", ui);
		var t = ig.transform;
		// Five plain Texts with these names, with no ifcIngame field assigned to them here.
		foreach (var n in new[] { "p1_label", "p1_points", "p2_points", "countdown", "countdown2" }) Tx(n, t);
		Node("fermer", t);
		var footer = R("footer", t);
		var header = R("header", t);
		// The bar is 1087 wide; its fill Image is 100 wide.
		var bar = R("bar", t, 1087);
		C<Image>("fill", bar, true, 100);
		ig.barText = Tx("time", bar);
		ig.barColors = new[] { new Color(0.3f, 0.9f, 0.4f), new Color(1f, 0.8f, 0.2f), new Color(1f, 0.3f, 0.3f) };
		ig.pauseButton = G("pause", footer);
		ig.unpauseButton = G("unpause", footer);
		ig.freeHintsButton = G("freeHints", footer);
		C<FXParpadeoBoton>("glow", ig.freeHintsButton.transform);
		ig.hintsBackButton = G("hintsBack", footer);
		ig.hintsButton = Node("hints", footer);
		ig.hintsWave = C<Image>("wave", ig.hintsButton);
		ig.title = Tx("title", header);
		ig.subtitle = Tx("subtitle", header);
		ig.survivalBestLabel = Tx("label", Node("best", header));
		ig.survivalBestLabelIcon = G("icon", ig.survivalBestLabel.transform.parent);
		// The first stars row holds b0 to b3, the inactive st1 to st3 and sto1 to sto3, and the
		// texts s1 to s3; s is reused below for a second row.
		var s = Node("stars", header);
		ig.starsParent = s.gameObject;
		ig.b0 = R("b0", s); ig.b1 = R("b1", s); ig.b2 = R("b2", s); ig.b3 = R("b3", s);
		ig.st1 = G("st1", s, false); ig.st2 = G("st2", s, false); ig.st3 = G("st3", s, false);
		ig.sto1 = C<Image>("sto1", s, false).gameObject; ig.sto2 = C<Image>("sto2", s, false).gameObject; ig.sto3 = C<Image>("sto3", s, false).gameObject;
		ig.s1 = Tx("s1", s); ig.s2 = Tx("s2", s); ig.s3 = Tx("s3", s);
		s = Node("stars2", header);
		ig.starsParent2 = s.gameObject;
		ig.b4 = R("b4", s); ig.b5 = R("b5", s);
		ig.st4 = G("st4", s, false);
		ig.sto4 = C<Image>("sto4", s, false).gameObject;
		ig.s4 = Tx("s4", s);
		ig.cartela = R("cartela", t);
		Add<Image>(ig.cartela.gameObject);
		ig.cartelaText = Tx("text", ig.cartela);
		ig.p7 = G("p7", t); ig.p8 = G("p8", t);
		ig.powerup0 = G("powerup0", t);
		ig.zoneColors = Node("zoneColors", t);
		ig.zoneMultiplayer = Node("zoneMultiplayer", t);
		ig.fxFullWave = fullWave;
		// Makes an inactive Tutorial for a given round, with one Text and two objects in
		// single-element arrays and a symmetry node.
		Func<string, int, Tutorial> tuto = (n, round) =>
		{
			var u = C<Tutorial>(n, t, false);
			u.round = round;
			u.texts = new[] { Tx("text", u.transform) };
			u.texts2 = new[] { G("texts2", u.transform) };
			u.texts3 = new[] { G("texts3", u.transform) };
			u.symmetry = Node("symmetry", u.transform);
			return u;
		};
		ig.tutorial1 = tuto("tutorial1", 0);
		// tutorial1b, for round 1, is linked through tutorial1 rather than to ifcIngame directly.
		ig.tutorial1.tutorial2 = tuto("tutorial1b", 1);
		ig.tutorial2 = tuto("tutorial2", 0);
		ig.tutorial3 = tuto("tutorial3", 0);
		// The pause menu starts inactive and is 1080 wide; both ig.ifcPause and p hold it.
		var p = ig.ifcPause = C<ifcPause>("pauseMenu", t, false, 1080);
		var normal = Node("normal", p.transform);
		p.normalMode = normal.gameObject;
		p.button1 = G("restart", normal); p.button2 = G("quit", normal);
		p.title = Tx("title", normal); p.subtitle = Tx("subtitle", normal); p.backText = Tx("backText", normal);
		p.button = C<Button>("resume", normal);
		p.hint = G("hint", normal); p.hintToggle = G("check", p.hint.transform); p.hintText = Tx("label", p.hint.transform);
		p.colorh = G("colorh", normal); p.colorhToggle = G("check", p.colorh.transform); p.colorhText = Tx("label", p.colorh.transform);
		// The hint mode is a child of the pause menu itself, next to normal.
		p.hintMode = G("hints", p.transform);
		p.buyText = Tx("buy", p.hintMode.transform);
		return ig;
	}

	// ---- popups and screens over the menu
	static void Popups(Interface itf, Transform ui)
	{
		// Each call gives two RectTransforms 1080 wide, named n0 and n1.
		Func<string, Transform, RectTransform[]> banners = (n, p) => new[] { R(n + "0", p, 1080), R(n + "1", p, 1080) };
		// Every popup starts inactive.
		var pre = itf.popupPreLevel = C<PopupPreLevel>("preLevel", ui, false);
		var t = pre.transform;
		pre.title = Tx("title", t);
		pre.banners = banners("banner", t);
		var icon = C<ifcIconGameplay>("icon", Node("icons", t));
		icon.image = Add<Image>(icon.gameObject);
		Add<LayoutElement>(icon.gameObject);
		pre.icons = new System.Collections.Generic.List<ifcIconGameplay> { icon };
		pre.tip = R("tip", t);
		Node("arrow", pre.tip);
		pre.tipText = Tx("text", pre.tip);
		// The tip is turned off only after its arrow and text have been made under it.
		pre.tip.gameObject.SetActive(false);

		var prem = itf.popupPremReward = C<PopupPremReward>("premReward", ui, false);
		t = prem.transform;
		prem.banners = banners("banner", t);
		prem.mainText = Tx("text", t);
		prem.novaCrown = G("crown", t); prem.novaScepter = G("scepter", t);

		var res = itf.popupResult = C<PopupResult>("result", ui, false);
		t = res.transform;
		res.title = Tx("title", t); res.levelLabel = Tx("level", t); res.score = Tx("score", t);
		res.best = Tx("best", t); res.best_num = Tx("bestTime", t); res.average = Tx("average", t); res.average_num = Tx("averageTime", t);
		foreach (var f in new[] { "repeat", "forward", "repeatHighlight", "forwardHighlight", "repeat2", "forward2", "repeatHighlight2", "forwardHighlight2", "winGO", "loseGO", "winButtons", "loseButtons", "rain", "novaSad", "averageIcon" })
			typeof(PopupResult).GetField(f).SetValue(res, G(f, t));
		// The continue button goes under winButtons, which the loop above has just set.
		res.continueButton = C<Button>("continue", res.winButtons.transform);
		res.flare = C<FlareFX>("flare", t).gameObject;
		res.flare.GetComponent<FlareFX>().flares = Many("flare", res.flare.transform, 3, (n, p) => C<SpriteRenderer>(n, p));
		// RainFX is added to the rain object made by the loop.
		Add<RainFX>(res.rain);
		C<FXHappyNova>("nova", res.winGO.transform);
		res.stars = Many("star", t, 3, (n, p) => G(n, p));
		res.background = C<SpriteRenderer>("background", t);
		res.successColor = new Color(0.2f, 0.5f, 0.3f); res.failColor = new Color(0.5f, 0.2f, 0.2f); res.normalColor = new Color(0.05f, 0.05f, 0.2f);
		res.tip = G("tip", t);
		Node("arrow", res.tip.transform);
		res.tipText = Tx("text", res.tip.transform);
		res.banners = banners("banner", t);

		var bat = itf.popupBattleResult = C<PopupBattleResult>("battleResult", ui, false);
		t = bat.transform;
		bat.p1_label1 = Tx("p1_label", t); bat.p1_label2 = Tx("p1_points", t); bat.p2_label1 = Tx("p2_label", t); bat.p2_label2 = Tx("p2_points", t);
		bat.nova = Node("nova", t);
		bat.starStub1 = G("star", Node("stars1", t), false); bat.starStub2 = G("star", Node("stars2", t), false);
		bat.stars1 = new List<GameObject>(); bat.stars2 = new List<GameObject>(); // as the scene's serializer gives them

		var sur = itf.survival1 = C<ifcSurvival1>("survival", ui, false);
		t = sur.transform;
		sur.panel = R("panel", t, 1080);
		sur.title = Tx("title", sur.panel); sur.best = Tx("best", sur.panel); sur.score = Tx("score", sur.panel); sur.newRecord = Tx("record", sur.panel);

		var pm = itf.premium = C<ifcPremium>("premium", ui, false);
		t = pm.transform;
		pm.price = Tx("price", t);
		pm.back = G("back", t); pm.premium = G("offer", t); pm.premiumDone = G("done", t);
		pm.main = Node("main", t);
		pm.rend1 = C<Image>("image1", t); pm.rend2 = C<Image>("image2", t);

		var rate = itf.ifcRate = C<ifcRate>("rate", ui, false);
		rate.title = Tx("title", rate.transform); rate.message = Tx("message", rate.transform);
		// The share panel is made under the result popup, not under the interface root.
		var nova = itf.novaShare = C<ifcShare>("nova", res.transform, false);
		nova.message = Tx("message", nova.transform);
		itf.credits = C<Credits>("credits", ui, false);
		// The credits text has localized id 15 and an empty index.
		Tx("text", itf.credits.transform, "", null, 15);
		var sh = itf.hshare = C<HShare>("share", ui, false);
		itf.share = sh.gameObject;
		sh.cam = C<Camera>("camera", sh.transform);
		// The share camera starts disabled.
		sh.cam.enabled = false;
		sh.constellation = Tx("constellation", sh.transform); sh.level = Tx("level", sh.transform); sh.time = Tx("time", sh.transform); sh.time2 = Tx("time2", sh.transform);

		// options, in a panel that the game hides during games and the rate screen
		var op = itf.options = C<ifcOptions>("options", Node("optionsPanel", ui), false, 316);
		t = op.transform;
		// The cast depends on the width of 316 having given the options object a RectTransform.
		op.parentRect = (RectTransform)t;
		op.scroll = C<ScrollRect>("scroll", t);
		// From here t is the scroll, so every option row below goes under it.
		t = op.scroll.transform;
		// Makes an option node named n with a child named check and returns that child, so the
		// option node is the check's parent.
		Func<string, GameObject> check = n => G("check", Node(n, t));
		op.languages = new[] { "english", "spanish", "portuguese" }.Select(check).ToArray();
		// Each language label goes on the option node; english gets "English", and so on in the
		// same order.
		op.languagest = op.languages.Select((g, i) => Tx("label", g.transform.parent, new[] { "English", "Español", "Português" }[i])).ToArray();
		// Finds the option node by name, so check(n) must run first; an id of -1 adds no
		// LocalizedText.
		Func<string, int, Text> label = (n, id) => Tx("label", t.Find(n), "", null, id);
		op.music = check("music"); op.musict = label("music", 13);
		op.sound = check("sound"); op.soundt = label("sound", 14);
		op.tips = check("tips"); op.tipst = label("tips", -1);
		op.colorHelp = check("colorHelp"); op.colorHelpt = label("colorHelp", -1);
		op.leftyCheck = check("lefty"); op.leftyt = label("lefty", -1);
		op.notimeCheck = check("notime"); op.notimet = label("notime", -1);
		op.gcenterEnabled = check("gameCenter"); op.gameCenterEnabled = label("gameCenter", -1);
		// gameCenter was made by check on the line above.
		op.gameCenterTitle = Tx("title", t.Find("gameCenter"));
		op.gCenterOpen = G("open", t.Find("gameCenter"));
		op.back = G("back", t); op.restore = G("restore", t); op.code = G("code", t);
		op.textFacebook = Tx("facebook", t); op.textTwitter = Tx("twitter", t);
		op.id = Tx("id", t); op.version = Tx("version", t);
		var code = op.codes = C<Code>("codes", t);
		// The code entry panel starts inactive.
		code.codeMode = G("panel", code.transform, false);
		code.field = C<InputField>("field", code.codeMode.transform);
		code.message = Tx("message", code.codeMode.transform);
		code.textError = Color.red; code.textNormal = Color.white; code.textSuccess = Color.cyan;
	}

	// ---- the constellations: level template, two titles and two stars-left labels (children 0-4), then the five zones
	static void Zones(Interface itf, Transform world)
	{
		itf.zonesT = Node("zones", world);
		itf.zonesT.localPosition = new Vector3(0, -18, 0);
		// Scaled to 1/45, the zones' local spacing of 674.4993 becomes about 14.99 world units.
		itf.zonesT.localScale = Vector3.one / 45f;
		var slide = itf.zonesTslide = Node("slide", itf.zonesT);
		var lv = C<ifcLevel>("level", slide, false);
		lv.glow = C<SpriteRenderer>("glow", lv.transform);
		lv.graphicTransform = Node("graphic", lv.transform);
		lv.backSprite = C<SpriteRenderer>("back", lv.graphicTransform);
		lv.overSprite = C<SpriteRenderer>("over", lv.graphicTransform);
		lv.textSprites = Many("digit", lv.graphicTransform, 2, (n, p) => C<SpriteRenderer>(n, p));
		lv.outlineWave = C<FX_MenuWave>("wave", lv.graphicTransform);
		lv.outlineWave.waveSprite = Add<SpriteRenderer>(lv.outlineWave.gameObject);
		Tx("title1", slide); Tx("title2", slide);
		// The stars-left labels starsLeft1 and starsLeft2 start inactive, each with a box holding
		// a count Text.
		for (int i = 1; i <= 2; i++)
		{
			var sl = C<ifcStarsLeft>("starsLeft" + i, slide, false);
			sl.box = Node("box", sl.transform);
			sl.count = Tx("count", sl.box);
		}
		for (int i = 0; i < 5; i++)
		{
			var z = C<IfcZone>("zone" + i, slide);
			z.zoneIndex = i;
			z.transform.localPosition = new Vector3(i * 674.4993f, 0, 0);
			z.starsleftAnchor = Node("starsLeftAnchor", z.transform);
			z.starsleftAnchor.localPosition = new Vector3(0, -250, 0);
			// Odd-numbered zones get their stars-left label inverted.
			z.invertStarsleft = i % 2 == 1;
			int n = Zone.ZoneCount(i);
			// Positions snake in rows of four that are 90 apart, from x -135 to 135, with each row
			// 70 below the last from y 200; j = 0 to 3 runs -135 to 135 at y 200, j = 4 is x 135
			// at y 130, and j = 7 is x -135 at y 130.
			z.lPositions = Enumerable.Range(0, n).Select(j => new Vector3(((j / 4) % 2 == 0 ? j % 4 : 3 - j % 4) * 90 - 135, 200 - (j / 4) * 70, 0)).ToArray();
			z.imSizes = Enumerable.Repeat(1f, n).ToArray();
		}
	}
}
