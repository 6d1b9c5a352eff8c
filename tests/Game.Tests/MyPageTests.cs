using System;
using System.IO;
using UnityEngine;
using Xunit;

// Equipping through MyInfo's own code: the item collection sends the slots with Req_SetSlotItem, takes
// them on the server's answer, and the server stand-in keeps them for the next start; unequipping clears the slot.
public class MyPageTests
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

	[Fact]
	public void EquipAndUnequipAreSentAndKept()
	{
		string dir = Path.Combine(Path.GetTempPath(), "mypage_" + Guid.NewGuid().ToString("N"));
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
			SceneManager.CloseScene(); // ends the empty scene's switch, as SceneUnityConfig.Start does
			bool opened = false;
			TDM.Open(() => opened = true);
			Frames(() => opened);
			MyInfo.MyItemCollection items = TDM.My.ItemCollection;
			items.LoadAll();
			string state = Path.Combine(dir, "server", "server_state.txt");

			// account.txt: partner 30001, no add-on, note skin 90001, status bar 100001; EXP Booster (40001) is owned.
			Assert.Equal(0, items.EquipAddOnId);
			bool[] changed = null;
			items.EquipItems(new[] { 40001 }, (p, a, n, s) => changed = new[] { p, a, n, s });
			Frames(() => changed != null);
			Assert.Equal(new[] { false, true, false, false }, changed);
			Assert.Equal(40001, items.EquipAddOnId);
			Assert.True(items.IsEquip(40001));
			Assert.Contains("slots=30001,40001,90001,100001", File.ReadAllText(state));

			changed = null;
			items.UnequipSlots(new[] { ItemInfo.TYPE.AddOn }, (p, a, n, s) => changed = new[] { p, a, n, s });
			Frames(() => changed != null);
			Assert.Equal(0, items.EquipAddOnId);
			Assert.Contains("slots=30001,0,90001,100001", File.ReadAllText(state));
		}
		finally
		{
			Application.Quit();
			PlayerLoop.Reset();
		}
	}
}
