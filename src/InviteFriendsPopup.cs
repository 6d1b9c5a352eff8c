/*
 * Runs a friend invitation list. Each row is an InviteFriendSlot that shows a nickname, a
 * downloaded photo and one of three invite button states. InviteFriendsPopup works as a static
 * singleton: Open loads or finds the instance, copies friend data from CGameSystem into LDList,
 * and binds the circular list so OnListingUpdate fills each visible row. A confirmed invite click
 * stores the row in SaveSlot and sends an SNS message. SendMessageSuccessed and SendMessageFailed
 * then act on SaveSlot: success requests the reward and polls CGameSystem from a scene state
 * before updating the row, counts and gift boxes.
 */
using System;
using UnityEngine;

public class InviteFriendSlot : MonoBehaviour
{
	public UILabel		NickName;
	public UITexture	ImgUserPhoto;
	public GameObject	BtnInvite;
	public GameObject	BtnInviteDisable;
	public GameObject	BtnInviteCompleted;

	protected string	PhotoUrl;
	[HideInInspector]
	public	bool		IsAwake;

	WWWImage.Result	ImgRamCache;

	void Awake()
	{
		// UpdateSlot and ReleaseSlot call Awake themselves when IsAwake is unset, so the slot can
		// be used before Unity wakes it. The flag stops a second run.
		if ( IsAwake == true ) return;
		IsAwake = true;
		ImgUserPhoto.mainTexture = null;
	}

	public	void	UpdateSlot(string specialName, bool isMe, string photoUrl)
	{
		if ( IsAwake == false )
			Awake();

		try
		{
			// The previous photo and cache entry are cleared first, so a recycled row never shows
			// the last friend's picture.
			WWWImage.Result.Assign(ref ImgRamCache, null);

			ImgUserPhoto.gameObject.SetActive(false);
			ImgUserPhoto.mainTexture = null;
		}
		catch (Exception e_)
		{
			Debug.LogWarning("#1");
			Debug.LogWarning(e_);
			ReleaseSlot();
		}

		try
		{
			PhotoUrl = photoUrl;
			if (string.IsNullOrEmpty(photoUrl) == false)
			{
				// Make CurrentScene for onRam check
				int	curSceneId = SceneManager.CurrentSceneId;

				WWWImage.LoadOneTime(photoUrl, 0, true, true,
					(WWWImage.Result ret) =>
					{
						// The download may finish after the slot is destroyed or the popup is
						// closed. Unity's object bool check catches destroyed components.
						if ( ! this || ! ImgUserPhoto || ! InviteFriendsPopup.IsOpened )
							return;

						// Results from another scene, or for a URL this slot no longer holds, are
						// dropped. This covers a row that was recycled for another friend while
						// its download was running.
						if (curSceneId == SceneManager.CurrentSceneId && 0 == ret.Key.CompareTo(PhotoUrl))
						{
							ImgUserPhoto.gameObject.SetActive(ret.Value.IsSucceed);
							ImgUserPhoto.mainTexture = ret.Value.Texture;

							// Only successful results are kept in ImgRamCache; a failure clears
							// it.
							WWWImage.Result.Assign(ref ImgRamCache, ret.Value.IsSucceed == true ? ret : null);
						}
					}
				);
			}
		}
		catch (Exception e_)
		{
			Debug.LogWarning("#2");
			Debug.LogWarning(e_);
			ReleaseSlot();
		}
		return;
	}

	public	void	ReleaseSlot()
	{
		if ( IsAwake == false )
			Awake();

		ImgUserPhoto.gameObject.SetActive(false);
		ImgUserPhoto.mainTexture = null;

		WWWImage.Result.Assign(ref ImgRamCache, null);
	}
}

public class InviteFriendsPopup : MonoBehaviour {

	private sealed class UserData
	{
		public	string		m_strURL;
		public	string		m_strNickName;
		public	bool		m_bIsDisable;
		public	bool		Block30Days;
	};
	/// <summary>
	/// LDList is indexed the same way as CGameSystem's friend index, which later code relies on to
	/// look up user IDs.
	/// </summary>
	private FastArray<UserData>	LDList;

	public GameObject	BtnBack;
	public GameObject	Blind;
	public Transform	MainPanel;

	public	UILabel		Title;
	public	UILabel		TitleInfo;
	public	UILabel		TitleMission;
	public	UILabel		MissionInfo;

	public	GameObject		GetGiftBox1;
	public	GameObject		GetGiftBox2;

	public	int TodayInvitedCount;

	/// <summary>
	/// SaveSlot is the row whose invite is in flight, read by SendMessageSuccessed and
	/// SendMessageFailed.
	/// </summary>
	public	InviteFriendSlot	SaveSlot;

	public UIDraggableCircularPanel	FriendList;

	protected static InviteFriendsPopup	Inst;

	static protected System.Text.StringBuilder SB = new System.Text.StringBuilder(1024);

	void Awake()
	{
	}

	public static bool IsOpened
	{
		get { return IsLoaded == true && Inst.gameObject.activeSelf == true; }
	}

	public static bool IsLoaded
	{
		get { return null != Inst; }
	}

	protected static InviteFriendsPopup Load()
	{
		if (IsLoaded == true)
			return Inst;

		// An existing child named InviteFriendsPopup under the camera is reused before a new one
		// is instantiated.
		var t = NGUIScreen.Inst.CameraTrans.Find("InviteFriendsPopup");
		if ( t )
		{
			return Inst = t.GetComponent<InviteFriendsPopup>();
		}

		var go = ((GameObject)ResourcesLoader.Load("Prefabs/CommonWindow/InviteFriendsPopup"));

		Inst = ((GameObject)GameObject.Instantiate(go, Vector3.zero, Quaternion.identity)).GetComponent<InviteFriendsPopup>();
		Inst.transform.name = "InviteFriendsPopup";
		Inst.transform.parent = NGUIScreen.Inst.CameraTrans;
		Inst.transform.localPosition = go.transform.localPosition;
		Inst.transform.localScale = Vector3.one;
		NGUIScreen.Inst.RepositionAndResize(Inst.MainPanel, NGUIScreen.Inst.RootPosition, true, GameDefine.ScreenOption);

		NGUIScreen.Inst.ResetCircularDragPanel(Inst.FriendList, GameDefine.ScreenOption);
		Inst.ForceVisible(false);
		return Inst;
	}

	public static void Open()
	{
		OnOpenInit();
		Inst.ForceVisible(true);

		Inst.FriendList.OnEventUpdateData = Inst.OnListingUpdate;
		Inst.FriendList.OnEventReleaseData = Inst.OnListingRelease;

		// With zero friends LDList is not recreated. The list is then given zero items.
		if (CGameSystem.GetFriendsSize() > 0)
		{
			Inst.LDList = new FastArray<UserData>(CGameSystem.GetFriendsSize());
		}

		for (int i = 0; i < CGameSystem.GetFriendsSize(); i++)
		{
			UserData data = new UserData();
			data.m_strNickName = CGameSystem.ToStr(CGameSystem.GetFriendNickName(i));
			data.m_strURL = CGameSystem.ToStr(CGameSystem.GetFriendImgURL(i));
			data.m_bIsDisable = (CGameSystem.GetFriendIsBlockedMsg(i));
			data.Block30Days = CGameSystem.GetFriendBlock30Days(i);
			Inst.LDList.Add(data);
		}

		Inst.GetGiftBox1.SetActive(false);
		Inst.GetGiftBox2.SetActive(false);

		// Gift boxes follow the total invite count. At 25 or more both show; from 10 to 24 only
		// the first shows. For example, 12 shows box 1.
		if (CGameSystem.GetInviteTotalCount() >= 25)
		{
			Inst.GetGiftBox1.SetActive(true);
			Inst.GetGiftBox2.SetActive(true);
		}
		else if (CGameSystem.GetInviteTotalCount() >= 10)
		{
			Inst.GetGiftBox1.SetActive(true);
			Inst.GetGiftBox2.SetActive(false);
		}

		Inst.FriendList.SetItemCount(CGameSystem.GetFriendsSize(), 0.0f, true);
		if (CGameSystem.GetInviteTotalCount() <= 0)
		{
			Inst.MissionInfo.text = "0";
		}
		else
		{
			Inst.MissionInfo.text = CGameSystem.GetInviteTotalCount().ToString();
		}

		Inst.TodayInvitedCount = CGameSystem.GetInviteTodayCount();
	}

	public static void Close()
	{
		Inst.ForceVisible(false);

		try
		{
			GameObject.Destroy(Inst.gameObject);
		}
		catch (Exception e)
		{
			Debug.LogWarning(e);
		}
	}

	protected void ForceVisible(bool visible)
	{
		gameObject.SetActive(visible);
	}

	protected static void OnOpenInit()
	{
		if (IsLoaded == false)
			Load();
	}

	public static bool	OnEvent(int what)
	{
		if (IsOpened == false)
			return false;

		switch (what)
		{
		case Scene.EVENT_BACK:
			CommonSfxs.Play(CommonSfxs.ID.Esc);
			Close();
			return true;
		}
		return false;
	}

	public static bool	OnMessage(int what, object data)
	{
		if (IsOpened == false)
			return false;

		var thiz = Inst;

		switch (what)
		{
		case SceneButton.MSG_SCENEBTN_CLICK:
		case SceneButton.MSG_SCENEBTN_RELEASE:
		case SceneButton.MSG_SCENEBTN_PRESS:
			var go = (GameObject)data;
			if (go == thiz.BtnBack)
			{
				CommonSfxs.Play(CommonSfxs.ID.Esc);
				Close();
			}
			else if ("btn_invite".CompareTo(go.name) == 0)
			{
				// The daily limit of 30 is checked before the clicked row is examined.
				if ( Inst.TodayInvitedCount >= 30 )
				{
					CommonPopup.OpenOneBtnAnim(
						null,
						StringTable.Inst[StringTable.ID.INVITEFRIEND_MESSAGE_004_LOCK],
						true,
						StringTable.Inst[StringTable.ID.COMMON_MB_001_OK],
						(CommonPopup.PopupData x) =>
						{
						});
					return true;
				}
				// The row component sits two parents above the button. Its name is parsed as a
				// number, and ItemOffsetCount is subtracted to get the LDList index. For example,
				// name "7" with offset 2 gives index 5. A non-numeric name throws.
				var	slot = go.transform.parent.parent.transform.GetComponent<InviteFriendSlot>();
				int index = int.Parse(slot.name) - Inst.FriendList.ItemOffsetCount;
				if (0 <= index)
				{
					if ( Inst.LDList[index].m_bIsDisable == true )
					{
						CommonPopup.OpenOneBtnAnim(
							null,
							StringTable.Inst[StringTable.ID.KAKAO_MESSAGE_007_INTERSEPTIONUSER],
							true,
							StringTable.Inst[StringTable.ID.COMMON_MB_001_OK],
							(CommonPopup.PopupData x) =>
							{
							});
						return true;
					}

					// SB is a shared static builder, so it is emptied before every use.
					SB.Length = 0;
					string str = SB.AppendFormat(StringTable.Inst[StringTable.ID.INVITEFRIEND_MESSAGE_003_SENDMESSAGE], slot.NickName.text, Inst.TodayInvitedCount).ToString();
					CommonPopup.OpenTwoBtnAnim(
						null,
						str,
						true,
						StringTable.Inst[StringTable.ID.COMMON_MB_001_OK],
						StringTable.Inst[StringTable.ID.COMMON_MB_002_CANCEL],
						(CommonPopup.PopupData x) =>
						{
							if  ( x.ok )
							{
								// 라이브 메세지..
								Inst.SaveSlot = slot;
								// SaveSlot is set only after the player confirms.
								if (!LoadingIndicator.IsOpened)
								{
									LoadingIndicator.Open(false, true);
								}

								CSNSSystem.SNS_sendMsg(0, CGameSystem.ToStr( CGameSystem.GetFriendUserID(index) ));
							}
						});
				}
			}
			// Every click, release or press that reaches this point is reported as handled,
			// whatever button it came from.
			return true;
		}
		return false;
	}

	public	void OnListingUpdate(UIDraggableCircularPanel.OnEventUpdateDataParam e)
	{
		// Rows that are inactive are released instead of filled.
		if (e.dpo.activeSelf == false)
		{
			OnListingRelease(e);
			return;
		}

		var slot = e.dpo.transform.GetComponent<InviteFriendSlot>();
		int idx = e.offsetIndex;
		slot.NickName.text = Inst.LDList[idx].m_strNickName;
		slot.UpdateSlot(idx.ToString() + "fr_user", false, Inst.LDList[idx].m_strURL);
		// Button priority is Block30Days, then disabled, then invitable; exactly one of the three
		// objects is active.
		if ( Inst.LDList[idx].Block30Days == true )
		{
			slot.BtnInvite.SetActive(false);
			slot.BtnInviteDisable.SetActive(false);
			slot.BtnInviteCompleted.SetActive(true);
		}
		else if ( Inst.LDList[idx].m_bIsDisable == true )
		{
			slot.BtnInvite.SetActive(false);
			slot.BtnInviteDisable.SetActive(true);
			slot.BtnInviteCompleted.SetActive(false);
		}
		else
		{
			slot.BtnInvite.SetActive(true);
			slot.BtnInviteDisable.SetActive(false);
			slot.BtnInviteCompleted.SetActive(false);
		}
	}

	public	void OnListingRelease(UIDraggableCircularPanel.OnEventUpdateDataParam e)
	{
		var slot = e.dpo.transform.GetComponent<InviteFriendSlot>();
		slot.ReleaseSlot();
	}

	public static void	SendMessageSuccessed()
	{
		LoadingIndicator.Open(false, true);

		SceneManager.GetCurrentScene().SetState(null);

		// The index is recomputed from SaveSlot's name in the same way as in OnMessage.
		int index = int.Parse(Inst.SaveSlot.name) - Inst.FriendList.ItemOffsetCount;
		if ( 0 > index )
			return;

		CGameSystem.Req_InviteFriend(index, 59001);
		SceneManager.GetCurrentScene().SetState(new Scene.State(
			() =>
			{
				// UpdateGS returning 0 handles the result and clears the state. An error value
				// only clears it and closes the indicator. Any other value leaves the state set.
				int	iResult = CGameSystem.UpdateGS();
				if ( iResult == 0 )
				{
					SceneManager.GetCurrentScene().SetState(null);

					int productId = CGameSystem.GetEventRewardProductId();
					// A product ID of -1 means no reward. A linear search maps the product to an
					// item, and item index 0 is treated as not found.
					if (productId != -1)
					{
						int itemIndex = 0;
						for (int i = 0; i < CGameSystem.GetGIIRItemSize(); i++)
						{
							if (CGameSystem.GetGIIRProductIdx(i) == productId)
							{
								itemIndex = CGameSystem.GetGIIRItemIdx(i);
								break;
							}
						}

						if (itemIndex != 0)
						{
							TDM.My.ItemCollection.AddItem(itemIndex, true);

							SB.Length = 0;
							string descriptionString = SB.AppendFormat(StringTable.Inst[StringTable.ID.INVITEFRIEND_MESSAGE_001_ITEMACQUIRE], TDM.ItemTable.Items[itemIndex].Name).ToString();
							CommonPopup.OpenOneBtn(
								null,
								descriptionString,
								true,
								StringTable.Inst[StringTable.ID.COMMON_MB_001_OK],
								(CommonPopup.PopupData z) =>
								{
								});
						}
					}

					LoadingIndicator.Close();

					Inst.SaveSlot.BtnInvite.SetActive(false);
					Inst.SaveSlot.BtnInviteCompleted.SetActive(true);
					Inst.SaveSlot.BtnInviteDisable.SetActive(false);

					// The flag is saved in LDList so a recycled row redraws as completed.
					Inst.LDList[index].Block30Days = true;

					// The total is kept only in the label text. It is parsed, incremented and
					// re-checked against the 10 and 25 thresholds.
					Inst.MissionInfo.text = (int.Parse(Inst.MissionInfo.text) + 1).ToString();
					if (int.Parse(Inst.MissionInfo.text) >= 25)
					{
						Inst.GetGiftBox1.SetActive(true);
						Inst.GetGiftBox2.SetActive(true);
					}
					else if (int.Parse(Inst.MissionInfo.text) >= 10)
					{
						Inst.GetGiftBox1.SetActive(true);
						Inst.GetGiftBox2.SetActive(false);
					}

					Inst.TodayInvitedCount++;

					SB.Length = 0;
					string str = SB.AppendFormat(StringTable.Inst[StringTable.ID.INVITEFRIEND_MESSAGE_002_SUCCESSED], Inst.TodayInvitedCount).ToString();
					CommonPopup.OpenOneBtnAnim(
						null,
						str,
						true,
						StringTable.Inst[StringTable.ID.COMMON_MB_001_OK],
						(CommonPopup.PopupData y) =>
						{
							if ( y.ok )
							{
								// After OK, quests, points and any open QuestScene page are
								// refreshed, and the first completed quest is announced.
								TDM.My.Quests.LoadCompletes();
								TDM.My.Quests.UpdateAll();
								if ( MainFrame.Inst )
								{
									MainFrame.Inst.TopBarFrame.SetPoints(TDM.My.Point, TDM.My.Cash);
								}
								Scene currentScene = SceneManager.GetCurrentScene();
								if (currentScene != null && currentScene is QuestScene)
								{
									QuestScene questScene = (QuestScene)currentScene;
									questScene.ResetCurrentPage();
								}

								if (TDM.My.Quests.Completes.Count > 0)
								{
									var	qInfo = TDM.My.Quests.Completes[0];

									SB.Length = 0;
									var categoryText = QuestInfo.GetCategoryText(qInfo.Category);
									string title = SB.AppendFormat(StringTable.Inst[StringTable.ID.RESULT_POPUP_001_QUEST_TITLE], categoryText).ToString();

									SB.Length = 0;
									var rewardName = qInfo.Name;
									int cntReward = qInfo.RewardSize;
									string rewardStr = 0 < cntReward ? qInfo.GetRewardDescription(0) : "TEST";
									string DescriptionString = SB.AppendFormat(StringTable.Inst[StringTable.ID.RESULT_POPUP_002_QUEST_REWARD], rewardName, rewardStr).ToString();

									CommonPopup.OpenOneBtnAnim(
										title,
										DescriptionString,
										true,
										StringTable.Inst[StringTable.ID.COMMON_MB_001_OK],
										(CommonPopup.PopupData z) =>
										{
										});
								}
							}
						});
				}
				else if (CGameSystem.IsError(iResult) == true)
				{
					SceneManager.GetCurrentScene().SetState(null);
					LoadingIndicator.Close();
				}
			}
		));
	}

	public static void	SendMessageFailed()
	{
		// A failed send shows the row as disabled and closes the loading indicator.
		Inst.SaveSlot.BtnInvite.SetActive(false);
		Inst.SaveSlot.BtnInviteCompleted.SetActive(false);
		Inst.SaveSlot.BtnInviteDisable.SetActive(true);

		CommonPopup.OpenOneBtnNegative(
			null,
			StringTable.Inst[StringTable.ID.KAKAO_MESSAGE_007_INTERSEPTIONUSER],
			true,
			StringTable.Inst[StringTable.ID.COMMON_MB_001_OK],
			null);

		LoadingIndicator.Close();
	}
}
