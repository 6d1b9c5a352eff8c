/*
 * Extension that opens the item popup for a product shown on the ranking page and picks its mode
 * from ownership. A product not owned gives Shop, one owned and equipped gives Ok, and one owned
 * but not equipped gives UnEquip. The popup's answer decides what follows: Shop starts a purchase,
 * while Ok or Equip equips the item, refreshes the top bar and submenu badges and shows a
 * one-button confirmation. Any other answer does nothing.
 */
using UnityEngine;

//-----------------------------------------------------------------
public static class ItemPopupDmqExtend
{
	public static void OpenFromRankingPage(this ItemPopup thiz, ProductInfo pi)
	{
		ItemPopup.STATE popupState = ItemPopup.STATE.Shop;
		MyInfo.MyItem myitem = TDM.My.ItemCollection.FindMyItem(pi.Item.Id);
		int slot_idx = -1;

		if(myitem != null)
		{
			// GetEquipSlotIndex returns -1 when the item is not equipped; slot_idx keeps the
			// returned index.
			if((slot_idx=TDM.My.ItemCollection.GetEquipSlotIndex(pi.Item.Id)) != -1)
				popupState = ItemPopup.STATE.Ok;
			else
				popupState = ItemPopup.STATE.UnEquip;
		}

		thiz.Open(pi.Item, myitem, popupState, delegate(ItemPopup.STATE state, int id) {
			if(state == ItemPopup.STATE.Shop)
			{
				// Buying goes through TPM; GoToCash leads to the shop's Point category and
				// a purchase leads straight to the inventory page.
				TPM.Open(pi, null, delegate(TPM.STATE result) {
					switch(result)
					{
					case TPM.STATE.GoToCash:
						SceneHistory.OpenSceneAndSaveHistory(GameDefine.ENUM_SCENE_SHOP, false, (int)ItemTable.CATEGORY.Point, 0);
						break;
					case TPM.STATE.Succeed:
						SceneHistory.OpenSceneAndSaveHistory(GameDefine.ENUM_SCENE_MYPAGE, true, (int)MyPageScene.PAGE.InventoryDirect);
						break;
					}
				});
				return;
			}
			else if(state == ItemPopup.STATE.Ok || state == ItemPopup.STATE.Equip)	// BtnUse (owned, not equipped) answers Equip
			{
				TDM.My.ItemCollection.EquipItems(new int[]{ id }, delegate(bool partner, bool addOn, bool noteSkin, bool statusBarSkin) {
					CommonSfxs.Play(CommonSfxs.ID.Mount);
					if(MainFrame.Inst)
					{
						MainFrame.Inst.TopBarFrame.ResetItemUI();
						MainFrame.Inst.SubMemuFrame.ResetBadges();
					}
					CommonPopup.OpenOneBtn(string.Empty, StringTable.Inst[StringTable.ID.SPECIAL_MESSAGE_001_ITEMEQUIP], false, StringTable.Inst[StringTable.ID.COMMON_MB_001_OK], null);
				});
			}
		});
	}
}
