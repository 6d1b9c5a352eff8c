using System;
using System.IO;
using System.Formats.Tar;
using UnityEngine;
using Xunit;
using static TestGame;

// QuickPlayScene through the game's own code: the list of the server stand-in's songs, a song's pattern
// popup, and the start of its chart (TDM.PlayInfo filled, IngameScene opened with its eight parameters).
public class QuickPlaySceneTests
{
	/// Past the login (TestGame.PastLogin), and past the first plays' in-game tutorial: its popup's loaded flag
	/// is static and would outlive the test.
	internal static void Boot(Action layout = null)
	{
		PastLogin(layout);
		for (int i = 0; i < 5; i++) TDM.My.AddTotalPlayCount();
	}

	[Fact]
	public void ListOpensPatternPopupAndStartsIngame()
	{
		try
		{
			Boot();
			// Song 1, owned by the server stand-in's test account, installed: pack, video, eyecatch.
			DiscInfo disc = TDM.DiscStock[1];
			Directory.CreateDirectory(Path.GetDirectoryName(disc.InstallPathFull));
			using (var fs = File.Create(disc.InstallPathFull))
			using (var tar = new TarWriter(fs, TarEntryFormat.Ustar))
				tar.WriteEntry(Path.Combine(Application.streamingAssetsPath, "sfx", "com_start.ogg"), disc.Name + ".p.ogg");
			File.WriteAllBytes(disc.BgaPathFull, new byte[16]);
			Directory.CreateDirectory(Path.GetDirectoryName(disc.FullEyecatchPathFull));
			File.Copy(Path.Combine(Root, "stubs", "server", "cdn.example", "dmq", "viewImg", "eye", disc.Name + ".png"), disc.FullEyecatchPathFull, true);
			Assert.True(disc.IsInstalled);

			Prototype.BuildQuickPlayPages(3, 4);
			SceneManager.OpenScene(GameDefine.ENUM_SCENE_QUICK_PLAY, false);
			Frames(() => SceneManager.CurrentSceneId == GameDefine.ENUM_SCENE_QUICK_PLAY && SceneManager.IsStated);
			var scene = (QuickPlayScene)SceneManager.GetCurrentScene();
			QuickPlaySceneConfig conf = scene.LD.Config;

			// The list holds the songs of DiscStock in id order; a search for song 1 leaves its title alone in the cells.
			Assert.Equal(1, scene.LD.List[0]);
			scene.OnMessage(SceneInput.MSG_SCENEINPUT_SUMMIT, new SceneInput.InputEvent { input = conf.SearchKeyboard, text = disc.FullName });
			var titles = new System.Collections.Generic.List<string>();
			foreach (QuickPlayPage page in conf.Pages)
				foreach (MiniEyecatch e in page.MiniEyecatches)
					if (e.TitleName.gameObject.activeInHierarchy) titles.Add(e.TitleName.text);
			Assert.Equal(new[] { disc.FullName }, titles);

			// A tap on its cell (row 0, cell 1) fetches the line scores, then opens the pattern popup on that song.
			Click(GameObject.Find("0/1/eyecatch/Button"));
			QuickPlayPatternPopup popup = conf.PatternPopup;
			Frames(() => popup.IsOpened);
			Assert.Equal(1, popup.DiscId);
			Assert.Equal(3, popup.PatternLine);
			// First place shows its badge; the friends' rows under it show none.
			var badges = new System.Collections.Generic.List<bool>();
			foreach (Transform row in popup.FriendRankingList.BasePositionTransfrom)
				if (row.gameObject.activeSelf) badges.Add(row.GetComponent<QuickPlayFriendListCell>().badge_1.activeSelf);
			Assert.Equal(new[] { false }, badges);
			Assert.True(popup.Rank1st.badge_1.activeSelf);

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
			End();
		}
	}
}
