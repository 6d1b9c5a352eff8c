/*
 * Lets the player choose one gift from the catalogue and send it to the friend passed to Open.
 * Awake links the circular list to the catalogue, and OnToggleSelect keeps one SelectedIndex and
 * enables Send only while it is set. Sending asks for confirmation, posts CGameSystem.Req_Gift,
 * and polls UpdateGS through the current scene's State. On success it sends an SNS message, shows
 * a result popup and checks quests. The friend cell passed to Open as BtnSelected is updated on
 * every outcome: disabled after a successful send, unchecked again on error or close.
 */
using System.Collections.Generic;
using UnityEngine;

public sealed class GiftPopup : MonoBehaviour
{
	//Static Fields
	static CommonPopup.OnResultCallback hg;
	//Fields
	public UIPanel					MainPanel;
	public UIDraggableCircularPanel	List;
	public GameObject				BtnSend;
	public UILabel					TextSend;
    public GameObject               BtnClose;

    /// <summary>
    /// The friend cell whose check, uncheck and disable children are set when the popup finishes.
    /// </summary>
    GameObject						BtnSelected;
    /// <summary>
    /// One builder is shared by every message here, so each use resets Length to 0 first.
    /// </summary>
    System.Text.StringBuilder		SB	= new System.Text.StringBuilder(256);

	public UIButton BtnSendComponent { get; private set; }
	public FastArray<ItemInfo> Items { get; private set; }
	public int SelectedIndex { get; private set; }
	public int Guid { get; private set; }
	public string UserID { get; private set; }
	public string NickName { get; private set; }
	public bool KakaoBlocked { get; private set; }
	public bool FeedBlocked { get; private set; }
    /// <summary>
    /// The popup counts as open while its GameObject is active.
    /// </summary>
    public bool IsOpened { get { return gameObject.activeSelf; } }

    void Awake()
	{
		BtnSendComponent = BtnSend.GetComponent<UIButton>();

		// Each list row shows a catalogue item's name and first image, highlighted when its index
		// equals SelectedIndex.
		List.OnEventUpdateData = (e) =>
		{
			GiftSlot slot = e.dpo.GetComponent<GiftSlot>();
			slot.UpdateSlot(CGameSystem.ToStr(CGameSystem.GetGIFItemName(e.index)), CGameSystem.ToStr(CGameSystem.GetGIFItemURL_1(e.index)), e.index == SelectedIndex);
		};

		// Layout is only adjusted when the screen helper exists at Awake time.
		if (null != NGUIScreen.Inst)
		{
			NGUIScreen.Inst.RepositionAndResize(MainPanel.transform, NGUIScreen.Inst.RootPosition, true, GameDefine.ScreenOption);
			NGUIScreen.Inst.ResetCircularDragPanel(List, GameDefine.ScreenOption);	
		}
	}

	public void Open(int iGuid, string strUserID, string strUserNickName, bool bKakaoBlocked, bool bFeedBlocked, GameObject BtnObject)
	{
		this.Guid			= iGuid;
		this.UserID			= strUserID;
		this.NickName		= strUserNickName;
		this.KakaoBlocked	= bKakaoBlocked;
		this.FeedBlocked	= bFeedBlocked;
		this.BtnSelected	= BtnObject;
		// Every open starts with no gift chosen, and Send stays disabled until OnToggleSelect
		// picks one.
		this.SelectedIndex	= -1;
		// The list is sized to the full gift catalogue each time it opens.
		List.SetItemCount(CGameSystem.GetGIFItemSize(), 0f, true);

		gameObject.SetActive(true);
		this.BtnSendComponent.isEnabled = false;
		this.BtnSendComponent.UpdateColor(false, true);
		CommonSfxs.Play(CommonSfxs.ID.Popup);
	}

	public void Close()
	{
		gameObject.SetActive(false);
		Items = null;
	}

	public bool OnMessage(int what, object data)
	{
		// While closed the popup ignores every message, so the scene gets them instead.
		if (!IsOpened) return false;

		switch (what)
		{
			case SceneButton.MSG_SCENEBTN_PRESS:
			case SceneButton.MSG_SCENEBTN_RELEASE:
			case SceneButton.MSG_SCENEBTN_CLICK:
				GameObject go = (GameObject)data;
				if (BtnSend == go)
				{
					CommonSfxs.Play(CommonSfxs.ID.Ok1);

                    SB.Length = 0;
                    // The confirmation names the friend and the chosen item; nothing is sent
                    // unless OK is pressed.
                    string info = SB.AppendFormat(StringTable.Inst[StringTable.ID.FRIEND_SENDGIFT_POPUP_004_SENDGIFT_MESSAGE], NickName, CGameSystem.ToStr(CGameSystem.GetGIFItemName(SelectedIndex))).ToString();

                    CommonPopup.OpenTwoBtnAnim(null
                                            , info
                                            ,	true
                                            ,	StringTable.Inst[StringTable.ID.COMMON_MB_001_OK]
                                            ,	StringTable.Inst[StringTable.ID.COMMON_MB_002_CANCEL]
                                            , (x) => 
                                                {
                                                    if(x.ok)
                                                    {
                                                        // The request goes out first; then the scene's
                                                        // pending state is replaced with a poller that
                                                        // checks UpdateGS until the result is 0 or an error.
                                                        CGameSystem.Req_Gift(SelectedIndex, Guid);

                                                        SceneManager.GetCurrentScene().SetState(null);
                                                        SceneManager.GetCurrentScene().SetState(new Scene.State(() =>
                                                            {
                                                                int result = CGameSystem.UpdateGS();
                                                                if (result == 0)
                                                                {
                                                                    SceneManager.GetCurrentScene().SetState(null);

                                                                    // On success the friend's cell is marked disabled,
                                                                    // matching how the list draws friends who cannot be
                                                                    // chosen.
                                                                    BtnSelected.transform.FindChild("check").gameObject.SetActive(false);
                                                                    BtnSelected.transform.FindChild("uncheck").gameObject.SetActive(false);
                                                                    BtnSelected.transform.FindChild("disable").gameObject.SetActive(true);

                                                                                                    SB.Length = 0;
                                                                                                    // The SNS message uses the player's own nickname at
                                                                                                    // index 0 and the item name, and goes to the
                                                                                                    // friend's UserID.
                                                                                                    string info2 = SB.AppendFormat(StringTable.Inst[StringTable.ID.KAKAO_MESSAGE_001_SENDGIFT], CGameSystem.ToStr(CSNSSystem.GetNickName(0)), CGameSystem.ToStr(CGameSystem.GetGIFItemName(SelectedIndex))).ToString();
                                                                                                    CSNSSystem.SNS_sendItem(0, UserID, info2);

                                                                    // OnSend opens the result popup, whose OK closes
                                                                    // this popup; the quest check below runs right
                                                                    // after, without waiting.
                                                                    OnSend();

                                                                                                    // Sending can complete a quest; only the first
                                                                                                    // completed quest is shown.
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
                                                                                                        string info3 = quest.Name;
                                                                                                        int count = quest.RewardSize;
                                                                                                        string reward = (0 < count) ? quest.GetRewardDescription(0) : "TEST";
                                                                                                        info3 = SB.AppendFormat(StringTable.Inst[StringTable.ID.RESULT_POPUP_002_QUEST_REWARD], info3, reward).ToString();

                                                                                                        CommonPopup.OpenOneBtnAnim(title
                                                                                                                                ,	info3
                                                                                                                                ,	true
                                                                                                                                ,	StringTable.Inst[StringTable.ID.COMMON_MB_001_OK]
                                                                                                                                ,	(z) => { }
                                                                                                                                );
                                                                                                    }
                                                                }
                                                                else if (CGameSystem.IsError(result))
                                                                {
                                                                    // On error the friend's cell goes back to unchecked
                                                                    // so it can be chosen again.
                                                                    SceneManager.GetCurrentScene().SetState(null);
                                                                    BtnSelected.transform.FindChild("check").gameObject.SetActive(false);
                                                                    BtnSelected.transform.FindChild("uncheck").gameObject.SetActive(true);
                                                                    BtnSelected.transform.FindChild("disable").gameObject.SetActive(false);
                                                                }
                                                            }));
                                                    }
                                                }
                                            );
					return true;
				}
				else if (BtnClose == go)
				{
					CommonSfxs.Play(CommonSfxs.ID.Esc);
					// Closing without sending returns the friend's cell to unchecked.
					Close();

					BtnSelected.transform.FindChild("check").gameObject.SetActive(false);
					BtnSelected.transform.FindChild("uncheck").gameObject.SetActive(true);
					BtnSelected.transform.FindChild("disable").gameObject.SetActive(false);

					return true;
				}
				else if ("btn_gift".CompareTo(go.name) == 0)
				{
					CommonSfxs.Play(CommonSfxs.ID.Ok1);
					// The gift index is the name of the button's parent row.
					int idx = int.Parse(go.transform.parent.name);
					OnToggleSelect(idx);

					return true;
				}
				break;
		}

		return false;
	}

	void OnSend()
	{
        SB.Length = 0;
        // When both blocked flags are set, a different message is shown; in either case pressing
        // OK closes the popup.
        if (KakaoBlocked && FeedBlocked)
        {
            string info = SB.AppendFormat(StringTable.Inst[StringTable.ID.KAKAO_MESSAGE_009_GIFTFORINTERSEPTIONUSER], NickName, CGameSystem.ToStr(CGameSystem.GetGIFItemName(SelectedIndex))).ToString();
            CommonPopup.OpenOneBtn(null, info, false, StringTable.Inst[StringTable.ID.COMMON_MB_001_OK]
                , (x) => { Close(); });
            return;
        }


        SB.Length = 0;
        string info2 = SB.AppendFormat(StringTable.Inst[StringTable.ID.FRIEND_SENDGIFT_POPUP_003_SENDGIFT_SUCCESS], NickName, CGameSystem.ToStr(CGameSystem.GetGIFItemName(SelectedIndex))).ToString();
        CommonPopup.OpenOneBtn(null, info2, false, StringTable.Inst[StringTable.ID.COMMON_MB_001_OK], (x) => { Close(); });
		return;
	}
	void OnToggleSelect(int idx)
	{
		// Clicking the chosen gift clears the choice and clicking another moves it: with 2 chosen,
		// clicking 5 sets 5, and clicking 5 again sets -1.
		int prev = SelectedIndex;
		if(idx == SelectedIndex)
		{
			SelectedIndex = -1;
		}
		else
		{
			SelectedIndex = idx;
		}
		
		// Both the old and the new row are redrawn so the highlight moves.
		List.SendEventUpdateData(prev, true);
		List.SendEventUpdateData(SelectedIndex, true);

		// A real choice is centred in the list and enables Send; clearing it disables Send.
		if(SelectedIndex != -1)
		{
			List.SetCenterIndex(SelectedIndex, true);
			BtnSendComponent.isEnabled = true;
		}
		else
		{
			BtnSendComponent.isEnabled = false;
		}
	}
}
