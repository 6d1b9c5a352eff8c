/*
 * Runs the main menu scene. OnOpen builds a fresh LoadedData, finds the scene config, lays out the
 * panel, opens the shared frames and hooks the news feed callbacks when there are notices. OnStart
 * reads LD, so it must follow OnOpen; it fills the feed, clears fade and loading, starts the music
 * and may show reward and guest popups. Button messages go to handlers that open other scenes. The
 * ranking and reward requests poll CGameSystem.UpdateGS through a State until it returns 0 or an
 * error. News images load asynchronously and are applied only while their control still shows the
 * same notice.
 */
using System;
using UnityEngine;

public sealed class MainMenuScene : SceneUnity
{
	public MainMenuScene.LoadedData LD =  null;

	public MainMenuScene() : base( GameDefine.ENUM_SCENE_MAIN_MENU )
	{
	}

	protected override bool OnOpen(object[] param)
	{
		if (!base.OnOpen(param)) {
			return false;
		}

		// Pending banner keywords open the promotion banner once; clearing them afterwards stops
		// it opening again on the next visit.
		if (PPResDelegate.BannerKeywords.Count > 0)
		{
			PPPlugController.openPromotionBanner(string.Empty);
			PPResDelegate.BannerKeywords.Clear();
		}

		// LD is rebuilt on every open, so no image cache or notice count carries over from an
		// earlier visit.
		LD = new MainMenuScene.LoadedData();

		MainMenuSceneConfig config = LD.Config = 
			GetSceneConfigComponent<MainMenuSceneConfig>();

		NGUIScreen.Inst.RepositionAndResize(
			config.MainPanel.transform, NGUIScreen.Inst.RootPosition, true, GameDefine.ScreenOption
		);

		NGUIScreen.Inst.ResetCircularDragPanel( config.PageNewsFeed, GameDefine.ScreenOption );
		
		// The frame opens sit between BeginSceneChange and EndSceneChange so that all of them are
		// applied as part of one scene change.
		MainFrame.BeginSceneChange();
		MainFrame.Inst.TopBarFrame.Open();
		MainFrame.Inst.TopBarFrame.ChangeView( SceneId );
		MainFrame.Inst.SubMemuFrame.Open();
		MainFrame.Inst.SubMemuFrame.SetEnableTutorial(TutorialPopup.IMAGE_ID.MainMenu);
		MainFrame.Inst.RankingFrame.Open();
		MainFrame.Inst.RankingFrame.SetInfo();
		MainFrame.Inst.BackgroundFrame.Open();
		MainFrame.EndSceneChange();
		

		LD.NoticeCnt = CGameSystem.GetNoticeInfoSize();
		// With no notices, no page data callback is set and every selection icon is hidden, so the
		// feed shows nothing to navigate.
		if( 0 < LD.NoticeCnt )
		{
			config.PageNewsFeed.OnEventUpdateNextIndex = OnUpdateNewsFeedNaviIndex ;
			config.PageNewsFeed.OnEventUpdateData = OnUpdateNewsFeedPageData ;
		}
		else
		{
			config.PageNewsFeed.OnEventUpdateData = null ;

			for( int i = 0, end = config.IconNewsFeedNaviSelect.Length ; i < end ; ++i )
			{
				config.IconNewsFeedNaviSelect[i].gameObject.SetActive( false );
			}
		}

		return true;
	}

	protected override void OnStart(object[] param)
	{
		base.OnStart(param);

		MainMenuSceneConfig config = LD.Config;
		// The item count is set here rather than in OnOpen. It uses the count read there, so zero
		// notices gives an empty feed.
		config.PageNewsFeed.SetItemCount( LD.NoticeCnt );

		if( IsFadeOut ) {
			CloseFadeOut( true );
		}

		if( LoadingIndicator.IsOpened ) {
			LoadingIndicator.Close();
		}

		// Checking first keeps the menu track from restarting when it is already playing, for
		// example when coming back from another scene.
		if( ! BgmPlayer.IsPlaying( "bgm/bgm_mainmenu.ogg" ) ) {
			BgmPlayer.Play( "bgm/bgm_mainmenu.ogg", true );
		}

		// check if have a reward...
		ProductInfo p;
		// All four conditions must hold: the reward flag is unset, the recommend count has reached
		// its maximum, the reward is not yet marked, and the reward product exists in the item
		// table.
		if( ! LD.IsReward &&
			CGameSystem.GetCurrentRecommendCount() >= CGameSystem.GetMaxRecommendCount() &&
			! CGameSystem.IsRecommendReward() &&
			TDM.ItemTable.ProductMap.TryGetValue( CGameSystem.GetRecommendRewardProduct(), out p ) ) {
			// SB is a shared builder, so it is emptied before formatting the message with the
			// product's item name.
			SB.Length = 0;
			var message = SB.AppendFormat(
				StringTable.Inst[ StringTable.ID.SETTINGS_RECOMMEND_002_MESSAGE ],
				p.Item.Name ).ToString();
			
			CommonPopup.OpenOneBtnAnim(null,
			                           message,
			                           true,
									   StringTable.Inst[ StringTable.ID.COMMON_MB_001_OK ],
			                           delegate ( CommonPopup.PopupData x ) {
				if (x.ok) {
					if(!LoadingIndicator.IsOpened) {
						LoadingIndicator.Open(true, true);
					}
					SetState( null );
					CGameSystem.Req_SetRecomRewardAlert();
					// The poll keeps running while UpdateGS returns a value that is neither 0 nor
					// an error. A return of 0 or any error closes the indicator and clears the
					// state.
					SetState( new State( ( ) => {
						int result = CGameSystem.UpdateGS();
						if (result == 0) {
							LoadingIndicator.Close();
							SetState( null );
						} else if( CGameSystem.IsError( result ) ) {
							LoadingIndicator.Close();
							SetState( null );
						}
					} )  );
				}
			});
		}

		// Guest players get a one-button alert every time the menu starts.
		if( TPM.GuestLogin ) {
			CommonPopup.OpenOneBtnEx(
				(int)CommonPopup.POPUP_TYPE.None,
				null, null,
				StringTable.Inst[StringTable.ID.GUESTLOGIN_MESSAGE_001_ALERT],
				true,
				true,
				true,
				false,
				false,
				StringTable.Inst[StringTable.ID.COMMON_MB_001_OK],
				CommonPopup.BUTTON_TYPE.Grey,
				null
			);
		}
	}

	protected override void OnStop()
	{
		base.OnStop();

		MainMenuSceneConfig config = LD.Config;
	}

	protected override void OnClose()
	{
		LD = null;

		base.OnClose();
	}


	// message function(True if processed)

	public override bool OnMessage(int what, object data)
	{
		// The base class gets the message first; only messages it leaves unhandled are matched
		// against this scene's buttons.
		if (base.OnMessage(what, data)) {
			return true;
		}

		MainMenuSceneConfig config = LD.Config;
		switch (what) {
		// Click, press and release messages are all treated the same way, and the sender object is
		// compared with each configured button.
		case SceneButton.MSG_SCENEBTN_CLICK:
		case SceneButton.MSG_SCENEBTN_PRESS:
		case SceneButton.MSG_SCENEBTN_RELEASE:
			GameObject go = (GameObject)data;
			if (go == config.BtnQuickPlay) {
				OnClickBtnQuickPlay();
				return true;
			} else if (go == config.BtnAlbum) {
				OnClickBtnAlbum();
				return true;
			} else if( go == config.BtnRanking ) {
				OnClickBtnRanking();
				return true;
			}
			break;
		}

		return false;
	}

	public void OnClickBtnQuickPlay() {
		CommonSfxs.Play(CommonSfxs.ID.Ok2);
		SceneHistory.OpenSceneAndSaveHistory(GameDefine.ENUM_SCENE_QUICK_PLAY, false);
	}

	public void OnClickBtnAlbum()
	{
		CommonSfxs.Play(CommonSfxs.ID.Ok2);

		// Guests hear the button sound, but the album page does not open.
		if( TPM.GuestLogin ) {
			return;
		}

		SceneHistory.OpenSceneAndSaveHistory(GameDefine.ENUM_SCENE_MYPAGE, false, MyPageScene.PAGE.MainIntro);
	}

	public void OnClickBtnRanking()
	{
		CommonSfxs.Play(CommonSfxs.ID.Ok2);

		if( TPM.GuestLogin ) {
			return;
		}

		// A visible indicator means a request is already in flight, so a second tap sends nothing
		// and leaves that request's poll running.
		if( LoadingIndicator.IsOpened ) {
			return;
		}

		// Clearing the state before the request stops any earlier poll from taking this request's
		// result.
		SetState( null );
		
		LoadingIndicator.Open(true, true);
		
		CGameSystem.Req_GetLineTopRank(
			0,
			1,
			20
		);

		// Each frame the state polls UpdateGS. A return of 0 means the ranking arrived, so the
		// indicator closes and the ranking scene opens. An error only closes the indicator and
		// stays on this scene.
		SetState( new State( ( ) => {
			int result = CGameSystem.UpdateGS();
			if (result == 0) {
				SetState( null );
				LoadingIndicator.Close();
				SceneHistory.OpenSceneAndSaveHistory( GameDefine.ENUM_SCENE_TOTAL_RANKING, false, false ); 
			} else if( CGameSystem.IsError( result ) ) {
				SetState( null );
				LoadingIndicator.Close();
			}
		}  )  );
	}

	// Callbacks

	private void OnUpdateNewsFeedNaviIndex( UIDraggableCircularPanel.OnEventUpdateNextIndexParam e )
	{
		MainMenuSceneConfig config = LD.Config;
		
		// Every selection icon is hidden first, so only the icon at nextIndex ends up shown.
		for( int i = 0, end = config.IconNewsFeedNaviSelect.Length ; i < end ; ++i )
		{
			config.IconNewsFeedNaviSelect[i].gameObject.SetActive( false );
		}

		// An index outside the icon array is logged and the exception is thrown again to the
		// caller.
		try {
			config.IconNewsFeedNaviSelect[e.nextIndex].gameObject.SetActive( true );
		}
        catch (System.Exception ex) {
			Debug.Log(e.nextIndex);
			throw ex;
		}
	}

	void OnUpdateNewsFeedPageData(UIDraggableCircularPanel.OnEventUpdateDataParam e)
	{
		int idx = e.index;
		int originIdx = e.controlOriginalArrayIndex;		

		// Each control's original array index records which notice it now shows, and its cached
		// result is dropped. The load callback compares against this record to ignore stale loads.
		LD.ImgSelectedIndex[originIdx] = idx ;
		LD.ImgRamCache[originIdx] = null;
		
		var tex = e.dpo.GetComponent<UITexture>();
		
		var url = CGameSystem.ToStr( CGameSystem.GetNoticeInfo_Img_Url(idx) );
		// The texture stays hidden until a load succeeds, so an empty URL or a failed load leaves
		// the page blank.
		tex.enabled = false;		
		if (!string.IsNullOrEmpty(url)) {
			var sceneId = SceneManager.CurrentSceneId;
			// The cache file name is the text after the last slash: ".../a/b.png" gives
			// "news/b.png". A URL ending in a slash has nothing after it and is not loaded.
			var last = url.LastIndexOf('/');
			if (last != -1 && last + 1 < url.Length) {
				var filename = url.Substring(last+1);
				WWWImage.LoadFrom_RAM_or_FILE_or_WWW( url, "news/"+filename,0,2048,true, (WWWImage.Result ret)=> {
					// The scene check comes first, so LD, which OnClose nulls, is not read after
					// leaving. Example: if control 1 switches from notice 3 to notice 5 before
					// notice 3 finishes loading, that result is discarded.
					if(sceneId == SceneManager.CurrentSceneId && 
						(idx == LD.ImgSelectedIndex[originIdx]) )
					{					
						tex.enabled = ret.Value.IsSucceed;
						tex.mainTexture = ret.Value.Texture;
						LD.ImgRamCache[originIdx] = ret;
					}
				});
			}
		}
	}

	/// <summary>
	/// Per-visit data. Both arrays have four entries indexed by a control's original array index,
	/// so that index must stay below 4.
	/// </summary>
	public sealed class LoadedData
	{
		public MainMenuSceneConfig Config =  null;

		public int NoticeCnt = 0;

		public bool IsReward = false;

		public WWWImage.Result[] ImgRamCache = new WWWImage.Result[4];
		public int[] ImgSelectedIndex = new int[4];
	}
}

public class MainMenuSceneConfig : SceneUnityConfig
{
	public UIPanel MainPanel =  null;

	public GameObject BtnQuickPlay =  null;
	public GameObject BtnAlbum =  null;
	public GameObject BtnRanking = null;

	public GameObject[] IconNewsFeedNavi_ = null ;
	public GameObject[] IconNewsFeedNaviSelect_ = null ;
	public CachedGameObjectForNGUI[] IconNewsFeedNavi = null ;
	public CachedGameObjectForNGUI[] IconNewsFeedNaviSelect = null ;
	public UIDraggableCircularPanel PageNewsFeed = null ;

	/// <summary>
	/// Wraps each raw inspector object in a CachedGameObjectForNGUI. The wrapped arrays take the
	/// lengths of the raw arrays, which must therefore be assigned.
	/// </summary>
	override protected void OnAwake()
	{
		IconNewsFeedNavi = new CachedGameObjectForNGUI[ IconNewsFeedNavi_.Length ] ;
		IconNewsFeedNaviSelect = new CachedGameObjectForNGUI[ IconNewsFeedNaviSelect_.Length ];
		
		for( int i = 0, end = IconNewsFeedNavi.Length ; i < end ; ++i )
		{
			IconNewsFeedNavi[i] = new CachedGameObjectForNGUI( IconNewsFeedNavi_[i] ) ;
		}
		
		for( int i = 0, end = IconNewsFeedNaviSelect.Length ; i < end ; ++i )
		{
			IconNewsFeedNaviSelect[i] = new CachedGameObjectForNGUI( IconNewsFeedNaviSelect_[i] ) ;
		}
	}
}
