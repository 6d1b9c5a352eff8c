using System;
using System.IO;
using UnityEngine;
using Xunit;
using static TestGame;

// FriendsScene through the game's own code: the server stand-in's app friends two to a row, a gift sent
// to one (recorded by the server, the popup says so), the same friend refused a second time that day, and
// a received gift taken into the inventory.
public class FriendsTests
{
	[Fact]
	public void GiftSentOncePerDayAndMemoTaken()
	{
		PastLogin(Prototype.BuildFriendsScene);
		try
		{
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
			Assert.Contains("600102:" + DateTime.Now.ToString("yyyyMMdd") + ":0,", ServerState);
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
			End();
		}
	}
}
