/*
 * Fills the result screen's ranking page from the line-score list held by CGameSystem. Open shows
 * the background frame, moves the eyecatch slot under TransEyecatchSlotBase and finds the player's
 * own rank. It fills the first-place slot directly and hands the remaining entries to the circular
 * RankingList, whose update and release callbacks fill and clear recycled slots on demand.
 * OnMessage sends button messages to leave, restart, or open ItemPopup for an entry's equipped
 * items, and OnBack closes that popup before leaving. SetDiscInfo shows the song, artist and
 * pattern icons from the PlayInfo.
 */
using System;
using UnityEngine;

//-----------------------------------------------------------------------------
// 게임 결과페이지
//-----------------------------------------------------------------------------
public class ResultRankingPage : MonoBehaviour	, ISceneMessage , ResultScene.IPageInterface {
	public  UILabel  TextSongTitle;
	public  UILabel  TextArtist;
	public  UISprite IconLines;
	public  UISprite IconSignature;
	public  Transform TransEyecatchSlotBase;
	public  GameObject ImgOutOfRank;
	public  GameObject ImgMyRank;
	public  UINumber NumMyRank;
	public  UILabel TextMyRankOrdinal;
	public  UILabel TextRankingUpdateTime;
	public  RankingSlot Rank1st;
	public  UIDraggableCircularPanel RankingList;
	public  GameObject BtnNext;
	public  GameObject BtnReplay;
	public  ItemPopup ItemPopup;

	/// <summary>
	/// Set by Open's scan: true when no line-score entry is flagged as the player, and MyRank is
	/// only displayed when this is false.
	/// </summary>
	bool IsOutOfRank = false;
	/// <summary>
	/// 1-based rank of the player's entry; keeps its previous value, initially uint.MaxValue, when
	/// the player is not in the list.
	/// </summary>
	uint MyRank = uint.MaxValue;

	/// <summary>
	/// Line-count sprite names, indexed by PatternType / 3 in SetDiscInfo; STR_PATTERN_LINE picks
	/// the phone or tablet table.
	/// </summary>
	public readonly string[] STR_PATTERN_LINE_TABLET = new string[] { "3line", "4line" };
	public readonly string[] STR_PATTERN_LINE_PHONE  = new string[] { "2line", "3line" };
	/// <summary>
	/// Signature sprite names, indexed by PatternType % 3 in SetDiscInfo.
	/// </summary>
	public readonly string[] STR_PATTERN_SIG = new string[] { "icon_original", "icon_premium", "icon_signature" };

	public UIButton BtnNextBtnComponent { get; private set; }
	public UIButton BtnRetryBtnComponent { get; private set; }

	//-------------------------------------------------------------------------
	void Awake() {
		// Caches the UIButton components so SetEnableBtns can toggle them directly; BtnNext and
		// BtnReplay must each carry one.
		BtnNextBtnComponent = BtnNext.GetComponent<UIButton>();
		BtnRetryBtnComponent = BtnReplay.GetComponent<UIButton>();
	}

	public bool IsOpened { get { return gameObject.activeSelf; } }

	//-------------------------------------------------------------------------
	// Member Functions
	//-------------------------------------------------------------------------
	public void Open( ResultScene scene , Transform eyecatchSlot , PlayInfo pi , uint rank , string date , bool isOutOfRank ) {
		MainFrame.BeginSceneChange();
		if( !MainFrame.Inst.GetVisible() ) { MainFrame.Inst.SetVisible(true); }
		MainFrame.Inst.BackgroundFrame.Open();
		MainFrame.EndSceneChange();

		//---------------------------
		// UI
		NGUIScreen.Inst.ResetCircularDragPanel(RankingList,GameDefine.ScreenOption);
		NGUIScreen.Inst.Reposition(RankingList.transform,NGUIScreen.Inst.RootPosition,GameDefine.ScreenOption);

		//아이템 팝업 관리
		if(this.ItemPopup != null)
			this.ItemPopup.Close();

		gameObject.SetActive(true);
		RankingList.gameObject.SetActive(true);

		//---------------------------
		eyecatchSlot.parent = TransEyecatchSlotBase;
		eyecatchSlot.localPosition = Vector3.zero;

		// 자신의 순위
		IsOutOfRank = true;
		for( int i=0 ; i < CGameSystem.GetLineScoreSize() ; i++ ) {
			if( CGameSystem.GetLineScore_IsMe(i) ) { IsOutOfRank = false; MyRank = (uint)(i+1); break; }
		}

		// Exactly one of the out-of-rank image and the rank number is shown.
		ImgOutOfRank.SetActive(IsOutOfRank);
		ImgMyRank.SetActive(!IsOutOfRank);
		if( !IsOutOfRank ) {
			NumMyRank.Value = MyRank;
			TextMyRankOrdinal.text = TotalRankingScene.CalcOrdinalNumberStr(MyRank);
		}
		TextRankingUpdateTime.text = date;

		// 1위
		Rank1st.gameObject.SetActive(false);
		if( CGameSystem.GetLineScoreSize() > 0 ) {
			Rank1st.gameObject.SetActive(true);

			string nickname = string.Empty;
			string imageUrl = string.Empty;

			// When the player holds first place, name and photo come from the player's own SNS
			// profile at index 0 rather than from the score entry.
			if( CGameSystem.GetLineScore_IsMe(0) ) {
				nickname = CGameSystem.ToStr(CSNSSystem.GetNickName(0));
				imageUrl = CGameSystem.ToStr(CSNSSystem.GetUserImgUrl(0));
			} else {
				nickname = CGameSystem.ToStr(CGameSystem.GetLineScore_NickName(0));
				imageUrl = CGameSystem.ToStr(CGameSystem.GetLineScore_PhotoURL(0));
			}

			Rank1st.UpdateSlot(
				1u
				,(uint)CGameSystem.GetLineScore_Score(0)
				,nickname
				,null
				,CGameSystem.GetLineScore_IsMe(0)
				,imageUrl
				,CGameSystem.GetLineScore_SlotItem1(0)
				,CGameSystem.GetLineScore_SlotItem2(0)
			);

			// 나머지
			RankingList.OnEventUpdateData = OnListingUpdate;
			RankingList.OnEventReleaseData = OnListingRelease;
			RankingList.SetItemCount(CGameSystem.GetLineScoreSize() - 1,0.0f,true);
		}

		// 곡 & 라인 정보
		SetDiscInfo(pi);
	}

	//-------------------------------------------------------------------------
	public void Close() {
		// Hides the item popup together with the page and its list.
		if(this.ItemPopup != null)
			this.ItemPopup.Close();

		gameObject.SetActive(false);
		RankingList.gameObject.SetActive(false);

		if(this.ItemPopup != null)
			this.ItemPopup.Close();
	}

	//-------------------------------------------------------------------------
	public bool OnBack() {
		// Back first dismisses an open item popup and stays on the page; otherwise it leaves the
		// result scene. Either way the back press is consumed.
		if(null != this.ItemPopup && this.ItemPopup.IsOpened){
			CommonSfxs.Play(CommonSfxs.ID.Esc);
			this.ItemPopup.Close();
			return true;
		}

		CommonSfxs.Play(CommonSfxs.ID.Esc);
		((ResultScene)SceneManager.GetCurrentScene()).OnLeave();
		return true;
	}

	//-----------------------------------------------------------------------------
	public bool OnMessage(int what,object data) {
		// Hidden pages ignore messages, and an open item popup gets the first chance to consume
		// one.
		if( !IsOpened ) { return false; }

		if(null != this.ItemPopup && this.ItemPopup.OnMessage(what, data)){
			return true;
		}

		// Click, press and release messages all take the same branch, each carrying the GameObject
		// that sent it.
		switch(what) {
		case SceneButton.MSG_SCENEBTN_CLICK:
		case SceneButton.MSG_SCENEBTN_PRESS:
		case SceneButton.MSG_SCENEBTN_RELEASE:
			GameObject obj = (GameObject)data;
			if( obj == BtnNext ) {
				CommonSfxs.Play(CommonSfxs.ID.Ok2);
				((ResultScene)SceneManager.GetCurrentScene()).OnLeave();
				return true;
			} else if( obj == BtnReplay ) {
				CommonSfxs.Play(CommonSfxs.ID.Ok2);
				ResultScene scene = (ResultScene)SceneManager.GetCurrentScene();
				scene.Restart();
				return true;
			} else if( obj == Rank1st.BtnSlotItem1 ) {
				// First-place item buttons read score entry 0; the popup opens only when
				// GetItemType does not return -1 for the item id, otherwise the click is just
				// consumed.
				CommonSfxs.Play(CommonSfxs.ID.Ok1);

				if(-1 != CGameSystem.GetItemType(CGameSystem.GetLineScore_SlotItem1(0)))
				{
					//서버에서 해당 코드만 보낸다
					ProductInfo pi = TDM.ItemTable.GetSimpleProductByItemId(
						CGameSystem.GetLineScore_SlotItem1(0)
					);

					ItemPopupDmqExtend.OpenFromRankingPage(this.ItemPopup, pi);
				}

				return true;
			} else if( obj == Rank1st.BtnSlotItem2 ) {
				CommonSfxs.Play(CommonSfxs.ID.Ok1);

				if(-1 != CGameSystem.GetItemType(CGameSystem.GetLineScore_SlotItem2(0)))
				{
					//서버에서 해당 코드만 보낸다
					ProductInfo pi = TDM.ItemTable.GetSimpleProductByItemId(
						CGameSystem.GetLineScore_SlotItem2(0)
					);

					ItemPopupDmqExtend.OpenFromRankingPage(this.ItemPopup, pi);
				}

				return true;
			}
			else if(obj.name.IndexOf("itembg_1") == 0) {
				CommonSfxs.Play(CommonSfxs.ID.Ok1);

				int num = int.Parse(obj.transform.parent.parent.parent.name) + 1 - RankingList.ItemOffsetCount;
				if(1 <= num &&
				   -1 != CGameSystem.GetItemType(CGameSystem.GetLineScore_SlotItem1(num)))
				{
					//서버에서 해당 코드만 보낸다
					ProductInfo pi = TDM.ItemTable.GetSimpleProductByItemId(
						CGameSystem.GetLineScore_SlotItem1(num)
					);

					ItemPopupDmqExtend.OpenFromRankingPage(this.ItemPopup, pi);
				}

				return true;
			}
			else if(obj.name.IndexOf("itembg_2") == 0) {
				CommonSfxs.Play(CommonSfxs.ID.Ok1);

				int num = int.Parse(obj.transform.parent.parent.parent.name) + 1 - RankingList.ItemOffsetCount;
				if(1 <= num &&
				   -1 != CGameSystem.GetItemType(CGameSystem.GetLineScore_SlotItem2(num)))
				{
					//서버에서 해당 코드만 보낸다
					ProductInfo pi = TDM.ItemTable.GetSimpleProductByItemId(
						CGameSystem.GetLineScore_SlotItem2(num)
					);

					ItemPopupDmqExtend.OpenFromRankingPage(this.ItemPopup, pi);
				}

				return true;
			}
			// Other senders fall through and the message is reported as unhandled.
			break;
		}

		return false;
	}

	//-------------------------------------------------------------------------
	public void SetEnableBtns( bool enable ) {
		// Disabling also locks scene-wide input and repaints both buttons in their disabled look.
		bool isLockInput = !enable;
		SceneUnity.LockInput( isLockInput );
		BtnNextBtnComponent.isEnabled = enable;
		BtnRetryBtnComponent.isEnabled = enable;
		if( !enable ) {
			BtnNextBtnComponent.UpdateColor( false, true );
			BtnRetryBtnComponent.UpdateColor( false, true );
		}
	}

	//-------------------------------------------------------------------------
	public string[] STR_PATTERN_LINE {
		get { return GameDefine.MajorPlatform == GameDefine.MAJOR_PLATFORM.Phone ? STR_PATTERN_LINE_PHONE : STR_PATTERN_LINE_TABLET; }
	}

	//-------------------------------------------------------------------------
	public void SetDiscInfo( PlayInfo pi ) {
		DiscInfo di = TDM.DiscStock[pi.DiscId];
		// PatternType packs line count and signature: e.g. 4 gives lc 1 and sc 1, so a tablet
		// shows "4line" with "icon_premium". Values of 6 or more would index past the two-entry
		// line tables.
		int lc = (int)pi.PatternType / 3;
		int sc = (int)pi.PatternType % 3;
		IconLines.spriteName = STR_PATTERN_LINE[lc];
		IconSignature.spriteName = STR_PATTERN_SIG[sc];
		TextSongTitle.text = di.FullName;
		TextArtist.text = di.MusicArtist;
	}

	//-------------------------------------------------------------------------
	// udpate linescore dialog
	//-------------------------------------------------------------------------
	void OnListingUpdate( UIDraggableCircularPanel.OnEventUpdateDataParam e )
	  {
		  // An inactive data object is cleared through the release path instead of being filled.
		  if( !e.dpo.activeSelf ) {
			  OnListingRelease(e);
			  return;
		  }

		  // The RankingSlot sits on the first child of the recycled list object.
		  RankingSlot slot = e.dpo.transform.GetChild(0).GetComponent<RankingSlot>();

		  // List offset i shows score entry i+1 at rank i+2, because entry 0 is shown in Rank1st.
		  int i = e.offsetIndex;
		  uint rank = (uint)(i+2);

	string nickname = string.Empty;
	string imageUrl = string.Empty;
	// The player's own entry uses the SNS profile name and photo, as for first place.
	if( CGameSystem.GetLineScore_IsMe(i+1) ) {
		nickname = CGameSystem.ToStr(CSNSSystem.GetNickName(0));
		imageUrl = CGameSystem.ToStr(CSNSSystem.GetUserImgUrl(0));
	} else {
		nickname = CGameSystem.ToStr(CGameSystem.GetLineScore_NickName(i+1));
		imageUrl = CGameSystem.ToStr(CGameSystem.GetLineScore_PhotoURL(i+1));
	}

	slot.UpdateSlot(
		rank
		,(uint)CGameSystem.GetLineScore_Score(i+1)
		,nickname
		,null
		,CGameSystem.GetLineScore_IsMe(i+1)
		,imageUrl
		,CGameSystem.GetLineScore_SlotItem1(i+1)
		,CGameSystem.GetLineScore_SlotItem2(i+1)
	);
	  }

	  //-------------------------------------------------------------------------
	  // release linescore dialog
	  //-------------------------------------------------------------------------
	  void OnListingRelease( UIDraggableCircularPanel.OnEventUpdateDataParam e )
	  {
		  // Clears the recycled slot; OnListingUpdate also routes inactive objects here.
		  RankingSlot slot = e.dpo.transform.GetChild(0).GetComponent<RankingSlot>();
		  slot.ReleaseSlot();
	  }
}
