/*
 * Drives the MyPage achievement and inventory pages and the slot components that their scrolling
 * lists fill. Each page implements Open, Close, OnBack and OnMessage; Open sets up a list panel
 * whose update callback draws the visible rows on demand. The achievement page shows the point
 * total, the completion rate and a title picked from point thresholds. The inventory lays items
 * out four per row, with a leading purchase slot, and routes slot taps to an ItemPopup. Equip and
 * unequip go through the item collection, and its callback flags choose which of the four equip
 * slots to redraw.
 */
using System;
using System.Text;
using UnityEngine;


public class MyPageAchiSlot : MonoBehaviour
{
	public UISprite ImgAchiIcon = null;
	public GameObject BaseNotCompleted = null;
	public UINumber NumNotCompleted = null;
	public GameObject BaseCompleted = null;
	public UINumber NumCompleted = null;
	public UILabel TextCompletedDay = null;

	public UILabel TextName = null;
	public UILabel TextContents = null;

	public UISprite ImgFrame = null;
	public UISprite ImgIcon = null;

	/// <summary>
	/// Tier frame sprites indexed by tier minus one, so a shown tier must be from 1 to 10.
	/// </summary>
	public static readonly string[] STR_TIER = new string[10]{
		"a0_f_gray","a0_f_yellow","a0_f_green","a0_f_purple","a0_f_blue",
		"a0_f_brown","a0_f_red","a0_f_silver","a0_f_gold", "a0_f_rainbow"
	};

	public bool IsCompleted { get; protected set; }

	/// <summary>
	/// A non-empty date marks the achievement as completed; an empty icon name falls back to a
	/// default sprite.
	/// </summary>
	public void SetAchievementInfo( string title, string contents, string resName, int point, bool showTier, int tier, string date )
	{
		TextName.text = title;
		TextContents.text = contents;

		// Sprite 이름으로 DLC 리소스 로드
		ImgIcon.SetDlcSpriteName(string.IsNullOrEmpty(resName) ? "a0_g_pt_2line" : resName);

		IsCompleted = !string.IsNullOrEmpty( date );

		BaseNotCompleted.SetActive( ! IsCompleted );
		BaseCompleted.SetActive( IsCompleted );

		var num = IsCompleted ? NumCompleted : NumNotCompleted ;
		// The point shown is clamped to 0-99: 150 displays 99 and -5 displays 0.
		num.Value = (uint)Mathf.Clamp( point, 0, 99 );

		if( IsCompleted ) {
			TextCompletedDay.text = date ;

			// The tier frame is only updated for completed entries, so on incomplete ones it keeps
			// whatever state it last had.
			ImgFrame.gameObject.SetActive( showTier );

			if( showTier ) {
				int n = tier-1;
				// Sprite 이름으로 DLC 리소스 로드
				ImgFrame.SetDlcSpriteName(STR_TIER[n]);
			}
		}
	}
}

public class MyPageAchievement : MonoBehaviour, ISceneMessage, MyPageScene.IPageInterface
{

	public UIDraggableCircularPanel ListPanel = null;


	public UISprite ImgAchiTitle = null;
	public UILabel TextAchiTotal = null;
	public UIFilledSprite GaugeAchiTotal = null;
	public GameObject ImgAchiTotalRate = null;
	public UILabel TextAchiTotalRate = null;

	/// <summary>
	/// Ascending point thresholds, one for each title sprite in STR_POINT_TITLE.
	/// </summary>
	public static readonly int[]    N_POINT_TITLE = new int[10]
	{
		0, 77, 171, 286, 440, 671, 1018, 1557, 2327, 3097
	};	
	public static readonly string[] STR_POINT_TITLE = new string[10]{
		"a0_t1","a0_t2","a0_t3","a0_t4","a0_t5",
		"a0_t6","a0_t7","a0_t8","a0_t9","a0_t10"
	} ;

	public bool IsOpened { get { return gameObject.activeSelf ; } }

	void Awake()
	{
	}

	public void Open( ) {
		TDM.AchieveTable.SetNew( false ) ;
		MainFrame.Inst.BackgroundFrame.Open();

		gameObject.SetActive( true );
		ListPanel.gameObject.SetActive( true ) ;

		int count = CGameSystem.GetAchievementTotal_Count();
		int pointCurrent = 0;
		int pointTotal = 0;

		if( 0 < count )
		{
			ListPanel.OnEventUpdateData = ( e ) =>
			{
				// The list index is zero-based and the achievement table is read one index higher,
				// so list row 0 shows table entry 1.
				int idx = e.index + 1 ;

				var slot = e.dpo.GetComponent<MyPageAchiSlot>();

				var table = TDM.AchieveTable ;
				var entry = table[idx] ;
				
				slot.SetAchievementInfo(
					entry.Title, entry.Contents, entry.Uri, entry.Point, true,
					entry.Tier, entry.IsCompleted ? entry.Date : null
				);
			};

			ListPanel.SetItemCount( count );

			pointCurrent = CGameSystem.GetAchievementCurrentPoint();
			pointTotal = CGameSystem.GetAchievementTotal_Point();
		}
		else
		{
			// With no achievements, the points stay 0, the rate is 0 and the first title is shown.
			ListPanel.OnEventUpdateData = null;
			ListPanel.SetItemCount( count );
		}

		// A zero total is guarded to avoid dividing by zero. Example: 50 of 200 points gives a
		// rate of 0.25, shown as "25%", and the int cast truncates 0.257 to 25.
		float rate = ( pointTotal == 0 ) ? 0.0f : (float)pointCurrent / (float)pointTotal ;
		int ratePercent = (int)( rate * 100 );
		
		TextAchiTotal.text = pointCurrent.ToString();
		TextAchiTotalRate.text = ratePercent.ToString() + '%';
		GaugeAchiTotal.fillAmount = rate ;

		var rateNub_pos = ImgAchiTotalRate.transform.localPosition ;
		// The rate marker moves right from the gauge's local x by the gauge's x scale times the
		// rate. A rate of 0.5 with scale 300 puts it 150 units along.
		rateNub_pos.x = GaugeAchiTotal.transform.localPosition.x + ( GaugeAchiTotal.transform.localScale.x * rate );
		ImgAchiTotalRate.transform.localPosition = rateNub_pos ;

		int n = 0 ;
		// Counts leading thresholds reached by the current points: 0 points gives n 1, 100 points
		// reaches 0 and 77 so n is 2. The title index is n-1, so 3097 or more uses the last title.
		for( int i = 0, end = N_POINT_TITLE.Length ; i < end ; ++i )
		{
			if( N_POINT_TITLE[i] <= pointCurrent )
			{
				++n;
			}
			else
			{
				break;
			}
		}

		// Sprite 이름으로 DLC 리소스 로드
		ImgAchiTitle.SetDlcSpriteName(STR_POINT_TITLE[Mathf.Max( n - 1, 0 )]);

		// Records the current page in SceneParam[0]; the inventory's OnBack reads the same slot.
		SceneManager.SceneParam[0] = MyPageScene.PAGE.Achievement;
	}

	public void Close()
	{
		gameObject.SetActive( false );
		ListPanel.gameObject.SetActive( false ) ;

		MainFrame.Inst.BackgroundFrame.Close();
	}

	public bool OnBack()
	{
		return false ;
	}

	public bool OnMessage(int what, object data)
	{
		// A closed page ignores every message. An open one matches button messages but handles
		// none of them, so it always returns false.
		if( ! IsOpened) {
			return false ;
		}

		switch (what)
		{
		case SceneButton.MSG_SCENEBTN_CLICK:
		case SceneButton.MSG_SCENEBTN_PRESS:
		case SceneButton.MSG_SCENEBTN_RELEASE:
			GameObject go = (GameObject)data;
			break ;
		}

		return false ;
	}
}

public class MyPageInvenEquipSlot : MonoBehaviour
{
	public int Id { get; protected set; }

	public UISprite IconItemImage = null;
	public UILabel TextItemName = null;
	public UILabel TextItemAdvantage = null;
	public UILabel TextItemStamina = null;
	public GameObject Used = null;
	public GameObject BtnUnuse = null;

	private StringBuilder SB = new StringBuilder(128);
	
	/// <summary>
	/// A null item shows the empty look for its type: a placeholder sprite and a type label, with
	/// Used hidden and Id set to -1. Types outside the four listed get an empty sprite name and an
	/// empty label.
	/// </summary>
	public void UpdateEquip(MyInfo.MyItem item, ItemInfo.TYPE itemtype)
	{
		Used.SetActive(null != item);
		Id = -1;
		
		if (item != null)
		{
			Id = item.Id;
			TextItemName.text = item.Name;
			TextItemAdvantage.text = item.Buff.ToString();
			// Status bar skins show no stamina line; every other equipped type shows its current
			// stamina through the localized format.
			if (itemtype == ItemInfo.TYPE.StatusBarSkin) {
				TextItemStamina.text = string.Empty;
			} else {
				TextItemStamina.text = string.Format( StringTable.Inst[ StringTable.ID.MYPAGE_INVEN_EQUIPPED_002_ITEMSTAMINA ],
			                                     item.StaminaCurrent);
			}
			// Sprite 이름으로 DLC 리소스 로드
			IconItemImage.SetDlcSpriteName(item.ImageName);
		}
		else//장착상태 비어있을때
		{
			string tmpimagename = string.Empty;
			if((int)itemtype == (int)ItemInfo.TYPE.Partner)
			{
				tmpimagename = "i0_empty_charcater";
			}
			else if(itemtype == ItemInfo.TYPE.AddOn)
			{
				tmpimagename = "i0_empty_addon";
			}
			else if(itemtype == ItemInfo.TYPE.NoteSkin)
			{
				tmpimagename = "i0_empty_note";
			} 
			else if( itemtype == ItemInfo.TYPE.StatusBarSkin ) {
				tmpimagename = "i0_empty_skin";
			}
			// Sprite 이름으로 DLC 리소스 로드
			IconItemImage.SetDlcSpriteName(tmpimagename);

			string tmpname = string.Empty;
			if ((int)itemtype == (int)ItemInfo.TYPE.Partner)
			{
				tmpname = StringTable.Inst[ StringTable.ID.MYPAGE_INVEN_EQUIPPED_003_CHAR ] ;
			}
			else if (itemtype == ItemInfo.TYPE.AddOn)
			{
				tmpname = StringTable.Inst[ StringTable.ID.MYPAGE_INVEN_EQUIPPED_004_ADVANTAGE ] ;
			}
			else if (itemtype == ItemInfo.TYPE.NoteSkin)
			{
				tmpname = StringTable.Inst[ StringTable.ID.MYPAGE_INVEN_EQUIPPED_005_NOTE ] ;
			} else if( itemtype == ItemInfo.TYPE.StatusBarSkin ) {
				tmpname = StringTable.Inst[ StringTable.ID.MYPAGE_INVEN_EQUIPPED_006_SKIN ] ;
			}
			TextItemName.text = tmpname;
		}
	}
}

public class MyPageInvenItemSlot : MonoBehaviour
{
	public GameObject Btn = null;
	public Collider BtnCollider = null;
	public UIButton BtnComponent = null;

	public UISprite ImgStroke { get; protected set; }
	public UISprite IconImage = null;
	public UILabel TextName = null;

	public GameObject IconNew = null;
	public GameObject IconUse = null;
	public GameObject IconUnused = null;
	
	public GameObject BtnPlus = null;
	public UILabel TextPlus = null;
	

	public int Id { get; protected set; }

	void Awake()
	{
		ImgStroke = IconUnused.GetComponent<UISprite>() ;
	}

	/// <summary>
	/// When isPlus is set, only the purchase button shows and the slot keeps Id -1. Otherwise a
	/// null item hides the whole slot.
	/// </summary>
	public void UpdateSlot(MyInfo.MyItem item, bool use, bool isPlus )
	{
		BtnPlus.SetActive( isPlus ) ;
		Btn.SetActive( ! isPlus ) ;

		Id = -1;
		
		if( ! isPlus) {

			gameObject.SetActive(null != item);
			
			if (item != null) {
				IconUse.SetActive(use);
				IconUnused.SetActive(!use);
				Id = item.Id;
				BtnCollider.enabled = true;
				
				// The new marker appears only on items that are not in use.
				IconNew.SetActive(!use && item.IsNew);
				
				TextName.text = item.Name;
				TextName.gameObject.SetActive(true);
				// Sprite 이름으로 DLC 리소스 로드
				IconImage.SetDlcSpriteName(item.ImageName);

				// ImgStroke is the IconUnused sprite, so for items in use it is already hidden
				// along with IconUnused. Only unused items choose a stroke colour by type.
				if( ! use )
				{
					if ((int)item.Type == (int)ItemInfo.TYPE.Partner)
					{
						ImgStroke.gameObject.SetActive( true ) ;
						ImgStroke.spriteName = "boxt_useline2" ;
					}
					else if ( item.Type == ItemInfo.TYPE.AddOn)
					{
						ImgStroke.gameObject.SetActive( true ) ;
						ImgStroke.spriteName = "boxt_useline" ;
					}
					else if ( item.Type == ItemInfo.TYPE.NoteSkin || item.Type == ItemInfo.TYPE.StatusBarSkin )
					{
						ImgStroke.gameObject.SetActive( true ) ;
						ImgStroke.spriteName = "boxt_useline3" ;
					}
					else
					{
						ImgStroke.gameObject.SetActive( false ) ;
					}
				}
			}
		}

		// The button colour is reset to white on every update, whichever branch ran.
		BtnComponent.defaultColor = Color.white ;
		BtnComponent.UpdateColor( true, true ) ;
	}
}

public sealed class MyPageInvenItemSlotRow : MonoBehaviour
{

	public MyPageInvenItemSlot[] Slots { get; private set; }
	
	/// <summary>
	/// Children are stored by their parsed names rather than sibling order, so each child must be
	/// named "0" up to the child count minus one. A name that is not a number makes int.Parse
	/// throw.
	/// </summary>
	void Awake()
	{
		var tr = transform ;

		Slots = new MyPageInvenItemSlot[ tr.childCount ] ;
		for( int i = 0, end = Slots.Length ; i < end ; ++i )
		{
			var slot = tr.GetChild(i).GetComponent<MyPageInvenItemSlot>() ;

			int idx = int.Parse( slot.name ) ;
			Slots[idx] = slot ;
		}
	}
}

public class MyPageInventory : MonoBehaviour, ISceneMessage, MyPageScene.IPageInterface
{
	public UIDraggableCircularPanel ListPanel = null;
	public UIDraggablePanel EquipPanel = null;
	public GameObject EquipArrowUp_ = null;
	public GameObject EquipArrowDown_ = null ;
	public MyPageInvenEquipSlot[] ItemEquipSlot = null ;
	public ItemPopup ItemPopup = null;
	public GameObject BtnRepairAll = null;

	public CachedGameObjectForNGUI EquipArrowUp { get; protected set; }
	public CachedGameObjectForNGUI EquipArrowDown { get; protected set; }

	void Awake()
	{
		// Each list row holds four slots. The item index is row times four plus slot minus one, so
		// row 0 slot 0 gives -1, the purchase slot, and row 2 slot 3 gives item 10.
		ListPanel.OnEventUpdateData = ( e ) =>
		{
			int nidx = e.index;
			var slotRow = e.dpo.transform.GetComponent<MyPageInvenItemSlotRow>() ;

			for( int i = 0, end = 4 ; i < end ; ++i )
			{
				var slot = slotRow.Slots[i] ;
				int idx = nidx * 4 + i - 1 ;

				if (idx == -1) {    
					slot.UpdateSlot( null, false, true );   //아이템 구매 슬롯
				}
				else
				{
					var myitem = TDM.My.ItemCollection.FindMyItemByIdx( idx );
					if (myitem != null)
					{
						// A slot shows as in use when its item id matches any of the four equipped
						// ids.
						slot.UpdateSlot( 
							myitem, 
							( myitem.Id == TDM.My.ItemCollection.EquipPartnerId || 
					  		  myitem.Id == TDM.My.ItemCollection.EquipAddOnId || 
					  		  myitem.Id == TDM.My.ItemCollection.EquipNoteSkinId || 
					  		  myitem.Id == TDM.My.ItemCollection.EquipStatusBarSkinId
							),
							false
						);
					} else {                        
						slot.UpdateSlot( null, false, false );  //비어있는 슬롯 
					}
				}
			}
			
		} ;

		EquipArrowUp = new CachedGameObjectForNGUI( EquipArrowUp_ ) ;
		EquipArrowDown = new CachedGameObjectForNGUI( EquipArrowDown_ ) ;
	}

	public bool IsOpened { get { return gameObject.activeSelf ; } }

	public void Open( ) {
		MainFrame.Inst.BackgroundFrame.Open();

		gameObject.SetActive( true );
		ListPanel.gameObject.SetActive( true ) ;
		EquipPanel.gameObject.SetActive( true ) ;
		
		int itemCollectionCnt = TDM.My.ItemCollection.FindMyItemCount();
		// Rows are counted for the items plus the purchase slot, rounded up: 7 items need 8 cells,
		// which is 2 rows, and 8 items need 9 cells, which is 3 rows.
		int itemRowCnt = ( itemCollectionCnt + 1 ) / 4 + ( ( 0 < ( itemCollectionCnt + 1 ) % 4 )?1:0);
		
		ListPanel.SetItemCount( itemRowCnt );

		// Equip slots 0 to 3 are partner, add-on, note skin and status bar skin; the equip and
		// unequip callbacks use the same order.
		ItemEquipSlot[0].UpdateEquip(TDM.My.ItemCollection.FindMyItem(TDM.My.ItemCollection.EquipPartnerId),      ItemInfo.TYPE.Partner);
		ItemEquipSlot[1].UpdateEquip(TDM.My.ItemCollection.FindMyItem(TDM.My.ItemCollection.EquipAddOnId ),        ItemInfo.TYPE.AddOn);		
		ItemEquipSlot[2].UpdateEquip(TDM.My.ItemCollection.FindMyItem(TDM.My.ItemCollection.EquipNoteSkinId),      ItemInfo.TYPE.NoteSkin);		
		ItemEquipSlot[3].UpdateEquip(TDM.My.ItemCollection.FindMyItem(TDM.My.ItemCollection.EquipStatusBarSkinId), ItemInfo.TYPE.StatusBarSkin);
		
		// The equip panel scrolls back to its first position on every open.
		EquipPanel.ResetFirstPosition();
	}

	public void Close()
	{
		gameObject.SetActive( false );
		ListPanel.gameObject.SetActive( false ) ;
		EquipPanel.gameObject.SetActive( false ) ;
		ItemPopup.Close();
	}

	public bool OnBack()
	{
		// Back closes an open item popup first. If the page was opened directly as the inventory,
		// back returns to the previous scene. Otherwise it returns false so the caller handles it.
		if(ItemPopup.IsOpened)
		{
            CommonSfxs.Play(CommonSfxs.ID.Esc);
			ItemPopup.Close();
			return true ;
		}

		if( (int)SceneManager.SceneParam[0] == (int)MyPageScene.PAGE.InventoryDirect )
		{
			SceneHistory.OpenPrevScene();
			return true ;
		}
		
		return false ;
	}

	public bool OnMessage(int what, object data)
	{
		if( ! IsOpened ) {
			return false ;
		}

		// An open popup gets messages before the page buttons do.
		if( ItemPopup.OnMessage( what, data ) )
		{
			return true;
		}

		switch (what)
		{
		case SceneButton.MSG_SCENEBTN_CLICK:
		case SceneButton.MSG_SCENEBTN_PRESS:
		case SceneButton.MSG_SCENEBTN_RELEASE:
			GameObject go = (GameObject)data;

			if( null != BtnRepairAll &&
		       (go == BtnRepairAll) )
			{
				CommonSfxs.Play(CommonSfxs.ID.Ok1);
				((MyPageScene)SceneManager.GetCurrentScene()).SetPage(MyPageScene.PAGE.Inventory);

				return true ;
			}
			else if( go.name.IndexOf("btn_is") == 0 )
			{
				CommonSfxs.Play(CommonSfxs.ID.Ok1);
				// Item buttons are named "btn_is" followed by one digit, the slot number, and the
				// button's grandparent is named with the row number. "btn_is2" in row "3" gives
				// item 3*4+2-1 = 13.
				int slotIdx = go.name[ "btn_is".Length ] - '0' ;
				int rowIdx = int.Parse( go.transform.parent.parent.name ) ;

				int idx = rowIdx * 4 + slotIdx - 1 ;

				var item = TDM.My.ItemCollection.FindMyItemByIdx(idx);
				bool isEquip = ( item.Id == TDM.My.ItemCollection.EquipPartnerId || 
					            item.Id == TDM.My.ItemCollection.EquipAddOnId || 
					            item.Id == TDM.My.ItemCollection.EquipNoteSkinId || 
					            item.Id == TDM.My.ItemCollection.EquipStatusBarSkinId );

				ItemPopup.Open(
					item.RawData,
					item,
					isEquip ? ItemPopup.STATE.Equip : ItemPopup.STATE.UnEquip,
					delegate (ItemPopup.STATE state, int id) {
						if (state == ItemPopup.STATE.Equip) {
							OnEquipItem(id);
						}
						else {
							OnUnEquipItem(id);
						}
					}
				);

				return true ;
			}
			else if( go.name.CompareTo("btn_plus") == 0 ) 
			{
				CommonSfxs.Play(CommonSfxs.ID.Ok2);
				SceneHistory.OpenSceneAndSaveHistory( 
					GameDefine.ENUM_SCENE_SHOP,
					false,
					ItemTable.CATEGORY.Partner,
					0);
				return true ;
			} 
			else
			{
				// Each equip slot's remove button is matched by position, and that position is
				// passed to GetEquipId. This popup's callback always unequips, whatever state it
				// reports.
				for (int i = 0, end = ItemEquipSlot.Length; i < end; i++)
				{
					if ((go == ItemEquipSlot[i].BtnUnuse)) {
						CommonSfxs.Play(CommonSfxs.ID.Ok1);
						int id1 = TDM.My.ItemCollection.GetEquipId(i);
						var item = TDM.My.ItemCollection.FindMyItem(id1);

						ItemPopup.Open(
							item.RawData,
							item,
							ItemPopup.STATE.Equip,
							delegate (ItemPopup.STATE state, int id) {
								OnUnEquipItem(id);
							}
						);
						
						return true;
					}
				}
			}
			break ;
		}

		return false ;
	}

	public void OnEquipItem(int itemId)
	{
		// The callback flags name the equip slot that changed; only the first true flag, in
		// partner, add-on, note skin, status bar order, is redrawn.
		TDM.My.ItemCollection.EquipItems( 
			new int[]{ itemId },
			delegate( bool partner, bool addOn, bool noteSkin, bool statusBarSkin ) {
				CommonSfxs.Play( CommonSfxs.ID.Mount ) ;

				var item = TDM.My.ItemCollection.FindMyItem( itemId ) ;

				if (partner) {
					ItemEquipSlot[0].UpdateEquip( item, item.Type );
				}
				else if( addOn ) {
					ItemEquipSlot[1].UpdateEquip( item, item.Type );	
				} 
				else if( noteSkin ) {
					ItemEquipSlot[2].UpdateEquip( item, item.Type );
				}
				else if( statusBarSkin ) {
					ItemEquipSlot[3].UpdateEquip( item, item.Type );
				}
				
				MainFrame.Inst.TopBarFrame.ResetItemUI();
				MainFrame.Inst.SubMemuFrame.ResetBadges();
				// After equipping, the top bar and badges refresh, and the list is set to its
				// current scroll position so it stays where it is. The row callback in Awake works
				// out each slot's equipped mark.
				ListPanel.SetScroll( ListPanel.CurrentScrollPosition, true );
			}
		);
	}
	public void OnUnEquipItem(int itemId)
	{
		// The slot to clear is chosen by the item's type, and the callback looks the item up again
		// to pass that type to the emptied equip slot.
		TDM.My.ItemCollection.UnequipSlots(
			new ItemInfo.TYPE[]{ TDM.My.ItemCollection.FindMyItem(itemId).Type },
			delegate( bool partner, bool addOn, bool noteSkin, bool statusBarSkin ) {
				CommonSfxs.Play( CommonSfxs.ID.Unmount ) ;

				var item = TDM.My.ItemCollection.FindMyItem(itemId);
				
				
				if (partner) {
					ItemEquipSlot[0].UpdateEquip( null, item.Type );
				}
				else if( addOn ) {
					ItemEquipSlot[1].UpdateEquip( null, item.Type );	
				} 
				else if( noteSkin ) {
					ItemEquipSlot[2].UpdateEquip( null, item.Type );
				} 
				else if( statusBarSkin ) {
					ItemEquipSlot[3].UpdateEquip( null, item.Type );
				}

				MainFrame.Inst.TopBarFrame.ResetItemUI();
				MainFrame.Inst.SubMemuFrame.ResetBadges();
				ListPanel.SetScroll( ListPanel.CurrentScrollPosition, true );
			}
		);
	}
	
	
	void Update()
	{
		Vector3 equipPanelPos = EquipPanel.transform.localPosition ;
		float panelSizeY = EquipPanel.bounds.size.y ;
		// The threshold is 80% of a quarter of the panel height. With a height of 400, a cell is
		// 100 and the threshold is 80, so an offset of 90 shows the up arrow and hides the down
		// arrow.
		float cellSizeY = panelSizeY / 4.0f ;
		float moveDiffY = cellSizeY * 0.8f ;

		bool isUpEnabled = ( Mathf.Abs( equipPanelPos.y ) >= moveDiffY );
		// Exactly one arrow is active at any time. SetActive runs only when the wanted state
		// differs, so nothing changes in frames where it is already correct.
		bool isDownEnabled = ! isUpEnabled ;
		
		if( isUpEnabled != EquipArrowUp.gameObject.activeSelf )
		{
			EquipArrowUp.gameObject.SetActive( isUpEnabled );
		}
		
		if( isDownEnabled != EquipArrowDown.gameObject.activeSelf )
		{
			EquipArrowDown.gameObject.SetActive( isDownEnabled );
		}
	}
}
