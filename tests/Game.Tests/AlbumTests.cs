using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using static TestGame;

// The album's favourites as AlbumScene keeps them (SetFavorite + SaveFavoriteList) and as the next start reads
// them (ClearFavoriteList + LoadFavoriteList in MyDiscCollection.LoadAll): favorite.bin under the cache folder.
// The album opened: its profile card copies the top bar's card (level icon, experience gauge) at Awake, its level number awake;
// its Play after a song not owned was picked plays the owned songs.
public class AlbumTests
{
	[Fact]
	public void AlbumOpensWithTheProfileCardOnThePlayersLevel()
	{
		PastLogin(() => { Prototype.BuildMainFrame(); Prototype.BuildAlbum(); });
		try
		{
			// The frames as a scene before leaves them: the top bar's card set up on the player.
			MainFrame.Open();
			MainFrame.Inst.TopBarFrame.Open();
			SceneManager.OpenScene(GameDefine.ENUM_SCENE_ALBUM, false);
			Frames(() => SceneManager.CurrentSceneId == GameDefine.ENUM_SCENE_ALBUM && SceneManager.IsStated);
			DJProfileView card = Object.FindObjectsOfType<AlbumSceneConfig>()[0].DJView;
			Assert.Equal((DJProfileView.GetLevelIconSprName(TDM.My.DJ.Level), TDM.My.ExpRatio, (uint)TDM.My.DJ.Level), (card.IconLevel.spriteName, card.GaugeExp.fillAmount, card.NumLevel.Value));
			Assert.Equal(0, PlayerLoop.ExceptionCount);
		}
		finally
		{
			End();
		}
	}

	[Fact]
	public void PlayAfterPickingASongNotOwnedPlaysTheOwnedSongs()
	{
		PastLogin(() => { Prototype.BuildMainFrame(); Prototype.BuildAlbum(); });
		try
		{
			InstallSong1();
			MainFrame.Open();
			MainFrame.Inst.TopBarFrame.Open();
			SceneManager.OpenScene(GameDefine.ENUM_SCENE_ALBUM, false);
			Frames(() => SceneManager.CurrentSceneId == GameDefine.ENUM_SCENE_ALBUM && SceneManager.IsStated);
			AlbumSceneConfig ac = Object.FindObjectsOfType<AlbumSceneConfig>()[0];
			Click(ac.Cells.First(c => c.DiscId > 0 && !TDM.DiscStock[c.DiscId].IsPurchased).BtnCell);
			Click(ac.BtnPlay);
			Frames(() => ac.BtnPause.activeSelf, 60);
			Assert.Equal(0, PlayerLoop.ExceptionCount);
		}
		finally
		{
			End();
		}
	}

	[Fact]
	public void FavouritesAreKeptForTheNextStart()
	{
		// The file's path is fixed when MyInfo is first used (maybe by an earlier test, whose folder may be gone).
		string file = (string)typeof(MyInfo.MyDiscCollection).GetField("STR_FAVORITE_FILE", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
		Directory.CreateDirectory(Path.GetDirectoryName(file));
		File.Delete(file);
		try
		{
			var run1 = new MyInfo.MyDiscCollection();
			run1.SetFavorite(3, true);
			run1.SetFavorite(5, true);
			run1.SetFavorite(3, false);
			run1.SetFavorite(8, true);
			run1.SaveFavoriteList();

			var run2 = new MyInfo.MyDiscCollection();
			run2.ClearFavoriteList();
			run2.LoadFavoriteList();
			Assert.Equal(new[] { 5, 8 }, run2.AlbumFavoriteList.ToArray());
			Assert.True(run2.AlbumFavoriteValues[5] && run2.AlbumFavoriteValues[8] && !run2.AlbumFavoriteValues[3]);
		}
		finally
		{
			File.Delete(file);
		}
	}
}
