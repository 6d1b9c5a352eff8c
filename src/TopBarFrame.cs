/*
 * Top bar frame that shows the player's DJ profile, points and cash, three equipped item slots,
 * the current scene's name sprite and the status bar skin. The first open fills the profile and
 * points; every open refreshes the equipped items from the player's item collection. Button
 * messages for charging and the item slot open the shop or my page. The status bar skin is loaded
 * as a DLC atlas through static fields that keep the pending callback and the previous skin name,
 * so the old atlas can be closed once the new one arrives.
 */
using UnityEngine;

public class TopBarFrame : FrameBase
{
	//잔액 충전하기버튼
	public GameObject BtnCharge;
	public DJProfileView DJView;

	public UISprite IconEquip1;
	public UISprite IconEquip2;
	public UISprite IconEquip3;
	public GameObject BtnEquip1;
	public GameObject BtnEquip2;
	public GameObject BtnEquip3;
	public UILabel TextEquip1;
	public UILabel TextEquip2;
	public UILabel TextEquip3;
	public GameObject BaseEquip1;
	public GameObject BaseEquip2;
	public GameObject BaseEquip3;
	public GameObject BaseEquip1Empty;
	public GameObject BaseEquip2Empty;
	public GameObject BaseEquip3Empty;

	public UINumber NumMaxPoint;
	public UINumber NumCash;

	public Transform ImgSceneNameBase;			//SceneId 에 따른 전환을 위한 표시명 하위 오브젝트들의 부모
	public UISprite ImgSceneNameMenuSelect;		//메뉴 표시명
	public UISprite ImgSceneNameQuickPlay;		//퀵플레이 표시명
	public UISprite ImgSceneNameMyPage;			//My페이지 표시명
	public UISprite ImgSceneNameShop;			//상점 표시명
	public UISprite ImgSceneNameAlbum;			//사진첩 표시명
	public UISprite ImgSceneNameFriends;		//친구목록 표시명
	public UISprite ImgSceneNameOption;			//옵션화면/그레이드정산 표시명
	public UISprite ImgSceneNameQuest;			//퀘스트 표시명
	public UISprite ImgSceneNameTotalRanking;	//전체 랭킹 표시명

	//스텟바/아이템슬롯버튼
	public GameObject BtnItemSlot;

	// 스킨 아틀라스
	public UIAtlas DefaultStatusBarSkinAtlas;
	public UISprite TopBarBg;
	// 스킨 데이타명 캐시
	public static string StatusBarSkinName;

	/// <summary>
	/// Name of the skin shown before the pending change; FireChangeStatusBarSkin closes its atlas
	/// once the new one arrives.
	/// </summary>
	static string StatusBarSkinNameOld;
	/// <summary>
	/// Callback waiting for the pending atlas load, used once and then cleared.
	/// </summary>
	static UIDlcSprite.OnAtlasLoadCompleteCallback StatusBarSkinChangeCallback;

	void Awake ()
	{
		// Fits this frame's transform to the screen root using the game's screen option.
		NGUIScreen.Inst.RepositionAndResize(transform, NGUIScreen.Inst.RootPosition, true, GameDefine.ScreenOption);
	}

	protected override void OnOpen()
	{
		// A repeat open only refreshes equipped items and reopens the profile view; profile and
		// point values are set only on the first open.
		if (IsOpened) {
			ResetItemUI();
			DJView.Open();
			return;
		}

		//DJ 정보 설정
		DJView.Setup(TDM.My.DJ.ProfilePhotoUrl, TDM.My.DJ.Name, TDM.My.DJ.Level, TDM.My.ExpRatio);
		//최대 포인트, 퀵캐쉬 설정
		SetPoints(TDM.My.Point, TDM.My.Cash);
		DJView.Open();

		ResetItemUI();
	}

	protected override void OnClose()
	{
		DJView.Close();
	}

	public bool OnMessage(int what, object data)
	{
		if ( IsOpened == false ) return false;
		// The same handling runs for press, release and click messages. For guests the buttons
		// play the sound and return without changing scene.
		switch ( what ) {
			case SceneButton.MSG_SCENEBTN_PRESS : 
			case SceneButton.MSG_SCENEBTN_RELEASE : 
			case SceneButton.MSG_SCENEBTN_CLICK : {
				GameObject go = (GameObject)data;
				if ( go == BtnCharge ) {
					CommonSfxs.Play(CommonSfxs.ID.Ok1);
					if ( TPM.GuestLogin == true ) return true;
					// 포인트 충전 화면
					SceneHistory.OpenSceneAndSaveHistory(GameDefine.ENUM_SCENE_SHOP, false, ItemTable.CATEGORY.Point, 0);
					return true;

				} else if ( go == BtnItemSlot ) {
					CommonSfxs.Play(CommonSfxs.ID.Ok1);
					if ( TPM.GuestLogin == true ) return true;
					
					SceneHistory.OpenSceneAndSaveHistory(GameDefine.ENUM_SCENE_MYPAGE, false, MyPageScene.PAGE.InventoryDirect);
				}
				break;
			}
		}
		return false;
	}

	/** sceneId를 받아 표시명을 전환한다. */
	public void ChangeView(int sceneId)
	{
		//모두 가리기
		{
			// Every child of ImgSceneNameBase is hidden first; the (bool) test skips destroyed
			// transforms, since Unity objects convert to false once destroyed.
			Transform iter;
			int count = ImgSceneNameBase.childCount;
			for ( int i=0; i<count; ++i ) {
				iter = ImgSceneNameBase.GetChild(i);
				if ( (bool)iter ) {
					iter.gameObject.SetActive(false);
				}
			}
		}

		//sceneId에 따라 켜기
		UISprite target = null;
		switch ( sceneId )
		{
		case GameDefine.ENUM_SCENE_MAIN_MENU:			//메뉴
			target = ImgSceneNameMenuSelect;
			break;

		case GameDefine.ENUM_SCENE_QUICK_PLAY:	//퀵플레이
			target = ImgSceneNameQuickPlay;
			break;

		case GameDefine.ENUM_SCENE_MYPAGE:					//My페이지
			target = ImgSceneNameMyPage;
			break;

		case GameDefine.ENUM_SCENE_ALBUM:					//사진첩
			target = ImgSceneNameAlbum;
			break;

		case GameDefine.ENUM_SCENE_SHOP:					//상점
			target = ImgSceneNameShop;
			break;

		case GameDefine.ENUM_SCENE_FRIEND:				//친구목록
			target = ImgSceneNameFriends;
			break;

		case GameDefine.ENUM_SCENE_OPTION:					//옵션화면
			target = ImgSceneNameOption;
			break;
		case GameDefine.ENUM_SCENE_QUEST:					//퀘스트
			target = ImgSceneNameQuest;
			break;

		case GameDefine.ENUM_SCENE_TOTAL_RANKING:			//통합 랭킹
			target = ImgSceneNameTotalRanking;
			break;
		}
		// An unlisted sceneId leaves every scene name hidden.
		if ( null != target ) {
			target.gameObject.SetActive(true);
		}
	}

	//최대 포인트/퀵캐쉬 설정
	public void SetPoints(int maxp, int qp)
	{
		// Clamping before the uint cast keeps negatives from wrapping and caps the shown digits:
		// -5 shows 0, and cash 123456 shows 99999.
		maxp = Mathf.Clamp(maxp, 0, 9999999);
		qp = Mathf.Clamp(qp, 0, 99999);

		NumMaxPoint.Value = (uint)maxp;
		NumCash.Value = (uint)qp;
	}

	//아이템UI 갱신
	public void ResetItemUI()
	{
		ResetItem_Parnter();
		ResetItem_AddOn();
		ResetItem_NoteSkin();
		ResetItem_StatusBarSkin();
	}

	//파트너 아이템 UI 갱신
	public void ResetItem_Parnter()
	{
		// The slot shows its item only when the equipped id differs from the not-equipped value
		// and the item is found; otherwise the icon is hidden and the empty base shown. The add-on
		// and note skin slots follow the same rule.
		if ( TDM.My.ItemCollection.EquipPartnerId != (int)MyInfo.ITEM_NOT_EQUIP.Partner ) {
			MyInfo.MyItem item = TDM.My.ItemCollection.FindMyItem(TDM.My.ItemCollection.EquipPartnerId);
			if ( item != null ) {
				BaseEquip1.SetActive(true);
				BaseEquip1Empty.SetActive(false);
				IconEquip1.gameObject.SetActive(true);
				UIDlcSpriteExtension.SetDlcSpriteName(IconEquip1, item.ImageName);
				// The string table's equip format receives the item's current stamina.
				TextEquip1.text = string.Format( StringTable.Inst[StringTable.ID.TOPBAR_001_EQUIP],item.StaminaCurrent );
				return;
			}
		}

		IconEquip1.gameObject.SetActive(false);
		BaseEquip1.SetActive(false);
		BaseEquip1Empty.SetActive(true);
	}

	//애드온 아이템 UI 갱신
	public void ResetItem_AddOn()
	{
		if ( TDM.My.ItemCollection.EquipAddOnId != (int)MyInfo.ITEM_NOT_EQUIP.AddOn ) {
			MyInfo.MyItem item = TDM.My.ItemCollection.FindMyItem(TDM.My.ItemCollection.EquipAddOnId);
			if ( item != null ) {
				BaseEquip2.SetActive(true);
				BaseEquip2Empty.SetActive(false);
				IconEquip2.gameObject.SetActive(true);
				UIDlcSpriteExtension.SetDlcSpriteName(IconEquip2, item.ImageName);
				TextEquip2.text = string.Format( StringTable.Inst[StringTable.ID.TOPBAR_001_EQUIP],item.StaminaCurrent );
				return;
			}
		}

		IconEquip2.gameObject.SetActive(false);
		BaseEquip2.SetActive(false);
		BaseEquip2Empty.SetActive(true);
	}

	//노트스킨 아이템 UI 갱신
	public void ResetItem_NoteSkin()
	{
		if ( TDM.My.ItemCollection.EquipNoteSkinId != (int)MyInfo.ITEM_NOT_EQUIP.NoteSkin ) {
			MyInfo.MyItem item = TDM.My.ItemCollection.FindMyItem(TDM.My.ItemCollection.EquipNoteSkinId);
			if ( item != null ) {
				BaseEquip3.SetActive(true);
				BaseEquip3Empty.SetActive(false);
				IconEquip3.gameObject.SetActive(true);
				UIDlcSpriteExtension.SetDlcSpriteName(IconEquip3, item.ImageName);
				TextEquip3.text = string.Format( StringTable.Inst[StringTable.ID.TOPBAR_001_EQUIP],item.StaminaCurrent );
				return;
			}
		}

		IconEquip3.gameObject.SetActive(false);
		BaseEquip3.SetActive(false);
		BaseEquip3Empty.SetActive(true);
	}

	// 상태 스킨 아이템 갱신
	public void ResetItem_StatusBarSkin()
	{
		if ( null == TopBarBg ) {
			return;
		}

		MyInfo.MyItem item;
		string skinName = null;

		if( TDM.My.ItemCollection.EquipStatusBarSkinId != (int)MyInfo.ITEM_NOT_EQUIP.StatusBarSkin ) {
			item = TDM.My.ItemCollection.FindMyItem(TDM.My.ItemCollection.EquipStatusBarSkinId);
			if ( null != item ) {
				string name = item.ImageName;
				// Skin name is "d_" plus the text after the first underscore: "i0_sk03" gives
				// "d_sk03". A name with no underscore is kept whole, since IndexOf returns -1 and
				// the substring starts at 0.
				skinName = "d_" + name.Substring(name.IndexOf('_')+1);
			}
		}

		// A null atlas, from no skin or a cleared one, falls back to the default atlas; the panel
		// is refreshed only when the atlas actually changes.
		SetStatusBarSkinName(skinName, (atlas) => {
			if ( null == atlas ) {
				atlas = DefaultStatusBarSkinAtlas;
			}
			if ( atlas == TopBarBg.atlas ) {
				// 아틀라스도 변화가 없으면 갱신하지 않음
				return;
			}
			TopBarBg.atlas = atlas;
			MainFrame.Inst.Panel.Refresh();
		});
	}

	/// <summary>
	/// Stores the previous name and the callback in static fields for FireChangeStatusBarSkin. An
	/// atlas that is already loaded fires at once, and any other is opened and fires when it loads.
	/// A null or empty name clears the current name and fires with null.
	/// </summary>
	public static void SetStatusBarSkinName(string skinName, UIDlcSprite.OnAtlasLoadCompleteCallback callback)
	{
		StatusBarSkinNameOld = StatusBarSkinName;
		StatusBarSkinChangeCallback = callback;
		
		if( false == string.IsNullOrEmpty(skinName) ) {
			StatusBarSkinName = skinName;
			if ( UIDlcSprite.IsEnabled(skinName) ) {
				FireChangeStatusBarSkin(UIDlcSprite.GetUnmanagedDlcAtlas(skinName));
			}
			else {
				UIDlcSprite.OpenUnmanagedDlcAtlas(skinName, FireChangeStatusBarSkin);
			}
		}
		else {
			StatusBarSkinName = null;
			FireChangeStatusBarSkin(null);
		}
	}

	static void FireChangeStatusBarSkin(UIAtlas atlas)
	{
		// The old name and callback are taken and cleared before the callback runs, so each is
		// used once. The previous atlas is closed only if it differs from the new name, so
		// re-equipping the same skin keeps it open.
		string name = StatusBarSkinNameOld;
		UIDlcSprite.OnAtlasLoadCompleteCallback callback = StatusBarSkinChangeCallback;
		StatusBarSkinNameOld = null;
		StatusBarSkinChangeCallback = null;
		if ( null != callback ) {
			callback(atlas);
		}
		if ( string.IsNullOrEmpty(name) == false && name.Equals(StatusBarSkinName) == false ) {
			UIDlcSprite.CloseUnmanagedDlcAtlas(name);
		}
	}

	// 상태 스킨 아이템 테스트용 갱신
	public void ResetItem_StatusBarSkin_Test()
	{
		if ( null == TopBarBg ) {
			return;
		}
		// Same handling as ResetItem_StatusBarSkin, but with a random skin name.
		SetStatusBarSkinName(StatusBarSkinName_TestRandom, (atlas) => {
			if ( null == atlas ) {
				atlas = DefaultStatusBarSkinAtlas;
			}
			if ( atlas == TopBarBg.atlas ) {
				// 아틀라스도 변화가 없으면 갱신하지 않음
				return;
			}
			TopBarBg.atlas = atlas;
			MainFrame.Inst.Panel.Refresh();
		});
	}

	/** 임시 테스트용 스킨 */
	public static string StatusBarSkinName_TestRandom
	{
		get {
			// Random.Range with ints excludes the upper bound, giving 1 to 11. One-digit values
			// get a leading zero: 7 becomes "07", the name becomes "i0_sk07", and cutting the
			// three-character prefix yields "d_sk07".
			int depth = Random.Range(1, 12);
			string t = depth.ToString();
			if ( UINumber.CalcDigitCount((uint)depth) == 1 ) {
				t = '0' + t;
			}
			string name = "i0_sk" + t;
			return "d_" + name.Substring("ix_".Length);
		}
	}
}
