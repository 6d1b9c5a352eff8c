using System;
using System.IO;
using UnityEngine;
using Xunit;

// TPM's own purchase flow through the common popup: a song bought with MAX points is paid, owned and downloaded;
// a too dear item ends in the shortage popup, whose charge button reaches the caller; a guest is stopped.
public class ShopTests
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
		for (int i = 0; i < 600 && !until(); ++i)
			PlayerLoop.RunFrame(1f / 60);
		Assert.True(until());
	}

	// Waits for the popup's button, then presses it as the scene hands the click on.
	static void Press(string button)
	{
		Frames(() => CommonPopup.IsOpened && GameObject.Find(button) != null);
		CommonPopup.OnMessage(SceneButton.MSG_SCENEBTN_CLICK, GameObject.Find(button));
	}

	static void Start(string dir)
	{
		PlayerLoop.Reset();
		TPM.Terminate();
		Application.streamingAssetsPath = Path.Combine(Root(), "src", "StreamingAssets");
		Application.temporaryCachePath = Path.Combine(dir, "cache");
		Application.persistentDataPath = Path.Combine(dir, "persist");
		Directory.CreateDirectory(Application.persistentDataPath);
		string server = Path.Combine(Root(), "stubs", "server");
		Environment.SetEnvironmentVariable("GAME_SERVER_ROOT", server);
		Environment.SetEnvironmentVariable("GAME_SERVER_SAVE", Path.Combine(dir, "server"));
		Directory.CreateDirectory(Path.Combine(dir, "server"));
		foreach (string f in Directory.GetFiles(Path.Combine(server, "r"), "*", SearchOption.AllDirectories))
		{
			string to = Path.Combine(Application.temporaryCachePath, Path.GetRelativePath(server, f));
			Directory.CreateDirectory(Path.GetDirectoryName(to));
			File.Copy(f, to);
		}
		Prototype.Build(GameDefine.ENUM_SCENE_EMPTY, GameDefine.BUILD_PLATFORM.iPad, false, null, 0);
		Frames(() => SceneManager.IsAlive && SceneManager.CurrentSceneId == GameDefine.ENUM_SCENE_EMPTY);
		bool opened = false;
		TDM.Open(() => opened = true);
		Frames(() => opened);
	}

	[Fact]
	public void SongBoughtWithMaxPointsIsPaidOwnedAndDownloaded()
	{
		Start(Path.Combine(Path.GetTempPath(), "shop_" + Guid.NewGuid().ToString("N")));
		try
		{
			// Pulse Drive (song 6, product 1006): 1000 MAX, not owned by the test account (3000 MAX).
			DiscInfo disc = TDM.DiscStock[6];
			Assert.False(disc.IsHaved);
			TPM.STATE result = TPM.STATE.None;
			TPM.Open(TDM.ItemTable.GetSimpleProductByItemId(6), null, s => result = s);
			Press("TwoButtonGreen");	// buy
			Press("OneButtonGreen");	// bought: download
			Press("OneButtonGreen");	// downloaded
			Frames(() => result != TPM.STATE.None);

			Assert.Equal(TPM.STATE.Complete, result);
			Assert.Equal(2000, TDM.My.Point);
			Assert.True(disc.IsHaved);
			Assert.True(disc.IsInstalled);
			Assert.True(File.Exists(disc.InstallPathFull) && File.Exists(disc.FullEyecatchPathFull));
		}
		finally
		{
			Application.Quit();
			PlayerLoop.Reset();
		}
	}

	[Fact]
	public void ShortageAndGuestPopupsEndInTheCallback()
	{
		Start(Path.Combine(Path.GetTempPath(), "shop_" + Guid.NewGuid().ToString("N")));
		try
		{
			// Note Skin Gold costs 9000 MAX: the shortage popup's charge button answers GoToCash.
			TPM.STATE result = TPM.STATE.None;
			int points = TDM.My.Point;
			TPM.Open(TDM.ItemTable.GetSimpleProductByItemId(90003), null, s => result = s);
			Press("TwoButtonGreen");
			Frames(() => result != TPM.STATE.None);
			Assert.Equal(TPM.STATE.GoToCash, result);
			Assert.Equal(points, TDM.My.Point);

			// A guest gets the guest popup before anything is set or bought (the callback is not taken).
			TPM.GuestLogin = true;
			TPM.Open(TDM.ItemTable.GetSimpleProductByItemId(7), null, null);
			Frames(() => CommonPopup.IsOpened && GameObject.Find("DefaultBoxText") != null);
			Assert.Equal(TPM.STR_EXCEPTION_GUESTLOGIN, GameObject.Find("DefaultBoxText").GetComponent<UILabel>().text);
			Press("OneButtonGray");
			Frames(() => TPM.State == TPM.STATE.None);
			Assert.False(TDM.DiscStock[7].IsHaved);
		}
		finally
		{
			TPM.Terminate();
			Application.Quit();
			PlayerLoop.Reset();
		}
	}
}
