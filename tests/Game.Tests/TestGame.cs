using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using TALRARA;
using UnityEngine;
using Xunit;

// Shared by the tests: one data folder for the whole run, emptied before each test (the game fixes its cache
// paths once a process, as on a device), the start's objects past the login, frames and a tap.
static class TestGame
{
	public static readonly string Root = Application.RepoRoot();
	public static readonly string Server = Path.Combine(Root, "stubs", "server");
	const BindingFlags Static = BindingFlags.NonPublic | BindingFlags.Static;
	public static readonly string Dir = Path.Combine(Path.GetTempPath(), "game_tests_" + Environment.ProcessId);

	// Empties the data folder and points the engine's paths and the server stand-in at it.
	public static void Fresh()
	{
		PlayerLoop.Reset();
		// A test before may have ended mid-download (see End): DlcLoader starts idle.
		typeof(DlcLoader).GetField("IsCoroutineSleep", Static).SetValue(null, true);
		typeof(DlcLoader).GetField("LoadList", Static).SetValue(null, null);
		if (Directory.Exists(Dir))
			Directory.Delete(Dir, true);
		Application.streamingAssetsPath = Path.Combine(Root, "src", "StreamingAssets");
		Application.temporaryCachePath = Path.Combine(Dir, "cache");
		Application.persistentDataPath = Path.Combine(Dir, "persist");
		Directory.CreateDirectory(Application.temporaryCachePath);
		Directory.CreateDirectory(Application.persistentDataPath);
		// A save folder of its own each time, so that the server stand-in loads its state anew.
		ServerSave = Path.Combine(Dir, "server" + ++fresh);
		Directory.CreateDirectory(ServerSave);
		Environment.SetEnvironmentVariable("GAME_SERVER_ROOT", Server);
		Environment.SetEnvironmentVariable("GAME_SERVER_SAVE", ServerSave);
	}

	// Past the login: the tables as its download leaves them in the cache, the start's objects on the empty
	// scene (with what `layout` lays on the placeholders, then the numbers and the common popup as the start lays them),
	// and the tables open.
	public static void PastLogin(Action layout = null)
	{
		Fresh();
		foreach (string f in Directory.GetFiles(Path.Combine(Server, "r"), "*", SearchOption.AllDirectories))
		{
			string to = Path.Combine(Application.temporaryCachePath, Path.GetRelativePath(Server, f));
			Directory.CreateDirectory(Path.GetDirectoryName(to));
			File.Copy(f, to);
		}
		Prototype.Build(GameDefine.ENUM_SCENE_EMPTY, GameDefine.BUILD_PLATFORM.iPad, false, null, 0);
		layout?.Invoke();
		Prototype.BuildNumbers();
		Prototype.BuildCommonPopup();
		Frames(() => SceneManager.IsAlive && SceneManager.CurrentSceneId == GameDefine.ENUM_SCENE_EMPTY);
		SceneManager.CloseScene(); // ends the empty scene's switch, as SceneUnityConfig.Start does
		bool opened = false;
		TDM.Open(() => opened = true);
		Frames(() => opened);
	}

	static int fresh;
	public static string ServerSave { get; private set; }
	public static string ServerState => File.ReadAllText(Path.Combine(ServerSave, "server_state.txt"));

	public static void Frames(Func<bool> until, int max = 1200)
	{
		for (int i = 0; i < max && !until(); ++i)
			PlayerLoop.RunFrame(1f / 60);
		Assert.True(until());
	}

	// Frames on the clock, for what runs on real time (loading, the score).
	public static void ClockFrames(Func<bool> until)
	{
		for (int i = 0; i < 1800 && !until(); ++i)
		{
			Thread.Sleep(16);
			PlayerLoop.RunFrame(1f / 60);
		}
		Assert.True(until());
	}

	// The play on the score clock until `until`: each note that `touch` takes is touched a frame or two before its
	// time, at its place on the screen; `frame` runs after each frame.
	public static void TouchNotes(OBRAZOScorePlayer player, Func<int, bool> touch, Func<bool> until, Action frame = null)
	{
		var done = new HashSet<int>();
		for (int f = 0; f < 1800 && !until(); f++)
		{
			var touches = new List<Touch>();
			for (int i = 0; i < player.NoteEvents.Count; i++)
			{
				OBRAZOScoreEvent note = player.NoteEvents[i];
				if (!touch(i) || done.Contains(i) || player.TimeSection.CalcTickToTime(note.Tick) - player.CurCalibrationMsTime > 40) continue;
				done.Add(i);
				touches.Add(new Touch(i, new Vector2(note.RealPosition.x, Screen.height - note.RealPosition.y), TouchPhase.Began));
			}
			Input.SetTouches(touches.ToArray());
			Thread.Sleep(16);
			PlayerLoop.RunFrame(1f / 60);
			frame?.Invoke();
		}
		Assert.True(until());
	}

	// Song 1 installed as its download leaves it: the pack, the video and the eyecatch from the server stand-in.
	public static void InstallSong1()
	{
		DiscInfo disc = TDM.DiscStock[1];
		Directory.CreateDirectory(Path.GetDirectoryName(disc.InstallPathFull));
		File.Copy(Path.Combine(Server, "disc", "angel.fpk"), disc.InstallPathFull, true);
		File.Copy(Path.Combine(Server, "disc", "angel.webm"), disc.BgaPathFull, true);
		Directory.CreateDirectory(Path.GetDirectoryName(disc.FullEyecatchPathFull));
		File.Copy(Path.Combine(Server, "cdn.example", "dmq", "viewImg", "eye", "angel.png"), disc.FullEyecatchPathFull, true);
	}

	// A tap as the start does it: the widget's click, then the scene's button message.
	public static void Click(GameObject go)
	{
		Assert.True(UICamera.Click(go));
		SceneManager.GetCurrentScene().OnMessage(SceneButton.MSG_SCENEBTN_CLICK, go);
	}

	// Ends the test once DlcLoader is idle: a reset drops its coroutine, and a loader left busy never loads again.
	public static void End()
	{
		var idle = typeof(DlcLoader).GetField("IsCoroutineSleep", Static);
		for (int i = 0; i < 600 && !(bool)idle.GetValue(null); ++i)
		{
			Thread.Sleep(16);
			PlayerLoop.RunFrame(1f / 60);
		}
		Application.Quit();
		PlayerLoop.Reset();
	}
}
