using System;
using System.IO;
using UnityEngine;
using Xunit;

// SceneHistory through SceneManager: screens opened from the main menu go back one step, then to the main menu
// (the root), and the back key there opens the exit popup, whose OK quits.
public class SceneHistoryTests
{
	static void Frames(Func<bool> until)
	{
		for (int i = 0; i < 600 && !until(); ++i)
			PlayerLoop.RunFrame(1f / 60);
		Assert.True(until());
	}

	static void Opened(int sceneId)
	{
		Frames(() => SceneManager.CurrentSceneId == sceneId && SceneManager.IsStated && !SceneManager.IsChanging);
	}

	[Fact]
	public void BackGoesAlongTheHistoryToTheMainMenuThenToTheExitPopup()
	{
		var root = new DirectoryInfo(AppContext.BaseDirectory);
		while (!File.Exists(Path.Combine(root.FullName, "Game.sln")))
			root = root.Parent;
		string dir = Path.Combine(Path.GetTempPath(), "history_" + Guid.NewGuid().ToString("N"));
		PlayerLoop.Reset();
		Application.streamingAssetsPath = Path.Combine(root.FullName, "src", "StreamingAssets");
		Application.temporaryCachePath = Path.Combine(dir, "cache");
		Application.persistentDataPath = Path.Combine(dir, "persist");
		Directory.CreateDirectory(Application.persistentDataPath);
		string server = Path.Combine(root.FullName, "stubs", "server");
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
		Prototype.Build(GameDefine.ENUM_SCENE_EMPTY, GameDefine.BUILD_PLATFORM.iPad, false, null, 0);
		try
		{
			Frames(() => SceneManager.IsAlive && SceneManager.CurrentSceneId == GameDefine.ENUM_SCENE_EMPTY);
			SceneManager.CloseScene();
			bool tables = false;
			TDM.Open(() => tables = true);
			Frames(() => tables);

			SceneManager.OpenScene(GameDefine.ENUM_SCENE_MAIN_MENU, false);
			Opened(GameDefine.ENUM_SCENE_MAIN_MENU);
			// The referral reward popup of the test account: taken, so it does not come back.
			Frames(() => CommonPopup.IsOpened);
			CommonPopup.OnMessage(SceneButton.MSG_SCENEBTN_CLICK, GameObject.Find("OneButtonGreen"));
			Frames(() => !LoadingIndicator.IsOpened);

			SceneHistory.OpenSceneAndSaveHistory(GameDefine.ENUM_SCENE_QUEST);
			Opened(GameDefine.ENUM_SCENE_QUEST);
			SceneHistory.OpenSceneAndSaveHistory(GameDefine.ENUM_SCENE_OPTION);
			Opened(GameDefine.ENUM_SCENE_OPTION);

			SceneHistory.OpenPrevScene();
			Opened(GameDefine.ENUM_SCENE_QUEST);
			SceneHistory.OpenPrevScene();
			Opened(GameDefine.ENUM_SCENE_MAIN_MENU);

			// The back key at the root: the exit popup; its OK (the grey button of this negative popup) quits.
			Frames(() => !LoadingIndicator.IsOpened && !CommonPopup.IsOpened && !SceneUnity.LockInputState);
			Input.SetKeyDown(KeyCode.Escape);
			Frames(() => CommonPopup.IsOpened);
			Assert.Equal(StringTable.Inst[StringTable.ID.COMMON_MB_015_EXIT], GameObject.Find("DefaultBoxText").GetComponent<UILabel>().text);
			Assert.False(PlayerLoop.QuitRequested);
			Frames(() => CommonPopup.IsEventEnabled);
			CommonPopup.OnMessage(SceneButton.MSG_SCENEBTN_CLICK, GameObject.Find("TwoButtonGray"));
			Assert.True(PlayerLoop.QuitRequested);
		}
		finally
		{
			Application.Quit();
			PlayerLoop.Reset();
		}
	}
}
