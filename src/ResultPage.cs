/*
 * Drives the result page shown after a play. Open fills the widgets from the play, result and disc
 * data, then starts a small state machine. That machine first animates the life-gauge graph and
 * the score and class roll-up, then shows an optional level-up popup, one popup per completed
 * quest and one per achievement, and finally unlocks the buttons. Each step ends by calling
 * SetNextResultState, either from a scene state callback or from a popup's OK handler, so that
 * method fixes the order. Button messages arrive through OnMessage and go to the scene, the
 * ranking pages or a screenshot-and-post poll.
 */
using UnityEngine;
using System;
using System.Text;
using System.Collections.Generic;
using System.IO;

using TALRARA;

public class ResultPage : MonoBehaviour, ISceneMessage, ResultScene.IPageInterface
{
	/// <summary>
	/// Stages of the result sequence as advanced by SetNextResultState; None is the state before
	/// Open and after Close, and it is what makes the next call enter DefaultFlow.
	/// </summary>
	public enum RESULT_STATE
	{
		None = -1,
		DefaultFlow,
		LevelupPopup,
		QuestPopup,
		AchievementPopup,
		Completed,

		NewQuestPopup,

		MaxNum,
	}

	[System.Serializable]
	public class RecordClassEffect
	{
		/// <summary>
		/// Objects for one record class: Base is moved between two parents around the class
		/// animation, while Sprite and the optional Effects are shown or hidden together.
		/// </summary>
		public GameObject Base = null;
		public GameObject Sprite = null;
		public GameObject[] Effects = null;
		public Transform SpacialAnimBase = null;
		public Transform DefaultAnimRoot = null;

		public bool IsNoAnimation = false;
		/// <summary>
		/// True only when at least one effect object is assigned; RecordAnimation loops
		/// RecordClassEffAnim only in that case.
		/// </summary>
		public bool IsEffAnimation { get { return null != Effects && 0 < Effects.Length; } }

		public void SetVisible(bool on)
		{
			// Sprite must be assigned; Effects may be null, in which case only the sprite is
			// toggled.
			Sprite.SetActive(on);
			if (null != Effects)
			{
				for (int i = 0, imax = Effects.Length; i < imax; ++i)
					Effects[i].SetActive(on);
			}
		}

		/// <summary>
		/// Reparents Base under SpacialAnimBase at its local origin so it follows the class
		/// animation; does nothing when that parent is not set.
		/// </summary>
		public void Start()
		{
			if (null != SpacialAnimBase)
			{
				Base.transform.parent = SpacialAnimBase;
				Base.transform.localPosition = Vector3.zero;
			}
		}
		/// <summary>
		/// Moves Base back under DefaultAnimRoot at its origin once the class animation has
		/// finished, then turns it off and on again; does nothing when DefaultAnimRoot is not set.
		/// </summary>
		public void End()
		{
			if (null != DefaultAnimRoot)
			{
				Base.transform.parent = DefaultAnimRoot;
				Base.transform.localPosition = Vector3.zero;
				Base.SetActive(false);
				Base.SetActive(true);
			}
		}
	}

	//==========================================================================
	public const string STR_BONUSICON_PERFECT = "icon_r_perfect";
	public const string STR_BONUSICON_MAXCOMBO = "icon_r_allcombo";

	public const string STR_NAVIGATION_ON = "result_navigation_dot_w";
	public const string STR_NAVIGATION_OFF = "result_navigation_dot_b";

	// Widgets --------
	public GameObject				TitleTextCleared		= null;
	public GameObject				TitleTextAllCombo		= null;
	public GameObject				TitleTextPerfect		= null;
	public UILabel					TextSongTitle			= null;
	public UILabel					TextArtist				= null;
	public UISprite					IconLines				= null;
	public UISprite					IconSignature			= null;
	public Transform				TransEyecatchSlotBase	= null;
	public UIDraggableCircularPanel	SlidePage				= null;
	public UISprite[]				SlidePageNavigation		= null;
	public GameObject				BtnRanking				= null;
	public GameObject				BtnRankingSwitch		= null;
	public GameObject				BtnQuickPlay			= null;
	public GameObject				BtnReplay				= null;
	public GameObject				BtnSnsTwitter			= null;
	public GameObject				BtnSnsFacebook			= null;
	public GameObject				BtnKakaostory			= null;
	public UISprite					IconEffect1				= null;
	public UISprite					IconEffect2				= null;
	public UISprite					IconEffect3				= null;
	public UINumber					RewardExp				= null;
	public GameObject				RewardExpComma			= null;
	public UINumber					RewardMaxPoint			= null;
	public GameObject				RewardMaxPointComma		= null;
	public UILabel					RecordBonusExplosion	= null;
	public UISprite					RecordBonusExplosionIcon	= null;
	public UILabel					RecordBonusFullCombo	= null;
	public UISprite					RecordBonusFullComboIcon	= null;
	public UINumber					RecordTotalScore		= null;
	public GameObject				RecordViewNewRecord		= null;
	public GameObject				RecordViewTotalScore   	= null;
	public uint						RecordTotalScoreValue	= 0;

	/// <summary>
	/// One entry per class, matched in SetRecords against the integer value of
	/// ResultData.ClassCurrent; the match becomes RecordClassSelect, which keeps its previous value
	/// if no index matches.
	/// </summary>
	public RecordClassEffect[]		RecordClasses	= null;

	public UIPanel					RecordClassAnimPage = null;
	public Animation				RecordClassAnim = null;
	public Animation				RecordClassEffAnim = null;
	public RecordClassEffect		RecordClassSelect { get; private set; }

	public UINumber					RecordMaxCombo		= null;
	public UINumber					RecordBreak			= null;
	public UINumber					RecordAccuracy		= null;

	public ResultSceneGraph			Graph				= null;

	public UIButton BtnRankingBtnComponent { get; private set; }
	public UIButton BtnRankingSwitchBtnComponent { get; private set; }
	public UIButton BtnQuickPlayBtnComponent { get; private set; }
	public UIButton BtnRetryBtnComponent { get; private set; }
	public UIButton BtnSnsTwitterBtnComponent { get; private set; }
	public UIButton BtnSnsFacebookBtnComponent { get; private set; }
	public UIButton BtnSnsKakaoStoryBtnComponent { get; private set; }

	/// <summary>
	/// Set from outside this class; SetNextResultState compares AchievementIdx against this count,
	/// and each achievement popup reads AchievementList at that index, so the list needs at least
	/// this many entries.
	/// </summary>
	public int AchievementCount { get; set; }
	public List<int> AchievementList { get; set; }

	// Privates --------
	protected LevelupPopup	LvupPopup	= null;
	/// <summary>
	/// QuestCount is read once in Open from the completed-quest list; QuestIdx and AchievementIdx
	/// count the popups already built and are advanced as each popup is prepared, not when it is
	/// closed.
	/// </summary>
	protected int QuestCount		= 0;
	protected int QuestIdx			= 0;
	protected int AchievementIdx	= 0;

	protected ResultScene	SceneInst	= null;

	protected PlayData		PlayData	= null;

	protected bool IsFirstUpdate		= true;

	/// <summary>
	/// Chosen in SetSfx, but played only when DefaultFlow's delayed events fire.
	/// </summary>
	protected ResultScene.SFX SfxNarration	= ResultScene.SFX.None;

	public readonly string[] STR_PATTERN_LINE_TABLET= new string[] { "3line", "4line", };
	public readonly string[] STR_PATTERN_LINE_PHONE	= new string[] { "2line", "3line", };
	/// <summary>
	/// Picks the line-icon table by platform; SetDiscInfo indexes it with PatternType / 3, so each
	/// table holds the two entries that division can reach for PatternType values 0 to 5.
	/// </summary>
	public	  string[] STR_PATTERN_LINE {
		get { return (GameDefine.MajorPlatform == GameDefine.MAJOR_PLATFORM.Phone) ? STR_PATTERN_LINE_PHONE : STR_PATTERN_LINE_TABLET; }
	}
	public readonly string[] STR_PATTERN_SIG	= new string[] { "icon_original", "icon_premium", "icon_signature" };

	/// <summary>
	/// Sprite tables indexed in SetEffects by the integer value of the matching effect setting; an
	/// entry is read only when its icon is shown.
	/// </summary>
	public readonly string[] STR_EFF_FADE		= new string[] { string.Empty, "icon_eff_fadein", "icon_eff_fadein2", "icon_eff_fadeout", "icon_eff_fadeout2", };
	public readonly string[] STR_EFF_TIMELINE	= new string[] { string.Empty, "icon_eff_direction1", "icon_eff_direction3", "icon_eff_direction2", };
	public readonly string[] STR_EFF_BLINK		= new string[] { string.Empty, "icon_eff_blink", "icon_eff_blink2", "icon_eff_blind", };

	public RESULT_STATE CurrentResultState { get; protected set; }

	/// <summary>
	/// -1 means the graph animation is not running; StartGraphAnim stores Time.time and UpdateGraph
	/// measures elapsed time from it.
	/// </summary>
	private float GraphShowTime = -1.0f;
	/// <summary>
	/// Length in seconds of the score roll-up in RecordAnimation.
	/// </summary>
	private float NumAnimTime = 1.0f;

	/// <summary>
	/// Completion flags for RecordAnimation's per-update state; both must be true before the
	/// sequence advances.
	/// </summary>
	private bool IsRankAnimCompleted = false;
	private bool IsNumAnimCompleted = false;
	private float AnimStartTime = 0;
	private bool IsRankAnimSoundPlay = false;
	/// <summary>
	/// Score units per second for the roll-up, so the shown score is this value times the elapsed
	/// time until NumAnimTime is reached.
	/// </summary>
	private float NumAnimTimeCalcDiv = 0;

	/// <summary>
	/// Last highlighted navigation index; starting at -1 means the first page event always repaints
	/// the dots.
	/// </summary>
	private int PageIndexOld = -1;

	public static readonly string STR_KAKAOSTORY_SCREENSHOT_WRITE = "/KSScreenshot.png";
	/// <summary>
	/// CaptureScreenshot is given only a file name, and the poll in OnMessage looks for that same
	/// name under persistentDataPath.
	/// </summary>
	public static readonly string STR_KAKAOSTORY_SCREENSHOT_READ = Application.persistentDataPath + "/KSScreenshot.png";

	/// <summary>
	/// One builder shared by every instance and method; each use resets Length to 0 first and
	/// copies the text out with ToString before the next reset.
	/// </summary>
	private static StringBuilder SB = new StringBuilder(1024);

	// Unityコールバック ==========================================================================
	private void Awake()
	{
		// Caches button components. The ranking, ranking switch, quick play and replay objects
		// must be assigned, while the three share buttons are optional and their components stay
		// null when absent.
		CurrentResultState = RESULT_STATE.None;

		BtnRankingBtnComponent = BtnRanking.GetComponent<UIButton>();
		BtnRankingSwitchBtnComponent = BtnRankingSwitch.GetComponent<UIButton>();
		BtnQuickPlayBtnComponent = BtnQuickPlay.GetComponent<UIButton>();
		BtnRetryBtnComponent = BtnReplay.GetComponent<UIButton>();
		if (null != BtnSnsTwitter)
		{
			BtnSnsTwitterBtnComponent = BtnSnsTwitter.GetComponent<UIButton>();
		}
		if (null != BtnSnsFacebook)
		{
			BtnSnsFacebookBtnComponent = BtnSnsFacebook.GetComponent<UIButton>();
		}
		if (null != BtnKakaostory)
		{
			BtnSnsKakaoStoryBtnComponent = BtnKakaostory.GetComponent<UIButton>();
		}
	}

	public bool IsOpened { get { return gameObject.activeSelf; } }

	/// <summary>
	/// Prepares the frame, page and widgets, fills every view from the data, snapshots the quest
	/// count and only then calls SetNextResultState. SetRecords must run before that call, because
	/// RecordAnimation uses RecordClassSelect and RecordTotalScoreValue.
	/// </summary>
	public void Open(ResultScene scene, Transform eyecatchSlot, PlayInfo pi, PlayData pd, ResultData rd, bool isLevelUp, bool isRankUp)
	{
		// NOTE: シーンのびゅう表示設定の兼ね合いもあり、いちど切り出して処理している
		MainFrame.BeginSceneChange();

		{
			if (!MainFrame.Inst.GetVisible())
			{
				MainFrame.Inst.SetVisible(true);
			}

			MainFrame.Inst.BackgroundFrame.Open();
		}

		MainFrame.EndSceneChange();

		SceneInst = scene;

		PlayData = pd;

		gameObject.SetActive(true);
		SlidePage.gameObject.SetActive(true);
		SlidePage.OnEventUpdateNextIndex = OnUpdatePageNavi;
		NGUIScreen.Inst.ResetCircularDragPanel(SlidePage, GameDefine.ScreenOption);
		NGUIScreen.Inst.RepositionAndResize(RecordClassAnimPage.transform, NGUIScreen.Inst.RootPosition, true, GameDefine.ScreenOption);
		// Exactly one of the two ranking buttons is shown, chosen by isRankUp.
		BtnRankingSwitch.gameObject.SetActive(isRankUp);
		BtnRanking.gameObject.SetActive(!isRankUp);
		
		// 仮実装：　常時表示
		BtnKakaostory.SetActive(true);

		// まだクリアアニメ中なのでボタンを無効にしておく
		SetEnableBtns(false);
		RecordClassAnimPage.gameObject.SetActive(true);

		SetDiscInfo(pi);
		SetClearInfo(rd);
		SetRecords(rd);
		SetRewards(rd);
		SetEffects(pi);

		IsFirstUpdate = true;
		// The graph lines and fever segments are built now; DefaultFlow later only reveals them
		// over time.
		SetGraphData(PlayData);

		// Loading the popup here is what later routes the flow through the LevelupPopup state.
		if (isLevelUp)
		{
			LvupPopup = LevelupPopup.Load();
		}

		QuestCount			= TDM.My.Quests.Completes.Count;
		QuestIdx			= 0;
		AchievementIdx		= 0;

		SetClearQuest();
		SetClearAchievement();
		// SetSfx plays the high-score sound at once, while the narration waits for DefaultFlow.
		SetSfx(rd);

		eyecatchSlot.parent = TransEyecatchSlotBase;

		// CurrentResultState is None here after Awake or Close, so this call enters DefaultFlow.
		SetNextResultState();
	}

	public void Close()
	{
		SceneInst = null;

		PlayData = null;

		LvupPopup = null;

		// Resetting to None lets the next Open restart the sequence from DefaultFlow.
		CurrentResultState = RESULT_STATE.None;

		gameObject.SetActive(false);
		SlidePage.gameObject.SetActive(false);
		RecordClassAnimPage.gameObject.SetActive(false);
	}

	/// <summary>
	/// Always returns true, so back is consumed here. A level-up popup that is showing is closed
	/// with a sound, one that is opened but not active swallows the input, and otherwise the scene
	/// is left.
	/// </summary>
	public bool OnBack()
	{
		if (null != LvupPopup)
		{
			if (LvupPopup.IsActive)
			{
				CommonSfxs.Play(CommonSfxs.ID.Ok1);
				LvupPopup.Close();
				return true;
			}
			else if (LvupPopup.IsOpened)
			{
				return true;
			}
		}

		CommonSfxs.Play(CommonSfxs.ID.Esc);
		SceneInst.OnLeave();
		return true;
	}

	/// <summary>
	/// Returns false while the page is hidden so other handlers can take the message; the level-up
	/// popup gets the first chance to consume it.
	/// </summary>
	public bool OnMessage(int what, object data)
	{
		if (!IsOpened)
		{
			return false;
		}

		if (null != LvupPopup)
		{
			if (LvupPopup.OnMessage(what, data))
			{
				return true;
			}
		}

		// Press, release and click share one branch, and each recognised button returns true.
		switch (what) {
		case SceneButton.MSG_SCENEBTN_PRESS:
		case SceneButton.MSG_SCENEBTN_RELEASE:
		case SceneButton.MSG_SCENEBTN_CLICK:
		{
			GameObject obj = (GameObject)data;
			if (null == obj) { return false; }
			if(obj == BtnQuickPlay)
			{
				CommonSfxs.Play(CommonSfxs.ID.Ok2);
				SceneInst.OnLeave();
				return true;
			}
			else if(obj == BtnReplay)
			{
				CommonSfxs.Play(CommonSfxs.ID.Ok2);
				// Replay and both ranking buttons reach the scene through SceneManager rather than
				// SceneInst.
				ResultScene scene = (ResultScene)SceneManager.GetCurrentScene();
				scene.Restart();
				return true;
			}
			else if(obj == BtnRanking)
			{
				CommonSfxs.Play(CommonSfxs.ID.Ok1);
				ResultScene scene = (ResultScene)SceneManager.GetCurrentScene();
				scene.SetPage(ResultScene.PAGE.Ranking);
				return true;
			}
			else if(obj == BtnRankingSwitch )
			{
				CommonSfxs.Play(CommonSfxs.ID.Ok1);
				ResultScene scene = (ResultScene)SceneManager.GetCurrentScene();
				scene.SetPage(ResultScene.PAGE.RankingSwitch);
				return true;
			}
			else if(obj == BtnSnsTwitter)
			{
				CommonSfxs.Play(CommonSfxs.ID.Ok1);
				Debug.Log( "tw" );
				return true;
			}
			else if(obj == BtnSnsFacebook)
			{
				CommonSfxs.Play(CommonSfxs.ID.Ok1);
				Debug.Log( "fb" );
				return true;
			}
			else if (obj == BtnKakaostory)
			{
				CommonSfxs.Play(CommonSfxs.ID.Ok1);
				Debug.Log( "ks" );

				// KakaoStoryに投稿するスクリーンショットを取得
				System.IO.File.Delete(STR_KAKAOSTORY_SCREENSHOT_READ);
				// Deleting the old file first means the poll below can only succeed on a newly
				// written screenshot.
				Application.CaptureScreenshot(STR_KAKAOSTORY_SCREENSHOT_WRITE);

				// Input stays locked until the poll either finds the file or gives up.
				SceneUnity.LockInput(true);

				float startTime = Time.time;
				// This scene state runs every update and posts the file once it exists. If the
				// file is still missing at 6 s, the loading indicator opens; once elapsed passes
				// 10 s with the indicator open, input is unlocked and a failure popup is shown.
				// Both exits clear the scene state so the poll stops.
				SceneManager.GetCurrentScene().SetState(
					new Scene.State(() =>
					{
						// 画像が保存されたかチェック
						if (System.IO.File.Exists(STR_KAKAOSTORY_SCREENSHOT_READ))
						{
							Debug.Log("ks - succeed");
							SceneUnity.LockInput(false);
							LoadingIndicator.Close();
							SceneManager.GetCurrentScene().SetState(null);

							CSNSSystem.SNS_post(0, STR_KAKAOSTORY_SCREENSHOT_READ);
						}
						else
						{
							var elapsed = Time.time - startTime;
							if (5.0f < elapsed && !LoadingIndicator.IsOpened)
							{
								LoadingIndicator.Open(true, true);
							}
							else if (10.0f < elapsed)
							{
								SceneUnity.LockInput(false);
								LoadingIndicator.Close();
								SceneManager.GetCurrentScene().SetState(null);
								CommonPopup.OpenOneBtnNegative(null,
									StringTable.Inst[StringTable.ID.SPECIAL_MESSAGE_003_POST_FAILED],
									true,
									StringTable.Inst[StringTable.ID.COMMON_MB_001_OK],
									null);
							}
						}
					}
				));
				return true;
			}
		
		} break;
		}

		return false;
	}

	// ================================================================================
	// ================================================================================

	public void SetNextResultState()
	{
		// DefaultFlow moves to LevelupPopup when a popup was loaded, then to quests, then
		// achievements, then Completed, and each popup state repeats while its index is below its
		// count. With no level-up, 2 quests and 1 achievement: DefaultFlow, Quest, Quest,
		// Achievement, Completed.
		RESULT_STATE nextState = RESULT_STATE.None;

		switch (CurrentResultState)
		{
			case RESULT_STATE.None:
				nextState = RESULT_STATE.DefaultFlow;
				break;

			case RESULT_STATE.DefaultFlow:
				if (null != LvupPopup)
				{
					nextState = RESULT_STATE.LevelupPopup;
				}
				else if (QuestIdx < QuestCount)
				{
					nextState = RESULT_STATE.QuestPopup;
				}
				else if (AchievementIdx < AchievementCount)
				{
					nextState = RESULT_STATE.AchievementPopup;
				}
				else
				{
					nextState = RESULT_STATE.Completed;
				}

				break;

			case RESULT_STATE.LevelupPopup:
				// Clearing the popup here stops later OnBack and OnMessage calls from routing to
				// it.
				LvupPopup = null;

				if (QuestIdx < QuestCount)
				{
					nextState = RESULT_STATE.QuestPopup;
				}
				else if (AchievementIdx < AchievementCount)
				{
					nextState = RESULT_STATE.AchievementPopup;
				}
				else
				{
					nextState = RESULT_STATE.Completed;
				}

				break;

			case RESULT_STATE.QuestPopup:
				if (QuestIdx < QuestCount)
				{
					nextState = RESULT_STATE.QuestPopup;
				}
				else if (AchievementIdx < AchievementCount)
				{
					nextState = RESULT_STATE.AchievementPopup;
				}
				else
				{
					nextState = RESULT_STATE.Completed;
				}

				break;

			case RESULT_STATE.AchievementPopup:
				if (AchievementIdx < AchievementCount)
				{
					nextState = RESULT_STATE.AchievementPopup;
				}
				else
				{
					nextState = RESULT_STATE.Completed;
				}

				break;
		}

		// Completed has no case, so nextState stays None and calling this again there does
		// nothing.
		if (RESULT_STATE.None != nextState)
		{
			OnNextResultState(nextState);
		}
	}

	/// <summary>
	/// The new state is stored before any work is scheduled, and the previous one is kept so popup
	/// steps can tell a first popup from a follow-up.
	/// </summary>
	protected void OnNextResultState(RESULT_STATE nextState)
	{
		RESULT_STATE currentState = CurrentResultState;

		CurrentResultState = nextState;

		switch (nextState)
		{
			case RESULT_STATE.DefaultFlow:
				// BGM, narration and the graph animation start after two chained delay events.
				// Meanwhile the scene state below calls UpdateGraph each update, which returns
				// early until StartGraphAnim sets GraphShowTime.
				SceneInst.AddDelayEvent(null, 0, 1, (x) => {
					SceneInst.AddDelayEvent(null, 150, 0, (y) => {
						BgmPlayer.Play("bgm/bgm_result.ogg", true, 1.0f);

						if (SfxNarration != ResultScene.SFX.None)
						{
							SceneSfxs.Play((int)SfxNarration);
						}

						StartGraphAnim();
					});
				});
				SceneInst.SetState(new Scene.State(() => {
					UpdateGraph(PlayData);
				}));

				SlidePage.Panel.Refresh();

				break;

			case RESULT_STATE.LevelupPopup:
				SceneInst.AddDelayEvent(null, 400, 0, (x) => {
					// The popup's close callback is SetNextResultState, which also clears
					// LvupPopup.
					LvupPopup.Open(SetNextResultState);
				});
				break;

			case RESULT_STATE.QuestPopup:		// クエスト毎に可変な場合あり
			{
				    var quests = TDM.My.Quests.Completes;
					// The index advances as the popup is built, so by the time OK is pressed
					// QuestIdx already counts this quest.
					QuestInfo q = quests[QuestIdx++];

					SB.Length = 0;
					var categoryName = QuestInfo.GetCategoryText(q.Category);
					var title = SB.AppendFormat(StringTable.Inst[StringTable.ID.RESULT_POPUP_001_QUEST_TITLE], categoryName).ToString();

					SB.Length = 0;
					var questname = q.Name;
					var num = q.RewardSize;
					var reward = 0 < num ? q.GetRewardDescription(0) : "TEST";
					var text = SB.AppendFormat(StringTable.Inst[StringTable.ID.RESULT_POPUP_002_QUEST_REWARD], questname, reward).ToString();

					// The first popup of a run begins a repaint batch and waits longer, while
					// follow-ups reuse the batch with a shorter wait; the matching EndRepaint is
					// in the OK handler after the last popup.
					if (currentState != RESULT_STATE.QuestPopup)
					{
						CommonPopup.BeginRepaint(true);

						SceneInst.AddDelayEvent(null, 250, 0, (x) => {
							CommonPopup.OpenOneBtnEx(0, null, title, text, false, true,
							                         true, true, false, StringTable.Inst[StringTable.ID.COMMON_MB_001_OK],
							                         CommonPopup.BUTTON_TYPE.Green, OnQuestPopupOk);
						});
					}
					else
					{
						SceneInst.AddDelayEvent(null, 80, 0, (x) => {
							CommonPopup.OpenOneBtnEx(0, null, title, text, false, true,
							                         true, true, false, StringTable.Inst[StringTable.ID.COMMON_MB_001_OK],
							                         CommonPopup.BUTTON_TYPE.Green, OnQuestPopupOk);
						});
					}
				} break;

			case RESULT_STATE.AchievementPopup:
				{
					// Advances like QuestIdx; a failed table lookup is logged, and the popup then
					// shows a fallback name instead of stopping the flow.
					var achieveId = AchievementList[AchievementIdx++];
					AchieveData achieve = null;
					try
					{
						achieve = TDM.AchieveTable[achieveId];
					}
					catch (System.Exception e)
					{
						Debug.LogWarning("NOT FOUND ACHIEVE ID(2) = " + achieveId);
						Debug.LogError(e);
					}

					SB.Length = 0;
					var achieveName = (null != achieve) ? achieve.Title : "NULL";
					var text = SB.AppendFormat(StringTable.Inst[StringTable.ID.RESULT_POPUP_004_ACHIVE_TEXT], achieveName).ToString();
					
					if (currentState != RESULT_STATE.AchievementPopup)
					{
						CommonPopup.BeginRepaint(true);

						SceneInst.AddDelayEvent(null, 250, 0, (x) => {
							CommonPopup.OpenAchievement(0, text, StringTable.Inst[StringTable.ID.COMMON_MB_001_OK],
							                            true, true, false, OnAchivementPopupOk);
						});
					}
					else
					{
						SceneInst.AddDelayEvent(null, 80, 0, (x) => {
							CommonPopup.OpenAchievement(0, text, StringTable.Inst[StringTable.ID.COMMON_MB_001_OK],
							                            true, true, false, OnAchivementPopupOk);
						});
					}
				} break;

			// Buttons, input and page dragging are unlocked only here.
			case RESULT_STATE.Completed:
				SetEnableBtns(true);
				break;
		}
	}

	/// <summary>
	/// Ends the repaint batch once the last quest has been shown, before moving on, so an
	/// achievement popup after it begins a new batch.
	/// </summary>
	private void OnQuestPopupOk(CommonPopup.PopupData _) {
		if (QuestIdx >= QuestCount) {
			CommonPopup.EndRepaint();
		}
		SetNextResultState();
	}
	private void OnAchivementPopupOk(CommonPopup.PopupData _) {
		if (AchievementIdx >= AchievementCount) {
			CommonPopup.EndRepaint();
		}
		SetNextResultState();
	}

	public void SetDiscInfo(PlayInfo pi)
	{
		DiscInfo disc			= TDM.DiscStock[pi.DiscId];
		int patLineOffset		= (int)pi.PatternType / 3;
		int patSignatureOffset	= (int)pi.PatternType % 3;
		IconLines.spriteName		= STR_PATTERN_LINE[patLineOffset];
		IconSignature.spriteName	= STR_PATTERN_SIG [patSignatureOffset];

		// 曲名・アーティスト名 -------------
		TextSongTitle.text	= disc.FullName;
		TextArtist.text		= disc.MusicArtist;
	}
	public void SetClearInfo(ResultData rd)
	{
		// All three titles are hidden first so exactly one stays visible, with Perfect taking
		// precedence over all combo.
		TitleTextPerfect.gameObject.SetActive(false);
		TitleTextAllCombo.gameObject.SetActive(false);
		TitleTextCleared.gameObject.SetActive(false);

		if (rd.IsPerfect)
		{
			TitleTextPerfect.gameObject.SetActive(true);
		}
		else if (rd.IsAllcombo)
		{
			TitleTextAllCombo.gameObject.SetActive(true);
		}
		else
		{
			TitleTextCleared.gameObject.SetActive(true);
		}
	}

	public void SetRecords(ResultData rd)
	{
		// The max combo and break widgets are optional and are checked through Unity's object
		// truth test.
		if (RecordMaxCombo) {
			RecordMaxCombo.Value = rd.MaxCombo;
		}
		if (RecordBreak) {
			RecordBreak.Value = rd.BreakCount;
		}

		// Accuracy is shown times 1000 and truncated, so 0.9876 becomes 987.
		RecordAccuracy.Value = (uint)(rd.Accuracy * 1000.0f);

		// Sampling applies the animations' current pose before the class objects are toggled.
		RecordClassAnim.Sample();
		RecordClassEffAnim.Sample();
		for (int i = 0, imax = RecordClasses.Length; i < imax; ++i)
		{
			// The selected class is visible now only if it plays no animation, otherwise
			// RecordAnimation reveals it; every other class is hidden.
			if (i == (int)rd.ClassCurrent)
			{
				RecordClassSelect = RecordClasses[i];
				RecordClassSelect.SetVisible(RecordClassSelect.IsNoAnimation);
			}
			else
			{
				RecordClasses[i].SetVisible(false);
			}
		}

		// The display starts at zero, and the target is kept for the roll-up in RecordAnimation.
		RecordTotalScore.Value	= 0;
		RecordTotalScoreValue	= rd.ScoreCurrent;

		bool isNewRecord = rd.IsNewRecord;

		if (null != RecordViewNewRecord)
		{
			RecordViewNewRecord.SetActive(isNewRecord);
		}
		if (null != RecordViewTotalScore)
		{
			RecordViewTotalScore.SetActive(isNewRecord == false);
		}

		// The bonus line appears for perfect or all combo, with the perfect icon taking priority;
		// a bonus of 5000 shows "+5000".
		if (rd.IsPerfect || rd.IsAllcombo)
		{
			RecordBonusFullCombo.gameObject.SetActive(true);
			RecordBonusFullComboIcon.gameObject.SetActive(true);
			RecordBonusFullComboIcon.spriteName = rd.IsPerfect ? STR_BONUSICON_PERFECT : STR_BONUSICON_MAXCOMBO;

			SB.Length = 0;
			RecordBonusFullCombo.text = SB.Append('+').Append(rd.ScoreBonus).ToString();
		}
		else
		{
			RecordBonusFullCombo.gameObject.SetActive(false);
			RecordBonusFullComboIcon.gameObject.SetActive(false);
		}

		SB.Length = 0;
		RecordBonusExplosion.text = SB.Append('+').Append(rd.LuckyBonus).ToString();
	}

	public void SetRewards(ResultData rd)
	{
		uint exp		= rd.Exp;
		uint maxpoint	= rd.MaxPoint;

		// The comma object is shown when the value has more than three digits, so 1500 shows it
		// and 999 does not; the value is cast to int for the count.
		RewardExpComma.SetActive(3 < UINumber.CalcDigitCount((int)exp));
		RewardExp.Value			= exp;

		RewardMaxPointComma.SetActive(3 < UINumber.CalcDigitCount((int)maxpoint));
		RewardMaxPoint.Value	= maxpoint;
	}

	public void SetEffects(PlayInfo pi)
	{
		// Each icon is shown only when its setting differs from the default listed here (None, or
		// RL for the timeline), and its sprite is then taken from the table at the setting's
		// integer value.
		IconEffect1.gameObject.SetActive(OBRAZODefine.EFFECT_FADE.None			!= pi.EffectFade);
		IconEffect2.gameObject.SetActive(OBRAZODefine.EFFECT_TIMELINE.RL		!= pi.EffectTimeline);
		IconEffect3.gameObject.SetActive(OBRAZODefine.EFFECT_BLINK.None		!= pi.EffectBlink);

		if(IconEffect1.gameObject.activeSelf)
		{
			IconEffect1.spriteName = STR_EFF_FADE[(int)pi.EffectFade];
		}
		if(IconEffect2.gameObject.activeSelf)
		{
			IconEffect2.spriteName = STR_EFF_TIMELINE[(int)pi.EffectTimeline];
		}
		if(IconEffect3.gameObject.activeSelf)
		{
			IconEffect3.spriteName = STR_EFF_BLINK[(int)pi.EffectBlink];
		}
	}

	public void SetSfx(ResultData rd)
	{
		if (rd.IsPerfect)
		{
			SfxNarration = ResultScene.SFX.Perfect;
		}
		else if (rd.IsAllcombo)
		{
			SfxNarration = ResultScene.SFX.AllCombo;
		}
		else
		{
			SfxNarration = ResultScene.SFX.Clear;
		}

		// Played immediately during Open, unlike the narration.
		if (rd.IsNewRecord)
		{
			SceneSfxs.Play((int)ResultScene.SFX.HighScore);
		}
	}

	public void SetGraphData(PlayData pd)
	{
		// Gauge samples are divided by 255 for the graph, so 255 becomes 1.0 and 51 becomes 0.2.
		Graph.MakeLine(Graph.GraphLines, ((int n) => pd.LifeGaugeByTime[n]/255.0f), pd.LifeGaugeByTime.Count);

		int feverTimeNum = pd.FeverTimes.Count;
		for(int i=0; i<feverTimeNum; i++)
		{
			short start	= pd.FeverTimes[i].start;
			short end	= pd.FeverTimes[i].end;

			// Fever start and end are sample indices into LifeGaugeByTime, used both as graph
			// positions and to read the gauge level at each end.
			float startValue = pd.LifeGaugeByTime[start]/255.0f;
			float endValue   = pd.LifeGaugeByTime[end]/255.0f;

			Graph.AddFever(start, end, startValue, endValue);
		}
	}

	public void StartGraphAnim()
	{
		GraphShowTime = Time.time;

		SceneSfxs.Play((int)ResultScene.SFX.TimeTrial);
	}

	public void StopGraphAnim()
	{
		GraphShowTime = -1;
	}

	/// <summary>
	/// Called each update from DefaultFlow's scene state. For the first 2 seconds it draws a
	/// proportional share of the samples, so 120 samples at 0.5 s draws 30. From 2 s it draws all
	/// of them, and at 3 s it plays the roll sound, moves the slide page to index 1, stops itself
	/// and starts RecordAnimation.
	/// </summary>
	public void UpdateGraph(PlayData pd)
	{
		ResultSceneGraph graph = Graph;

		if (GraphShowTime == -1.0f)
		{
			return;
		}

		float showTime = Time.time - GraphShowTime;
		if (showTime >= 2.0f)
		{
			graph.UpdateRender(0, pd.LifeGaugeByTime.Count, true);
			if (showTime >= 3.0f)
			{
				SceneSfxs.Play((int)ResultScene.SFX.RecordRoll);

				SlidePage.SetFirstIndex(1, true);
				// Stopping first makes later calls return early, so this block runs once even
				// though the state keeps calling until RecordAnimation replaces it.
				StopGraphAnim();
				RecordAnimation();
			}
		}
		else
		{
			int updateNum = (int)(pd.LifeGaugeByTime.Count * (showTime / 2.0f));
			graph.UpdateRender(0, updateNum, false);
		}
	}

	/// <summary>
	/// The rank animation counts as done at once when the selected class has none. After a delay
	/// event, this starts the class animation and score roll, then installs a scene state that
	/// advances the sequence only when both have finished.
	/// </summary>
	public void RecordAnimation()
	{
		IsRankAnimCompleted		= RecordClassSelect.IsNoAnimation;
		IsNumAnimCompleted		= false;
		IsRankAnimSoundPlay		= false;
		// A total of 500000 with NumAnimTime 1 gives 500000 per second, so at 0.4 s the display
		// shows 200000, and from 1 s it shows the exact total.
		NumAnimTimeCalcDiv		= (float)RecordTotalScoreValue / NumAnimTime;

		SceneInst.AddDelayEvent(null, 100, 10, (x) =>
		{
			if (false == RecordClassSelect.IsNoAnimation)
			{
				RecordClassAnim.Play();
				RecordClassSelect.Start();
				RecordClassSelect.SetVisible(true);

				CommonSfxs.Play(CommonSfxs.ID.Popup);

				if (RecordClassSelect.IsEffAnimation)
				{
					RecordClassEffAnim.wrapMode = WrapMode.Loop;
					RecordClassEffAnim.Play();
				}
			}
			AnimStartTime = Time.time;
			SceneSfxs.Play((int)ResultScene.SFX.ScoreRoll);

			SceneInst.SetState(new Scene.State(() =>
			{	
				float currTime = Time.time - AnimStartTime;

				if (false == IsNumAnimCompleted)
				{
					// Once NumAnimTime has passed, the exact total is used so truncation cannot
					// leave the display short, which the equality check below relies on.
					uint score = (NumAnimTime <= currTime) ? RecordTotalScoreValue : (uint)(NumAnimTimeCalcDiv * currTime);
					RecordTotalScore.Value = score;

					if (RecordTotalScore.Value == RecordTotalScoreValue)
					{
						IsNumAnimCompleted = true;
					}
				}

				if (false == IsRankAnimCompleted)
				{
					// The grade roll sound plays once, a quarter second into the roll.
					if (false == IsRankAnimSoundPlay && 0.25f < currTime)
					{
						SceneSfxs.Play((int)ResultScene.SFX.GradeRoll);
						IsRankAnimSoundPlay = true;
					}

					if (false == RecordClassAnim.isPlaying)
					{
						RecordClassSelect.End();
						IsRankAnimCompleted = true;
					}
				}

				// Clearing the state first stops this callback before SetNextResultState schedules
				// the popups.
				if (IsRankAnimCompleted && IsNumAnimCompleted)
				{
					SceneInst.SetState(null);
					SetNextResultState();
				}
			}));
		});
	}

	/// <summary>
	/// Called by the slide panel; it repaints only when the index changes, highlighting the dot at
	/// the new index and dimming the rest.
	/// </summary>
	public void OnUpdatePageNavi(UIDraggableCircularPanel.OnEventUpdateNextIndexParam e)
	{
		int idx = e.nextIndex;

		if (idx == PageIndexOld)
		{
			return;
		}

		for (int i = 0, imax = SlidePageNavigation.Length; i < imax; ++i)
		{
			SlidePageNavigation[i].spriteName = (i == idx) ? STR_NAVIGATION_ON : STR_NAVIGATION_OFF;
		}

		PageIndexOld = idx;
	}

	public void SetClearQuest()
	{
	}

	public void SetClearAchievement()
	{
	}

	/// <summary>
	/// Disabling locks scene input and page dragging, hides the children of the ranking, ranking
	/// switch, replay and quick play buttons, turns off the ranking switch animation component and
	/// greys out the buttons; enabling reverses these. Share buttons are updated only when
	/// assigned.
	/// </summary>
	public void SetEnableBtns(bool enable)
	{
		bool lock_ = !enable;
		
		SceneUnity.LockInput(lock_);
		SlidePage.IsLock = lock_;

		// ---
		BtnRankingBtnComponent.isEnabled		= enable;
		BtnRankingSwitchBtnComponent.isEnabled	= enable;

		BtnRankingSwitch.animation.enabled = enable;
		{
			Transform trans = BtnRankingSwitch.transform;
			for (int i = 0, imax = trans.childCount; i < imax; ++i)
			{
				trans.GetChild(i).gameObject.SetActive(enable);
			}
		}
		{
			Transform trans = BtnRanking.transform;
			for (int i = 0, imax = trans.childCount; i < imax; ++i)
			{
				trans.GetChild(i).gameObject.SetActive(enable);
			}
		}
		{
			Transform trans = BtnReplay.transform;
			for (int i = 0, imax = trans.childCount; i < imax; ++i)
			{
				trans.GetChild(i).gameObject.SetActive(enable);
			}
		}
		{
			Transform trans = BtnQuickPlay.transform;
			for (int i = 0, imax = trans.childCount; i < imax; ++i)
			{
				trans.GetChild(i).gameObject.SetActive(enable);
			}
		}

		// ---
		BtnQuickPlayBtnComponent.isEnabled	= enable;
		BtnRetryBtnComponent.isEnabled		= enable;
		if (null != BtnSnsTwitter)
		{
			BtnSnsTwitterBtnComponent.isEnabled		= enable;
		}
		if (null != BtnSnsFacebook)
		{
			BtnSnsFacebookBtnComponent.isEnabled	= enable;
		}
		if (null != BtnKakaostory)
		{
			BtnSnsKakaoStoryBtnComponent.isEnabled	= enable;
		}

		// ---
		if (false == enable)
		{
			// The disabled colour is forced only when disabling; enabling relies on isEnabled
			// alone.
			BtnRankingBtnComponent.UpdateColor(false, true);
			BtnRankingSwitchBtnComponent.UpdateColor(false, true);
			BtnQuickPlayBtnComponent.UpdateColor(false, true);

			BtnRetryBtnComponent.UpdateColor(false, true);
			if (null != BtnSnsTwitter)
			{
				BtnSnsTwitterBtnComponent.UpdateColor(false, true);
			}
			if (null != BtnSnsFacebook)
			{
				BtnSnsFacebookBtnComponent.UpdateColor(false, true);
			}
			if (null != BtnKakaostory)
			{
				BtnSnsKakaoStoryBtnComponent.UpdateColor(false, true);
			}
		}
	}
	
}
