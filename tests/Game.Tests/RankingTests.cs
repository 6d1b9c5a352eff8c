using System.IO;
using UnityEngine;
using Xunit;
using static TestGame;

// The total ranking from the main menu's button: the player's rank is where the saved score sits among the rankers'.
public class RankingTests
{
	[Fact]
	public void MyRankFollowsTheSavedScore()
	{
		// A record of 1900000 saved on the server, the player's whole total.
		PastLogin(() => { Prototype.BuildRankings(); File.WriteAllText(Path.Combine(ServerSave, "server_state.txt"), "rec=1:0:1900000:4:0:0\n"); });
		try
		{
			SceneManager.OpenScene(GameDefine.ENUM_SCENE_MAIN_MENU, false);
			Frames(() => CommonPopup.IsOpened); // the test account's referral reward
			CommonPopup.OnMessage(SceneButton.MSG_SCENEBTN_CLICK, GameObject.Find("OneButtonGreen"));
			// A tap while the reward request is in flight sends nothing and leaves that request to end.
			Assert.True(LoadingIndicator.IsOpened);
			Click(((MainMenuScene)SceneManager.GetCurrentScene()).LD.Config.BtnRanking);
			Frames(() => !LoadingIndicator.IsOpened);
			Click(((MainMenuScene)SceneManager.GetCurrentScene()).LD.Config.BtnRanking);
			Frames(() => SceneManager.CurrentSceneId == GameDefine.ENUM_SCENE_TOTAL_RANKING && SceneManager.IsStated);

			// Its rank is one past the rankers who score more; its row shows it with the saved score.
			TotalRankingSceneConfig config = ((TotalRankingScene)SceneManager.GetCurrentScene()).LD.Config;
			uint above = config.Rank1st.NumUserScore.Value > 1900000 ? 1u : 0u;
			RankingSlot mine = null;
			foreach (Transform row in config.RankingList.BasePositionTransfrom)
			{
				RankingSlot slot = row.GetChild(0).GetComponent<RankingSlot>();
				if (slot.ImgIsMine.activeSelf) mine = slot;
				else if (slot.NumUserScore.Value > 1900000) above++;
			}
			Assert.Equal((above + 1, (above + 1).ToString(), 1900000u), (config.NumMyRanking.Value, mine.TextUserRank.text, mine.NumUserScore.Value));
		}
		finally
		{
			End();
		}
	}
}
