/*
 * Shows the rank-change page of the result scene: the player's rank, score and photo beside the
 * entry ranked right after them, plus the number of places gained. Open hides the buttons and
 * locks input until AnimSwitch finishes, through a scene state that re-enables them and then
 * clears itself. Photos start as a bundled placeholder and are replaced by asynchronously loaded
 * images whose results sit in two cache fields, released on the next Open and on Close. Boast
 * sends a rank-change message over the Kakao SNS system after a block check and a confirmation;
 * Next and Back both move to the ranking page.
 */
using System;
using UnityEngine;

using System.Text;

//-----------------------------------------------------------------------------
// 솔로 - 배틀 랭킹 변동
//-----------------------------------------------------------------------------
public class ResultRankingSwitchPage : MonoBehaviour	, ISceneMessage , ResultScene.IPageInterface {
	public  Animation AnimSwitch;
	public  UILabel TextSwitch1;
	public  UILabel TextSwitch2;

	public  UILabel TextMyName;
	public  UILabel TextOtherName;
	public  UILabel TextMyRank;
	public  UILabel TextOtherRank;
	public  UITexture ImgMyPhoto;
	public  UITexture ImgOtherPhoto;
	public  UINumber NumMyScore;
	public  UINumber NumOtherScore;

	public  GameObject	BtnNext;
	public  GameObject	BtnBoast;

    /// <summary>
    /// Friend user id matched by nickname in Open; stays null when no friend's nickname matches,
    /// and is passed as the recipient as it stands.
    /// </summary>
    private string      UserID;
	/// <summary>
	/// Song name and line label are kept for the rank-change message built when boasting.
	/// </summary>
	private string      SongName;
	private string      LineName;

	/// <summary>
	/// Hold the loaded photo results; Assign swaps in a new value, and both are reset to null on
	/// Open and Close.
	/// </summary>
	private WWWImage.Result ImgRamCache1 = null;
	private WWWImage.Result ImgRamCache2 = null;

	/// <summary>
	/// Shared by all instances and reset with Length = 0 before every use, including inside the
	/// boast confirmation callback.
	/// </summary>
	static readonly StringBuilder SB = new StringBuilder(1024);

	public UIButton BtnNextBtnComponent { get; private set; }
	public UIButton BtnBoastBtnComponent { get; private set; }

	//-------------------------------------------------------------------------
	void Awake() {
		BtnNextBtnComponent = BtnNext.GetComponent<UIButton>();
		BtnBoastBtnComponent = BtnBoast.GetComponent<UIButton>();
	}

	public bool IsOpened { get { return gameObject.activeSelf; } }

	//-------------------------------------------------------------------------
	// Member Functions
	//-------------------------------------------------------------------------
	public void Open( ResultScene scene , uint myRank , uint otherRank ) {
		// The inner Assign clears the second cache and its result clears the first, dropping
		// photos from an earlier opening.
		WWWImage.Result.Assign( ref ImgRamCache1 , WWWImage.Result.Assign( ref ImgRamCache2 , null ) );

		// 배경 날림
		if( MainFrame.IsOpen ) { MainFrame.Inst.SetVisible(false); }

		SongName = TDM.DiscStock[TDM.PlayInfo.DiscId].FullName;
		// The line label is ToPatternLine minus one, turned into a string.
		LineName = "" + ( DiscInfo.ToPatternLine(TDM.PlayInfo.PatternType) - 1 );

		gameObject.SetActive(true);
		// Buttons stay hidden and input locked until the switch animation stops; the state
		// delegate then re-enables them and removes itself by setting the state to null.
		SetEnableBtns(false);
		scene.SetState(new Scene.State(delegate() {
			if(!AnimSwitch.isPlaying) {
				SetEnableBtns(true);
				scene.SetState(null);
			}
		}));

		TextMyName.text = TDM.My.DJ.Name;

		// 추월 - [Other]는 내가 보는 결과에서 한단계 위의 유저, [My]는 나
		this.UserID = null;
		// myRank is 1-based, so score index myRank holds the entry ranked right after the player;
		// each use of it is guarded by this size check, e.g. myRank 3 needs at least 4 entries.
		if((ulong)CGameSystem.GetLineScoreSize() > myRank){
			TextOtherName.text = CGameSystem.ToStr(CGameSystem.GetLineScore_NickName((int)myRank));

			// UserID is found by matching nickname. If no friend matches, UserID stays null.
			for(int i = 0; i < CGameSystem.GetAppFriendsSize(); ++i){
				string friendName = CGameSystem.ToStr(CGameSystem.GetAppFirendNickName(i));
				if(friendName.Equals(TextOtherName.text)){
					this.UserID = CGameSystem.ToStr(CGameSystem.GetAppFriendUserID(i));
					break;
				}
			}
		}

		TextMyRank.text = myRank.ToString();
		if((ulong)CGameSystem.GetLineScoreSize() > myRank)
			TextOtherRank.text = (myRank+1).ToString();

		// Reads index myRank-1 without a guard, so myRank must be at least 1 and within the list.
		NumMyScore.Value = (uint)CGameSystem.GetLineScore_Score((int)myRank-1);
		if((ulong)CGameSystem.GetLineScoreSize() > myRank) {
			NumOtherScore.Value = (uint)CGameSystem.GetLineScore_Score((int)myRank);
		}

		// Places gained: e.g. otherRank 7 and myRank 3 give 4, which has one digit.
		int gapOfRank = (int)(otherRank - myRank);
		uint gapRankDigit = UINumber.CalcDigitCount(gapOfRank);

		// Three spaces per digit of the gap are padded into the sentence, while the number itself
		// goes into TextSwitch2.
		SB.Length = 0;
		SB.Append("순위가 ");
		for( uint i = 0 ; i < gapRankDigit ; ++i ) { SB.Append("   "); }
		TextSwitch1.text = SB.Append(" 단계 상승 했습니다").ToString();
		TextSwitch2.text = "" + gapOfRank;

		//카카오 이미지는 dynamic으로 받아와야 하기 때문에 우선, 기본 이미지를 로드한다.
		//---------------------------
		ImgMyPhoto.gameObject.SetActive(true);
		// The placeholder texture is shown first; a profile URL, if present, is loaded afterwards.
		ImgMyPhoto.mainTexture = (Texture2D)ResourcesLoader.Load("Atlases/DLC/message_user_dummi",typeof(Texture2D));
		if(false == string.IsNullOrEmpty(TDM.My.DJ.ProfilePhotoUrl)){
			WWWImage.LoadFrom_RAM_or_WWW_Solo(
				TDM.My.DJ.ProfilePhotoUrl,
				0,
				delegate(WWWImage.Result ret) {
					// Late callbacks are dropped once the result scene has been left or when the
					// load failed; a success replaces the texture and is kept in the cache so it
					// can be released later.
					if(SceneManager.CurrentSceneId != GameDefine.ENUM_SCENE_RESULT)
						return;
					if(false == ret.Value.IsSucceed )
						return;
					ImgMyPhoto.mainTexture = ret.Value.Texture;
					WWWImage.Result.Assign( ref ImgRamCache1 , ret );
				}
			);
		}

		if((ulong)CGameSystem.GetLineScoreSize() > myRank) {
		//---------------------------
			ImgOtherPhoto.gameObject.SetActive(true);
			ImgOtherPhoto.mainTexture = (Texture2D)ResourcesLoader.Load("Atlases/DLC/message_user_dummi",typeof(Texture2D));
			// The other player's photo uses a one-time load, unlike the RAM-or-WWW path used for
			// the player's own photo.
			string imgLif = CGameSystem.ToStr(CGameSystem.GetLineScore_PhotoURL((int)myRank));
			if(false == string.IsNullOrEmpty(imgLif)){
				WWWImage.LoadOneTime_Solo(
					imgLif,
					0,
					true,
					delegate(WWWImage.Result ret) {
						if(SceneManager.CurrentSceneId != GameDefine.ENUM_SCENE_RESULT)
							return;
						if(false == ret.Value.IsSucceed )
							return;

						ImgOtherPhoto.mainTexture = ret.Value.Texture;
						WWWImage.Result.Assign( ref ImgRamCache2 , ret );
					}
				);
			}
		//---------------------------
		}
		//---------------------------

		CommonSfxs.PlayOneShot("result_ranking");
	}

	//-------------------------------------------------------------------------
	public void Close() {
		WWWImage.Result.Assign( ref ImgRamCache1 , WWWImage.Result.Assign( ref ImgRamCache2 , null ) );
		gameObject.SetActive(false);
	}

	//-------------------------------------------------------------------------
	public bool OnBack() {
		// Back behaves exactly like Next and is always consumed.
		OnNext();
		return true;
	}

	//-----------------------------------------------------------------------------
	public bool OnMessage(int what,object data) {
		// Messages are ignored while the page is hidden.
		if( !IsOpened ) { return false; }

		switch(what) {
		case SceneButton.MSG_SCENEBTN_CLICK:
		case SceneButton.MSG_SCENEBTN_PRESS:
		case SceneButton.MSG_SCENEBTN_RELEASE:
			GameObject obj = (GameObject)data;
			if( obj == BtnNext ) {
				OnNext();
				return true;
			} else if( obj == BtnBoast ) {
				CommonSfxs.Play(CommonSfxs.ID.Ok1);

				//차단한 친구인지 먼저 검색.
				for(int i = 0; i < CGameSystem.GetAppFriendsSize(); ++i){
					string friendName = CGameSystem.ToStr(CGameSystem.GetAppFirendNickName(i));
					if(TextOtherName.text.CompareTo(friendName) == 0 &&
					   (CGameSystem.GetAppFriendBlockedFeed(i) || CGameSystem.GetAppFriendIsBlockedMsg(i)))
					{
						//해당 친구는 스토리를 차단했습니다.
						//스토리를 보낼 수 없습니다
						CommonPopup.OpenOneBtnAnim( null , StringTable.Inst[StringTable.ID.KAKAO_MESSAGE_007_INTERSEPTIONUSER] , true , StringTable.Inst[StringTable.ID.COMMON_MB_001_OK] , delegate(CommonPopup.PopupData pd) {
						});

						return true;
					}
				}

				// 랭킹 변동 스토리
				SB.Length = 0;
				string message = SB.AppendFormat( StringTable.Inst[StringTable.ID.KAKAO_MESSAGE_006_KAKAOSTORY] , TextOtherName.text).ToString();
				CommonPopup.OpenTwoBtnAnim( null , message , true , StringTable.Inst[StringTable.ID.COMMON_MB_001_OK] , StringTable.Inst[StringTable.ID.COMMON_MB_002_CANCEL] , delegate(CommonPopup.PopupData pd) {
					if( pd.ok ) {
						SB.Length = 0;
						message = SB.AppendFormat( StringTable.Inst[StringTable.ID.KAKAO_MESSAGE_003_RANKCHANGE] , SongName , LineName).ToString();
						CSNSSystem.SNS_sendItem( CSNSSystem.SYSTEM_KAKAO , UserID , message );

						// 카카오 스토리 클릭하면 날림. 모달에서 바로 버튼 숨기기
						BtnBoast.SetActive(false);

						SB.Length = 0;
						string displayMessage = SB.AppendFormat( StringTable.Inst[StringTable.ID.KAKAO_MESSAGE_010_KAKAORANKCHANGEFEED] , TextOtherName.text).ToString();
						CommonPopup.OpenOneBtnAnim( null , displayMessage , true , StringTable.Inst[StringTable.ID.COMMON_MB_001_OK] , delegate(CommonPopup.PopupData feedPd) {});
					}
				});
				return true;
			}
			break;
		}

		return false;
	}

	//-------------------------------------------------------------------------
	public void OnNext() {
		CommonSfxs.Play(CommonSfxs.ID.Ok1);
		// Moves the result scene on to the ranking page.
		ResultScene scene = (ResultScene)SceneManager.GetCurrentScene();
		scene.SetPage(ResultScene.PAGE.Ranking);
	}

	//-------------------------------------------------------------------------
	public void SetEnableBtns( bool enable ) {
		bool isLockInput = !enable;
		SceneUnity.LockInput( isLockInput );
		// Unlike the ranking page, the buttons are also hidden while disabled, not only greyed
		// out.
		BtnBoast.SetActive(enable);
		BtnNext.SetActive(enable);
		BtnNextBtnComponent.isEnabled = enable;
		BtnBoastBtnComponent.isEnabled = enable;
		if( !enable ) {
			BtnNextBtnComponent.UpdateColor( false , true );
			BtnBoastBtnComponent.UpdateColor( false , true );
		}
	}
}
