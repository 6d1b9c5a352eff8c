using System;
using System.IO;
using TALRARA;
using UnityEngine;
using Xunit;
using static TestGame;

// A play from quick play's pattern popup through IngameScene to ResultScene, on the server stand-in.
public class PlayFromMenuTests
{
	/// Song 1's Original 3-line chart from its pattern popup: the chart from the server stand-in, the song's pack
	/// (from the server) for the key sounds, a scripted play that leaves notes 2 and 7 untouched, then the result.
	internal static ResultScene Play()
	{
		QuickPlaySceneTests.Boot(() => { Prototype.BuildQuickPlayPages(); Prototype.BuildPlayLayout(); Prototype.BuildMainFrame(); });
		// As the login registers the note skin atlas it downloads.
		UIDlcSprite.RegistDlcAtlas("d_nk01", 1, "r/atlas/d_nk01.unity3d", UIDlcSprite.MANAGE_TYPE.Unmanaged, null);
		InstallSong1();

		SceneManager.OpenScene(GameDefine.ENUM_SCENE_QUICK_PLAY, false);
		Frames(() => SceneManager.CurrentSceneId == GameDefine.ENUM_SCENE_QUICK_PLAY && SceneManager.IsStated);
		var quickPlay = (QuickPlayScene)SceneManager.GetCurrentScene();
		QuickPlayPatternPopup popup = quickPlay.LD.Config.PatternPopup;
		quickPlay.OnMessage(SceneButton.MSG_SCENEBTN_CLICK, quickPlay.LD.Config.Pages[0].MiniEyecatches[0].Button.gameObject);
		Frames(() => popup.IsOpened);
		quickPlay.OnMessage(SceneButton.MSG_SCENEBTN_CLICK, popup.BtnPlayGame[0]);
		ClockFrames(() => SceneManager.GetCurrentScene() is IngameScene s && s.GetPlayer() != null && s.GetPlayer().State == TORVOTEC.ScorePlayerBase.STATE.Playing);

		OBRAZOScorePlayer player = ((IngameScene)SceneManager.GetCurrentScene()).GetPlayer();
		TouchNotes(player, i => i != 2 && i != 7, () => player.End);
		ClockFrames(() => SceneManager.GetCurrentScene() is ResultScene r && r.LD.ResultData != null);
		return (ResultScene)SceneManager.GetCurrentScene();
	}

	[Fact]
	public void ScriptedPlaySendsItsCountsAndItsRecordIsReadBack()
	{
		try
		{
			ResultScene result = Play();
			// What ResultScene sent: the play's counts, the 2 untouched notes among its 20.
			PlayData d = result.LD.PlayData;
			Assert.Equal((2u, 20u), (d.JudgementCnt[OBRAZODefine.ENUM_JUDGEMENT_BREAK], d.JudgementAllCnt));

			// What it shows (the score it counts up to, the class): the server's answer, which is the song's record as
			// the pattern popup reads it.
			ResultPage page = result.LD.Config.Result;
			Frames(() => page.RecordClassSelect != null);
			ResultData answer = result.LD.ResultData;
			RecordData record = TDM.My.RecordCollection.GetRecord(1, DiscInfo.PATTERN_TYPE._3_1);
			Assert.Equal((answer.ScoreCurrent, answer.ClassCurrent), (page.RecordTotalScoreValue, (ClassTable.Value)Array.IndexOf(page.RecordClasses, page.RecordClassSelect)));
			Assert.Equal((true, answer.ScoreCurrent, answer.ClassCurrent), (record.WasRecorded, record.Score, record.Class));
			Assert.True(answer.IsNewRecord);
			Assert.False(TDM.My.RecordCollection.GetRecord(1, DiscInfo.PATTERN_TYPE._4_1).WasRecorded);

			// Past a friend (Mina's 17500 on this song's 3 lines, from the catalogue): the ranking switch page names her.
			Assert.True(result.IsRankUp);
			// Its buttons wait for the level-up popup (a tap anywhere) and the quest and achievement popups (their OK).
			ClockFrames(() =>
			{
				GameObject tap = GameObject.Find("BtnAnythingTouch") ?? (CommonPopup.IsOpened ? GameObject.Find("OneButtonGreen") : null);
				if (tap != null) result.OnMessage(SceneButton.MSG_SCENEBTN_CLICK, tap);
				return page.BtnRankingSwitchBtnComponent.isEnabled;
			});
			Click(page.BtnRankingSwitch);
			Frames(() => result.LD.CurrentPageInstance == (ResultScene.IPageInterface)result.LD.Config.RankingSwitch);
			ResultRankingSwitchPage rankUp = result.LD.Config.RankingSwitch;
			Assert.Equal(("Mina", 17500u), (rankUp.TextOtherName.text, rankUp.NumOtherScore.Value));
			// A boast to her (she blocks nothing) asks the story question, and its OK sends the story through Kakao.
			Frames(() => rankUp.BtnBoastBtnComponent.isEnabled);
			Click(rankUp.BtnBoast);
			CommonPopup popup = GameObject.Find("CommonPopup").GetComponent<CommonPopup>();
			Frames(() => CommonPopup.IsOpened);
			Assert.Equal("KAKAO_MESSAGE_006_KAKAOSTORY Mina", popup.DefaultBoxText.text);
			Click(popup.TwoButtonGreen);
			Frames(() => CommonPopup.IsOpened && popup.DefaultBoxText.text.StartsWith("KAKAO_MESSAGE_010"));
			Assert.Equal(("KAKAO_MESSAGE_010_KAKAORANKCHANGEFEED Mina", false), (popup.DefaultBoxText.text, rankUp.BtnBoast.activeSelf));
			Assert.StartsWith("k2001|KAKAO_MESSAGE_003_RANKCHANGE ", File.ReadAllText(Path.Combine(ServerSave, "kakao_sent.txt")));
			Click(popup.OneButtonGreen);
			// The level-up reached the result's profile card, with no exception on the way.
			Assert.Equal(((uint)TDM.My.DJ.Level, 0), (result.LD.Config.DJView.NumLevel.Value, PlayerLoop.ExceptionCount));

			// Back at song select, its ranking frame shows the player's total score and rank, as the main menu's does.
			SceneManager.OpenScene(GameDefine.ENUM_SCENE_QUICK_PLAY, false);
			Frames(() => SceneManager.CurrentSceneId == GameDefine.ENUM_SCENE_QUICK_PLAY && SceneManager.IsStated);
			RankingFrame frame = MainFrame.Inst.RankingFrame;
			Assert.Equal(((uint)CGameSystem.GetMyTotalScore(), (uint)CGameSystem.GetMyTotalRank()), (frame.NumTotalScore.Value, frame.NumRank.Value));
			Assert.NotEqual(0u, frame.NumRank.Value);
		}
		finally
		{
			End();
		}
	}
}
