using System;
using System.IO;
using System.Formats.Tar;
using UnityEngine;
using Xunit;

// QuickPlayScene through the game's own code: the list of the server stand-in's songs, a song's pattern
// popup, and the start of its chart (TDM.PlayInfo filled, IngameScene opened with its eight parameters).
public class QuickPlaySceneTests
{
	static string Root()
	{
		var dir = new DirectoryInfo(AppContext.BaseDirectory);
		while (!File.Exists(Path.Combine(dir.FullName, "Game.sln")))
			dir = dir.Parent;
		return dir.FullName;
	}

	static void Frames(Func<bool> until)
	{
		for (int i = 0; i < 1200 && !until(); ++i)
			PlayerLoop.RunFrame(1f / 60);
		Assert.True(until());
	}

	// The scene prefab is not written: its blank placeholder gets pages of cells as QuickPlayPage reads them
	// (children "1".."n" holding a MiniEyecatch, and one child that is not a cell). The placeholder's own blank
	// pages have no cells, so their QuickPlayPage.Awake logs an exception; they are left out of Pages.
	static void BuildPages(int pageCount, int cellCount)
	{
		var prefab = (GameObject)ResourcesLoader.Load("Prefabs/Scenes/QuickPlayScene");
		var conf = (QuickPlaySceneConfig)prefab.GetComponent<SceneUnityConfig>();
		conf.Pages = new QuickPlayPage[pageCount];
		for (int p = 0; p < pageCount; ++p)
		{
			var page = new GameObject("page" + p);
			new GameObject("bg").transform.parent = page.transform;
			for (int c = 1; c <= cellCount; ++c)
			{
				var cell = new GameObject(c.ToString());
				var eyecatch = new GameObject("eyecatch") { placeholder = true };
				eyecatch.AddComponent<MiniEyecatch>();
				eyecatch.transform.parent = cell.transform;
				cell.transform.parent = page.transform;
			}
			conf.Pages[p] = page.AddComponent<QuickPlayPage>();
			page.transform.parent = conf.PagePanel.BasePositionTransfrom;
		}
	}

	[Fact]
	public void ListOpensPatternPopupAndStartsIngame()
	{
		string dir = Path.Combine(Path.GetTempPath(), "quickplay_" + Guid.NewGuid().ToString("N"));
		PlayerLoop.Reset();
		Application.streamingAssetsPath = Path.Combine(Root(), "src", "StreamingAssets");
		Application.temporaryCachePath = Path.Combine(dir, "cache");
		Application.persistentDataPath = Path.Combine(dir, "persist");
		Directory.CreateDirectory(Application.temporaryCachePath);
		Directory.CreateDirectory(Application.persistentDataPath);
		string server = Path.Combine(Root(), "stubs", "server");
		Environment.SetEnvironmentVariable("GAME_SERVER_ROOT", server);
		Environment.SetEnvironmentVariable("GAME_SERVER_SAVE", Path.Combine(dir, "server"));
		Directory.CreateDirectory(Path.Combine(dir, "server"));
		// The tables as the login download leaves them in the cache.
		foreach (string f in Directory.GetFiles(Path.Combine(server, "r"), "*", SearchOption.AllDirectories))
		{
			string to = Path.Combine(Application.temporaryCachePath, Path.GetRelativePath(server, f));
			Directory.CreateDirectory(Path.GetDirectoryName(to));
			File.Copy(f, to);
		}

		// What the start builds (player/Program.cs), with the scene list opened on the empty scene.
		var screen = new GameObject("NGUIScreen");
		screen.SetActive(false);
		var camera = new GameObject("Camera");
		camera.transform.parent = screen.transform;
		var ngui = screen.AddComponent<NGUIScreen>();
		ngui.Root = screen.AddComponent<UIRoot>();
		ngui.RootObj = screen;
		ngui.RootTrans = screen.transform;
		ngui.Camera = camera.AddComponent<Camera>();
		ngui.CameraUI = camera.AddComponent<UICamera>();
		ngui.CameraTrans = camera.transform;
		screen.SetActive(true);
		new GameObject("kakaodelegate").AddComponent<kakaodelegate>();
		var proto = new GameObject("Prototype");
		proto.SetActive(false);
		var startup = proto.AddComponent<Startup>();
		startup.startScene = GameDefine.ENUM_SCENE_EMPTY;
		startup.build = GameDefine.BUILD_PLATFORM.iPad;
		proto.AddComponent<BeginUpdater>();
		proto.AddComponent<PostUpdater>();
		proto.AddComponent<PPResDelegate>();
		proto.AddComponent<CoroutineTaskManager>();
		proto.SetActive(true);
		try
		{
			Frames(() => SceneManager.IsAlive && SceneManager.CurrentSceneId == GameDefine.ENUM_SCENE_EMPTY);
			// The empty scene has no config to end its switch; end it as SceneUnityConfig.Start does.
			SceneManager.CloseScene();

			bool opened = false;
			TDM.Open(() => opened = true);
			Frames(() => opened);

			// Song 1, owned by the server stand-in's test account, installed: pack, video, eyecatch.
			DiscInfo disc = TDM.DiscStock[1];
			Directory.CreateDirectory(Path.GetDirectoryName(disc.InstallPathFull));
			using (var fs = File.Create(disc.InstallPathFull))
			using (var tar = new TarWriter(fs, TarEntryFormat.Ustar))
				tar.WriteEntry(Path.Combine(Application.streamingAssetsPath, "sfx", "com_start.ogg"), disc.Name + ".p.ogg");
			File.WriteAllBytes(disc.BgaPathFull, new byte[16]);
			Directory.CreateDirectory(Path.GetDirectoryName(disc.FullEyecatchPathFull));
			File.Copy(Path.Combine(Root(), "stubs", "server", "cdn.example", "dmq", "viewImg", "eye", disc.Name + ".png"), disc.FullEyecatchPathFull);
			Assert.True(disc.IsInstalled);

			BuildPages(3, 4);
			SceneManager.OpenScene(GameDefine.ENUM_SCENE_QUICK_PLAY, false);
			Frames(() => SceneManager.CurrentSceneId == GameDefine.ENUM_SCENE_QUICK_PLAY && SceneManager.IsStated);
			var scene = (QuickPlayScene)SceneManager.GetCurrentScene();
			QuickPlaySceneConfig conf = scene.LD.Config;

			// The list holds the songs of DiscStock in id order; each cell shows its song.
			Assert.Equal(1, scene.LD.List[0]);
			MiniEyecatch cell = null;
			foreach (QuickPlayPage page in conf.Pages)
				for (int i = 0; i < page.Locked.Length; ++i)
					if (page.Locked[i].discId == 1) cell = page.MiniEyecatches[i];
			Assert.NotNull(cell);
			Assert.Equal(disc.FullName, cell.TitleName.text);

			// A tap on the cell fetches the line scores, then opens the pattern popup on that song.
			scene.OnMessage(SceneButton.MSG_SCENEBTN_CLICK, cell.Button.gameObject);
			QuickPlayPatternPopup popup = conf.PatternPopup;
			Frames(() => popup.IsOpened);
			Assert.Equal(1, popup.DiscId);
			Assert.Equal(3, popup.PatternLine);

			// Its play button: SelectPatternType and PlayGameStart, then IngameScene.
			scene.OnMessage(SceneButton.MSG_SCENEBTN_CLICK, popup.BtnPlayGame[0]);
			Frames(() => SceneManager.CurrentSceneId == GameDefine.ENUM_SCENE_INGAME);

			PlayInfo info = TDM.PlayInfo;
			Assert.Equal(1, info.DiscId);
			Assert.Equal(DiscInfo.PATTERN_TYPE._3_1, info.PatternType);
			Assert.Equal(popup.EffectFadeId, info.EffectFade);
			Assert.Equal(popup.EffectTimelineId, info.EffectTimeline);
			Assert.Equal(popup.EffectBlinkId, info.EffectBlink);
			Assert.Equal(disc.FullEyecatchPathFull, info.FullEyecatchPath);
			Assert.NotNull(info.FullEyecatchTexture);
			Assert.Equal(string.Empty, info.PatternDirectPlayPath);

			object[] param = SceneManager.SceneParam;
			Assert.Equal(8, param.Length);
			Assert.Equal(disc.Name, param[0]);
			Assert.Equal(string.Empty, param[1]);
			Assert.Equal(false, param[2]);
			Assert.Equal(0u, param[3]);
			Assert.Equal(TDM.My.Option.Video, param[4]);
			Assert.Null(param[5]);
			Assert.Equal(!TPM.GuestLogin && 5 > TDM.My.TotalPlayCount, param[6]);
			Assert.Equal(TPM.GuestLogin, param[7]);
			Assert.True(disc.IsPackOpened);
		}
		finally
		{
			Application.Quit();
			PlayerLoop.Reset();
		}
	}
}
