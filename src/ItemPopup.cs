/*
 * Shows one item's details and reports the player's choice through a callback. Open fills the
 * labels and icon and picks which buttons appear from STATE. OnMessage maps the pressed button
 * back to a STATE, invokes Callback with the stored Id and closes the popup. Close hides it and
 * resets Id to 0.
 */
using System.Text;
using UnityEngine;

public class ItemPopup : MonoBehaviour
{
	public UISprite		ImgItemIcon;

	public GameObject	UseBase;
	public GameObject	UnuseBase;

	public GameObject	BtnUse;
	public GameObject	BtnShop;
	public GameObject	BtnUnuse;
	public GameObject	BtnOk;
	public GameObject	BtnClose;

	public	UILabel		TextTitle;
	public	UILabel		TextEquipEffect;
	public	UILabel		TextDescription;
	public	UILabel		TextAdvantage;
	public	UILabel		TextStamina;

	public UISprite	ImgStroke;

	public int	Id	{ get; protected set; }

	public bool		IsOpened { get { return gameObject.activeSelf; } }

	public	enum		STATE
	{
		Equip,
		UnEquip,
		Shop,

		Ok,
	};

	public delegate void	OnResultCallback(STATE state, int id);
	public		OnResultCallback	Callback;

	StringBuilder	SB = new StringBuilder(128);

	public void Open(ItemInfo item, MyInfo.MyItem myItem, STATE state, OnResultCallback callback)
	{
		gameObject.SetActive(true);

		Id = item.Id;
		Callback = callback;

		// The state passed in is the item's current status, and the buttons report the other
		// action: BtnUse, shown for UnEquip, reports Equip. Equip shows UseBase. Every other state
		// shows UnuseBase with only the button matching the state.
		if (state == STATE.Equip)
		{
			UseBase.SetActive(true);
			UnuseBase.SetActive(false);
		}
		else
		{
			UseBase.SetActive(false);
			UnuseBase.SetActive(true);

			// BtnOk is checked with Unity's object bool because it may be unassigned.
			if (BtnOk)
			{
				BtnOk.SetActive(STATE.Ok == state);
			}

			BtnUse.SetActive(STATE.UnEquip == state);
			BtnShop.SetActive(STATE.Shop == state);
		}

		TextTitle.text = item.Name;
		TextDescription.text = item.Description;
		TextAdvantage.text = item.Buff.ToString();

		SB.Length = 0;
		TextEquipEffect.text = SB.Append(StringTable.Inst[StringTable.ID.MYPAGE_INVEN_POPUP_002_EQUIPEFFECT]).Append(" :").ToString();

		// Stamina is left blank in the shop, when the player owns no copy, or for status bar
		// skins.
		if (state == STATE.Shop || myItem == null || item.Type == ItemInfo.TYPE.StatusBarSkin)
		{
			TextStamina.text = string.Empty;
		}
		else
		{
			TextStamina.text = string.Format(StringTable.Inst[StringTable.ID.MYPAGE_INVEN_EQUIPPED_002_ITEMSTAMINA], myItem.StaminaCurrent);
		}

		// The stroke sprite depends on the item type; other types hide the stroke.
		if (ItemInfo.TYPE.Character == item.Type)
		{
			ImgStroke.gameObject.SetActive(true);
			ImgStroke.spriteName = "boxt_useline2";
		}
		else if (item.Type == ItemInfo.TYPE.AddOn)
		{
			ImgStroke.gameObject.SetActive(true);
			ImgStroke.spriteName = "boxt_useline";
		}
		else if (item.Type == ItemInfo.TYPE.NoteSkin || item.Type == ItemInfo.TYPE.StatusBarSkin)
		{
			ImgStroke.gameObject.SetActive(true);
			ImgStroke.spriteName = "boxt_useline3";
		}
		else
		{
			ImgStroke.gameObject.SetActive(false);
		}
        
        UIDlcSpriteExtension.SetDlcSpriteNameAndAutoVisible(ImgItemIcon, item.ImageName);
	}

	public void Close()
	{
		gameObject.SetActive(false);

		Id = 0;
	}

	public bool	OnMessage(int what, object data)
	{
		if (IsOpened == false)
			return false;

		switch (what)
		{			
		case SceneButton.MSG_SCENEBTN_CLICK:
		case SceneButton.MSG_SCENEBTN_RELEASE:
		case SceneButton.MSG_SCENEBTN_PRESS:
			var	go = (GameObject)data;

			// Callback runs before Close, so it still receives the current Id.
			if (go == BtnUse)
			{
				CommonSfxs.Play(CommonSfxs.ID.Ok1);
				if (Callback != null)
					Callback(STATE.Equip, Id);
				Close();
				return true;
			}
			else if (go == BtnUnuse)
			{
				CommonSfxs.Play(CommonSfxs.ID.Ok1);
				if (Callback != null)
					Callback(STATE.UnEquip, Id);
				Close();
				return true;
			}
			else if (go == BtnShop)
			{
				CommonSfxs.Play(CommonSfxs.ID.Ok1);
				if (Callback != null)
					Callback(STATE.Shop, Id);
				Close();
				return true;
			}
			else if (go == BtnOk)
			{
				CommonSfxs.Play(CommonSfxs.ID.Ok1);
				if (Callback != null)
					Callback(STATE.Ok, Id);
				Close();
				return true;
			}
			else if (go == BtnClose)
			{
				// The close button closes the popup without calling Callback.
				CommonSfxs.Play(CommonSfxs.ID.Esc);
				Close();
				return true;
			}
			break;
		}
		return false;
	}
}
