// The host's commands (DESIGN.md, "The start"): wait, send, touch, cell, key, show, quit; each one line.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class Commands
{
	public const float frame = 1f / 30f;
	// the SDKs' continuations run here, on this thread, after each frame and each press
	public static readonly Pump pump = new Pump();

	// runs one command; false when the game is over (quit, or the game called Application.Quit)
	public static bool Run(string line, TextWriter output)
	{
		string[] a = line.Trim().Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
		if (a.Length == 0 || a[0].StartsWith("#")) return true;
		try
		{
			switch (a[0])
			{
				case "wait": for (int i = Mathf.RoundToInt(float.Parse(a[1], CultureInfo.InvariantCulture) / frame); i > 0 && !EngineHost.quitRequested; i--) Step(); break;
				case "send":
					if (a.Length > 3) pump.Run(() => Find(a[1]).SendMessage(a[2], Arg(string.Join(" ", a.Skip(3)))));
					else pump.Run(() => Find(a[1]).SendMessage(a[2]));
					break;
				case "touch": Touch(Camera.main.WorldToScreenPoint(Find(a[1]).transform.position)); break;
				case "cell":
					var ci = Game2.instance.reflex_quad[int.Parse(a[1])].instances.First(c => c.originalX == int.Parse(a[2]) && c.originalY == int.Parse(a[3]));
					Touch(Camera.main.WorldToScreenPoint(ci.transform.position));
					break;
				case "key": EngineHost.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), a[1], true)); Step(); break;
				case "show": Show(output); break;
				case "quit": return false;
				default: output.WriteLine("unknown command: " + a[0]); break;
			}
		}
		catch (Exception e) { output.WriteLine("error: " + (a[0] == "cell" ? "no such cell" : e.Message)); }
		return !EngineHost.quitRequested;
	}

	static void Step() { pump.Run(() => EngineHost.Step(frame)); }

	static object Arg(string s)
	{
		int i; bool b;
		if (int.TryParse(s, out i)) return i;
		if (bool.TryParse(s, out b)) return b;
		return s;
	}

	// a touch (and mouse press) at a screen point: Began this frame, Ended the next
	static void Touch(Vector3 p)
	{
		EngineHost.mousePosition = p;
		foreach (var phase in new[] { TouchPhase.Began, TouchPhase.Ended })
		{
			EngineHost.SetTouches(new UnityEngine.Touch { fingerId = 0, phase = phase, position = p });
			Step();
		}
	}

	// "Root/child/grandchild"; "name#k" is the k-th child of that name (clones share a name)
	public static GameObject Find(string path)
	{
		Transform t = null;
		foreach (string part in path.Split('/'))
		{
			int h = part.LastIndexOf('#'), k = 0;
			string n = h > 0 && int.TryParse(part.Substring(h + 1), out k) ? part.Substring(0, h) : part;
			var all = t == null ? EngineHost.AllObjects().Select(g => g.transform).Where(x => x.parent == null) : Enumerable.Range(0, t.childCount).Select(t.GetChild);
			t = all.Where(x => x.name == n).ElementAtOrDefault(k);
			if (t == null) throw new ArgumentException("no object at " + path);
		}
		return t.gameObject;
	}

	public static string PathOf(Transform t) { return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name; }

	// every active Text with its path, then Game2's state and the model and input boards as rows of digits
	public static void Show(TextWriter output)
	{
		foreach (var go in EngineHost.AllObjects())
		{
			var t = go.GetComponent<Text>();
			if (t != null && t.isActiveAndEnabled && t.text != "") output.WriteLine(PathOf(go.transform) + ": " + t.text.Replace("\n", " "));
		}
		var g = Game2.instance;
		if (g == null || g.currentLevel == null) return;
		output.WriteLine("game: level " + g.currentLevel.index + " " + g.currentLevel.id + (g.inGame ? " in game" : " over") + (g.pause ? " paused" : "") + " rounds " + g.roundsDone
			+ " time " + g.time.ToString("0.0", CultureInfo.InvariantCulture) + " levelTime " + g.levelTime.ToString("0.0", CultureInfo.InvariantCulture)
			+ " errors " + g.errors + " end " + g.endReason + (g.currentLevel.multiplayer ? " p1 " + g.p1_points + " p2 " + g.p2_points : ""));
		var d = g.currentDrawing;
		if (d == null || !g.inGame || g.reflex_quad[0].instances == null) return;
		Action<string, Cubi[,]> rows = (name, m) => // skulls print as x, bombs as b
		{
			output.WriteLine(name + ":");
			for (int y = 0; y < d.height; y++) output.WriteLine("  " + string.Concat(Enumerable.Range(0, d.width).Select(x => m[x, y].skull ? "x" : m[x, y].bomb ? "b" : m[x, y].rstate.ToString())));
		};
		rows("model", d.map);
		for (int i = 0; i < d.input.Count; i++) rows("input " + i + " (board " + Array.FindIndex(g.reflex_quad, r => r.reflex && r.inputIndex == i && r.original == d) + ")", d.input[i]);
	}
}
