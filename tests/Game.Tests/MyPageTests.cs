using System;
using System.IO;
using UnityEngine;
using Xunit;
using static TestGame;

// Equipping through MyInfo's own code: the item collection sends the slots with Req_SetSlotItem, takes
// them on the server's answer, and the server stand-in keeps them for the next start; unequipping clears the slot,
// which my page shows empty.
public class MyPageTests
{
	[Fact]
	public void EquipAndUnequipAreSentAndKept()
	{
		PastLogin(Prototype.BuildMyPage);
		try
		{
			MyInfo.MyItemCollection items = TDM.My.ItemCollection;
			items.LoadAll();

			// account.txt: partner 30001, no add-on, note skin 90001, status bar 100001; EXP Booster (40001) is owned.
			Assert.Equal(0, items.EquipAddOnId);
			bool[] changed = null;
			items.EquipItems(new[] { 40001 }, (p, a, n, s) => changed = new[] { p, a, n, s });
			Frames(() => changed != null);
			Assert.Equal(new[] { false, true, false, false }, changed);
			Assert.Equal(40001, items.EquipAddOnId);
			Assert.True(items.IsEquip(40001));
			Assert.Contains("slots=30001,40001,90001,100001", ServerState);

			changed = null;
			items.UnequipSlots(new[] { ItemInfo.TYPE.AddOn }, (p, a, n, s) => changed = new[] { p, a, n, s });
			Frames(() => changed != null);
			Assert.Equal(0, items.EquipAddOnId);
			Assert.Contains("slots=30001,0,90001,100001", ServerState);

			// My page's inventory: the empty add-on slot hides its unuse button; the buy cell opens the shop's partner tab.
			SceneManager.OpenScene(GameDefine.ENUM_SCENE_MYPAGE, false, MyPageScene.PAGE.InventoryDirect);
			Frames(() => SceneManager.CurrentSceneId == GameDefine.ENUM_SCENE_MYPAGE && SceneManager.IsStated);
			Assert.Null(GameObject.Find("ItemEquipSlot1/BtnUnuse"));
			Click(GameObject.Find("0/0/btn_plus"));
			Frames(() => SceneManager.CurrentSceneId == GameDefine.ENUM_SCENE_SHOP && SceneManager.IsStated);
			Assert.Equal(ItemTable.CATEGORY.Partner, ((ShopScene)SceneManager.GetCurrentScene()).LD.CurrentCategory);
		}
		finally
		{
			End();
		}
	}
}
