using Xunit;
using static TestGame;

// Quests through a play: the result meets the game quest (one play of any song) and lists it as done; the quest
// scene then reads the next game quest in its place.
public class QuestTests
{
	[Fact]
	public void PlayMeetsTheGameQuestAndTheNextTakesItsPlace()
	{
		try
		{
			PlayFromMenuTests.Play();
			Assert.Equal(1, TDM.My.Quests.Completes.Count);
			QuestInfo met = TDM.My.Quests.Completes[0];
			Assert.Equal(QuestInfo.CATEGORY.Game, met.Category);

			SceneHistory.OpenSceneAndSaveHistory(GameDefine.ENUM_SCENE_QUEST);
			Frames(() => SceneManager.CurrentSceneId == GameDefine.ENUM_SCENE_QUEST && SceneManager.IsStated);
			QuestInfo next = TDM.My.Quests.GameQuest;
			Assert.NotEqual(met.Id, next.Id);
			Assert.Equal(next.Name, ((QuestScene)SceneManager.GetCurrentScene()).LD.Config.MenuSlots[1].TextTitle.text);
		}
		finally
		{
			End();
		}
	}
}
