using System;
using System.IO;
using UnityEngine;
using Xunit;
using static TestGame;

// SceneHistory through SceneManager: screens opened from the main menu go back one step, then to the main menu
// (the root), and the back key there opens the exit popup, whose OK quits.
public class SceneHistoryTests
{
	static void Opened(int sceneId)
	{
		Frames(() => SceneManager.CurrentSceneId == sceneId && SceneManager.IsStated && !SceneManager.IsChanging);
	}

	[Fact]
	public void BackGoesAlongTheHistoryToTheMainMenuThenToTheExitPopup()
	{
		PastLogin();
		try
		{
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
			End();
		}
	}
}
