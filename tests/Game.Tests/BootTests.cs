using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using UnityEngine;
using Xunit;

// Tests share the engine stand-in's and the game's static state.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The boot from Startup through the logo and the login to the title, on the stand-ins, as the start runs it.
public class BootTests
{
	[Fact]
	public void BootsFromStartupToTheTitle()
	{
		TestGame.Fresh();

		Prototype.Build(GameDefine.ENUM_SCENE_ENTRY, GameDefine.BUILD_PLATFORM.iPad, false, null, 0);

		try
		{
			// The scenes wait on the clock (delays, fades, downloads): frames run at 60 a second.
			var clock = Stopwatch.StartNew();
			bool sawEntry = false, sawLogin = false;
			while (!(SceneManager.GetCurrentScene() is TitleScene) && clock.Elapsed.TotalSeconds < 60 && !PlayerLoop.QuitRequested)
			{
				PlayerLoop.RunFrame(1f / 60);
				sawEntry |= SceneManager.GetCurrentScene() is EntryScene;
				sawLogin |= SceneManager.GetCurrentScene() is LoginScene;
				Thread.Sleep(16);
			}
			for (int i = 0; i < 30; ++i)
				PlayerLoop.RunFrame(1f / 60);

			Assert.IsType<TitleScene>(SceneManager.GetCurrentScene());
			Assert.True(sawEntry && sawLogin);
			Assert.Equal(0, PlayerLoop.ExceptionCount);
			Assert.Equal("COMMON_MB_001_OK", StringTable.Inst[StringTable.ID.COMMON_MB_001_OK]);
			Assert.Equal("APPLICATION_TIMEOUT_001", StringTable.Inst[StringTable.ID.APPLICATION_TIMEOUT_001]);
			Assert.True(File.Exists(LoginScene.DownloadInfo.STR_SAVE_PATH + "kr/table/song_desc_kr.csv"));
			Assert.True(TDM.IsOpened);
			Assert.True(BgmPlayer.IsPlaying("bgm/bgm_title.ogg"));
			Assert.NotNull(GameObject.Find("btnNextSceneRect"));
		}
		finally
		{
			TestGame.End();
		}
	}
}
