// The start: does the Unity player's part. It builds what the game's first scene holds, sets Startup's
// inspector fields from the options, and runs frames at 60 a second, reading typed commands from stdin.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using UnityEngine;

static class Program
{
	static readonly BlockingCollection<string> lines = new BlockingCollection<string>();

	static int Main(string[] args)
	{
		string root = Application.RepoRoot();
		string data = Path.Combine(root, "player", "data");
		int scene = 1;
		var build = GameDefine.BUILD_PLATFORM.iPad;
		bool test = false, clean = false;
		string chart = null;
		int tick = 0;
		for (int i = 0; i < args.Length; ++i) {
			switch (args[i]) {
			case "--scene": scene = int.Parse(args[++i]); break;
			case "--platform": build = (GameDefine.BUILD_PLATFORM)Enum.Parse(typeof(GameDefine.BUILD_PLATFORM), args[++i]); break;
			case "--data": data = Path.GetFullPath(args[++i]); break;
			case "--clean": clean = true; break;
			case "--test": test = true; chart = Path.GetFullPath(args[++i]); if (i + 1 < args.Length && !args[i + 1].StartsWith("-")) tick = int.Parse(args[++i]); break;
			default: Console.Error.WriteLine("unknown option " + args[i]); return 2;
			}
		}
		if (clean && Directory.Exists(data)) Directory.Delete(data, true);
		Application.streamingAssetsPath = Path.Combine(root, "src", "StreamingAssets");
		Application.temporaryCachePath = Path.Combine(data, "cache");
		Application.persistentDataPath = Path.Combine(data, "persist");
		Directory.CreateDirectory(Application.temporaryCachePath);
		Directory.CreateDirectory(Application.persistentDataPath);
		if (Environment.GetEnvironmentVariable("GAME_SERVER_ROOT") == null)
			Environment.SetEnvironmentVariable("GAME_SERVER_ROOT", Path.Combine(root, "stubs", "server"));
		if (Environment.GetEnvironmentVariable("GAME_SERVER_SAVE") == null)
			Environment.SetEnvironmentVariable("GAME_SERVER_SAVE", Path.Combine(data, "server"));
		Directory.CreateDirectory(Environment.GetEnvironmentVariable("GAME_SERVER_SAVE"));

		new Thread(() => { string l; while ((l = Console.ReadLine()) != null) lines.Add(l); lines.CompleteAdding(); }) { IsBackground = true }.Start();
		Boot(scene, build, test, chart, tick);
		var clock = Stopwatch.StartNew();
		double next = 0, waitUntil = 0;
		const double frame = 1000.0 / 60;
		while (!PlayerLoop.QuitRequested) {
			if (clock.Elapsed.TotalMilliseconds >= waitUntil) {
				if (!lines.TryTake(out string line, 0)) {
					if (lines.IsCompleted) { Application.Quit(); break; }
				} else if (!Command(line.Trim(), clock.Elapsed.TotalMilliseconds, ref waitUntil)) {
					Application.Quit();
					break;
				}
			}
			if (PlayerLoop.QuitRequested) break; // a typed click may have quit (OnApplicationQuit has run): no frame after it
			double now = clock.Elapsed.TotalMilliseconds;
			if (now < next) { Thread.Sleep((int)Math.Ceiling(next - now)); continue; }
			next += frame;
			FeedTouches(now);
			PlayerLoop.RunFrame((float)(frame / 1000));
			if (PlayerLoop.LevelLoadRequested) Boot(scene, build, test, chart, tick);
		}
		return 0;
	}

	// What the first Unity scene holds, and the prefab layout that blank placeholders cannot carry (player/Prototype.cs).
	static void Boot(int scene, GameDefine.BUILD_PLATFORM build, bool test, string chart, int tick)
	{
		PlayerLoop.LevelLoadRequested = false;
		Prototype.Build(scene, build, test, chart, tick);
		Prototype.BuildQuickPlayPages();
		Prototype.BuildPlayLayout();
		Prototype.BuildAlbum();
		Prototype.BuildOptionScene();
		Prototype.BuildMainFrame();
		Prototype.BuildFriendsScene();
		Prototype.BuildMyPage();
		Prototype.BuildRankings();
		Prototype.BuildShop();
		Prototype.BuildNumbers();
		Prototype.BuildCommonPopup();
	}

	class Held { public int id; public Vector2 at; public double end; public bool begun, ended; }
	static readonly List<Held> touches = new List<Held>();
	static int nextFinger;

	// A typed touch begins on the next frame, stays until its time is up, then ends.
	static void FeedTouches(double now)
	{
		var list = new List<Touch>();
		touches.RemoveAll(h => h.ended);
		foreach (Held h in touches) {
			h.ended = h.begun && now >= h.end;
			list.Add(new Touch(h.id, h.at, !h.begun ? TouchPhase.Began : h.ended ? TouchPhase.Ended : TouchPhase.Stationary));
			h.begun = true;
		}
		Input.SetTouches(list.ToArray());
	}

	// One typed command; false ends the run.
	static bool Command(string line, double now, ref double waitUntil)
	{
		string[] w = line.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
		if (w.Length == 0) return true;
		switch (w[0]) {
		case "quit": return false;
		case "wait": waitUntil = now + double.Parse(w[1]); break;
		case "key": if (w[1] == "escape") Input.SetKeyDown(KeyCode.Escape); break;
		case "touch": string[] t = line.Split(' ', StringSplitOptions.RemoveEmptyEntries); touches.Add(new Held { id = nextFinger++, at = new Vector2(float.Parse(t[1]), float.Parse(t[2])), end = now + double.Parse(t[3]) }); break;
		case "pause": case "resume": PlayerLoop.Pause(w[0] == "pause"); break;
		case "show": Show(); break;
		case "click": Click(Find(w[1])); break;
		case "type": Type(Find(w[1]), w.Length > 2 ? w[2] : string.Empty); break;
		default: Console.WriteLine("unknown command: " + line); break;
		}
		return true;
	}

	static GameObject Find(string name)
	{
		GameObject go = GameObject.Find(name);
		if (go == null) Console.WriteLine("no object " + name);
		return go;
	}

	// The NGUI click: the object's own widget reacts, and the scene gets SceneButton's click message
	// (the scenes act on whichever of press, release and click a button's prefab sends, so one is sent).
	static void Click(GameObject go)
	{
		if (go == null) return;
		if (!UICamera.Click(go)) { Console.WriteLine("not clickable now: " + go.name); return; }
		Scene scene = SceneManager.GetCurrentScene();
		if (scene == null) return;
		// As the engine does for an event handler: an exception is logged, and the frames go on.
		try { scene.OnMessage(SceneButton.MSG_SCENEBTN_CLICK, go); }
		catch (Exception e) { UnityEngine.Debug.LogException(e); }
	}

	// As SceneInput does on submit.
	static void Type(GameObject go, string text)
	{
		if (go == null) return;
		UIInput input = go.GetComponent<UIInput>();
		if (input != null) input.text = text;
		// A scrolled list takes the typed position (0..1) as a drag would leave it.
		if (go.GetComponents<UIDraggableCircularPanel>().Length > 0) go.GetComponent<UIDraggableCircularPanel>().NormalizedPos = float.Parse(text, System.Globalization.CultureInfo.InvariantCulture);
		// A slider takes the typed value (0..1) as a drag would leave it.
		if (go.GetComponents<UISlider>().Length > 0) go.GetComponent<UISlider>().sliderValue = float.Parse(text, System.Globalization.CultureInfo.InvariantCulture);
		Scene scene = SceneManager.GetCurrentScene();
		if (scene != null) scene.OnMessage(SceneInput.MSG_SCENEINPUT_SUMMIT, new SceneInput.InputEvent { input = input, text = text });
	}

	static void Show()
	{
		var sb = new StringBuilder();
		Scene scene = SceneManager.GetCurrentScene();
		sb.AppendLine("scene: " + (scene == null ? "none" : scene.GetType().Name));
		foreach (UILabel label in UnityEngine.Object.FindObjectsOfType<UILabel>())
			if (label.enabled && label.gameObject.activeInHierarchy && !string.IsNullOrEmpty(label.text))
				sb.AppendLine("  " + label.name + ": " + label.text);
		// Pictures (news, album art, photos) and numbers drawn with digit sprites.
		foreach (UITexture t in UnityEngine.Object.FindObjectsOfType<UITexture>())
			if (t.enabled && t.gameObject.activeInHierarchy && t.mainTexture != null)
				sb.AppendLine("  " + t.transform.parent?.name + "/" + t.name + ": texture " + t.mainTexture.width + "x" + t.mainTexture.height);
		foreach (UINumber n in UnityEngine.Object.FindObjectsOfType<UINumber>())
			if (n.gameObject.activeInHierarchy && n.NumberSprites != null && n.NumberSprites.Count > 0)
				sb.AppendLine("  " + n.transform.parent?.name + "/" + n.name + ": " + n.Value);
		if (TutorialPopup.IsOpened) sb.AppendLine("  tutorial popup: " + TutorialPopup.GetSingleton().CurrentImageId + (TutorialPopup.GetSingleton().IsClosing ? " (closing)" : ""));
		foreach (UICheckbox c in UnityEngine.Object.FindObjectsOfType<UICheckbox>())
			sb.AppendLine("  " + c.transform.parent?.name + "/" + c.name + ": " + (c.isChecked ? "on" : "off"));
		foreach (UISlider s in UnityEngine.Object.FindObjectsOfType<UISlider>())
			sb.AppendLine("  " + s.name + ": " + s.sliderValue);
		// In play: what the HUD's judgement texts, combo and life gauge stand for (their art is blank).
		if (scene is IngameScene ig && ig.GetPlayer() != null && ig.GetPlayer().Program is DMQProgram p) {
			PlayData d = p.CurrentPlayData;
			sb.Append("  play: tick " + ig.GetPlayer().CurTick + ", combo " + d.CurCombo + ", max combo " + d.MaxCombo + ", score " + d.PlainScore + ", life " + d.LifeGauge + ", calibration " + ig.GetPlayer().Calibration + ", judgements");
			for (int j = 1; j < 13; j++) if (d.JudgementCnt[j] > 0) sb.Append(" " + (j == 1 ? "BREAK" : "MAX" + (j == 2 ? 1 : (j - 2) * 10)) + "=" + d.JudgementCnt[j]);
			sb.AppendLine();
		}
		// In the pattern popup: the record class that each chart's icons show ("try this" when not played).
		if (scene is QuickPlayScene qs && qs.LD != null && qs.LD.Config.PatternPopup.IsOpened)
			foreach (QuickPlayPatternButton b in new[] { qs.LD.Config.PatternPopup.BtnPatternOriginal, qs.LD.Config.PatternPopup.BtnPatternPremium, qs.LD.Config.PatternPopup.BtnPatternSignature })
				sb.AppendLine("  " + b.name + ": " + (b.TextTryThis.activeSelf ? "try this" : "class " + (ClassTable.Value)Array.FindIndex(b.IconClasses, g => g.activeSelf)) + (b.IsSelected ? " (selected)" : ""));
		// On the result page: the class its art shows once revealed, and the judgement counts the game sent to the server.
		if (scene is ResultScene rs && rs.LD != null && rs.LD.ResultData != null && rs.LD.Config.Result.RecordClassSelect != null) {
			ResultPage page = rs.LD.Config.Result;
			sb.Append("  result: class " + (page.RecordClassSelect.Sprite.activeSelf ? ((ClassTable.Value)Array.IndexOf(page.RecordClasses, page.RecordClassSelect)).ToString() : "(not shown yet)") + ", sent judgements");
			for (int j = 0; j < 13; j++) sb.Append(" " + rs.LD.PlayData.JudgementCnt[j]);
			sb.AppendLine(", lucky " + rs.LD.PlayData.LuckyCnt + ", max combo " + rs.LD.PlayData.MaxCombo);
		}
		Console.Write(sb.ToString());
	}
}
