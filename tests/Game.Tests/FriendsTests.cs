using System;
using System.IO;
using UnityEngine;
using Xunit;

// FriendsScene through the game's own code: the server stand-in's app friends two to a row, a gift sent
// to one (recorded by the server, the popup says so), the same friend refused a second time that day, and
// a received gift taken into the inventory.
public class FriendsTests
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

	// A tap as the start does it: the widget's click, then the scene's button message.
	static void Click(GameObject go)
	{
		Assert.True(UICamera.Click(go));
		SceneManager.GetCurrentScene().OnMessage(SceneButton.MSG_SCENEBTN_CLICK, go);
	}

	[Fact]
	public void GiftSentOncePerDayAndMemoTaken()
	{
		string dir = Path.Combine(Path.GetTempPath(), "friends_" + Guid.NewGuid().ToString("N"));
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

		// What the start builds (player/Prototype.cs), with the scene list opened on the empty scene.
		Prototype.Build(GameDefine.ENUM_SCENE_EMPTY, GameDefine.BUILD_PLATFORM.iPad, false, null, 0);
		Prototype.BuildFriendsScene();
		try
		{
			Frames(() => SceneManager.IsAlive && SceneManager.CurrentSceneId == GameDefine.ENUM_SCENE_EMPTY);
			SceneManager.CloseScene();
			bool opened = false;
			TDM.Open(() => opened = true);
			Frames(() => opened);

			SceneManager.OpenScene(GameDefine.ENUM_SCENE_FRIEND, false);
			Frames(() => SceneManager.CurrentSceneId == GameDefine.ENUM_SCENE_FRIEND && SceneManager.IsStated);
			FriendsSceneConfig conf = UnityEngine.Object.FindObjectsOfType<FriendsSceneConfig>()[0];

			// Mina, Leo / Kai: the app friends of friends.txt, two to a row.
			FriendSlot row0 = conf.m_SendGiftPanel.BasePositionTransfrom.GetChild(0).GetComponent<FriendSlot>();
			FriendSlot row1 = conf.m_SendGiftPanel.BasePositionTransfrom.GetChild(1).GetComponent<FriendSlot>();
			Assert.Equal("Mina", row0.Frd1.m_UserNickName.text);
			Assert.Equal("Leo", row0.Frd2.m_UserNickName.text);
			Assert.Equal("Kai", row1.Frd1.m_UserNickName.text);
			Assert.False(row1.Frd2.m_MainPanel.activeSelf);

			// Leo, the gift button, the first gift item, send, OK: the server records today's gift to him.
			Click(row0.Frd2.m_BtnCheckBox);
			Click(conf.BtnGiftItem);
			Assert.Equal(600102, conf.Giftpopup.Guid);
			Click(conf.Giftpopup.List.BasePositionTransfrom.GetChild(0).Find("btn_gift").gameObject);
			Click(conf.Giftpopup.BtnSend);
			Click(GameObject.Find("TwoButtonGreen"));
			Frames(() => GameObject.Find("DefaultBoxText")?.GetComponent<UILabel>().text.StartsWith("FRIEND_SENDGIFT_POPUP_003_SENDGIFT_SUCCESS Leo ") == true);
			Assert.Contains("600102:" + DateTime.Now.ToString("yyyyMMdd") + ":0,", File.ReadAllText(Path.Combine(dir, "server", "server_state.txt")));
			Click(GameObject.Find("OneButtonGreen") ?? GameObject.Find("OneButtonGray"));
			Assert.False(conf.Giftpopup.IsOpened);

			// Leo again, on the list filled anew from the server: his cell is disabled, so the gift button opens nothing.
			row0.Frd2.m_Disable.SetActive(false);
			conf.m_SendGiftPanel.Refresh();
			Assert.True(row0.Frd2.m_Disable.activeSelf);
			Click(row0.Frd2.m_BtnCheckBox);
			Click(conf.BtnGiftItem);
			Assert.False(conf.Giftpopup.IsOpened);

			// The received gifts: Leo's memo taken, its item (EXP Booster) is in the inventory and the list keeps Mina's only.
			Click(conf.BtnRecvGift);
			Frames(() => conf.m_RecvGiftPanel.gameObject.activeSelf);
			Transform memo = conf.m_RecvGiftPanel.BasePositionTransfrom.Find("1");
			Click(memo.Find("MemoBase/BtnOk/btn_m_get").gameObject);
			Frames(() => TDM.My.ItemCollection.FindMyItem(80002) != null);
			Assert.False(memo.gameObject.activeSelf);
		}
		finally
		{
			Application.Quit();
			PlayerLoop.Reset();
		}
	}
}
