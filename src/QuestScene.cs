/*
 * Runs the quest screen with two pages: a menu of three quest slots and a detail view of one
 * quest. OnPreload waits for the d_q0 sprite atlas, and OnOpen creates LD and opens the shared
 * frames. OnStart shows the menu, and OnClose drops LD and releases the atlas. Slot taps in
 * OnMessage and the back key in OnBack move between pages through SetPage. SetPage refreshes quest
 * data and hands off to OnSetPageMenu or OnSetPageDetail.
 */
using UnityEngine;


public sealed class QuestScene : SceneUnity
{
	public enum PAGE
	{
		None = -1
		, Menu
		, Detail
		, MaxNum
	}
	
	/// <summary>
	/// Per-open state, created in OnOpen and set to null in OnClose, so SetPage and the handlers
	/// only work while the scene is open.
	/// </summary>
	public sealed class LoadedData
	{
		public QuestSceneConfig Config;
		
		public float            DetailTextEmptySpaceY;
		
		public PAGE             CurrentPage    = PAGE.None;
		public QuestInfo.CATEGORY CurrentCategory = QuestInfo.CATEGORY.None;
	}
	public  LoadedData    LD = null;
	/// <summary>
	/// Single flag, set once the quest atlas is ready.
	/// </summary>
	private bool[]		  PreloadCheckArr = new bool[1];
	
	public QuestScene() : base( GameDefine.ENUM_SCENE_QUEST ) {}

	/// <summary>
	/// Holds completion flags for up to 16 missions, copied in SetPage before the detail page is
	/// built.
	/// </summary>
	private static bool[] B_MISSION_COMPLETEDS = new bool[16];
	

	protected override bool OnPreload( bool isChange, int frameCount, object[] param )
	{
		// Nothing to load when the scene is not changing.
		if( false == isChange )	{ return true; }
		
		if( 0 == frameCount )
		{
			LoadingIndicator.Open( true, true );
			SceneUnity.InitPreloaded( this.PreloadCheckArr );
			
			// A false return sets the flag at once, so preloading can finish without waiting for
			// the callback.
			if( !UIDlcSprite.EnableAtlas( "d_q0", UIDlcSprite.ENABLE_OPTION.Enable, (UIAtlas a) =>
			{
				this.PreloadCheckArr[0] = true;
			}))
			{
				this.PreloadCheckArr[0] = true;
			}
		}
		
		// Polled each frame until it returns true, which holds the scene change until the atlas
		// flag is set.
		return SceneUnity.CheckPreloaded( this.PreloadCheckArr );
	}
	
	protected override bool OnOpen( object[] param )
	{
		if( false == base.OnOpen( param ) )	{ return false; }

		this.LD = new LoadedData();

		var config = this.LD.Config = this.GetSceneConfigComponent<QuestSceneConfig>();

		// The menu BGM is left running when it already plays, so it does not restart.
		if( false == BgmPlayer.IsPlaying( "bgm/bgm_mainmenu.ogg" ) )
		{
			BgmPlayer.Play( "bgm/bgm_mainmenu.ogg", true, 1.0f );
		}
		
		MainFrame.BeginSceneChange();
		MainFrame.Inst.TopBarFrame.Open();
		MainFrame.Inst.TopBarFrame.ChangeView( this.SceneId );
		MainFrame.Inst.SubMemuFrame.Open();
		MainFrame.Inst.QuickMenuFrame.Open();
		MainFrame.Inst.QuickMenuFrame.ChangeView( this.SceneId );
		MainFrame.Inst.BackgroundFrame.Open();
		MainFrame.EndSceneChange();

		NGUIScreen.Inst.RepositionAndResize( config.MainPanel.transform, NGUIScreen.Inst.RootPosition, true, GameDefine.ScreenOption );
		NGUIScreen.Inst.ResetDragPanel( config.DetailTextPanel, GameDefine.ScreenOption );

		// Vertical gap between the drag control and the detail text as laid out in the scene,
		// measured before any page layout; OnSetPageDetail uses it as the margin above and below
		// the text.
		this.LD.DetailTextEmptySpaceY = config.DetailTextPanelDragControl.transform.localPosition.y - config.DetailText.transform.localPosition.y;

		return true;
	}
	
	protected override void OnStart( object[] param )
	{
		base.OnStart( param );
		
		var	config = this.LD.Config;
		
		// Closes the indicator opened on the first preload frame.
		if( LoadingIndicator.IsOpened )
		{
			LoadingIndicator.Close();
		}
		
		SetPage( PAGE.Menu, QuestInfo.CATEGORY.None );
	}
	
	protected override void OnStop()
	{
		base.OnStop();
		
		var	config = this.LD.Config;
	}

	protected override void OnClose()
	{
		this.LD = null;
		
		UIDlcSprite.EnableAtlas( "d_q0", UIDlcSprite.ENABLE_OPTION.DisableIfUnused, null );

		base.OnClose();
	}

	public override bool OnBack()
	{
		// On the detail page, Back returns to the menu and is consumed; only on the menu does the
		// base handling run.
		if( this.LD.CurrentPage != PAGE.Menu )
		{
			CommonSfxs.Play( CommonSfxs.ID.Esc );
			this.SetPage( PAGE.Menu, QuestInfo.CATEGORY.None );
			return true;
		}
		return base.OnBack();
	}

	public override bool OnMessage( int what, object data )
	{
		if( base.OnMessage( what, data ) )	{ return true; }

		var	config = LD.Config;

		switch( what )
		{
		// ユーザータップ
		case SceneButton.MSG_SCENEBTN_CLICK:
		// Click, press and release are all handled the same way.
		case SceneButton.MSG_SCENEBTN_PRESS:
		case SceneButton.MSG_SCENEBTN_RELEASE:
			{
				var	gobj = (GameObject)data;
				// Slot i maps to category i, matching the Week, Game, Level order of
				// OnSetPageMenu; a tap on a disabled slot is still consumed but does nothing.
				for( int i = 0; i != 3; ++i )
				{
					if( gobj == config.MenuSlots[i].gameObject )
					{
						if( config.MenuSlots[i].IsEnabled )
						{
							CommonSfxs.Play( CommonSfxs.ID.Ok1 );
							this.SetPage( PAGE.Detail, (QuestInfo.CATEGORY)i );
						}
						return true;
					}
				}
			}
			break;
		}

		return false;
	}

	public void SetPage( PAGE page, QuestInfo.CATEGORY category )
	{
		var	config = this.LD.Config;
		
		// Stored so ResetCurrentPage can rebuild the same page.
		this.LD.CurrentPage    = page;
		this.LD.CurrentCategory = category;
		
		// Opening either page clears the quests' new state and resets the sub menu badges.
		if( TDM.My.Quests.IsNew )
		{
			TDM.My.Quests.ClearNew();
			MainFrame.Inst.SubMemuFrame.ResetBadges();
		}
		TDM.My.Quests.UpdateAll();


		// Both pages are hidden first, and the switch turns on just the requested one.
		config.MenuBase.SetActive( false );
		config.DetailBase.SetActive( false );
		config.DetailTextPanel.gameObject.SetActive( false );

		switch( page )
		{
		case PAGE.Menu:
			MainFrame.Inst.SubMemuFrame.SetEnableTutorial( TutorialPopup.IMAGE_ID.Quest );
			this.OnSetPageMenu();
			break;
		case PAGE.Detail:
			TDM.My.Quests.UpdateAll();
			MainFrame.Inst.SubMemuFrame.SetEnableTutorial( TutorialPopup.IMAGE_ID.None );
			var	slot = config.MenuSlots[(int)category];
			// The quest array is indexed by the category value, so the Detail page needs a real
			// category rather than None.
			var	qi   = TDM.My.Quests.Array[(int)category];
			
			var	missionSize = qi.MissionSize;
			// Copied into the shared 16-entry buffer, so missionSize must not exceed 16.
			for( int i = 0, iMax = missionSize; i != iMax; ++i )
			{
				B_MISSION_COMPLETEDS[i] = qi.IsMissionCompleted[i];
			}
			
			var	rewSize = qi.RewardSize;
			var	rewType = QuestInfo.REWARD_TYPE.None;
			var	rewVal  = -1;
			// Without rewards, None and -1 are passed so the detail badges are cleared.
			if( 0 < rewSize )
			{
				rewType = qi.GetRewardType(0);
				rewVal  = qi.GetRewardValue(0);
			}
			
			this.OnSetPageDetail( category, qi.Type, (category == QuestInfo.CATEGORY.Level ) ? qi.Level : 0
								, qi.Name, qi.Description
								, missionSize, B_MISSION_COMPLETEDS
								, rewType, rewVal );
			break;
		}
	}

	public void ResetCurrentPage()
	{
		this.SetPage( this.LD.CurrentPage, this.LD.CurrentCategory );
	}

	// メニュー画面
	void OnSetPageMenu()
	{
		var	config = this.LD.Config;

		config.MenuBase.SetActive( true );
		
		config.MenuSlots[0].SetInfo( QuestInfo.CATEGORY.Week,  TDM.My.Quests.WeekQuest );
		// Week and Game slots get SetInfo even without a quest, which shows them as empty; the
		// Level slot is hidden when there is no level quest.
		config.MenuSlots[1].SetInfo( QuestInfo.CATEGORY.Game,  TDM.My.Quests.GameQuest );
		
		if( QuestInfo.IsExists( TDM.My.Quests.LevelQuest ) )
		{
			config.MenuSlots[2].gameObject.SetActive( true );
			config.MenuSlots[2].SetInfo( QuestInfo.CATEGORY.Level, TDM.My.Quests.LevelQuest );
		}
		else
		{
			config.MenuSlots[2].gameObject.SetActive( false );
		}
	}

	void OnSetPageDetail( QuestInfo.CATEGORY category, QuestInfo.TYPE type, int level
						, string title, string detail
						, int missionSize, bool[] missionCompleted
						, QuestInfo.REWARD_TYPE rewt, int rewv )
	{
		var	config = this.LD.Config;

		config.DetailBase.SetActive( true );
		config.DetailTextPanel.gameObject.SetActive( true );

		if( category == QuestInfo.CATEGORY.Level )
		{
			// Same naming rule as the menu slot: the Level icon name has the level appended.
			config.DetailQuestCategoryIcon.SetDlcSpriteName( QuestMenuSlot.STR_ICON_CATEGORY[(int)category] + level );
		}
		else
		{
			config.DetailQuestCategoryIcon.SetDlcSpriteName( QuestMenuSlot.STR_ICON_CATEGORY[(int)category] );
		}
		config.DetailQuestTypeIcon.SetDlcSpriteName( QuestMenuSlot.STR_ICON_TYPE[(int)type] );

		config.DetailTitleText.text = title;
		config.DetailText.text      = detail;
		
		// Stamp slots beyond missionSize are closed, and the number of DetailStampSlots caps how
		// many missions show.
		for( int i = 0, iMax = config.DetailStampSlots.Length; i != iMax; ++i )
		{
			var  slot = config.DetailStampSlots[i];
			if( i < missionSize )
			{
				slot.Open( missionCompleted[i] );
			}
			else
			{
				slot.Close();
			}
		}
		
		this.SetDetailReward( rewt, rewv );
		
		config.DetailTagImg.gameObject.SetActive( false );
		config.DetailCategoryText.text = QuestInfo.GetCategoryText( category );
		
		// The text's relative size is taken through its local-to-world matrix and converted back
		// to local units to size the drag area.
		var	net = config.DetailText.cachedTransform.localToWorldMatrix * config.DetailText.relativeSize;
		
		Vector3  scrollPos = NGUIPosition.ConvertNGUIWorldPosToLocalPos( net );
				 // x keeps the current width, and y adds the gap twice as margin above and below;
				 // e.g. a text height of 300 with a gap of 20 gives 340.
				 scrollPos.x     = config.DetailTextPanelDragControl.transform.localScale.x;
				 scrollPos.y    += this.LD.DetailTextEmptySpaceY * 2.0f;
				 scrollPos.z     = 1.0f;
		config.DetailTextPanelDragControl.transform.localScale = scrollPos;

		// The drag area starts one gap above the text; the panel is then reset and moved to its
		// fixed depth of -20.
		config.DetailTextPanelDragControl.transform.localPosition = new Vector3( 65.0f, config.DetailText.cachedTransform.localPosition.y + this.LD.DetailTextEmptySpaceY, 0.0f );
		config.DetailTextPanel.ResetPosition();
		config.DetailTextPanel.transform.localPosition    = new Vector3( 0.0f, 0.0f, -20.0f );
	}

	public void SetDetailReward( QuestInfo.REWARD_TYPE rewt, int rewv )
	{
		var	config = this.LD.Config;
		
		config.DetailMaxPointImg.SetActive( false );
		config.DetailQPointImg.SetActive( false );
		config.DetailDateImg.SetActive( false );

		switch( rewt )
		{
		case QuestInfo.REWARD_TYPE.MaxPoint:
			config.DetailMaxPointImg.SetActive( true );
			// Same clamps as QuestMenuSlot.SetReward, so the menu and the detail page show the
			// same value.
			config.DetailMaxPointNum.Value = (uint)Mathf.Clamp( rewv, 0, 9999 );
			break;
		case QuestInfo.REWARD_TYPE.QPoint:
			config.DetailQPointImg.SetActive( true );
			config.DetailQPointNum.Value = (uint)Mathf.Clamp( rewv, 0, 999 );
			break;
		case QuestInfo.REWARD_TYPE.Exp:
			break;
		case QuestInfo.REWARD_TYPE.Item:
			break;
		}
	}
}
