/*
 * Shows a two-step popup for one disc: the first step picks a line count (3 or 4) and a pattern
 * type, and the second picks effectors and upgrades in-game items before play starts. Open fills
 * in the disc's labels and preview sound, then sets the default line and pattern. OnMessage
 * receives scene button messages and tells buttons apart by comparing the sent GameObject with the
 * serialized references. SetPatternLine and SetPatternTypeName keep PatternLine, PatternType, the
 * three pattern buttons and the friend ranking in step. Server requests are waited on by a scene
 * State lambda that polls CGameSystem.UpdateGS until it returns 0 or an error. The effector
 * choices are static, so they survive between openings.
 */
using System.Text;

using UnityEngine;

using TALRARA;

public class QuickPlayPatternPopup : MonoBehaviour
{
	/// <summary>
	/// Sprite names for the page navigation dots. OnUpdatePageNavi gives the dot of the current
	/// page the "on" sprite and every other dot the "off" sprite.
	/// </summary>
	public const string		STR_NAVIGATION_ON		= "navi_dot_on";
	public const string		STR_NAVIGATION_OFF		= "navi_dot_off";

	/// <summary>
	/// Fade effector icons, indexed by the int value of EffectFadeId. The array length (five) is
	/// also the wrap limit that the EffectFadeId setter enforces.
	/// </summary>
	public static readonly string[]	STR_EFF_FADE_SPRITES =
	{
		"icon_eff_off"			,
		"icon_eff_fadein"		,
		"icon_eff_fadein2"		,
		"icon_eff_fadeout"		,
		"icon_eff_fadeout2"		,
	};
	/// <summary>
	/// Timeline effector icons, four entries. Their count bounds EffectTimelineId in the same way.
	/// </summary>
	public static readonly string[]	STR_EFF_TIMELINE_SPRITES =
	{
		"icon_eff_off"			,
		"icon_eff_direction1"	,
		"icon_eff_direction2"	,
		"icon_eff_direction3"	,
	};
	/// <summary>
	/// Blink effector icons, four entries. Their count bounds EffectBlinkId.
	/// </summary>
	public static readonly string[]	STR_EFF_BLINK_SPRITES =
	{
		"icon_eff_off"			,
		"icon_eff_blink"		,
		"icon_eff_blink2"		,
		"icon_eff_blind"		,
	};

	/// <summary>
	/// The two pages of the popup. ChangeStep shows SelectPatternStep1Base for PatternSelect and
	/// SelectPatternStep2Base for IngameBuffSelect.
	/// </summary>
	public enum Step
	{
		PatternSelect,
		IngameBuffSelect,
	}

	/// <summary>
	/// The int value of each member is passed as the item category to GetInGameItemCost and
	/// Req_UpgradeInGameItem, so the order fever, gauge, shield must match the literal categories
	/// 0, 1 and 2 used with GetInGameItemItemID.
	/// </summary>
	private enum INGAMEITEMTYPE {
		TYPE_FEVER,
		TYPE_GAUGE,
		TYPE_SHIELD
	}

	public GameObject			SelectPatternStep1Base;
	public GameObject			SelectPatternStep2Base;

	/// <summary>
	/// Option pages of step 2. Every use is wrapped in a Unity null test, so the popup still works
	/// when this is not assigned.
	/// </summary>
	public UIDraggableCircularPanel	SelectOptionSetPanel;
	/// <summary>
	/// One dot per option page. The dot whose index equals the panel's next index is lit.
	/// </summary>
	public UISprite[]				SlidePageNavigation;

	public UILabel				TitleName;
	public UILabel				ArtistName;
	public UISprite				MiniEyecatch;

	/// <summary>
	/// Inspector references with a trailing underscore. Awake wraps them into the
	/// CachedGameObjectForNGUI properties of the same name without the underscore.
	/// </summary>
	public GameObject[]			IconMiniEyecatchStarGrades_;
	public GameObject			IconPerfect_;
	public GameObject			IconAllcombo_;

	public UINumber				Score;

	/// <summary>
	/// Clickable buttons for the line count that is not current. SetPatternLine shows each one only
	/// when its count differs from the current line, and shows the matching Select object instead.
	/// </summary>
	public GameObject			BtnPattern3Lines;
	public GameObject			BtnPattern4Lines;

	public GameObject			BtnPattern3LineSelect;
	public GameObject			BtnPattern4LineSelect;

	public GameObject			BtnRankingPage;
	public QuickPlayPatternButton	BtnPatternOriginal;
	public QuickPlayPatternButton	BtnPatternPremium;
	public QuickPlayPatternButton	BtnPatternSignature;

	public GameObject			BtnClose;

	/// <summary>
	/// Effector buttons. Awake wraps them, and OnMessage compares against the wrapped gameObject.
	/// </summary>
	public GameObject			BtnFadeEffect_;
	public GameObject			BtnTimeEffect_;
	public GameObject			BtnBlinkEffect_;

	/// <summary>
	/// The item that step 2 currently shows. It chooses the cost category and the item whose
	/// upgrade is requested. Only the three item tab buttons change it.
	/// </summary>
	private INGAMEITEMTYPE		InGameItemType = INGAMEITEMTYPE.TYPE_FEVER;

	/// <summary>
	/// The "Off" objects are the click targets. Each tab branch and Open leave exactly one "On"
	/// highlight active.
	/// </summary>
	public GameObject			BtnFeverPlusOff;
	public GameObject			BtnShieldOff;
	public GameObject			BtnGaugeRefillOff;
	public GameObject			BtnFeverPlusOn;
	public GameObject			BtnShieldOn;
	public GameObject			BtnGaugeRefillOn;

	/// <summary>
	/// Upgrade buttons. The second one is optional and is matched only when assigned.
	/// </summary>
	public GameObject			BtnUpGradeInGameItem;
	public GameObject			BtnUpGradeInGameItem2;

	/// <summary>
	/// The upgrade objects are shown while the item level is below 10, and the max objects at level
	/// 10 or above.
	/// </summary>
	public GameObject			BtnUpGradeObject;
	public GameObject			BtnUpGradeObject2;
	public GameObject			BtnMaxUpGradeObject;
	public GameObject			BtnMaxUpGradeObject2;

	/// <summary>
	/// Item description labels. The "2" copies and the effector labels are optional and are
	/// null-checked before use.
	/// </summary>
	public UILabel				InGameItemNext;
	public UILabel				InGameItemHeader;
	public UILabel				InGameItemBody;
	public UILabel				InGameItemTail;
	public UILabel				InGameItemUpgrade;
	public UILabel				InGameItemUpgrade2;
	public UILabel				InGameItemUpgradePoint;
	public UILabel				InGameItemUpgradePoint2;
	public UILabel				InGameEffectorHeader;
	public UILabel				InGameEffectorBody;
	
	public GameObject			BtnBack_;
	public GameObject			BtnPlayGameBase;
	/// <summary>
	/// Shown whenever BtnPlayGameBase is hidden, as the opposite of IsPlayReady.
	/// </summary>
	public GameObject			WaitIndicator;
	/// <summary>
	/// One group per pattern type name, indexed by the int value of the name. OnSetPlayButton shows
	/// at most one group.
	/// </summary>
	public GameObject[]			BtnPlayGameGroups;

	/// <summary>
	/// Scrolling rows for rank 2 onward. Rank 1 is shown in Rank1st.
	/// </summary>
	public UIDraggableCircularPanel	FriendRankingList;
	/// <summary>
	/// Set by OnSetLineRank. It is true when the player's entry is not among the loaded line
	/// scores.
	/// </summary>
	private bool IsOutOfRank = false;
	/// <summary>
	/// True when no line scores were loaded. It stops the ranking button from opening the ranking
	/// scene.
	/// </summary>
	private bool IsNoScore = false;
	public QuickPlayFriendListCell	Rank1st;
	
	/// <summary>
	/// Builds the header, body and tail text of an item for a given type and level.
	/// </summary>
	private ItemBuffInfo		ItemInfo = new ItemBuffInfo();
	/// <summary>
	/// Shared builder. Each use sets Length = 0 first, because AppendFormat adds to whatever text
	/// is already there.
	/// </summary>
	private StringBuilder		SB = new StringBuilder(256);
	/// <summary>
	/// Preview track started by Open, or empty if playback did not start. Close stops it only when
	/// it is not empty.
	/// </summary>
	private string				PreviewSoundName = string.Empty;
	/// <summary>
	/// Last page index shown by the dots. Starting at -1 makes the first page event always refresh
	/// them.
	/// </summary>
	private int					PageIndexOld = -1;
	/// <summary>
	/// The three effector states are static. They are shared by every instance and are kept after
	/// Close, so Open shows the last choice again.
	/// </summary>
	private static OBRAZODefine.EFFECT_FADE		EffectFade		= OBRAZODefine.EFFECT_FADE.None;
	private static OBRAZODefine.EFFECT_TIMELINE	EffectTime		= OBRAZODefine.EFFECT_TIMELINE.RL;
	private static OBRAZODefine.EFFECT_BLINK		EffectBlink		= OBRAZODefine.EFFECT_BLINK.None;

	/// <summary>
	/// Wrapped star icons. OnSetDifficulty turns on a prefix of this array.
	/// </summary>
	public CachedGameObjectForNGUI[] IconMiniEyecatchStarGrades
	{
		get;
		private set;
	}
	public CachedGameObjectForNGUI		IconPerfect
	{
		get;
		private set;
	}
	public CachedGameObjectForNGUI		IconAllcombo
	{
		get;
		private set;
	}

	public UIButton			BtnCloseComponent
	{
		get;
		private set;
	}

	public CachedGameObjectForNGUI	BtnFadeEffect
	{
		get;
		private set;
	}
	public CachedGameObjectForNGUI	BtnTimeEffect
	{
		get;
		private set;
	}
	public CachedGameObjectForNGUI	BtnBlinkEffect
	{
		get;
		private set;
	}

	
	public CachedGameObjectForNGUI			BtnBack
	{
		get;
		private set;
	}
	/// <summary>
	/// The "btn" child of each play group, found in Awake. OnMessage compares against indices 0 to
	/// 2, so at least three groups are needed.
	/// </summary>
	public GameObject[]						BtnPlayGame
	{
		get;
		private set;
	}

	public int   DiscId      { get; private set; }
	/// <summary>
	/// Set to MaxNum by Open before the first SetPatternTypeName, so that call's equality check
	/// cannot skip the first real type.
	/// </summary>
	public DiscInfo.PATTERN_TYPE PatternType  { get; private set; }
	/// <summary>
	/// Set to -1 by Open, so the first SetPatternLine call always runs past its early return.
	/// </summary>
	public int   PatternLine { get; private set; }

	/// <summary>
	/// The setter wraps: any value whose int is at or past the fade sprite count becomes None.
	/// ++EffectFadeId reads, adds one and goes through this setter, so index 4 becomes 5, and 5
	/// &gt;= 5 gives None.
	/// </summary>
	public OBRAZODefine.EFFECT_FADE	EffectFadeId
	{
		get
		{
			return EffectFade;
		}
		set
		{
			EffectFade	= value;

			if( (int)EffectFade >= STR_EFF_FADE_SPRITES.Length )
			{
				EffectFade	= OBRAZODefine.EFFECT_FADE.None;
			}
		}
	}

	/// <summary>
	/// Wraps to RL when the index reaches the four timeline sprites. For example, index 3 plus one
	/// is 4, which becomes RL.
	/// </summary>
	public OBRAZODefine.EFFECT_TIMELINE	EffectTimelineId
	{
		get
		{
			return EffectTime;
		}
		set
		{
			EffectTime	= value;

			if( (int)EffectTime >= STR_EFF_TIMELINE_SPRITES.Length )
			{
				EffectTime	= OBRAZODefine.EFFECT_TIMELINE.RL;
			}
		}
	}

	/// <summary>
	/// Wraps to None when the index reaches the four blink sprites.
	/// </summary>
	public OBRAZODefine.EFFECT_BLINK		EffectBlinkId
	{
		get
		{
			return EffectBlink;
		}
		set
		{
			EffectBlink	= value;

			if( (int)EffectBlink >= STR_EFF_BLINK_SPRITES.Length )
			{
				EffectBlink	= OBRAZODefine.EFFECT_BLINK.None;
			}
		}
	}


	/// <summary>
	/// Set only by ChangeStep.
	/// </summary>
	public Step CurrentStep { get; private set; }

	/// <summary>
	/// Follows the popup's own active flag, which Open turns on and Close turns off.
	/// </summary>
	public bool IsOpened
	{
		get { return gameObject.activeSelf; }
	}

	/// <summary>
	/// Page-change callback that Open registers on SelectOptionSetPanel. It returns early when the
	/// page is unchanged. Otherwise it relights the dots and switches the tutorial image: page 0
	/// gets the pattern-select tutorial, and any other page gets the buff-select tutorial.
	/// </summary>
	void OnUpdatePageNavi(UIDraggableCircularPanel.OnEventUpdateNextIndexParam e)
	{
		int pageIndex	= e.nextIndex;

		if( pageIndex == PageIndexOld )
		{
			return;
		}

		for( int i=0; i<SlidePageNavigation.Length; ++i )
		{
			SlidePageNavigation[i].spriteName	= (i==pageIndex)
													? STR_NAVIGATION_ON
													: STR_NAVIGATION_OFF;
		}

		PageIndexOld	= pageIndex;

		MainFrame.Inst.SubMemuFrame.SetEnableTutorial( ( pageIndex == 0 )
															? TutorialPopup.IMAGE_ID.QuickPlayPatternSelect
															: TutorialPopup.IMAGE_ID.QuickPlayIngameBuffSelect
														 );

	}

	/// <summary>
	/// Wraps the inspector references into cached NGUI holders and caches each play group's "btn"
	/// child. A group without that child fails here. It also sets the two label texts that never
	/// change.
	/// </summary>
	void Awake()
	{
		IconMiniEyecatchStarGrades	= new CachedGameObjectForNGUI[ IconMiniEyecatchStarGrades_.Length ];
		for( int i=0, i_max=IconMiniEyecatchStarGrades_.Length; i<i_max; ++i )
		{
			IconMiniEyecatchStarGrades[i]	= new CachedGameObjectForNGUI( IconMiniEyecatchStarGrades_[i] );
		}

		IconPerfect		= new CachedGameObjectForNGUI( IconPerfect_ );
		IconAllcombo	= new CachedGameObjectForNGUI( IconAllcombo_ );
		BtnFadeEffect	= new CachedGameObjectForNGUI( BtnFadeEffect_ );
		BtnTimeEffect	= new CachedGameObjectForNGUI( BtnTimeEffect_ );
		BtnBlinkEffect	= new CachedGameObjectForNGUI( BtnBlinkEffect_ );
		BtnBack			= new CachedGameObjectForNGUI( BtnBack_ );

		BtnPlayGame		= new GameObject[ BtnPlayGameGroups.Length ];
		for( int i=0, i_max=BtnPlayGameGroups.Length; i<i_max; ++i )
		{
			BtnPlayGame[i]	=  BtnPlayGameGroups[i].transform.Find( "btn" ).gameObject ;
		}

		InGameItemNext.text = StringTable.Inst[StringTable.ID.ITEM_BUFF_NEXT_TITLE];
		InGameItemUpgrade.text = StringTable.Inst[StringTable.ID.ITEM_BUFF_UPGRADE];
		// The optional second upgrade label copies the first label's text.
		if( null != InGameItemUpgrade2 )
		{
			InGameItemUpgrade2.text = InGameItemUpgrade.text;
		}
	}

	/// <summary>
	/// Opens the popup for a disc. Both sentinels must be set before SetPatternLine, and
	/// SetPatternLine must run before SetPatternTypeName, because the type name is turned into a
	/// PatternType using the current PatternLine. Step 2 always opens on the fever item.
	/// </summary>
	public void Open( int discId, int defaultPatternLine, DiscInfo.PATTERN_TYPE_NAME defaultPatternTypeName )
	{
		if( SelectOptionSetPanel )
		{
			// Assigning the delegate, rather than adding it, replaces any earlier handler, so
			// repeated Opens do not stack callbacks.
			SelectOptionSetPanel.OnEventUpdateNextIndex = new UIDraggableCircularPanel.OnEventUpdateNextIndexCallback( OnUpdatePageNavi );
		}

		// Activated early, so IsOpened is true while the rest of Open runs.
		gameObject.SetActive( true );

		MainFrame.Inst.SubMemuFrame.ShowTutorialButton( false );
		MainFrame.Inst.SubMemuFrame.ShowTutorialSpecialButton( true );

		// open title
		DiscInfo info = TDM.DiscStock[discId];
		TitleName.text = info.FullName;

		ArtistName.text = info.MusicArtist;

		MiniEyecatch.SetDlcSpriteName( info.ResourceName );

		// Clears the shared builder before the preview name is built from it.
		SB.Length = 0;

		// open music pack
		info.OpenPack();
		// Preview name = pack URI header + disc name + ".p.ogg". OpenPack runs first because the
		// name uses the pack header.
		PreviewSoundName = SB.Append( info.PackUriHeader ).Append( info.Name ).Append( ".p.ogg" ).ToString();
		// A null result from playback clears the name, so Close does not try to stop a track that
		// never started.
		if( null == BgmPlayer.PlayCustomFolder( PreviewSoundName, true ) )
		{
			PreviewSoundName	= string.Empty;
		}

		DiscId      = discId;
		// Sentinels that force the next two calls to apply their values instead of returning
		// early.
		PatternType = DiscInfo.PATTERN_TYPE.MaxNum;
		PatternLine = -1;
		SetPatternLine( defaultPatternLine );
		SetPatternTypeName( defaultPatternTypeName );

		// Shows the effector icons for the static choices kept from earlier openings.
		ChangeSprite( BtnFadeEffect.sprite,		STR_EFF_FADE_SPRITES,		(int)EffectFadeId );
		ChangeSprite( BtnTimeEffect.sprite,		STR_EFF_TIMELINE_SPRITES,	(int)EffectTimelineId );
		ChangeSprite( BtnBlinkEffect.sprite,	STR_EFF_BLINK_SPRITES,		(int)EffectBlinkId );

		ChangeStep( Step.PatternSelect );
		
		BtnFeverPlusOn.SetActive(true);
		BtnGaugeRefillOn.SetActive(false);
		BtnShieldOn.SetActive(false);
		
		// At level 0 the header comes from ItemInfo. Otherwise it is the item table name of the id
		// for level minus one. For example, level 3 looks up GetInGameItemItemID(0, 2).
		if(CGameSystem.GetInGameItem1() == 0)
		{
			InGameItemHeader.text = ItemInfo.ToStringByHeader(ItemBuffInfo.TYPE.FeverPlus, CGameSystem.GetInGameItem1());
		}else{
			InGameItemHeader.text = TDM.ItemTable.Items[CGameSystem.GetInGameItemItemID(0, CGameSystem.GetInGameItem1()-1)].Name;
		}
		InGameItemBody.text = ItemInfo.ToStringByBody(ItemBuffInfo.TYPE.FeverPlus, CGameSystem.GetInGameItem1());
		InGameItemTail.text = ItemInfo.ToStringByTail(ItemBuffInfo.TYPE.FeverPlus, CGameSystem.GetInGameItem1());
		// Level 10 and above counts as maxed: the upgrade objects are hidden and the max objects
		// are shown.
		if(CGameSystem.GetInGameItem1() < 10)
		{
			BtnUpGradeObject.SetActive(true);
			BtnUpGradeObject2.SetActive(true);
			BtnMaxUpGradeObject.SetActive(false);
			BtnMaxUpGradeObject2.SetActive(false);
		}else{
			BtnUpGradeObject.SetActive(false);
			BtnUpGradeObject2.SetActive(false);
			BtnMaxUpGradeObject.SetActive(true);
			BtnMaxUpGradeObject2.SetActive(true);
		}
		SB.Length = 0;
		// The cost shown is the one for the current level, in category 0. At max level the point
		// text is cleared.
		if(CGameSystem.GetInGameItem1() < 10)
		{
			InGameItemUpgradePoint.text = SB.AppendFormat( StringTable.Inst[StringTable.ID.ITEM_BUFF_UPGRADE_POINT], CGameSystem.GetInGameItemCost(0, CGameSystem.GetInGameItem1())).ToString();
		}else{
			InGameItemUpgradePoint.text = string.Empty;
		}
		if( null != InGameItemUpgradePoint2 )
		{
			InGameItemUpgradePoint2.text = InGameItemUpgradePoint.text;
		}

		if( null != InGameEffectorHeader )
		{
			// Header and body strings form adjacent pairs in the string table: the body is always
			// the header ID plus one.
			StringTable.ID	fadeStrId	= StringTable.ID.EFFECTOR_FADE_001_NONE_H;
			InGameEffectorHeader.text	= StringTable.Inst[ fadeStrId ];
			InGameEffectorBody.text		= StringTable.Inst[ fadeStrId + 1 ];
		}
	}

	/// <summary>
	/// Does nothing if the popup is already closed. It restores the tutorial buttons, hides the
	/// lists, stops the preview, and tells the current QuickPlayScene whether the pack is being
	/// closed. The close button passes true and starting play passes false. Deactivation comes
	/// last, so IsOpened stays true during these steps.
	/// </summary>
	public void Close(bool isClosePack)
	{
		if( !IsOpened )
		{
			return;
		}

		MainFrame.Inst.SubMemuFrame.SetEnableTutorial( TutorialPopup.IMAGE_ID.QuickPlay );
		MainFrame.Inst.SubMemuFrame.ShowTutorialButton( true );
		MainFrame.Inst.SubMemuFrame.ShowTutorialSpecialButton( false );


		FriendRankingList.gameObject.SetActive( false );
		if( SelectOptionSetPanel )
		{
			SelectOptionSetPanel.gameObject.SetActive( false );
		}

		if( !string.IsNullOrEmpty( PreviewSoundName ) )
		{
			BgmPlayer.Stop( PreviewSoundName );
		}

		// The scene callback runs only when the current scene really is a QuickPlayScene.
		QuickPlayScene		quickPlayScene	= SceneManager.GetCurrentScene() as QuickPlayScene;
		if( quickPlayScene != null )
		{
			quickPlayScene.OnResumeQuickPlayScene( isClosePack );
		}

		gameObject.SetActive( false );
	}

	/// <summary>
	/// Returns true when the message was handled. It returns false when the popup is closed, when
	/// the message kind is not a button message, or when no branch returns. Press, release and
	/// click messages all take the same path.
	/// </summary>
	public bool OnMessage( int what, object data )
	{
		if( !IsOpened )
		{
			return false;
		}

		switch( what )
		{
		case	SceneButton.MSG_SCENEBTN_PRESS	:
		case	SceneButton.MSG_SCENEBTN_RELEASE	:
		case	SceneButton.MSG_SCENEBTN_CLICK	:
			// The message data must be the GameObject of the pressed button.
			GameObject	go	= (GameObject)data;

			if( go == BtnClose )
			{
				OnClickBtnClose();
				return true;
			}

			if( go == BtnRankingPage )
			{
				// The message is still consumed when there is no score; only the sound and the
				// ranking scene are skipped.
				if( !IsNoScore )
				{
					CommonSfxs.Play( CommonSfxs.ID.Ok1 );
					MusicRankingScene.Open( DiscId, PatternLine, PatternType, MusicRankingScene.MODE.FRIENDS_PAGE );
				}
				return true;
			}

			// Switching to 3 lines first loads the friend line scores. A per-frame scene State
			// polls UpdateGS: 0 means done, an error value ends the wait, and any other value
			// keeps polling. Both ending paths clear the state, close the indicator and apply the
			// new line, so an error still switches the line using whatever scores CGameSystem
			// holds.
			if( go == BtnPattern3Lines )
			{
				CommonSfxs.Play( CommonSfxs.ID.Ok1 );

				LoadingIndicator.Open( true, true );
				CGameSystem.Req_GetLineScore( DiscId, 3 );

				QuickPlayScene	scene	= SceneManager.GetCurrentScene() as QuickPlayScene;

				// The current scene must be a QuickPlayScene here, because the result is used
				// without a null test.
				scene.SetState( new Scene.State( () =>
												{
													int reqResult	= CGameSystem.UpdateGS();

													// completed
													if( 0 == reqResult )
													{
														scene.SetState( null );
														LoadingIndicator.Close();
														SetPatternLine( 3 );
														// Turns the current type back into its name and
														// reapplies it, so PatternType is rebuilt for the
														// new line count and the score, stars and play
														// button follow.
														SetPatternTypeName( DiscInfo.ToPatternTypeName( PatternType ) );
														return;
													}

													// error: assume as failed
													if( CGameSystem.IsError(reqResult) )
													{
														scene.SetState( null );
														LoadingIndicator.Close();
														SetPatternLine( 3 );
														SetPatternTypeName( DiscInfo.ToPatternTypeName( PatternType ) );
														return;
													}
												} ));
				return true;
			}

			// Same flow as the 3-line branch, but requesting and applying 4 lines.
			if( go == BtnPattern4Lines )
			{
				CommonSfxs.Play( CommonSfxs.ID.Ok1 );

				LoadingIndicator.Open( true, true );
				CGameSystem.Req_GetLineScore( DiscId, 4 );

				QuickPlayScene	scene	= SceneManager.GetCurrentScene() as QuickPlayScene;

				scene.SetState( new Scene.State( () =>
												{
													int reqResult	= CGameSystem.UpdateGS();

													// completed
													if( 0 == reqResult )
													{
														scene.SetState( null );
														LoadingIndicator.Close();
														SetPatternLine( 4 );
														SetPatternTypeName( DiscInfo.ToPatternTypeName( PatternType ) );
														return;
													}

													// error: assume as failed
													if( CGameSystem.IsError(reqResult) )
													{
														scene.SetState( null );
														LoadingIndicator.Close();
														SetPatternLine( 4 );
														SetPatternTypeName( DiscInfo.ToPatternTypeName( PatternType ) );
														return;
													}
												} ));
				return true;
			}

			// Tapping the type that is already selected moves on to step 2. Tapping another type
			// only selects it, with its own sound. The same rule holds for the Premium and
			// Signature buttons below.
			if( go == BtnPatternOriginal.Btn )
			{
				if( DiscInfo.ToPatternTypeName( PatternType ) == DiscInfo.PATTERN_TYPE_NAME.Original )
				{
					CommonSfxs.Play( CommonSfxs.ID.Ok1 );
					ChangeStep( QuickPlayPatternPopup.Step.IngameBuffSelect );
				}
				else
				{
					SceneSfxs.Play( SceneSfxs.ID.CPat0_Original );
					SetPatternTypeName( DiscInfo.PATTERN_TYPE_NAME.Original );
				}
				return true;
			}

			if( go == BtnPatternPremium.Btn )
			{
				if( DiscInfo.ToPatternTypeName( PatternType ) == DiscInfo.PATTERN_TYPE_NAME.Premium )
				{
					CommonSfxs.Play( CommonSfxs.ID.Ok1 );
					ChangeStep( QuickPlayPatternPopup.Step.IngameBuffSelect );
				}
				else
				{
					SceneSfxs.Play( SceneSfxs.ID.CPat1_Premium );
					SetPatternTypeName( DiscInfo.PATTERN_TYPE_NAME.Premium );
				}
				return true;
			}

			if( go == BtnPatternSignature.Btn )
			{
				if( DiscInfo.ToPatternTypeName( PatternType ) == DiscInfo.PATTERN_TYPE_NAME.Signature )
				{
					CommonSfxs.Play( CommonSfxs.ID.Ok1 );
					ChangeStep( QuickPlayPatternPopup.Step.IngameBuffSelect );
				}
				else
				{
					SceneSfxs.Play( SceneSfxs.ID.CPat2_Signature );
					SetPatternTypeName( DiscInfo.PATTERN_TYPE_NAME.Signature );
				}
				return true;
			}

			// The back button returns to the first step. This branch does not return true, so the
			// message goes on to the final return false.
			if( go == BtnBack.gameObject )
			{
				CommonSfxs.Play( CommonSfxs.ID.Esc );
				ChangeStep( Step.PatternSelect );
			}
			else if( go == BtnPlayGame[0] ||
					 go == BtnPlayGame[1] ||
					 go == BtnPlayGame[2] )
			{
				// Close(false) runs first: it stops the preview and resumes the scene without
				// closing the pack. After that the chosen type and the three effector states are
				// handed to the scene to start play.
				CommonSfxs.Play( CommonSfxs.ID.Ok2 );
				Close( false );

				QuickPlayScene		scene	= SceneManager.GetCurrentScene() as QuickPlayScene;
				if( scene != null )
				{
					scene.SelectPatternType( PatternType );
					scene.PlayGameStart( EffectFadeId, EffectTimelineId, EffectBlinkId );
				}
				return true;
			}
			else	if( go == BtnFadeEffect.gameObject )
			{
				CommonSfxs.Play( CommonSfxs.ID.Effector );
				// The increment goes through the wrapping setter, so the fade effector cycles
				// through all its sprites.
				++EffectFadeId;

				ChangeSprite( BtnFadeEffect.sprite, STR_EFF_FADE_SPRITES, (int)EffectFadeId );

				if( null != InGameEffectorHeader )
				{
					// String ID = 146 + 2 × fade value. The header is at that ID and the body at
					// the next one. For example, value 2 gives 150 and 151.
					StringTable.ID	fadeStrId	= 146 + (StringTable.ID)( (int)EffectFadeId * 2 );
					InGameEffectorHeader.text	= StringTable.Inst[ fadeStrId ];
					InGameEffectorBody.text		= StringTable.Inst[ fadeStrId + 1 ];
				}

				return true;
			}
			else	if( go == BtnTimeEffect.gameObject )
			{
				CommonSfxs.Play( CommonSfxs.ID.Effector );
				// Cycles the timeline effector, wrapping to RL.
				++EffectTimelineId;

				ChangeSprite( BtnTimeEffect.sprite, STR_EFF_TIMELINE_SPRITES, (int)EffectTimelineId );

				if( null != InGameEffectorHeader )
				{
					// String ID = 156 + 2 × timeline value. For example, value 3 gives 162 for the
					// header and 163 for the body.
					StringTable.ID	timelineStrId	= 156 + (StringTable.ID) ( (int)EffectTimelineId * 2 );
					InGameEffectorHeader.text		= StringTable.Inst[ timelineStrId ];
					InGameEffectorBody.text			= StringTable.Inst[ timelineStrId + 1 ];
				}

				return true;
			}
			else	if( go == BtnBlinkEffect.gameObject )
			{
				CommonSfxs.Play( CommonSfxs.ID.Effector );
				// Cycles the blink effector, wrapping to None.
				++EffectBlinkId;

				ChangeSprite( BtnBlinkEffect.sprite, STR_EFF_BLINK_SPRITES, (int)EffectBlinkId );

				if( null != InGameEffectorHeader )
				{
					// String ID = 164 + 2 × blink value, with the body at the next ID.
					StringTable.ID	blinkStrId	= 164 + (StringTable.ID) ( (int)EffectBlinkId * 2 );
					InGameEffectorHeader.text		= StringTable.Inst[ blinkStrId ];
					InGameEffectorBody.text			= StringTable.Inst[ blinkStrId + 1 ];
				}
				return true;
			}
			else	if( go == BtnFeverPlusOff)	// FeverPlus
			{
				CommonSfxs.Play( CommonSfxs.ID.Effector );
				InGameItemType = INGAMEITEMTYPE.TYPE_FEVER;
				BtnFeverPlusOn.SetActive(true);
				BtnGaugeRefillOn.SetActive(false);
				BtnShieldOn.SetActive(false);
				BtnMaxUpGradeObject.SetActive(false);
				BtnMaxUpGradeObject2.SetActive(false);
				BtnUpGradeObject.SetActive(true);
				BtnUpGradeObject2.SetActive(true);
				if(CGameSystem.GetInGameItem1() == 0)
				{
					InGameItemHeader.text = ItemInfo.ToStringByHeader(ItemBuffInfo.TYPE.FeverPlus, CGameSystem.GetInGameItem1());
				}else{
					InGameItemHeader.text = TDM.ItemTable.Items[CGameSystem.GetInGameItemItemID(0, CGameSystem.GetInGameItem1()-1)].Name;
				}
				InGameItemBody.text = ItemInfo.ToStringByBody(ItemBuffInfo.TYPE.FeverPlus, CGameSystem.GetInGameItem1());
				InGameItemTail.text = ItemInfo.ToStringByTail(ItemBuffInfo.TYPE.FeverPlus, CGameSystem.GetInGameItem1());
				SB.Length = 0;
				if(CGameSystem.GetInGameItem1() < 10)
				{
					InGameItemUpgradePoint.text = SB.AppendFormat( StringTable.Inst[StringTable.ID.ITEM_BUFF_UPGRADE_POINT], CGameSystem.GetInGameItemCost((int)InGameItemType, CGameSystem.GetInGameItem1())).ToString();
				}else{
					BtnUpGradeObject.SetActive(false);
					BtnUpGradeObject2.SetActive(false);
					BtnMaxUpGradeObject.SetActive(true);
					BtnMaxUpGradeObject2.SetActive(true);
					InGameItemUpgradePoint.text = string.Empty;
				}
				if( null != InGameItemUpgradePoint2 )
				{
					InGameItemUpgradePoint2.text = InGameItemUpgradePoint.text;
				}
				return true;
			}
			else	if( go == BtnGaugeRefillOff)	// GaugeRefill
			{
				CommonSfxs.Play( CommonSfxs.ID.Effector );
				InGameItemType = INGAMEITEMTYPE.TYPE_GAUGE;
				BtnFeverPlusOn.SetActive(false);
				BtnGaugeRefillOn.SetActive(true);
				BtnShieldOn.SetActive(false);
				BtnMaxUpGradeObject.SetActive(false);
				BtnMaxUpGradeObject2.SetActive(false);
				BtnUpGradeObject.SetActive(true);
				BtnUpGradeObject2.SetActive(true);
				if(CGameSystem.GetInGameItem2() == 0)
				{
					InGameItemHeader.text = ItemInfo.ToStringByHeader(ItemBuffInfo.TYPE.GaugeRefill, CGameSystem.GetInGameItem2());
				}else{
					InGameItemHeader.text = TDM.ItemTable.Items[CGameSystem.GetInGameItemItemID(1, CGameSystem.GetInGameItem2()-1)].Name;
				}
				InGameItemBody.text			  = ItemInfo.ToStringByBody(ItemBuffInfo.TYPE.GaugeRefill, CGameSystem.GetInGameItem2());
				InGameItemTail.text			  = ItemInfo.ToStringByTail(ItemBuffInfo.TYPE.GaugeRefill, CGameSystem.GetInGameItem2());
				SB.Length = 0;
				if(CGameSystem.GetInGameItem2() < 10)
				{
					InGameItemUpgradePoint.text = SB.AppendFormat( StringTable.Inst[StringTable.ID.ITEM_BUFF_UPGRADE_POINT], CGameSystem.GetInGameItemCost((int)InGameItemType, CGameSystem.GetInGameItem2())).ToString();
				}else{
					BtnUpGradeObject.SetActive(false);
					BtnUpGradeObject2.SetActive(false);
					BtnMaxUpGradeObject.SetActive(true);
					BtnMaxUpGradeObject2.SetActive(true);
					InGameItemUpgradePoint.text = string.Empty;
				}
				if( null != InGameItemUpgradePoint2 )
				{
					InGameItemUpgradePoint2.text = InGameItemUpgradePoint.text;
				}
				return true;
			}
			else if( go == BtnShieldOff) // BreakShield
			{
				CommonSfxs.Play( CommonSfxs.ID.Effector );
				InGameItemType = INGAMEITEMTYPE.TYPE_SHIELD;
				BtnFeverPlusOn.SetActive(false);
				BtnGaugeRefillOn.SetActive(false);
				BtnShieldOn.SetActive(true);
				BtnMaxUpGradeObject.SetActive(false);
				BtnMaxUpGradeObject2.SetActive(false);
				BtnUpGradeObject.SetActive(true);
				BtnUpGradeObject2.SetActive(true);
				if(CGameSystem.GetInGameItem3() == 0)
				{
					InGameItemHeader.text = ItemInfo.ToStringByHeader(ItemBuffInfo.TYPE.BreakShield, CGameSystem.GetInGameItem3());
				}else{
					InGameItemHeader.text = TDM.ItemTable.Items[CGameSystem.GetInGameItemItemID(2, CGameSystem.GetInGameItem3()-1)].Name;
				}
				InGameItemBody.text = ItemInfo.ToStringByBody(ItemBuffInfo.TYPE.BreakShield, CGameSystem.GetInGameItem3());
				InGameItemTail.text = ItemInfo.ToStringByTail(ItemBuffInfo.TYPE.BreakShield, CGameSystem.GetInGameItem3());
				SB.Length = 0;
				if(CGameSystem.GetInGameItem3() < 10)
				{
					InGameItemUpgradePoint.text = SB.AppendFormat( StringTable.Inst[StringTable.ID.ITEM_BUFF_UPGRADE_POINT], CGameSystem.GetInGameItemCost((int)InGameItemType, CGameSystem.GetInGameItem3())).ToString();
				}else{
					BtnUpGradeObject.SetActive(false);
					BtnUpGradeObject2.SetActive(false);
					BtnMaxUpGradeObject.SetActive(true);
					BtnMaxUpGradeObject2.SetActive(true);
					InGameItemUpgradePoint.text = string.Empty;
				}
				if( null != InGameItemUpgradePoint2 )
				{
					InGameItemUpgradePoint2.text = InGameItemUpgradePoint.text;
				}
				return true;
			}
			else	if( go == BtnUpGradeInGameItem || ( ( go == BtnUpGradeInGameItem2 ) && ( null != BtnUpGradeInGameItem2 ) ) )
			{
				CommonSfxs.Play( CommonSfxs.ID.Effector );
				if(TPM.GuestLogin == true)
				{
					CommonPopup.OpenOneBtnEx(
										0,
										null,
										null,
										StringTable.Inst[StringTable.ID.ITEMSHOP_POPUP_FAILED_004_GUESTLOGIN],
										true,
										true,
										true,
										true,
										false,
										StringTable.Inst[StringTable.ID.COMMON_MB_001_OK],
										CommonPopup.BUTTON_TYPE.Grey,
										delegate(CommonPopup.PopupData ret)
										{
										} );
					return true;
				}
				// A non-empty strt marks a points shortfall. current holds cost minus money,
				// upgrade the item level, and cost the price for that level. For example, cost 500
				// with 300 points gives current 200.
				string strt = string.Empty;
				int cost = 0;
				int current = 0;
				int upgrade = 0;
				switch(InGameItemType)
				{
				case INGAMEITEMTYPE.TYPE_FEVER:
						if(CGameSystem.GetInGameItemCost((int)InGameItemType, CGameSystem.GetInGameItem1()) > CGameSystem.GetGameMoney())
						{
							strt = StringTable.Inst[StringTable.ID.ITEMSHOP_POPUP_FAILED_001_POINT];
						}
						current = CGameSystem.GetInGameItemCost((int)InGameItemType, CGameSystem.GetInGameItem1()) - CGameSystem.GetGameMoney();
						upgrade = CGameSystem.GetInGameItem1();
						cost = CGameSystem.GetInGameItemCost((int)InGameItemType, CGameSystem.GetInGameItem1());
						break;
					case INGAMEITEMTYPE.TYPE_GAUGE:
						if(CGameSystem.GetInGameItemCost((int)InGameItemType, CGameSystem.GetInGameItem2()) > CGameSystem.GetGameMoney())
						{
							strt = StringTable.Inst[StringTable.ID.ITEMSHOP_POPUP_FAILED_001_POINT];
						}
						current = CGameSystem.GetInGameItemCost((int)InGameItemType, CGameSystem.GetInGameItem2()) - CGameSystem.GetGameMoney();
						upgrade = CGameSystem.GetInGameItem2();
						cost = CGameSystem.GetInGameItemCost((int)InGameItemType, CGameSystem.GetInGameItem2());
						break;
					case INGAMEITEMTYPE.TYPE_SHIELD:
						if(CGameSystem.GetInGameItemCost((int)InGameItemType, CGameSystem.GetInGameItem3()) > CGameSystem.GetGameMoney())
						{
							strt = StringTable.Inst[StringTable.ID.ITEMSHOP_POPUP_FAILED_001_POINT];
						}
						current = CGameSystem.GetInGameItemCost((int)InGameItemType, CGameSystem.GetInGameItem3()) - CGameSystem.GetGameMoney();
						upgrade = CGameSystem.GetInGameItem3();
						cost = CGameSystem.GetInGameItemCost((int)InGameItemType, CGameSystem.GetInGameItem3());
						break;
				}
				// The shortfall is checked before the max-level check. On OK, the popup stops all
				// BGM and opens the shop on its Point category, saving the scene history.
				if(strt.Length >0 )
				{
					SB.Length = 0;
					LoadingIndicator.Close();
					CommonPopup.OpenTwoBtn(null, SB.AppendFormat( strt, current + " MAX").ToString(), true, StringTable.Inst[StringTable.ID.COMMON_MB_001_OK], StringTable.Inst[StringTable.ID.COMMON_MB_002_CANCEL], delegate(CommonPopup.PopupData x)
					{
						if(x.ok)
						{
							BgmPlayer.StopAll();
							SceneHistory.OpenSceneAndSaveHistory(GameDefine.ENUM_SCENE_SHOP, false, new object[]{ItemTable.CATEGORY.Point, 0});
						}
					});
				}else if(upgrade > 9)
				{
					//MAXのレベルです
					SB.Length = 0;
					LoadingIndicator.Close();
					return true;
				}else{
					SB.Length = 0;
					// The confirmation shows the item header text currently on screen and the cost
					// with " MAX" appended.
					string t1 = SB.AppendFormat( StringTable.Inst[StringTable.ID.ITEMSHOP_POPUP_011_UPGRADE_ITEM], InGameItemHeader.text, cost + " MAX").ToString();
					CommonPopup.OpenTwoBtn(null, t1, true, StringTable.Inst[StringTable.ID.COMMON_MB_001_OK], StringTable.Inst[StringTable.ID.COMMON_MB_002_CANCEL], delegate(CommonPopup.PopupData x)
					{
						if(x.ok)
						{
							LoadingIndicator.Open(true, true);
							CGameSystem.Req_UpgradeInGameItem((int)InGameItemType);
							
							// The upgrade reply is polled the same way as line-score loading, on
							// whatever scene is current.
							SceneManager.GetCurrentScene().SetState( new Scene.State( () =>
							{
								int reqResult	= CGameSystem.UpdateGS();

								// On success the top bar points are refreshed right away. The item
								// labels are redrawn only after the completion popup's OK, for
								// whichever item type is selected at that moment.
								if( reqResult == 0 )
								{
									SceneManager.GetCurrentScene().SetState(null);
									MainFrame.Inst.TopBarFrame.SetPoints(TDM.My.Point, TDM.My.Cash);
									LoadingIndicator.Close();
									CommonPopup.OpenOneBtn(null, StringTable.Inst[StringTable.ID.ITEMSHOP_POPUP_012_UPGRADE_COMPLETE], false, StringTable.Inst[StringTable.ID.COMMON_MB_001_OK], delegate(CommonPopup.PopupData y)
									{
										//ここでクエストの完了演出が発生する
										// ok responce
										if(y.ok == true)
										{
											switch(InGameItemType)
											{
											case INGAMEITEMTYPE.TYPE_FEVER:
												if(CGameSystem.GetInGameItem1() == 0)
												{
													InGameItemHeader.text = ItemInfo.ToStringByHeader(ItemBuffInfo.TYPE.FeverPlus, CGameSystem.GetInGameItem1());
												}else{
													InGameItemHeader.text = TDM.ItemTable.Items[CGameSystem.GetInGameItemItemID(0, CGameSystem.GetInGameItem1()-1)].Name;
												}
												InGameItemBody.text = ItemInfo.ToStringByBody(ItemBuffInfo.TYPE.FeverPlus, CGameSystem.GetInGameItem1());
												InGameItemTail.text = ItemInfo.ToStringByTail(ItemBuffInfo.TYPE.FeverPlus, CGameSystem.GetInGameItem1());
												SB.Length = 0;
												if(CGameSystem.GetInGameItem1() < 10)
												{
													InGameItemUpgradePoint.text = SB.AppendFormat( StringTable.Inst[StringTable.ID.ITEM_BUFF_UPGRADE_POINT], CGameSystem.GetInGameItemCost(0, CGameSystem.GetInGameItem1())).ToString();
												}else{
													BtnUpGradeObject.SetActive(false);
													BtnUpGradeObject2.SetActive(false);
													BtnMaxUpGradeObject.SetActive(true);
													BtnMaxUpGradeObject2.SetActive(true);
													InGameItemUpgradePoint.text = string.Empty;
												}
												if( null != InGameItemUpgradePoint2 )
												{
													InGameItemUpgradePoint2.text = InGameItemUpgradePoint.text;
												}
												break;
											case INGAMEITEMTYPE.TYPE_GAUGE:
												if(CGameSystem.GetInGameItem2() == 0)
												{
													InGameItemHeader.text = ItemInfo.ToStringByHeader(ItemBuffInfo.TYPE.GaugeRefill, CGameSystem.GetInGameItem2());
												}else{
													InGameItemHeader.text = TDM.ItemTable.Items[CGameSystem.GetInGameItemItemID(1, CGameSystem.GetInGameItem2()-1)].Name;
												}
												InGameItemBody.text = ItemInfo.ToStringByBody(ItemBuffInfo.TYPE.GaugeRefill, CGameSystem.GetInGameItem2());
												InGameItemTail.text = ItemInfo.ToStringByTail(ItemBuffInfo.TYPE.GaugeRefill, CGameSystem.GetInGameItem2());
												SB.Length = 0;
												if(CGameSystem.GetInGameItem2() < 10)
												{
													InGameItemUpgradePoint.text = SB.AppendFormat( StringTable.Inst[StringTable.ID.ITEM_BUFF_UPGRADE_POINT], CGameSystem.GetInGameItemCost((int)InGameItemType, CGameSystem.GetInGameItem2())).ToString();
												}else{
													BtnUpGradeObject.SetActive(false);
													BtnUpGradeObject2.SetActive(false);
													BtnMaxUpGradeObject.SetActive(true);
													BtnMaxUpGradeObject2.SetActive(true);
													InGameItemUpgradePoint.text = string.Empty;
												}
												if( null != InGameItemUpgradePoint2 )
												{
													InGameItemUpgradePoint2.text = InGameItemUpgradePoint.text;
												}
												break;
											case INGAMEITEMTYPE.TYPE_SHIELD:
												if(CGameSystem.GetInGameItem3() == 0)
												{
													InGameItemHeader.text = ItemInfo.ToStringByHeader(ItemBuffInfo.TYPE.BreakShield, CGameSystem.GetInGameItem3());
												}else{
													InGameItemHeader.text = TDM.ItemTable.Items[CGameSystem.GetInGameItemItemID(2, CGameSystem.GetInGameItem3()-1)].Name;
												}
												InGameItemBody.text = ItemInfo.ToStringByBody(ItemBuffInfo.TYPE.BreakShield, CGameSystem.GetInGameItem3());
												InGameItemTail.text = ItemInfo.ToStringByTail(ItemBuffInfo.TYPE.BreakShield, CGameSystem.GetInGameItem3());
												SB.Length = 0;
												if(CGameSystem.GetInGameItem3() < 10)
												{
													InGameItemUpgradePoint.text = SB.AppendFormat( StringTable.Inst[StringTable.ID.ITEM_BUFF_UPGRADE_POINT], CGameSystem.GetInGameItemCost((int)InGameItemType, CGameSystem.GetInGameItem3())).ToString();
												}else{
													BtnUpGradeObject.SetActive(false);
													BtnUpGradeObject2.SetActive(false);
													BtnMaxUpGradeObject.SetActive(true);
													BtnMaxUpGradeObject2.SetActive(true);
													InGameItemUpgradePoint.text = string.Empty;
												}
												if( null != InGameItemUpgradePoint2 )
												{
													InGameItemUpgradePoint2.text = InGameItemUpgradePoint.text;
												}
												break;
											}

											// Reloads quest completions after the upgrade. Only
											// the first completed quest gets a popup.
											TDM.My.Quests.LoadCompletes();
											TDM.My.Quests.UpdateAll();
											if(MainFrame.Inst != null)
											{
												MainFrame.Inst.TopBarFrame.SetPoints(TDM.My.Point, TDM.My.Cash);
											}

											if(TDM.My.Quests.Completes.Count <= 0)
											{
												return;
											}

											QuestInfo q = TDM.My.Quests.Completes[0];
											SB.Length = 0;
											string cat = QuestInfo.GetCategoryText(q.Category);
											string title1 = SB.AppendFormat( StringTable.Inst[StringTable.ID.RESULT_POPUP_001_QUEST_TITLE], cat).ToString();
											SB.Length = 0;
											string qname = q.Name;
											int rewardsize = q.RewardSize;
											// Uses the first reward's description when the quest
											// has rewards, and otherwise the literal text "TEST".
											string reward = 0 < rewardsize ? q.GetRewardDescription(0) : "TEST";
											string detail1 = SB.AppendFormat( StringTable.Inst[StringTable.ID.RESULT_POPUP_002_QUEST_REWARD], qname, reward).ToString();
											CommonPopup.OpenOneBtnAnim(title1, detail1, true, StringTable.Inst[StringTable.ID.COMMON_MB_001_OK], delegate(CommonPopup.PopupData z)
											{
												return;
											});
										}
									});
								}
								else if( CGameSystem.IsError( reqResult ) )
								{
									SceneManager.GetCurrentScene().SetState(null);
									LoadingIndicator.Close();
									// Error 10001 shows the not-enough-points message and 10003
									// the not-enough-level message. Any other error shows the
									// network failure popup, whose callback does nothing on either
									// button.
									if(reqResult == 10001)
									{
										CommonPopup.OpenOneBtn(null, StringTable.Inst[StringTable.ID.COMMON_MB_011_NOT_ENOUGH_MAX_POINT], true, StringTable.Inst[StringTable.ID.COMMON_MB_001_OK], delegate(CommonPopup.PopupData y)
										{
										});
									}else if(reqResult == 10003)
									{
										CommonPopup.OpenOneBtn(null, StringTable.Inst[StringTable.ID.COMMON_MB_013_NOT_ENOUGH_LEVEL], true, StringTable.Inst[StringTable.ID.COMMON_MB_001_OK], delegate(CommonPopup.PopupData y)
										{
										});
									}else{
										CommonPopup.OpenTwoBtn(null, StringTable.Inst[StringTable.ID.NETWORK_FAILED_001], true, StringTable.Inst[StringTable.ID.COMMON_MB_008_RETRY], StringTable.Inst[StringTable.ID.COMMON_MB_007_CLOSE], delegate(CommonPopup.PopupData y)
										{
										});
									}
								}
							}));
						}
					});
				}
				return true;
			}
		// Messages that no branch handled fall through to return false.
		break;
		}

		return false;
	}

	/// <summary>
	/// The close button path. It closes the pack as well, unlike closing to start play.
	/// </summary>
	public void OnClickBtnClose()
	{	// user event
		CommonSfxs.Play( CommonSfxs.ID.Esc );
		Close( true );
	}
	
	/// <summary>
	/// Hides both step bases and the option panel, then shows only the base for the new step and
	/// sets its tutorial image. Step 2 resets the option panel to page 0 before activating it, so
	/// it always opens on its first page.
	/// </summary>
	public void ChangeStep( Step step )
	{
		CurrentStep   = step;

		SelectPatternStep1Base.SetActive( false );
		SelectPatternStep2Base.SetActive( false );
		
		if( SelectOptionSetPanel )
		{
			SelectOptionSetPanel.gameObject.SetActive( false );
		}

		switch( step )
		{
		case Step.PatternSelect:
			MainFrame.Inst.SubMemuFrame.SetEnableTutorial(TutorialPopup.IMAGE_ID.QuickPlayPatternSelect);
			SelectPatternStep1Base.SetActive( true );
			break;
		case Step.IngameBuffSelect:
			MainFrame.Inst.SubMemuFrame.SetEnableTutorial(TutorialPopup.IMAGE_ID.QuickPlayIngameBuffSelect);
			SelectPatternStep2Base.SetActive( true );

			if( SelectOptionSetPanel )
			{
				SelectOptionSetPanel.SetFirstIndex( 0, false );
				SelectOptionSetPanel.gameObject.SetActive( true );
			}
			break;
		}
	}

	/// <summary>
	/// Shows the play buttons or the wait indicator, never both. The getter reads the play base's
	/// own active flag.
	/// </summary>
	public bool IsPlayReady
	{
		set
		{
			BtnPlayGameBase.SetActive( value );
			WaitIndicator.SetActive( !value );
		}
		get
		{
			return BtnPlayGameBase.activeSelf;
		}
	}

	/// <summary>
	/// Does nothing when the line is unchanged. Otherwise it toggles the line buttons, reloads all
	/// three pattern buttons from the player's records for this line, and rebuilds the rank view.
	/// Unrecorded patterns show class F with the flag set to true. The selection highlight uses the
	/// PatternType held before this call.
	/// </summary>
	public void SetPatternLine( int patternLine )
	{
		if( patternLine == PatternLine )
		{
			return;
		}

		PatternLine = patternLine;

		BtnPattern3Lines.SetActive( 3 != patternLine );
		BtnPattern4Lines.SetActive( 4 != patternLine );

		BtnPattern3LineSelect.SetActive( 3 == patternLine );
		BtnPattern4LineSelect.SetActive( 4 == patternLine );

		RecordData	original	= TDM.My.RecordCollection.GetRecord( DiscId, DiscInfo.ToPatternType( DiscInfo.PATTERN_TYPE_NAME.Original  , PatternLine ) );
		RecordData	premium		= TDM.My.RecordCollection.GetRecord( DiscId, DiscInfo.ToPatternType( DiscInfo.PATTERN_TYPE_NAME.Premium   , PatternLine ) );
		RecordData	signature	= TDM.My.RecordCollection.GetRecord( DiscId, DiscInfo.ToPatternType( DiscInfo.PATTERN_TYPE_NAME.Signature , PatternLine ) );

		DiscInfo.PATTERN_TYPE_NAME	patternTypeName	= DiscInfo.ToPatternTypeName( PatternType );

		// original

		if( original.WasRecorded )
		{
			BtnPatternOriginal.UpdateInfo( original.Class, false, DiscInfo.PATTERN_TYPE_NAME.Original == patternTypeName );
		}
		else
		{
			BtnPatternOriginal.UpdateInfo( ClassTable.Value.F, true, DiscInfo.PATTERN_TYPE_NAME.Original == patternTypeName );
		}

		// premium

		if( premium.WasRecorded )
		{
			BtnPatternPremium.UpdateInfo( premium.Class, false, DiscInfo.PATTERN_TYPE_NAME.Premium == patternTypeName );
		}
		else
		{
			BtnPatternPremium.UpdateInfo( ClassTable.Value.F, true, DiscInfo.PATTERN_TYPE_NAME.Premium == patternTypeName );
		}

		// signature

		if( signature.WasRecorded )
		{
			BtnPatternSignature.UpdateInfo( signature.Class, false, DiscInfo.PATTERN_TYPE_NAME.Signature == patternTypeName );
		}
		else
		{
			BtnPatternSignature.UpdateInfo( ClassTable.Value.F, true, DiscInfo.PATTERN_TYPE_NAME.Signature == patternTypeName );
		}

		OnSetLineRank();
	}

	/// <summary>
	/// Builds the PatternType from the name and the current PatternLine, and returns early when it
	/// equals the held type. Otherwise it refreshes the stars, score, medals, play button and
	/// selection flags. When no record exists, the score shows 0 and no medals.
	/// </summary>
	public void SetPatternTypeName( DiscInfo.PATTERN_TYPE_NAME patternTypeName )
	{
		DiscInfo.PATTERN_TYPE	patternType	= DiscInfo.ToPatternType( patternTypeName, PatternLine );

		if( patternType == PatternType )
		{
			return;
		}
		
		PatternType = patternType;
		DiscInfo	info	= TDM.DiscStock[DiscId];

		OnSetDifficulty( info.GetDifficulty(PatternType) );
		
		RecordData	m	= TDM.My.RecordCollection.GetRecord( DiscId, PatternType );
		if( m.WasRecorded )
		{
			OnSetScore( m.Score );
			OnSetMedalView( m.IsPerfect, m.IsAllcombo );
		}
		else
		{
			OnSetScore( 0 );
			OnSetMedalView( false, false );
		}

		OnSetPlayButton( DiscInfo.ToPatternTypeName( PatternType ) );

		BtnPatternOriginal.IsSelected  = ( DiscInfo.PATTERN_TYPE_NAME.Original  == patternTypeName );
		BtnPatternPremium.IsSelected   = ( DiscInfo.PATTERN_TYPE_NAME.Premium   == patternTypeName );
		BtnPatternSignature.IsSelected = ( DiscInfo.PATTERN_TYPE_NAME.Signature == patternTypeName );
	}

	/// <summary>
	/// Finds the player's entry among the loaded line scores. BefMusicRank becomes its index plus
	/// one, or stays 0 with IsOutOfRank set. Entry 0 fills Rank1st, using the player's own SNS name
	/// and photo when it is theirs. The list gets the rest, so with 5 scores it shows 4 rows for
	/// ranks 2 to 5.
	/// </summary>
	private void OnSetLineRank()
	{
		IsOutOfRank = true;
		TDM.My.BefMusicRank = 0;
		for( int i=0, size=CGameSystem.GetLineScoreSize(); i<size; ++i )
		{
			if( CGameSystem.GetLineScore_IsMe(i) )
			{
				IsOutOfRank = false;
				TDM.My.BefMusicRank = (uint)(i + 1);
				break;
			}
		}
		
		Rank1st.gameObject.SetActive( true );
		FriendRankingList.gameObject.SetActive( false );
		if(CGameSystem.GetLineScoreSize() > 0)
		{
			string name = string.Empty;
			string urlP = string.Empty;
			if(CGameSystem.GetLineScore_IsMe(0))
			{
				name = CGameSystem.ToStr(CSNSSystem.GetNickName(0));
				urlP = CGameSystem.ToStr(CSNSSystem.GetUserImgUrl(0));
				TDM.My.BefMusicRank = 1;
			}else{
				name = CGameSystem.ToStr(CGameSystem.GetLineScore_NickName(0));
				urlP = CGameSystem.ToStr(CGameSystem.GetLineScore_PhotoURL(0));
			}
			Rank1st.UpdateSlot(1,
							 (uint)CGameSystem.GetLineScore_Score(0),
							 name,
							 null,
							 CGameSystem.GetLineScore_IsMe(0),
							 urlP);

			FriendRankingList.gameObject.SetActive( true );
			FriendRankingList.OnEventUpdateData = new UIDraggableCircularPanel.OnEventUpdateDataCallback( OnUpdateFriendRankingData );
			FriendRankingList.OnEventReleaseData = new UIDraggableCircularPanel.OnEventUpdateDataCallback( OnReleaseFriendRankingData );
			// One row per score after the first. Rank1st already shows entry 0.
			FriendRankingList.SetItemCount( CGameSystem.GetLineScoreSize() - 1, 0, true );
			IsNoScore = false;
		} else {
			// With no scores the list stays hidden and the ranking button is blocked through
			// IsNoScore.
			Rank1st.NoScore();
			IsNoScore = true;
		}
	}

	/// <summary>
	/// Turns on the first difficulty stars and hides the rest. For example, difficulty 3 with five
	/// icons lights 0 to 2 and hides 3 and 4. The difficulty must not exceed the icon count.
	/// </summary>
	private void OnSetDifficulty( int difficulty )
	{
		int	starLen	= difficulty;

		for( int i=0; i<starLen; ++i )
		{
			IconMiniEyecatchStarGrades[i].gameObject.SetActive( true );
		}

		for( int i=starLen, i_max=IconMiniEyecatchStarGrades.Length; i<i_max; ++i )
		{
			IconMiniEyecatchStarGrades[i].gameObject.SetActive( false );
		}
	}

	private void OnSetScore( uint totalScore )
	{
		Score.Value	= totalScore;
	}

	private void OnSetMedalView( bool isPerfect, bool isAllcombo )
	{
		IconPerfect.gameObject.SetActive( isPerfect );
		IconAllcombo.gameObject.SetActive( isAllcombo );
	}

	/// <summary>
	/// Hides every play group, then shows the one indexed by the pattern type name. The value 3
	/// leaves all groups hidden.
	/// </summary>
	private void OnSetPlayButton( DiscInfo.PATTERN_TYPE_NAME patternTypeName )
	{
		for( int i=0, i_max=BtnPlayGameGroups.Length; i<i_max; ++i )
		{
			BtnPlayGameGroups[i].SetActive(false);
		}

		int	z	= (int)patternTypeName;
		if( z != 3 )
		{
			BtnPlayGameGroups[z].SetActive(true);
		}
	}

	/// <summary>
	/// The index must lie within the array. The effector setters keep their values below each
	/// array's length.
	/// </summary>
	private void ChangeSprite( UISprite sprite, string[] spriteNames, int sprIdx )
	{
		sprite.spriteName				= spriteNames[ sprIdx ];
	}

	/// <summary>
	/// Fills a visible row. Row offset i maps to score entry i+1 and rank i+2, because entry 0 is
	/// shown in Rank1st. For example, offset 0 is entry 1, rank 2, with the name "2st_user".
	/// Inactive rows are released instead of being filled.
	/// </summary>
	private void OnUpdateFriendRankingData( UIDraggableCircularPanel.OnEventUpdateDataParam e )
	{
		if( !e.dpo.activeSelf )
		{
			OnReleaseFriendRankingData(e);
			return;
		}

		QuickPlayFriendListCell	slot		= e.dpo.GetComponent<QuickPlayFriendListCell>();
		int					i			= e.offsetIndex;
		uint				rank		= (uint)(i + 2);
		string				name		= string.Empty;
		string				urlP		= string.Empty;
		// The player's own row uses their SNS name and photo and updates BefMusicRank to this
		// rank.
		if(CGameSystem.GetLineScore_IsMe(i+1))
		{
			name = CGameSystem.ToStr(CSNSSystem.GetNickName(0));
			urlP = CGameSystem.ToStr(CSNSSystem.GetUserImgUrl(0));
			TDM.My.BefMusicRank = rank;
		}else{
			name = CGameSystem.ToStr(CGameSystem.GetLineScore_NickName(i + 1));
			urlP = CGameSystem.ToStr(CGameSystem.GetLineScore_PhotoURL(i + 1));
		}
		slot.UpdateSlot(rank, (uint)CGameSystem.GetLineScore_Score(i + 1), name, rank.ToString() + "st_user", CGameSystem.GetLineScore_IsMe(i + 1), urlP);
	}

	/// <summary>
	/// Clears a row when the circular panel releases it, and when OnUpdateFriendRankingData finds
	/// the row inactive.
	/// </summary>
	private void OnReleaseFriendRankingData( UIDraggableCircularPanel.OnEventUpdateDataParam e )
	{
		QuickPlayFriendListCell	slot		= e.dpo.GetComponent<QuickPlayFriendListCell>();
		slot.ReleaseSlot();
	}
}
