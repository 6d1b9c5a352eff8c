using System;
using System.Text;
using UnityEngine;

public class MusicRankingScene : MonoBehaviour
{
	public const uint N_UPDATE_DAY = 1;
	public const uint N_UPDATE_HOUR = 2;
	public const uint N_UPDATE_MINUTE = 0;
	public const uint N_1DAY_MINUTE = 1440;
	public const uint N_7DAY_MINUTE = 10080;
	public GameObject BtnBack;		//< 뒤로가기
	public UILabel TitleName;		//< 러펫의 곡 이름 라벨
	public UILabel ArtistName;			//< 연주자 이름 라벨
	public UISprite IconLines;		//< 선 개수 표시
	public UISprite MiniEyecatch;		//< 미니 대표 이미지
	public GameObject[] IconMiniEyecatchStarGrades;		//< 등급
	public UIDraggableCircularPanel RankingList;		//< 랭킹 리스트
	public RankingSlot Rank1st;		//< 1위 랭킹 슬롯
	public UINumber MyRankNumber;		//< 내 순위.
	public Transform MainPanel;		//< 메인 패널.
	public UILabel TextMyRankOrdinal;	//< 서수 단어
	public GameObject OutofRank;		//< 순위 외 라벨
	public ItemPopup ItemPopup;			//< 아이템 팝업
	public UILabel TextRankingUpdateTime;	//< 갱신 주기 텍스트.

	public readonly string[] STR_PATTERN_LINE_TABLET = { "3line", "4line" };
	public readonly string[] STR_PATTERN_LINE_PHONE = { "2line", "3line" };
	public string[] STR_PATTERN_LINE { get { return GameDefine.MajorPlatform == GameDefine.MAJOR_PLATFORM.Phone ? STR_PATTERN_LINE_PHONE : STR_PATTERN_LINE_TABLET; } }

	public int MyRank;		//< 내 순위.
	public static class MODE { public const int FRIENDS_PAGE = 0; }	//< the page Open's last argument asks for (the friends' ranking)

	protected static MusicRankingScene Inst = null;

	private static System.Text.StringBuilder SB = new System.Text.StringBuilder(1024);

	private void Awake()
	{
	}

	public enum ORDINAL_NUMBER {
		St = 1,
		Nd,
		Rd,
		Th,
	}

	public static bool IsOpened { get { return IsLoaded && Inst.gameObject.activeSelf; } }
	
	public static bool IsLoaded { get { return null != Inst; } }

	protected static MusicRankingScene Load()
	{
		if (IsLoaded == true)
		{
			return Inst;
		}

		//- 장면 로딩.
		Transform trans = NGUIScreen.Inst.CameraTrans.Find("MusicRankingScene");
		// A MusicRankingScene object already under the camera is reused instead of creating a
		// second one.
		if (trans)
		{
			return Inst = trans.GetComponent<MusicRankingScene>();
		}
		
		GameObject go = (GameObject)ResourcesLoader.Load("Prefabs/Scenes/MusicRankingScene");
		Inst = ((GameObject)Instantiate(go, Vector3.zero, Quaternion.identity)).GetComponent<MusicRankingScene>();
		Inst.transform.name = "MusicRankingScene";
		Inst.transform.parent = NGUIScreen.Inst.CameraTrans;
		Inst.transform.localPosition = go.transform.localPosition;
		Inst.transform.localScale = Vector3.one;
		NGUIScreen.Inst.RepositionAndResize(Inst.MainPanel, NGUIScreen.Inst.RootPosition, true, GameDefine.ScreenOption);
		NGUIScreen.Inst.ResetCircularDragPanel(Inst.RankingList, GameDefine.ScreenOption);
		if (null != Inst.ItemPopup)
		{
			NGUIScreen.Inst.RepositionAndResize(Inst.ItemPopup.transform, NGUIScreen.Inst.RootPosition, true, GameDefine.ScreenOption);
			Inst.ItemPopup.Close();
		}

		// A newly loaded scene starts hidden. Open makes it visible only after Load returns.
		Inst.ForceVisible(false);

		return Inst;
	}

	/// <summary>
	/// 랭킹 페이지를 연다.
	/// </summary>
	public static void Open(int discId, int defaultPatternLine, DiscInfo.PATTERN_TYPE ptTypeName, int iMyRank)
	{
		// Open may run on a fresh or reused instance. Everything after this assumes Inst is set.
		OnOpenInit();

		//- 현재 팝업 되어있는 아이템 팝업 닫기.
		if (null != Inst.ItemPopup)
		{
			Inst.ItemPopup.Close();
		}

		Inst.ForceVisible(true);

		//- 현재 씬을 보이지 않게 활성 화면 조정.
		Inst.TextMyRankOrdinal.gameObject.SetActive(true);
		MainFrame.BeginSceneChange();
		MainFrame.Inst.TopBarFrame.Close();			//< 프리팹은 보이지 않는 상태로 상시 생성되게 하고, 로직만 숨기는 것으로.
		MainFrame.Inst.SubMemuFrame.Close();		//< 프리팹은 보이지 않는 상태로 상시 생성되게 하고, 로직만 숨기는 것으로.
		MainFrame.Inst.QuickMenuFrame.Close();		//< 프리팹은 보이지 않는 상태로 상시 생성되게 하고, 로직만 숨기는 것으로.
		MainFrame.Inst.RankingFrame.Close();
		MainFrame.Inst.BackgroundFrame.Open();			// 몽키 문 배경.
		MainFrame.EndSceneChange();
		SceneUnity unity = SceneManager.GetCurrentScene() as SceneUnity;
		// The current scene is disabled while the ranking covers it. GoToQuickPlay enables it
		// again.
		unity.SetActive(false);
		
		//- 정보 출력
		DiscInfo info = TDM.DiscStock[discId];
		Inst.TitleName.text = info.FullName;
		Inst.ArtistName.text = info.MusicArtist;
		Inst.MiniEyecatch.SetDlcSpriteName(info.ResourceName);
		// Stars up to the difficulty are shown and the rest are hidden. A difficulty larger than
		// the star array would index past its end.
		for (int i = 0; i < info.GetDifficulty(ptTypeName); ++i)
		{
			Inst.IconMiniEyecatchStarGrades[i].gameObject.SetActive(true);
		}
		for (int i = info.GetDifficulty(ptTypeName), e = Inst.IconMiniEyecatchStarGrades.Length; i < e; ++i)
		{
			Inst.IconMiniEyecatchStarGrades[i].gameObject.SetActive(false);
		}

		//- 랭킹 정보 출력
		//- 현재 곡 순위 및 내 순위 조사.
		for ( int i=0; i<CGameSystem.GetLineScoreSize(); ++i )
		{
			if (CGameSystem.GetLineScore_IsMe( i ) == true) {
				Inst.MyRank = i + 1;
				break;
			}
		}

		//- 순위권 점수
		Inst.Rank1st.gameObject.SetActive(false);
		if ( CGameSystem.GetLineScoreSize() > 0 )
		{
			Inst.Rank1st.gameObject.SetActive(true);
			string nick = string.Empty;
			string url = string.Empty;
			if (CGameSystem.GetLineScore_IsMe( 0 ) == true)
			{
				nick = CGameSystem.ToStr(CSNSSystem.GetNickName());
				url = CGameSystem.ToStr(CSNSSystem.GetUserImgUrl());
			}
			else
			{
				nick = CGameSystem.ToStr(CGameSystem.GetLineScore_NickName( 0 ));
				url = CGameSystem.ToStr(CGameSystem.GetLineScore_PhotoURL( 0 ));
			}
			Inst.Rank1st.UpdateSlot(1, (uint)CGameSystem.GetLineScore_Score( 0 ), nick, null, CGameSystem.GetLineScore_IsMe( 0 ), url, CGameSystem.GetLineScore_SlotItem1(0), CGameSystem.GetLineScore_SlotItem2(0));
			Inst.RankingList.OnEventUpdateData = Inst.OnListingUpdate;
			Inst.RankingList.OnEventReleaseData = Inst.OnListingRelease;
			// Only the entries after the first go into the scrolling list, so a list of one player
			// makes an empty list.
			Inst.RankingList.SetItemCount( CGameSystem.GetLineScoreSize() - 1, 0f );
		}

		//- 우측 상단에 정보 출력
		Inst.IconLines.spriteName = Inst.STR_PATTERN_LINE[defaultPatternLine-3];
		Inst.MyRankNumber.Value = (uint)Inst.MyRank;
		
		// The suffix is set even when MyRank is 0, but that label is hidden just below.
		Inst.TextMyRankOrdinal.text = CalcOrdinalNumberStr((uint)Inst.MyRank);
		if ( Inst.MyRank <= 0 )
		{
			Inst.OutofRank.SetActive(true);
			Inst.TextMyRankOrdinal.gameObject.SetActive(false);
		}
		else
		{
			Inst.OutofRank.SetActive(false);
		}

		//- 갱신 주기 정보.
		Inst.TextRankingUpdateTime.text = GetUpdateString();
	}

	/// <summary>
	/// 퀵플레이 페이지로 돌아간다.
	/// </summary>
	public static void GoToQuickPlay()
	{
		if ( IsOpened == false )
		{
			return ;
		}
		MainFrame.BeginSceneChange();
		MainFrame.Inst.TopBarFrame.Open();			//< 프리팹은 보이지 않는 상태로 상시 생성되게 하고, 로직만 숨기는 것으로.
		MainFrame.Inst.SubMemuFrame.Open();			//< 프리팹은 보이지 않는 상태로 상시 생성되게 하고, 로직만 숨기는 것으로.
		MainFrame.Inst.QuickMenuFrame.Open();		//< 프리팹은 보이지 않는 상태로 상시 생성되게 하고, 로직만 숨기는 것으로.
		MainFrame.Inst.RankingFrame.Open();			//< 퀵플레이 페이지의 랭킹 프레임 열기.
		MainFrame.Inst.BackgroundFrame.Open();			// 몽키 문 배경.
		// 튜토리얼 버튼 관리
		MainFrame.Inst.SubMemuFrame.ShowTutorialButton(false);
		MainFrame.Inst.SubMemuFrame.ShowTutorialSpecialButton(true);
		MainFrame.EndSceneChange();
		SceneUnity unity = SceneManager.GetCurrentScene() as SceneUnity;
		unity.SetActive(true);
		if (null != Inst.ItemPopup)
		{
			Inst.ItemPopup.Close();
		}

		Close();
	}

	/// <summary>
	/// 장면을 닫는다.
	/// </summary>
	public static void Close()
	{
		if (IsLoaded == false)
		{
			return;
		}

		// Inst is not cleared after Destroy. IsLoaded can stay true until Unity's destroyed-object
		// check makes Inst compare equal to null.
		Inst.ForceVisible(false);
		try
		{
			Destroy(Inst.gameObject);
		}
		catch (Exception e)
		{
			Debug.LogWarning(e);
		}
	}

	/// <summary>
	/// 강제 활성화 상태 설정.
	/// </summary>
	protected void ForceVisible(bool visible)
	{
		gameObject.SetActive(visible);
	}

	protected static void OnOpenInit()
	{
		if (IsLoaded == false)
		{
			Load();
		}
	}

	/// <summary>
	/// 뒤로 가기 버튼을 누르면, <br/>
	/// 랭킹 장면은 퀵플레이 페이지로 돌아간다.
	/// </summary>
	public static bool OnBack()
	{
		if (MusicRankingScene.IsOpened == false)
		{
			return false;
		}

		// 아이템 팝업 닫기 
		if (null != Inst.ItemPopup && true == Inst.ItemPopup.IsOpened)
		{
			CommonSfxs.Play(CommonSfxs.ID.Esc);
			Inst.ItemPopup.Close();
			return true;
		}
		CommonSfxs.Play(CommonSfxs.ID.Esc);
		GoToQuickPlay();
		return true;
	}

	public static bool OnMessage(int what, object data)
	{
		if (MusicRankingScene.IsOpened == false)
		{
			return false;
		}
		MusicRankingScene scene = MusicRankingScene.Inst;
		// An open item popup gets the message first. Whatever it handles does not reach the scene
		// buttons.
		if (null != scene.ItemPopup && scene.ItemPopup.OnMessage(what, data) == true)
		{
			return true;
		}
		switch (what)
		{
		case SceneButton.MSG_SCENEBTN_PRESS:
		case SceneButton.MSG_SCENEBTN_RELEASE:
		case SceneButton.MSG_SCENEBTN_CLICK:
			GameObject obj = (GameObject)data;
			// The back button does not return here. It falls through the checks below and ends
			// with break.
			if (obj == scene.BtnBack)
			{
				CommonSfxs.Play(CommonSfxs.ID.Esc);
				GoToQuickPlay();
			}
			if (obj == MusicRankingScene.Inst.Rank1st.BtnSlotItem1)
			{
				CommonSfxs.Play(CommonSfxs.ID.Ok1);
				// An item type of -1 means there is no item to show, so no popup opens, yet the
				// click is still consumed.
				if(CGameSystem.GetItemType(CGameSystem.GetLineScore_SlotItem1(0)) != -1) {
					ProductInfo info = TDM.ItemTable.GetSimpleProductByItemId(CGameSystem.GetLineScore_SlotItem1(0));
					ItemPopupDmqExtend.OpenFromRankingPage(scene.ItemPopup, info);
				}
				return true;
			}
			else if (obj == MusicRankingScene.Inst.Rank1st.BtnSlotItem2)
			{
				CommonSfxs.Play(CommonSfxs.ID.Ok1);
				if(CGameSystem.GetItemType(CGameSystem.GetLineScore_SlotItem2(0)) != -1) {
					ProductInfo info = TDM.ItemTable.GetSimpleProductByItemId(CGameSystem.GetLineScore_SlotItem2(0));
					ItemPopupDmqExtend.OpenFromRankingPage(scene.ItemPopup, info);
				}
				return true;
			}
			else if (obj.name.IndexOf("itembg_1") == 0) {
				CommonSfxs.Play(CommonSfxs.ID.Ok1);
				// The row's index comes from the name of the great-grandparent object, parsed as
				// an integer, and ItemOffsetCount converts it to a score index. Index 0 belongs to
				// Rank1st and is skipped by the check below. The parse throws if that name is not
				// numeric.
				int	nIndex	= int.Parse(obj.transform.parent.parent.parent.name) + 1 - MusicRankingScene.Inst.RankingList.ItemOffsetCount;
				if(1 <= nIndex) {
					if(CGameSystem.GetItemType(CGameSystem.GetLineScore_SlotItem1(nIndex)) != -1) {
						ProductInfo info = TDM.ItemTable.GetSimpleProductByItemId(CGameSystem.GetLineScore_SlotItem1(nIndex));
						ItemPopupDmqExtend.OpenFromRankingPage(scene.ItemPopup, info);
					}
				}
				return true;
			}
			else if (obj.name.IndexOf("itembg_2") == 0) {
				CommonSfxs.Play(CommonSfxs.ID.Ok1);
				int	nIndex	= int.Parse(obj.transform.parent.parent.parent.name) + 1 - MusicRankingScene.Inst.RankingList.ItemOffsetCount;
				if(1 <= nIndex) {
					if(CGameSystem.GetItemType(CGameSystem.GetLineScore_SlotItem2(nIndex)) != -1) {
						ProductInfo info = TDM.ItemTable.GetSimpleProductByItemId(CGameSystem.GetLineScore_SlotItem2(nIndex));
						ItemPopupDmqExtend.OpenFromRankingPage(scene.ItemPopup, info);
					}
				}
				return true;
			}
			break;
		}
		
		return false;
	}
	
	/// <summary>
	/// 리스트가 갱신될 때.
	/// </summary>
	/// <param name="e"></param>
	public void OnListingUpdate(UIDraggableCircularPanel.OnEventUpdateDataParam e)
	{
		// An inactive pooled row is released rather than filled.
		if ( e.dpo.activeSelf == false )
		{
			OnListingRelease(e);
			return ;
		}
		
		RankingSlot idle = e.dpo.transform.GetChild(0).GetComponent<RankingSlot>();
		int index = e.offsetIndex;
		// Row 0 of the list is rank 2 and score index 1, since score index 0 is shown in the
		// separate Rank1st slot.
		uint rank = (uint)(index+2);
		string nick = string.Empty;
		string url = string.Empty;
		if (CGameSystem.GetLineScore_IsMe( index+1)) {
			nick = CGameSystem.ToStr(CSNSSystem.GetNickName());
			url = CGameSystem.ToStr(CSNSSystem.GetUserImgUrl());
		}
		else {
			nick = CGameSystem.ToStr(CGameSystem.GetLineScore_NickName( index+1 ));
			url = CGameSystem.ToStr(CGameSystem.GetLineScore_PhotoURL( index+1 ));
		}
		idle.UpdateSlot(rank, (uint)CGameSystem.GetLineScore_Score( index+1 ), nick, null, CGameSystem.GetLineScore_IsMe( index+1 ), url, CGameSystem.GetLineScore_SlotItem1(index+1), CGameSystem.GetLineScore_SlotItem2(index+1));
	}

	/// <summary>
	/// 리스트가 릴리즈될 때.
	/// </summary>
	/// <param name="e"></param>
	public void OnListingRelease(UIDraggableCircularPanel.OnEventUpdateDataParam e)
	{
		RankingSlot idle = e.dpo.transform.GetChild(0).GetComponent<RankingSlot>();
		idle.ReleaseSlot();
	}
	
	/// <summary>
	/// 서수 타입 계산
	/// </summary>
	/// <param name="rank"></param>
	/// <returns></returns>
	public static ORDINAL_NUMBER CalcOrdinalNumber(uint rank)
	{
		// Ranks 11 through 19 (and 111 through 119, and so on) always take "th". Otherwise the
		// last digit decides, so 21 gives "st", 112 gives "th" and 0 gives "th".
		uint rv = rank % 100;
		if ( 10 < rv && rv < 20 )
		{
			return ORDINAL_NUMBER.Th;
		}
		
		rv %= 10;
		switch ( rv )
		{
		case 1: return ORDINAL_NUMBER.St;
		case 2: return ORDINAL_NUMBER.Nd;
		case 3: return ORDINAL_NUMBER.Rd;
		default: return ORDINAL_NUMBER.Th;
		}
	}
	
	/// <summary>
	/// 서수 문자열 계산
	/// </summary>
	/// <param name="rank"></param>
	/// <returns></returns>
	public static string CalcOrdinalNumberStr(uint rank)
	{
		ORDINAL_NUMBER rv = CalcOrdinalNumber(rank);
		switch ( rv )
		{
		case ORDINAL_NUMBER.St: return "st";
		case ORDINAL_NUMBER.Nd: return "nd";
		case ORDINAL_NUMBER.Rd: return "rd";
		default: return "th";
		}
	}
	
	/// <summary>
	/// 서수 인덱스 문자열 계산
	/// </summary>
	/// <param name="rank"></param>
	/// <returns></returns>
	public static int CalcOrdinalNumberIdx(uint rank)
	{
		// Because the enum starts at St = 1, this returns a 0-based index: St gives 0 and Th gives
		// 3.
		return (int)CalcOrdinalNumber(rank) - 1;
	}

	/// <summary>
	/// 다음 주간 갱신 시각(UTC 기준 월요일 2시)까지 남은 시간 (분).
	/// </summary>
	public static uint CalcUpdateMinuteSum()
	{
		System.DateTimeOffset dtNow = System.DateTimeOffset.UtcNow;
		
		// Minutes since Sunday 00:00 UTC, since DayOfWeek counts Sunday as 0. For example, Tuesday
		// 05:30 gives 2*1440 + 5*60 + 30 = 3210.
		uint rv_now		= (uint)dtNow.DayOfWeek * 24 * 60 + (uint)dtNow.Hour * 60 + (uint)dtNow.Minute;

		// 월요일(1) 2시
		uint rv_update  = N_UPDATE_DAY * 24 * 60 + N_UPDATE_HOUR * 60 + N_UPDATE_MINUTE;

		// If the reset point has already passed this week, wrap into next week. From Tuesday 05:30
		// that gives (1560 + 10080) - 3210 = 8430 minutes. At exactly Monday 02:00 the result is a
		// full 10080, never 0.
		return (rv_update > rv_now) ? (rv_update - rv_now) : ((rv_update + N_7DAY_MINUTE) - rv_now);
	}

	/// <summary>
	/// 갱신 정보 문자열 얻기.
	/// </summary>
	public static string GetUpdateString()
	{
		uint acc	= CalcUpdateMinuteSum();

		// 1일.
		uint day	= acc / N_1DAY_MINUTE;
		// Splits the remaining minutes into days, hours and minutes. 8430 becomes 5 days, 20 hours
		// and 30 minutes.
		uint hour	= (acc % N_1DAY_MINUTE) / 60;
		uint min	= (acc % N_1DAY_MINUTE) % 60;

		// SB is a shared static buffer, so it is cleared before each use.
		SB.Length = 0;
		return SB.AppendFormat(StringTable.Inst[StringTable.ID.FRIEND_RANKING_001_RESET_DESC], day, hour, min).ToString();
	}

}
