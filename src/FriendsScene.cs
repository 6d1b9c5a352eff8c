/*
 * Runs the friends screen, which has two tabs: one lists friends for sending a gift, and one lists
 * received gift memos that can be claimed. OnOpen builds the frame and starts on the send tab, and
 * the two circular panels fill their rows on demand through OnListingUpdate and
 * OnListingRecvUpdate. OnMessage routes button messages. Claiming a gift or fetching memos sends a
 * request, then installs a State callback that polls CGameSystem.UpdateGS until the reply arrives.
 * Choosing a friend records one selection in SelectedObject and SelectedIdx, and the gift button
 * then hands that friend to GiftPopup.
 */
using UnityEngine;

public sealed class FriendsScene : SceneUnity
{
	// Constructor
	public FriendsScene()
		: base(GameDefine.ENUM_SCENE_FRIEND)
	{
	}
	/// <summary>
	/// Eleven sprite names indexed by a level tier from 0 to 10; a tier outside that range would
	/// throw IndexOutOfRangeException.
	/// </summary>
	static public readonly string[] STR_LEVEL_ICON = { "icon_level001", "icon_level010", "icon_level020", "icon_level030", "icon_level040", "icon_level050", "icon_level060", "icon_level070", "icon_level080", "icon_level090", "icon_level100" };

	// Variables
	private FriendsSceneConfig conf;
	/// <summary>
	/// The checkbox GameObject of the friend currently chosen on the send tab, or null when none is
	/// chosen.
	/// </summary>
	GameObject	SelectedObject;
	/// <summary>
	/// Flat friend index of the current choice (row * 2, plus 1 for the right half), with -1
	/// meaning none; the list callbacks compare against it to redraw the check mark.
	/// </summary>
	int			SelectedIdx = -1;

	protected override bool OnOpen(object[] param)
	{
		// If the base open fails, no UI is touched and the scene reports failure.
		if (!base.OnOpen(param)) return false;
		// The menu track is restarted only when it is not already playing, so it continues without
		// a break when coming from another scene that uses it.
		if (!BgmPlayer.IsPlaying("bgm/bgm_mainmenu.ogg"))
		{
			BgmPlayer.Play("bgm/bgm_mainmenu.ogg", true, 1f);
		}
		// The shared frame parts are opened and switched to this scene's view between
		// BeginSceneChange and EndSceneChange.
		MainFrame.BeginSceneChange();
		MainFrame.Inst.TopBarFrame.Open();
		MainFrame.Inst.TopBarFrame.ChangeView(SceneId);
		MainFrame.Inst.SubMemuFrame.Open();
		MainFrame.Inst.QuickMenuFrame.Open();
		MainFrame.Inst.QuickMenuFrame.ChangeView(SceneId);
		MainFrame.Inst.BackgroundFrame.Open();
		MainFrame.EndSceneChange();

		this.conf = GetSceneConfigComponent<FriendsSceneConfig>();

		// Each list row shows two friends, so the row count rounds up: 5 friends gives 5 / 2 = 2,
		// the remainder 1 adds a row, giving 3 rows.
		int iFriendsSize		= CGameSystem.GetAppFriendsSize() / 2;
		if(CGameSystem.GetAppFriendsSize() % 2 == 1)
		++iFriendsSize;
		conf.m_SendGiftPanel.SetItemCount(iFriendsSize, 0f, true);
		// The panels call these handlers to fill each visible row by index, so the row contents
		// always come from CGameSystem at draw time.
		conf.m_SendGiftPanel.OnEventUpdateData	= this.OnListingUpdate;
		conf.m_RecvGiftPanel.OnEventUpdateData	= this.OnListingRecvUpdate;

		NGUIScreen.Inst.RepositionAndResize(conf.m_MainPanel, NGUIScreen.Inst.RootPosition, true, GameDefine.ScreenOption);
		NGUIScreen.Inst.ResetCircularDragPanel(conf.m_RecvGiftPanel, GameDefine.ScreenOption);
		NGUIScreen.Inst.ResetCircularDragPanel(conf.m_SendGiftPanel, GameDefine.ScreenOption);

		// The scene always opens on the send tab with the popup closed; these settings match the
		// send-tab branch in OnMessage.
		conf.Giftpopup.Close();
		
		conf.BtnSendGiftSprite.spriteName = "tab_shop_on";
		conf.BtnRecvGiftSprite.spriteName = "tab_shop_off";
		conf.m_RecvGiftPanel.gameObject.SetActive(false);
		conf.m_SendGiftPanel.gameObject.SetActive(true);
		conf.BtnGiftItem.SetActive(true);

		conf.SendGiftBox.SetActive(true);
		conf.RecvGiftBox.SetActive(false);

		return true;
	}

	protected override void OnStart(object[] param)
	{
		base.OnStart(param);
	}

	protected override void OnStop()
	{
		base.OnStop();
	}

	protected override void OnClose()
	{
		base.OnClose();
	}

	public override bool OnBack()
	{
		var conf = this.conf;
		// Back first closes the gift popup, if it is open, and consumes the key; only otherwise
		// does the scene itself handle back.
		if (conf.Giftpopup.IsOpened)
		{
			CommonSfxs.Play(CommonSfxs.ID.Esc);
			conf.Giftpopup.Close();
			return true;
		}
		else
		{
			return base.OnBack();
		}
	}

	public override bool OnMessage(int what, object data)
	{
		// The base scene gets the message first, then the popup; the popup returns false while
		// closed, so the buttons below only react when it did not take the message.
		if (base.OnMessage(what, data)) return true;
		if (conf.Giftpopup.OnMessage(what, data)) return true;

		switch (what)
		{
		// Press, release and click all take the same branch.
		case SceneButton.MSG_SCENEBTN_PRESS:
		case SceneButton.MSG_SCENEBTN_RELEASE:
		case SceneButton.MSG_SCENEBTN_CLICK:
			{
				GameObject go = (GameObject)data;
				// A receive button inside a memo row of the received list.
				if ( "btn_m_get".CompareTo(go.name) == 0)
				{
					CommonSfxs.Play(CommonSfxs.ID.Ok1);
					LoadingIndicator.Open(true, true);

					// The row index is the name of the button's great-grandparent; the product ID
					// is read before the request so it can be matched against the gift catalogue
					// once the reply arrives.
					int iItemIndex			 = int.Parse(go.transform.parent.parent.parent.name);
					int iProductID			 = CGameSystem.GetGiftProductId(iItemIndex);

					CGameSystem.Req_ReceiveItem(CGameSystem.GetMemoID(iItemIndex));

					// Any pending polling state is cleared before the new one is installed.
					SetState(null);
					this.SetState(new State(() => 
					{
						// A result of 0 means the reply succeeded and IsError means it failed; any
						// other value leaves the state installed so the check runs again.
						int result = CGameSystem.UpdateGS();
						if (result == 0) {
							SetState(null);
							LoadingIndicator.Close();

							TDM.My.ItemCollection.LoadAll();
							MainFrame.Inst.TopBarFrame.SetPoints(TDM.My.Point, TDM.My.Cash);
							MainFrame.Inst.SubMemuFrame.ResetBadges();
							// The received list is resized to the memo count after the claim, so
							// the claimed memo's row is redrawn from the updated data.
							conf.m_RecvGiftPanel.SetItemCount(CGameSystem.GetMemolistSize(), 0, true);

							// The first catalogue entry whose product index matches gets a
							// new-item mark in the inventory, except for item types 7 and 8, and
							// the badges are refreshed.
							for(int i=0; i<CGameSystem.GetGIFItemSize(); ++i)
							{
								if(iProductID == CGameSystem.GetGIFProductIdx(i))
								{
									if(CGameSystem.GetGIFItemType(i)!=7 && CGameSystem.GetGIFItemType(i)!=8)
									{
										TDM.My.ItemCollection.SetNewMark(CGameSystem.GetGIFItemIdx(i));
									}

									MainFrame.Inst.SubMemuFrame.ResetBadges();
									break;
								}
							}

                            // Quests are reloaded because claiming can complete one; only the
                            // first completed quest is shown in a popup.
                            TDM.My.Quests.LoadCompletes();
                            TDM.My.Quests.UpdateAll();
                            
                            if (MainFrame.Inst) {
                                MainFrame.Inst.TopBarFrame.SetPoints(TDM.My.Point, TDM.My.Cash);
                            }

                            if (0 < TDM.My.Quests.Completes.Count) {

                                QuestInfo quest = TDM.My.Quests.Completes[0];

                                SB.Length = 0;
                                string title = QuestInfo.GetCategoryText(quest.Category);
                                title = SB.AppendFormat(StringTable.Inst[StringTable.ID.RESULT_POPUP_001_QUEST_TITLE], title).ToString();

                                SB.Length = 0;
                                string info = quest.Name;
                                int count = quest.RewardSize;
                                string reward = (0 < count) ? quest.GetRewardDescription(0) : "TEST";
                                info = SB.AppendFormat(StringTable.Inst[StringTable.ID.RESULT_POPUP_002_QUEST_REWARD], info, reward).ToString();

                                CommonPopup.OpenOneBtnAnim(title
                                                    ,	info
                                                    ,	true
                                                    ,	StringTable.Inst[StringTable.ID.COMMON_MB_001_OK]
                                                    ,	(d) => { }
                                                    );
                            }
                        }
						else if (CGameSystem.IsError(result)) {
							SetState(null);
							LoadingIndicator.Close();
						}
					}));
				}
				else if(this.conf.BtnSendGift == go)
				{
					// Switching to the send tab needs no request; it only swaps the tab sprites,
					// panels and boxes.
					CommonSfxs.Play(CommonSfxs.ID.Ok1);

					conf.BtnSendGiftSprite.spriteName = "tab_shop_on";
					conf.BtnRecvGiftSprite.spriteName = "tab_shop_off";
					conf.m_RecvGiftPanel.gameObject.SetActive(false);
					conf.m_SendGiftPanel.gameObject.SetActive(true);
					conf.SendGiftBox.SetActive(true);
					conf.RecvGiftBox.SetActive(false);
					conf.BtnGiftItem.SetActive(true);
				}
				else if(this.conf.BtnRecvGift == go)
				{
					// The receive tab is only shown after the memo list has been fetched; on error
					// the view stays as it was.
					CommonSfxs.Play(CommonSfxs.ID.Ok1);

					SetState(null);
					LoadingIndicator.Open(true, true);

					CGameSystem.Req_GetMemoList();

					SetState(new State(() => 
					{
						int result = CGameSystem.UpdateGS();
						if (result == 0) {
							SetState(null);
							LoadingIndicator.Close();

							MainFrame.Inst.SubMemuFrame.ResetBadges();

							conf.BtnSendGiftSprite.spriteName = "tab_shop_off";
							conf.BtnRecvGiftSprite.spriteName = "tab_shop_on";
							conf.m_RecvGiftPanel.gameObject.SetActive(true);
							conf.m_SendGiftPanel.gameObject.SetActive(false);
							conf.SendGiftBox.SetActive(false);
							conf.RecvGiftBox.SetActive(true);
							conf.BtnGiftItem.SetActive(false);
							// The received list is sized to the new memo count only after the
							// panel is activated.
							conf.m_RecvGiftPanel.SetItemCount(CGameSystem.GetMemolistSize(), 0f, true);
						}
						else if (CGameSystem.IsError(result)) {
							SetState(null);
							LoadingIndicator.Close();
						} 
					}));
				}
				else if("chk_fg_select".CompareTo(go.name) == 0)
				{
					// Friend checkbox: the cell's check, uncheck and disable children encode its
					// state.
					CommonSfxs.Play(CommonSfxs.ID.Ok1);

					// Both branches require the disable child to be inactive, so clicks on a
					// disabled cell change nothing.
					if(go.transform.FindChild("check").gameObject.activeSelf && !go.transform.FindChild("disable").gameObject.activeSelf)
					{
						go.transform.FindChild("check").gameObject.SetActive(false);
						go.transform.FindChild("uncheck").gameObject.SetActive(true);

						SelectedObject	= null;
						SelectedIdx		= -1;
					}
					else if(go.transform.FindChild("uncheck").gameObject.activeSelf && !go.transform.FindChild("disable").gameObject.activeSelf)
					{
						// Only one friend may be chosen, so the previous cell is reset to
						// unchecked first.
						if(SelectedObject!=null)
						{
							SelectedObject.transform.FindChild("check").gameObject.SetActive(false);
							SelectedObject.transform.FindChild("uncheck").gameObject.SetActive(true);

							SelectedObject.transform.FindChild("disable").gameObject.SetActive(false);
						}

						go.transform.FindChild("check").gameObject.SetActive(true);
						go.transform.FindChild("uncheck").gameObject.SetActive(false);
						go.transform.FindChild("disable").gameObject.SetActive(false);
						
						SelectedObject	= go;

						// The grandparent name tells the left or right half and the
						// great-grandparent name gives the row: row "3" with "frd2" gives 3 * 2 +
						// 1 = 7.
						if("frd1".CompareTo(go.transform.parent.parent.name) == 0)
							SelectedIdx	= int.Parse(go.transform.parent.parent.parent.name) * 2;
						else if("frd2".CompareTo(go.transform.parent.parent.name) == 0)
							SelectedIdx	= int.Parse(go.transform.parent.parent.parent.name) * 2 + 1;
					}
				}
				else if(conf.BtnGiftItem == go)
				{
					CommonSfxs.Play(CommonSfxs.ID.Ok1);

					// Nothing happens with no friends or no chosen cell.
					if (CGameSystem.GetAppFriendsSize() <= 0) return true;
					if (SelectedObject == null) return true;

					SelectedObject.transform.FindChild("check").gameObject.SetActive(true);
					SelectedObject.transform.FindChild("uncheck").gameObject.SetActive(false);
					SelectedObject.transform.FindChild("disable").gameObject.SetActive(false);

					if (SelectedIdx != -1)
					{
						conf.Giftpopup.Open(CGameSystem.GetAppFriendGUID(SelectedIdx), CGameSystem.ToStr(CGameSystem.GetAppFriendUserID(SelectedIdx)), CGameSystem.ToStr(CGameSystem.GetAppFirendNickName(SelectedIdx)), CGameSystem.GetAppFriendIsBlockedMsg(SelectedIdx), CGameSystem.GetAppFriendBlockedFeed(SelectedIdx), SelectedObject);
					}
										
					// The scene's selection is cleared here; the popup keeps its own reference to
					// the cell through the last argument and sets the cell's final state when it
					// closes or sends.
					SelectedIdx	= -1;
					SelectedObject = null;
				}
				return true;
			}
		}
		// Messages other than the three button codes are left unhandled.
		return false;
	}

	/// <summary>
	/// Fills one received-gift row: sender avatar, then a text built from the sender nickname and
	/// the gift item name.
	/// </summary>
	public void OnListingRecvUpdate(UIDraggableCircularPanel.OnEventUpdateDataParam e)
	{
		MemoSlot slot	= e.dpo.GetComponent<MemoSlot>();
		uint iMemoIndex	= (uint)e.index;
		// The avatar comes from the friend whose GUID matches the memo's sender; if no friend
		// matches, the slot image is not updated.
		for (int i = 0; i < CGameSystem.GetAppFriendsSize(); ++i)
		{
			if(CGameSystem.GetAppFriendGUID(i) == CGameSystem.GetSenderGUID((int)iMemoIndex))
			{
				slot.SlotUpdate(e.index.ToString() + "recv_app_fr", false, CGameSystem.ToStr(CGameSystem.GetAppFriendImgURL(i)));
				break;
			}
		}

		// The item name stays empty when the memo's product ID has no entry in the gift catalogue.
		string szItemName		= string.Empty;
		for(int i=0; i<CGameSystem.GetGIFItemSize(); ++i)
		{
			if(CGameSystem.GetGiftProductId((int)iMemoIndex) == CGameSystem.GetGIFProductIdx(i))
			{
				szItemName			= CGameSystem.ToStr(CGameSystem.GetGIFItemName(i));
				break;
			}
		}
		SB.Length			= 0;
		var info			= SB.AppendFormat(StringTable.Inst[StringTable.ID.REFFERENCE_MESSAGE_001_GIFT], CGameSystem.ToStr(CGameSystem.GetSenderNickName((int)iMemoIndex)), szItemName).ToString();

		slot.TextContents.text	= info;
	}

	/// <summary>
	/// Fills one row of the send list: row i shows friend 2i on the left and friend 2i+1 on the
	/// right.
	/// </summary>
	public void OnListingUpdate(UIDraggableCircularPanel.OnEventUpdateDataParam e)
	{
		FriendSlot slot = e.dpo.GetComponent<FriendSlot>();
		uint iFriend	= (uint)e.index;

		slot.Frd1.m_UserNickName.text	= CGameSystem.ToStr(CGameSystem.GetAppFirendNickName((int)iFriend * 2));
		slot.Frd1.m_UserLv.text			= CGameSystem.GetAppFriendLv((int)iFriend * 2).ToString();
		slot.UpdateSlot1(((int)iFriend * 2).ToString() + "app_fr", false, CGameSystem.ToStr(CGameSystem.GetAppFriendImgURL((int)iFriend * 2)));
		slot.Frd1.m_UserLvSpr.spriteName = GetLevelIconSprName(CGameSystem.GetAppFriendLv((int)iFriend * 2));
		
		// When GetAppFriendTodayMsg is false, the cell shows only the disable child, so it cannot
		// be chosen; otherwise it shows check or uncheck depending on SelectedIdx.
		if(!CGameSystem.GetAppFriendTodayMsg((int)iFriend * 2))
		{
			slot.Frd1.m_Check.SetActive(false);
			slot.Frd1.m_UnCheck.SetActive(false);
			slot.Frd1.m_Disable.SetActive(true);
		}
		else
		{
			if(SelectedIdx == (int)iFriend * 2)
			{
				slot.Frd1.m_Check.SetActive(true);
				slot.Frd1.m_UnCheck.SetActive(false);
				slot.Frd1.m_Disable.SetActive(false);
			}
			else
			{
				slot.Frd1.m_Check.SetActive(false);
				slot.Frd1.m_UnCheck.SetActive(true);
				slot.Frd1.m_Disable.SetActive(false);
			}
		}

		// The right half is reactivated every time because a reused row object may have been
		// hidden for an earlier row.
		slot.Frd2.m_MainPanel.SetActive(true);

		// A level of 0 at index 2i+1 hides the right half and ends the update, e.g. the last row
		// of an odd-sized list.
		if (CGameSystem.GetAppFriendLv((int)iFriend * 2 + 1) == 0)
		{
			slot.Frd2.m_MainPanel.SetActive(false);
			return;
		}

		slot.Frd2.m_UserNickName.text	= CGameSystem.ToStr(CGameSystem.GetAppFirendNickName((int)iFriend * 2 + 1));
		slot.Frd2.m_UserLv.text			= CGameSystem.GetAppFriendLv((int)iFriend * 2 + 1).ToString();
		slot.UpdateSlot2(((int)iFriend * 2 + 1).ToString() + "app_fr", false, CGameSystem.ToStr(CGameSystem.GetAppFriendImgURL((int)iFriend * 2 + 1)));
		slot.Frd2.m_UserLvSpr.spriteName = GetLevelIconSprName(CGameSystem.GetAppFriendLv((int)iFriend * 2 + 1));

		if (!CGameSystem.GetAppFriendTodayMsg((int)iFriend * 2 + 1))
		{
			slot.Frd2.m_Check.SetActive(false);
			slot.Frd2.m_UnCheck.SetActive(false);
			slot.Frd2.m_Disable.SetActive(true);
		}
		else
		{
			if (SelectedIdx == (int)iFriend * 2 + 1)
			{
				slot.Frd2.m_Check.SetActive(true);
				slot.Frd2.m_UnCheck.SetActive(false);
				slot.Frd2.m_Disable.SetActive(false);
			}
			else
			{
				slot.Frd2.m_Check.SetActive(false);
				slot.Frd2.m_UnCheck.SetActive(true);
				slot.Frd2.m_Disable.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Maps a level to an icon name through DJProfileView.CalcLevelIconTier.
	/// </summary>
	public static string GetLevelIconSprName(int level)
	{
		return STR_LEVEL_ICON[DJProfileView.CalcLevelIconTier(level)];
	}

	/// <summary>
	/// Splits levels into tiers of ten: level 35 gives 3, levels 90 to 98 give 9, and 99 or higher
	/// gives 10; anything below 10, including negatives, gives 0.
	/// </summary>
	public static int CalcLevelIconTier(int level)
	{       
		if (level < 10)
			return 0;
		if (level < 20)
			return 1;
		if (level < 30)
			return 2;
		if (level < 40)
			return 3;
		if (level < 50)
			return 4;
		if (level < 60)
			return 5;
		if (level < 70)
			return 6;
		if (level < 80)
			return 7;
		if (level < 90)
			return 8;
		if (level < 99)
			return 9;
		return 10;
	}
}
