/*
 * Draws and animates a Unity/NGUI play screen for a tick-timed note chart. Awake wraps inspector
 * objects in cached wrappers and pools touch effects. Open sizes the per-track arrays, builds one
 * coolbomb of each kind per track, applies the Disable flags, turns fade and blink beats into tick
 * spans, rescales everything to the resolution and subscribes to program events. Reset restores a
 * clean state before each play. Run, while the player is Playing, recomputes pixel offsets and
 * per-track positions, then draws the timeline and feeds each visible note event to its type's
 * renderer. It then updates touch, countdown, coolbomb, fever, life and judgement visuals, while
 * OnUpdateJudgement starts coolbombs and judgement text for each judged note.
 * TickPixelToCoolbombPixel and CoolbombLinePos are written in Run and read by the coolbomb code
 * and through the public Calc helpers.
 */
using System.Collections.Generic;
using UnityEngine;
using TALRARA;

public sealed class OBRAZOUnityRenderer : MonoBehaviour, IDMTRenderer
{
	#region inspector variable

	/// <summary>
	/// Open and Reset disable this panel, and Waiting enables it again only once ResetLock is
	/// passed. Reset moves it back to the origin, and the fever button hit rect is measured
	/// relative to its world position.
	/// </summary>
	public UIPanel Panel								= null;
	/// <summary>
	/// These six roots are switched off in Open according to the Disable flags and are never
	/// switched back on in this class. SetResolutionScale also rescales HudBase and PopupBase.
	/// </summary>
	public GameObject NoteBase							= null;
	public GameObject TimelineBase						= null;
	public GameObject EffectBase						= null;
	public GameObject FeverBase							= null;
	public GameObject HudBase							= null;
	public GameObject PopupBase							= null;
	/// <summary>
	/// Parent of every pooled coolbomb instance. EnableCoolbombAll walks this tree to freeze or
	/// unfreeze their animations.
	/// </summary>
	public Transform Coolbombs							= null;
	/// <summary>
	/// Parent of the six touch effect clones that Awake makes from TouchEffectPrefab. EnableTouch
	/// walks it to freeze or unfreeze their animations.
	/// </summary>
	public Transform TouchEffects						= null;
	public GameObject TouchEffectPrefab					= null;
	/// <summary>
	/// Each per-type renderer gets BeginRender and EndRender around the note loop in Run, and also
	/// gets SetNoteSkinAtlas and SetResolutionScale. The hold and drag renderers are also read back
	/// by the coolbomb update code.
	/// </summary>
	public OBRAZOUnityDefaultNoteRenderer RendererDefaultNote		= null;
	public OBRAZOUnityPressNoteRenderer RendererPressNote			= null;
	public OBRAZOUnityOnePointNoteRenderer RendererOnePointNote	= null;
	public OBRAZOUnityHoldNoteRenderer RendererHoldNote			= null;
	public OBRAZOUnityDragNoteRenderer RendererDragNote			= null;
	/// <summary>
	/// The timing-effect and fever-coolbomb renderers get BeginRender and EndRender each frame but
	/// no per-note Render call from this class.
	/// </summary>
	public OBRAZOUnityNoteTimingEffect RendererNoteTimingEffect	= null;
	public OBRAZOUnityFeverCoolbombEffect RendererFeverCoolbombEffect	= null;
	/// <summary>
	/// Run wraps all note rendering between BeginUpdate and EndUpdate on this sorter, and
	/// SetNoteSkin hands it the note atlas.
	/// </summary>
	public UIBatchSpriteSorter RenderNotesSorter									= null;
	/// <summary>
	/// Each underscore-suffixed GameObject is an inspector reference. Awake wraps it in a
	/// CachedGameObjectForNGUI stored in the field of the same name without the underscore, and the
	/// rest of the class works only through that wrapper.
	/// </summary>
	public GameObject Timeline_							= null;
	public GameObject TimelinePlus_						= null;
	public CachedGameObjectForNGUI Timeline				= null;
	public CachedGameObjectForNGUI TimelinePlus			= null;
	/// <summary>
	/// The three per-track position arrays are sized to PlayTrackCnt in Open and rewritten every
	/// Run. JudgementPos is the NGUI position of the current tick on each track, TimelinePos is
	/// shifted by TimelineSyncPixel, and CoolbombLinePos is shifted by TickPixelToCoolbombPixel,
	/// which is where looping line coolbombs are placed.
	/// </summary>
	private Vector2[] JudgementPos						= null;
	private Vector2[] TimelinePos						= null;
	private Vector2[] CoolbombLinePos					= null;
	/// <summary>
	/// Pixel offset before resolution scaling. SetResolutionScale multiplies it by
	/// ResolutionLineScaleW to give TimelineCenterOffsetX.
	/// </summary>
	public int TIMELINE_CENTER_OFFSET_X;
	/// <summary>
	/// Measured in beats and turned into ticks through TPB. For example, TPB 480 and 0.25 gives 120
	/// ticks of timeline offset, both for drawing (TimelineRenderSyncTick) and for pixels
	/// (TimelineSyncPixel).
	/// </summary>
	public float TIMELINE_SYNC_BEAT;
	public GameObject Count321Prefab;
	public GameObject Count321Top_;
	public GameObject Count321Bottom_;
	private CachedGameObjectForNGUI Count321Top			= null;
	private CachedGameObjectForNGUI Count321Bottom		= null;
	/// <summary>
	/// BuildCoolbombs clones each coolbomb prefab once per track. The hold line prefab is cloned
	/// twice, the second time for CoolbombInstHoldLineNext.
	/// </summary>
	public GameObject CoolbombPrefabDefault;
	public GameObject CoolbombPrefabLucky;
	public GameObject CoolbombPrefabOnePointStart;
	public GameObject CoolbombPrefabOnePointNote;
	public GameObject CoolbombPrefabOnePointLongStart;
	public GameObject CoolbombPrefabOnePointLast;
	public GameObject CoolbombPrefabOnePointLine;
	public GameObject CoolbombPrefabHoldStart;
	public GameObject CoolbombPrefabHoldLast;
	public GameObject CoolbombPrefabHoldLine;
	public GameObject CoolbombPrefabDragLast;
	public GameObject CoolbombPrefabDragLine;
	/// <summary>
	/// Each coolbomb instance array is indexed by track index and has PlayTrackCnt entries.
	/// </summary>
	private CachedGameObjectForNGUI[] CoolbombInstDefault;
	private CachedGameObjectForNGUI[] CoolbombInstLucky;
	private CachedGameObjectForNGUI[] CoolbombInstOnePointStart;
	private CachedGameObjectForNGUI[] CoolbombInstOnePointNote;
	private CachedGameObjectForNGUI[] CoolbombInstOnePointLongStart;
	private CachedGameObjectForNGUI[] CoolbombInstOnePointLast;
	private CachedGameObjectForNGUI[] CoolbombInstOnePointLine;
	private CachedGameObjectForNGUI[] CoolbombInstHoldStart;
	private CachedGameObjectForNGUI[] CoolbombInstHoldLast;
	private CachedGameObjectForNGUI[] CoolbombInstHoldLine;
	/// <summary>
	/// A second hold line instance. UpdateCoolbombAll shows it at the hold renderer's
	/// AddedCoolbombPos and keeps its animation time matched to CoolbombInstHoldLine.
	/// </summary>
	private CachedGameObjectForNGUI[] CoolbombInstHoldLineNext;
	private CachedGameObjectForNGUI[] CoolbombInstDragLine;
	private CachedGameObjectForNGUI[] CoolbombInstDragLast;
	/// <summary>
	/// For each track, the drag event whose looping line coolbomb follows the drag note. It is set
	/// on the first judgement and cleared on a failed judgement or in StopCoolbombAll.
	/// </summary>
	private OBRAZOScoreEvent[] CoolbombDragNoteRun		= null;
	public GameObject JudgementTextBREAK;
	public GameObject JudgementTextMAX001;
	public GameObject JudgementTextMAX010;
	public GameObject JudgementTextMAX020;
	public GameObject JudgementTextMAX030;
	public GameObject JudgementTextMAX040;
	public GameObject JudgementTextMAX050;
	public GameObject JudgementTextMAX060;
	public GameObject JudgementTextMAX070;
	public GameObject JudgementTextMAX080;
	public GameObject JudgementTextMAX090;
	public GameObject JudgementTextMAX100;
	public GameObject JudgementTextFEVER;
	public GameObject JudgementTextLucky;
	/// <summary>
	/// Indexed by the judgement constants, with 13 slots. Slots that Awake does not fill stay null,
	/// and every loop over them checks for null. JudgementTextInstSize keeps the scale each text
	/// had after Awake, so SetResolutionScale scales from that base instead of compounding.
	/// </summary>
	private CachedGameObjectForNGUI[] 				JudgementTextInst	= new CachedGameObjectForNGUI[13];
	private Vector3[]				 				JudgementTextInstSize= new Vector3[13];

	private CachedGameObjectForNGUI JudgementTextFeverInst;
	private CachedGameObjectForNGUI JudgementTextLuckyInst;
	/// <summary>
	/// The one judgement text now showing. PlayJudgementText stops it before starting another, and
	/// UpdateJudgementTextInst clears it when its animation ends.
	/// </summary>
	private CachedGameObjectForNGUI JudgementTextPlayInst;
	public GameObject JudgementCombo;
	/// <summary>
	/// Collected from all children of JudgementCombo in Awake, inactive ones included. All combo
	/// digits are played, stopped, enabled and valued together.
	/// </summary>
	private UISprite[] JudgementComboSprites;
	private UINumber[] JudgementComboNumControls;
	private Animation[] JudgementComboAnims;
	private AnimationState[] JudgementComboAnimStates;
	/// <summary>
	/// Base scales captured in Awake, which SetResolutionScale multiplies by ResolutionScaleH.
	/// </summary>
	private Vector3 JudgementTextFeverSize;
	private Vector3 JudgementTextLuckySize;
	private Vector3 JudgementComboSize;

	public GameObject FeverTextStart_;
	public GameObject FeverTextLoop_;
	public GameObject FeverTextBonus_;
	private CachedGameObjectForNGUI FeverTextStart;
	private CachedGameObjectForNGUI FeverTextLoop;
	private CachedGameObjectForNGUI FeverTextBonus;
	/// <summary>
	/// Shows program.FeverBonusTemp when the bonus text plays in OnFeverOff.
	/// </summary>
	public UINumber FeverTextBonusNum;
	public GameObject FeverBtnBase_;
	public GameObject FeverBtnGlow_;
	public GameObject FeverBtnTextClickMe_;
	public GameObject FeverBtnTextOn_;
	public GameObject FeverBtnTextOff_;
	public GameObject FeverBtnBurn_;
	public GameObject FeverBtnGauge_;
	private CachedGameObjectForNGUI FeverBtnBase;
	private CachedGameObjectForNGUI FeverBtnGlow;
	private CachedGameObjectForNGUI FeverBtnTextClickMe;
	private CachedGameObjectForNGUI FeverBtnTextOn;
	private CachedGameObjectForNGUI FeverBtnTextOff;
	private CachedGameObjectForNGUI FeverBtnBurn;
	private CachedGameObjectForNGUI FeverBtnGauge;
	/// <summary>
	/// The gauge sprite, its full UV rect and its full width are captured in Awake.
	/// UpdateFeverBtnGauge multiplies both the UV width and the scale by the fever fraction.
	/// </summary>
	private UIDynamicSprite FeverBtnGaugeSprite;
	private Rect FeverBtnGaugeUV;
	private float FeverBtnGaugeWidth;
	/// <summary>
	/// Hit rect for the fever button in NGUI local coordinates. SetResolutionScale computes it and
	/// UpdateFeverBtnTouch tests touches against it.
	/// </summary>
	private Rect FeverBtnPos;
	public GameObject FeverGauge_;
	public GameObject FeverGaugeFull_;
	public GameObject FeverGaugeOn_;
	private CachedGameObjectForNGUI FeverGauge;
	private CachedGameObjectForNGUI FeverGaugeFull;
	private CachedGameObjectForNGUI FeverGaugeOn;
	/// <summary>
	/// These are the left_cover and right_cover children of the fever gauge. Their full widths are
	/// stored so that UpdateFeverGauge can shrink them as the gauge fills.
	/// </summary>
	private CachedGameObjectForNGUI FeverGaugeLeftCover;
	private CachedGameObjectForNGUI FeverGaugeRightCover;
	private float FeverGaugeLeftCoverWidth;
	private float FeverGaugeRightCoverWidth;
	/// <summary>
	/// The fill1 and fill2 children of FeverGaugeOn share one full width, and both get the same
	/// scale.
	/// </summary>
	private CachedGameObjectForNGUI FeverGaugeOnFill1;
	private CachedGameObjectForNGUI FeverGaugeOnFill2;
	private float FeverGaugeOnFillWidth;

	public GameObject FeverCenter_;
	public CachedGameObjectForNGUI FeverCenter;

	public GameObject TopBar_;
	public GameObject TopBarBg_;
	public GameObject TopBarBgDummy_;
	public GameObject TopBarBackContents_;
	public GameObject TopBarPauseBtn_;
	public GameObject TopBarSpecial_;
	public CachedGameObjectForNGUI TopBar;
	public CachedGameObjectForNGUI TopBarBg;
	public CachedGameObjectForNGUI TopBarBgDummy;
	public CachedGameObjectForNGUI TopBarBackContents;
	public CachedGameObjectForNGUI TopBarPauseBtn;
	public CachedGameObjectForNGUI TopBarSpecial;
	public GameObject LifeGaugeBase_;
	public GameObject LifeGaugeEffect_;
	public GameObject LifeGaugeTail_;
	/// <summary>
	/// Two clips on the life gauge tail. One plays when life is added by a non-auto change, the
	/// other on a refill event. Their states are captured in Awake so their time can be rewound
	/// before each play.
	/// </summary>
	public AnimationClip LifeGaugeTailAnimAdd;
	public AnimationClip LifeGaugeTailAnimGaugeRefill;
	public UIDynamicSprite LifeGauge_;
	public UIDynamicSprite LifeGaugeBack_;
	private CachedGameObjectForNGUI LifeGaugeBase;
	private CachedGameObjectForNGUI LifeGaugeEffect;
	private CachedGameObjectForNGUI LifeGaugeTail;
	private CachedGameObjectForNGUI LifeGauge;
	private AnimationState LifeGaugeTailAnimAddState;
	private AnimationState LifeGaugeTailAnimGaugeRefillState;
	/// <summary>
	/// The life gauge bar's original scale. Its y is kept as the bar height in SetLifeGauge, and
	/// its x is the reference for scaling the full-life effect.
	/// </summary>
	private Vector2 LifeGaugeSize;
	public UINumber TopBarScore;
	public UINumber TopBarMaxCombo;
	/// <summary>
	/// Geometry of the life gauge in local pixels. The bar width is blocks × LifeGaugeBlockSize +
	/// LifeGaugePaddingL. On narrower screens TopbarLifeGaugeResize overwrites LifeGaugeBlockCount,
	/// capped at LifeGaugeBlockCountMaximum.
	/// </summary>
	public float LifeGaugeBlockSize		= 17.0f;
	public float LifeGaugeBlockCount	= 31;
	public float LifeGaugeBlockCountMaximum	= 39;
	public float LifeGaugeRangeSize		= 672;
	public float LifeGaugeDiagonalSize	= 42;
	public float LifeGaugePaddingL		= 2;
	public float LifeGaugePaddingR		= 3;
	/// <summary>
	/// InitMovie creates this lazily from BgaPath, and CloseMovie disposes it and sets it back to
	/// null.
	/// </summary>
	public GPUVForCS.Video BackgroundVideo;
	public UITexture BackgroundVideoRenderer;
	public UITexture Bg;
	/// <summary>
	/// These ids pick the note fade, the direction of each line and the timeline blink. When
	/// AntiEffector is set, each of the three falls back to its plain behaviour.
	/// </summary>
	public OBRAZODefine.EFFECT_FADE FadeEffectId;
	public OBRAZODefine.EFFECT_TIMELINE TimelineEffectId;
	public OBRAZODefine.EFFECT_BLINK BlinkEffectId;
	/// <summary>
	/// Each of these beat counts is multiplied by the chart's TPB in Open to get a tick span.
	/// EFFECT_FADE_FADEOUT_DEFAULT is instead a factor applied to NoteFadeTick.
	/// </summary>
	public float EFFECT_FADE_FADEIN_BEAT;
	public float EFFECT_FADE_FADEIN2_BEAT;
	public float EFFECT_FADE_FADEOUT_BEAT;
	public float EFFECT_FADE_FADEOUT2_BEAT;
	public float EFFECT_FADE_FADEOUT_DEFAULT;
	public float EFFECT_BLINK_BLINK_BEAT;
	public float EFFECT_BLINK_BLINK2_BEAT;
	#endregion inspector variable

	#region inner class
	/// <summary>
	/// A pooled touch effect. It is hidden by moving it far off screen rather than deactivating it,
	/// so its looping animation keeps running. key holds the finger id it follows, and use marks
	/// whether a touch claimed it in the current frame.
	/// </summary>
	private class TouchEffectCache
	{
		public bool use = false;
		public CachedGameObjectForNGUI co = null;
		/// <summary>
		/// int.MinValue means the effect is bound to no finger, and visible is derived only from
		/// this value.
		/// </summary>
		public int key = int.MinValue;
		public Vector3 hidePos = new Vector3(100000, 100000, -1);
		public TouchEffectCache() {}
		/// <summary>
		/// Rewinds the animation to its start and binds the finger id. The caller sets the position
		/// afterwards.
		/// </summary>
		public void Show(int key)
		{
			this.co.defaultAnimState.time = 0.0f;
			this.key = key;
		}
		public void Hide()
		{
			this.co.transform.localPosition = this.hidePos;
			this.key = int.MinValue;
		}
		public bool visible
		{
			get { return !( this.key == int.MinValue ); }
		}
	}
	#endregion inner class	

	#region private variable
	/// <summary>
	/// Six pooled effects cap how many touches can show an effect at once. Extra touches in a frame
	/// are skipped.
	/// </summary>
	private TouchEffectCache[] TouchEffectInst = new TouchEffectCache[6];
	/// <summary>
	/// UpdateTouch refills this buffer with all six effects every frame. An effect is removed from
	/// it as soon as a touch claims it, so no effect serves two touches in one frame.
	/// </summary>
	private FixedArray<TouchEffectCache> TouchEffectCheckBuffer = new FixedArray<TouchEffectCache>(6);
	/// <summary>
	/// Offset of the line coolbomb in beats. Run multiplies it by TPB and TickPerPixel, so with TPB
	/// 480 it shifts the line by about -8.5 ticks.
	/// </summary>
	[HideInInspector] public float CoolbombLineSyncPos	= -0.0177f;
	#endregion private variable

	#region IDMTRenderer
	// Common #########
	public int PlayTrackCnt { get; private set; }
	public UIAtlas NoteSkinAtlas { get; private set; }
	public UIAtlas StatusBarSkinAtlas { get; private set; }
	/// <summary>
	/// Line number of the extra timeline drawn on an adjacent line, or 0 when UpdateTimeline hides
	/// it.
	/// </summary>
	public uint TimelinePlusLineNum { get; private set; }
	public float TimelineScaleWidth { get; private set; }
	public float TimelineCenterOffsetX { get; private set; }
	public float TimelineSyncPixel { get; private set; }
	public float TimelineAddPixel { get; private set; }
	/// <summary>
	/// May be negative when TIMELINE_SYNC_BEAT is negative. ApplyTimelineSyncPosTick clamps the
	/// result at 0 in that case.
	/// </summary>
	public int TimelineRenderSyncTick { get; private set; }
	public float TickPixelToCoolbombPixel { get; private set; }
	public float CoolbombLineSyncPixel { get; private set; }
	public uint CurTimelineTick { get; private set; }
	public float TickPerPixel { get; private set; }
	public string BgaPath { get; private set; }
	public bool VideoMode { get; set; }
	public bool DisableAll { get; set; }
	public bool DisableNote { get; set; }
	public bool DisableEffect { get; set; }
	public bool DisableBga { get; set; }
	public bool DisableHUD { get; set; }
	/// <summary>
	/// Set in Open. NoteFadeTick is the length of the fade in ticks, and it is 1 under AntiEffector
	/// or EFFECT_FADE.None. TimelineBlinkTick is the period of the blink wave.
	/// </summary>
	[HideInInspector] public uint NoteFadeTick { get; private set; }
	[HideInInspector] public float TimelineBlinkTick { get; private set; }
	[HideInInspector] public uint NoteFadeOutDefaultTick { get; private set; }

	/// <summary>
	/// Builds everything that does not depend on the chart: touch effect clones, judgement text
	/// wrappers, combo parts and the fever, life and top bar wrappers. It must run before Open,
	/// which reads these wrappers.
	/// </summary>
	private void Awake()
	{
		// 터치 이펙트 생성.
		for(int i=0; i<this.TouchEffectInst.Length; ++i)
		{
			var tec = new TouchEffectCache();
			// Assigning transform.parent keeps the world scale, so the local scale is reset to one
			// right after reparenting.
			tec.co = new CachedGameObjectForNGUI(Object.Instantiate(this.TouchEffectPrefab) as GameObject);
			tec.co.gameObject.SetActive(true);
			tec.co.transform.parent = this.TouchEffects.transform;
			tec.co.transform.localScale = Vector3.one;
			// Hidden before the first frame so that no effect shows until a touch claims it.
			tec.Hide();
			this.TouchEffectInst[i] = tec;
		}

		// 판정텍스트 생성.
		this.JudgementTextInst[(int)OBRAZODefine.ENUM_JUDGEMENT_BREAK] = new CachedGameObjectForNGUI(this.JudgementTextBREAK);
		this.JudgementTextInst[(int)OBRAZODefine.ENUM_JUDGEMENT_MAX1] = new CachedGameObjectForNGUI(this.JudgementTextMAX001);
		this.JudgementTextInst[(int)OBRAZODefine.ENUM_JUDGEMENT_MAX10] = new CachedGameObjectForNGUI(this.JudgementTextMAX010);
		this.JudgementTextInst[(int)OBRAZODefine.ENUM_JUDGEMENT_MAX20] = new CachedGameObjectForNGUI(this.JudgementTextMAX020);
		this.JudgementTextInst[(int)OBRAZODefine.ENUM_JUDGEMENT_MAX30] = new CachedGameObjectForNGUI(this.JudgementTextMAX030);
		this.JudgementTextInst[(int)OBRAZODefine.ENUM_JUDGEMENT_MAX40] = new CachedGameObjectForNGUI(this.JudgementTextMAX040);
		this.JudgementTextInst[(int)OBRAZODefine.ENUM_JUDGEMENT_MAX50] = new CachedGameObjectForNGUI(this.JudgementTextMAX050);
		this.JudgementTextInst[(int)OBRAZODefine.ENUM_JUDGEMENT_MAX60] = new CachedGameObjectForNGUI(this.JudgementTextMAX060);
		this.JudgementTextInst[(int)OBRAZODefine.ENUM_JUDGEMENT_MAX70] = new CachedGameObjectForNGUI(this.JudgementTextMAX070);
		this.JudgementTextInst[(int)OBRAZODefine.ENUM_JUDGEMENT_MAX80] = new CachedGameObjectForNGUI(this.JudgementTextMAX080);
		this.JudgementTextInst[(int)OBRAZODefine.ENUM_JUDGEMENT_MAX90] = new CachedGameObjectForNGUI(this.JudgementTextMAX090);
		this.JudgementTextInst[(int)OBRAZODefine.ENUM_JUDGEMENT_MAX100] = new CachedGameObjectForNGUI(this.JudgementTextMAX100);
		this.JudgementTextFeverInst = new CachedGameObjectForNGUI(this.JudgementTextFEVER);
		this.JudgementTextLuckyInst = new CachedGameObjectForNGUI(this.JudgementTextLucky);

		// Passing true makes GetComponentsInChildren include inactive children, so the combo parts
		// are found even while the combo is hidden.
		this.JudgementComboSprites = this.JudgementCombo.GetComponentsInChildren<UISprite>(true);
		this.JudgementComboNumControls = this.JudgementCombo.GetComponentsInChildren<UINumber>(true);
		this.JudgementComboAnims = this.JudgementCombo.GetComponentsInChildren<Animation>(true);
		// One state per combo Animation, for its default clip. StopJudgementCombo rewinds these
		// states, and EnableJudgementText changes their speed.
		this.JudgementComboAnimStates = new AnimationState[this.JudgementComboAnims.Length];
		for(int i=0; i<this.JudgementComboAnimStates.Length; ++i)
			this.JudgementComboAnimStates[i] = this.JudgementComboAnims[i][this.JudgementComboAnims[i].clip.name];

		// Sizes are read here, before SetResolutionScale changes anything, so they serve as the
		// unscaled base.
		for(int i=0, len=this.JudgementTextInst.Length; i<len; ++i)
			if(this.JudgementTextInst[i] != null)
				this.JudgementTextInstSize[i] = this.JudgementTextInst[i].transform.localScale;
		this.JudgementTextFeverSize = this.JudgementTextFeverInst.transform.localScale;
		this.JudgementTextLuckySize = this.JudgementTextLuckyInst.transform.localScale;
		this.JudgementComboSize = this.JudgementCombo.transform.localScale;

		this.Timeline			= new CachedGameObjectForNGUI(this.Timeline_);
		this.TimelinePlus		= new CachedGameObjectForNGUI(this.TimelinePlus_);
		this.Count321Top		= new CachedGameObjectForNGUI(this.Count321Top_);
		this.Count321Bottom		= new CachedGameObjectForNGUI(this.Count321Bottom_);
		this.FeverTextStart		= new CachedGameObjectForNGUI(this.FeverTextStart_);
		this.FeverTextLoop		= new CachedGameObjectForNGUI(this.FeverTextLoop_);
		this.FeverTextBonus		= new CachedGameObjectForNGUI(this.FeverTextBonus_);
		this.FeverBtnBase		= new CachedGameObjectForNGUI(this.FeverBtnBase_);
		this.FeverBtnGlow		= new CachedGameObjectForNGUI(this.FeverBtnGlow_);
		this.FeverBtnTextClickMe= new CachedGameObjectForNGUI(this.FeverBtnTextClickMe_);
		this.FeverBtnTextOn		= new CachedGameObjectForNGUI(this.FeverBtnTextOn_);
		this.FeverBtnTextOff	= new CachedGameObjectForNGUI(this.FeverBtnTextOff_);
		this.FeverBtnBurn		= new CachedGameObjectForNGUI(this.FeverBtnBurn_);
		this.FeverBtnGauge		= new CachedGameObjectForNGUI(this.FeverBtnGauge_);
		this.FeverBtnGaugeSprite	= this.FeverBtnGauge.gameObject.GetComponent<UIDynamicSprite>();
		this.FeverBtnGaugeUV		= this.FeverBtnGaugeSprite.UV;
		this.FeverBtnGaugeWidth		= this.FeverBtnGauge.transform.localScale.x;

		this.FeverGauge			= new CachedGameObjectForNGUI(this.FeverGauge_);
		this.FeverGaugeFull		= new CachedGameObjectForNGUI(this.FeverGaugeFull_);
		this.FeverGaugeOn		= new CachedGameObjectForNGUI(this.FeverGaugeOn_);
		// Transform.Find with a plain name searches direct children, so the fever gauge objects
		// must have children named exactly left_cover, right_cover, fill1 and fill2.
		this.FeverGaugeLeftCover	= new CachedGameObjectForNGUI(this.FeverGauge.transform.Find("left_cover"));
		this.FeverGaugeRightCover	= new CachedGameObjectForNGUI(this.FeverGauge.transform.Find("right_cover"));
		this.FeverGaugeLeftCoverWidth	= this.FeverGaugeLeftCover.transform.localScale.x;
		this.FeverGaugeRightCoverWidth	= this.FeverGaugeRightCover.transform.localScale.x;
		this.FeverGaugeOnFill1		= new CachedGameObjectForNGUI(this.FeverGaugeOn.transform.Find("fill1"));
		this.FeverGaugeOnFill2		= new CachedGameObjectForNGUI(this.FeverGaugeOn.transform.Find("fill2"));
		this.FeverGaugeOnFillWidth	= this.FeverGaugeOnFill1.transform.localScale.x;

		this.FeverCenter		= new CachedGameObjectForNGUI(this.FeverCenter_);

		this.LifeGaugeBase			= new CachedGameObjectForNGUI(this.LifeGaugeBase_);
		this.LifeGaugeEffect		= new CachedGameObjectForNGUI(this.LifeGaugeEffect_);
		this.LifeGaugeTail			= new CachedGameObjectForNGUI(this.LifeGaugeTail_);
		// The tail starts inactive. OnLifeGauge and OnGaugeRefill show it only while one of its
		// two clips plays, and UpdateLifeGauge hides it again once the clip ends.
		this.LifeGaugeTail.gameObject.SetActive(false);
		this.LifeGaugeTailAnimAddState			= this.LifeGaugeTail.animation[this.LifeGaugeTailAnimAdd.name];
		this.LifeGaugeTailAnimGaugeRefillState	= this.LifeGaugeTail.animation[this.LifeGaugeTailAnimGaugeRefill.name];
		this.LifeGauge				= new CachedGameObjectForNGUI(this.LifeGauge_.gameObject);
		this.LifeGaugeSize			= this.LifeGauge.transform.localScale;

		this.TopBar				= new CachedGameObjectForNGUI(this.TopBar_);
		this.TopBarBg			= new CachedGameObjectForNGUI(this.TopBarBg_);
		this.TopBarBgDummy		= new CachedGameObjectForNGUI(this.TopBarBgDummy_);
		this.TopBarBackContents	= new CachedGameObjectForNGUI(this.TopBarBackContents_);
		this.TopBarPauseBtn		= new CachedGameObjectForNGUI(this.TopBarPauseBtn_);
		this.TopBarSpecial		= new CachedGameObjectForNGUI(this.TopBarSpecial_);

		// Awake clears all Disable flags, so any flag a caller wants must be set after Awake and
		// before Open, which is where the flags take effect.
		this.DisableAll			= false;
		this.DisableNote		= false;
		this.DisableEffect		= false;
		this.DisableBga			= false;
		this.DisableHUD			= false;
	}

	private void Start()
	{
	}

	public void SetupBgaPath(string bgaPath)
	{
		this.BgaPath = bgaPath;
	}

	public bool AntiEffector { get; private set; }

	public void SetupStatus(bool antiEffector)
	{
		this.AntiEffector = antiEffector;
	}

	/// <summary>
	/// Sets up the renderer for one chart. The per-track arrays and coolbomb pools are built before
	/// the DisableAll check, so they exist even then, but a DisableAll open skips fade, blink,
	/// skin, resolution and event setup.
	/// </summary>
	public void Open(OBRAZOScorePlayer scorePlayer)
	{
		this.PlayTrackCnt = (int)scorePlayer.PlayTrackCnt;
		this.JudgementPos = new Vector2[this.PlayTrackCnt];
		this.TimelinePos = new Vector2[this.PlayTrackCnt];
		this.CoolbombLinePos = new Vector2[this.PlayTrackCnt];

		// Must come after PlayTrackCnt is known and before SetResolutionScale, which rescales
		// every coolbomb instance.
		this.BuildCoolbombs();

		// disable setting.
		if(this.DisableAll)
		{
			this.NoteBase.SetActive(false);
			this.TimelineBase.SetActive(false);
			this.EffectBase.SetActive(false);
			this.FeverBase.SetActive(false);
			this.PopupBase.SetActive(false);
			this.HudBase.SetActive(false);
			return;
		}

		if(this.DisableNote)
		{
			this.NoteBase.SetActive(false);
		}

		if(this.DisableEffect)
		{
			this.EffectBase.SetActive(false);
			this.FeverBase.SetActive(false);
		}

		// The timeline is hidden only when both notes and effects are disabled, the same condition
		// under which Run skips UpdateTimeline.
		if(this.DisableNote && this.DisableEffect)
		{
			this.TimelineBase.SetActive(false);
		}

		if(this.DisableHUD)
		{
			this.HudBase.SetActive(false);
		}

		// EFFECT BEAT(간격 설정)
		this.Panel.enabled = false;
		// Fade length in ticks is TPB × the fade beat setting; for example, TPB 480 with a fade-in
		// beat of 2 gives 960. An id not listed here leaves NoteFadeTick as it was from the last
		// Open.
		if(this.AntiEffector)
		{
			this.NoteFadeTick = 1;
		}
		else
		{
			switch(this.FadeEffectId)
			{
			case OBRAZODefine.EFFECT_FADE.None:
				this.NoteFadeTick = 1;
				break;
			case OBRAZODefine.EFFECT_FADE.FadeIn:
				this.NoteFadeTick = (uint)((float)scorePlayer.Score.TPB * this.EFFECT_FADE_FADEIN_BEAT);
				break;
			case OBRAZODefine.EFFECT_FADE.FadeIn2:
				this.NoteFadeTick = (uint)((float)scorePlayer.Score.TPB * this.EFFECT_FADE_FADEIN2_BEAT);
				break;
			case OBRAZODefine.EFFECT_FADE.FadeOut:
				this.NoteFadeTick = (uint)((float)scorePlayer.Score.TPB * this.EFFECT_FADE_FADEOUT_BEAT);
				break;
			case OBRAZODefine.EFFECT_FADE.FadeOut2:
				this.NoteFadeTick = (uint)((float)scorePlayer.Score.TPB * this.EFFECT_FADE_FADEOUT2_BEAT);
				break;
			}
		}
		// Truncated to a whole tick. With NoteFadeTick 960 and a factor of 0.2 it becomes 192.
		this.NoteFadeOutDefaultTick = (uint)((float)this.NoteFadeTick * this.EFFECT_FADE_FADEOUT_DEFAULT);
		// The blink period in ticks feeds CalcTimelineColor, which divides by it. Blind can set 0
		// because CalcTimelineColor returns before dividing for Blind, and every other
		// non-blinking case uses 1.
		if(this.AntiEffector)
		{
			this.TimelineBlinkTick = 1.0f;
		}
		else if(this.BlinkEffectId == OBRAZODefine.EFFECT_BLINK.Blink)
		{
			this.TimelineBlinkTick = (float)scorePlayer.Score.TPB * this.EFFECT_BLINK_BLINK_BEAT;
		}
		else if(this.BlinkEffectId == OBRAZODefine.EFFECT_BLINK.Blink2)
		{
			this.TimelineBlinkTick = (float)scorePlayer.Score.TPB * this.EFFECT_BLINK_BLINK2_BEAT;
		}
		else if(this.BlinkEffectId == OBRAZODefine.EFFECT_BLINK.Blind)
		{
			this.TimelineBlinkTick = 0.0f;
		}
		else
		{
			this.TimelineBlinkTick = 1.0f;		// 아래에서 0.0 처리하면 divide by O 발생
		}

		// StatusBar 배경 스킨 설정.
		UIAtlas resAtlas = ((DMQProgram)scorePlayer.Program).StatusBarSkinAtlas;
		if(null != resAtlas)
			this.SetStatusBarSkin(resAtlas);

		this.SetResolutionScale(scorePlayer);

		// The countdown objects and program event handlers are set up only when effects are
		// enabled. This matches Run, which updates these visuals only in that case.
		if(!this.DisableEffect)
		{
			this.Init321Count(scorePlayer, 0, this.Count321Top);
			this.Init321Count(scorePlayer, 1, this.Count321Bottom);
			this.InitProgram(scorePlayer);
		}
	}

	/// <summary>
	/// Returns the screen to its start state before a play. It stops and unfreezes all effects,
	/// restarts the looping touch animations, stops and rewinds the video, reapplies the note skin,
	/// and shows the current fever gauge with a zero score and max combo.
	/// </summary>
	public void Reset(OBRAZOScorePlayer scorePlayer)
	{
		// disable setting.
		if(this.DisableAll)
		{
			return;
		}

		this.Panel.enabled = false;
		this.StopJudgementTextAll();
		this.StopCoolbombAll();
		this.StopAllHudBaseEffect();
		this.EnableTouch(true);
		this.EnableCoolbombAll(true);
		this.EnableJudgementText(true);
		this.EnableAllHudBaseEffect(true);
		// Each touch effect loops, is restarted and is then parked off screen until a touch claims
		// it.
		for(int i=0; i<this.TouchEffectInst.Length; ++i)
		{
			this.TouchEffectInst[i].co.animation.wrapMode = WrapMode.Loop;
			this.TouchEffectInst[i].co.animation.Play();
			this.TouchEffectInst[i].Hide();
		}

		this.Stop(scorePlayer);
		this.SetNoteSkin(((DMQProgram)scorePlayer.Program).NoteSkinAtlas);
		this.InitMovie();
		this.FeverGauge.animation.Play();

		// Uses the program's current fever value, so a gauge carried over into this play is shown
		// correctly from the first frame.
		this.UpdateFeverGauge(((DMQProgram)scorePlayer.Program).FeverGauge);
		this.UpdateScore(0);
		this.UpdateMaxCombo(0);

		// Refresh is called after moving the panel back to the origin so that NGUI rebuilds its
		// draw state at the reset position.
		this.Panel.transform.localPosition = Vector3.zero;
		this.Panel.Refresh();
	}

	public void Close(OBRAZOScorePlayer scorePlayer)
	{
		// disable setting.
		if(this.DisableAll)
		{
			return;
		}

		// The video is stopped before it is disposed. CloseDragLines releases what the drag
		// renderer opened in SetResolutionScale, and the three fever handlers are unsubscribed.
		this.StopMovie(scorePlayer);
		this.CloseMovie(scorePlayer);
		this.RendererDragNote.CloseDragLines(scorePlayer, this);

		// Program 이벤트.
		DMQProgram program = scorePlayer.Program as DMQProgram;
		program.OnEventFeverOff -= this.OnFeverOff;
		program.OnEventFeverFull -= this.OnFeverFull;
		program.OnEventFeverOn -= this.OnFeverOn;
	}

	/// <summary>
	/// Returns true to keep the player waiting. Only ResetLock can wait, and it does so while video
	/// mode is on and the background video is not yet prepared. Once ready, the panel hidden since
	/// Open or Reset is shown.
	/// </summary>
	public bool Waiting(OBRAZOScorePlayer scorePlayer, TORVOTEC.ScorePlayerBase.WAIT_STATE waitState)
	{
		switch(waitState)
		{
		case TORVOTEC.ScorePlayerBase.WAIT_STATE.OpenLock:
			return false;
		case TORVOTEC.ScorePlayerBase.WAIT_STATE.ResetLock:
			if(this.VideoMode && this.BackgroundVideo != null && !this.BackgroundVideo.IsPreparePlay)
				return true;
			
			this.Panel.enabled = true;
			return false;
		case TORVOTEC.ScorePlayerBase.WAIT_STATE.CloseLock:
			return false;
		}
		return false;
	}

	/// <summary>
	/// Shifts a tick by TimelineRenderSyncTick and clamps the result at 0. With a sync of -120,
	/// tick 100 gives 0 and tick 500 gives 380; with +120, tick 500 gives 620. The long arithmetic
	/// keeps the signed sum from wrapping before the cast back to uint.
	/// </summary>
	public uint ApplyTimelineSyncPosTick(uint tick)
	{
		// 타임라인 마디 출력 보정.
		if(0 > this.TimelineRenderSyncTick && tick < -this.TimelineRenderSyncTick)
			return 0;
		return (uint)((long)tick + (long)this.TimelineRenderSyncTick);
	}

	/// <summary>
	/// The per-frame driver. While the player is Playing it derives the pixel offsets, updates the
	/// per-track positions, draws the timeline and notes, and then updates the effects. In any
	/// other state it only retires the current judgement text.
	/// </summary>
	public void Run(OBRAZOScorePlayer scorePlayer)
	{
		// disable setting.
		if(this.DisableAll)
		{
			return;
		}

		if(OBRAZOScorePlayer.STATE.Playing == scorePlayer.State)
		{
			bool isRightCurTick = scorePlayer.IsRightCurTick;
			// 이벤트 gap.
			this.TickPerPixel = scorePlayer.Config.GAME_RECT.Width / (float)(scorePlayer.Score.TPM * scorePlayer.OneLineMeasure);
			// Continuing that example with TPB 480 and a sync beat of 0.25: 120 ticks × 0.333 = 40
			// pixels. TimelineAddPixel then adds the scaled center offset on top.
			this.TimelineSyncPixel = this.TickPerPixel * ((float)scorePlayer.Score.TPB * this.TIMELINE_SYNC_BEAT);
			this.TimelineAddPixel = this.TimelineCenterOffsetX + this.TimelineSyncPixel;
			this.CoolbombLineSyncPixel = this.TickPerPixel * ((float)scorePlayer.Score.TPB * this.CoolbombLineSyncPos);
			// The total pixel shift of line coolbombs from the judgement point.
			// CalcLongLinePosition applies this same value, so line coolbombs and long-note lines
			// stay aligned.
			this.TickPixelToCoolbombPixel = this.TimelineSyncPixel + this.CoolbombLineSyncPixel;
			this.TimelineRenderSyncTick = (int)((float)scorePlayer.Score.TPB * this.TIMELINE_SYNC_BEAT);
			// 타임라인에 보여지는 TICK 위치 구하기 (기준선이 왼쪽 끝에 있음.)
			this.CurTimelineTick = this.ApplyTimelineSyncPosTick(scorePlayer.CurTick);

			// 이벤트 업데이트 #############
			for(uint trackIdx=0; trackIdx<scorePlayer.PlayTrackCnt; ++trackIdx)
			{
				// Each track's position at the current tick, converted to NGUI local space. The
				// timeline and line coolbomb positions are then pushed along the direction of
				// travel: plus x on rightward lines, minus x on leftward ones.
				this.JudgementPos[trackIdx]			= NGUIPosition.PixelPosToNGUILocalPos(this.CalcTickPosition(scorePlayer, trackIdx, scorePlayer.CurTick, isRightCurTick));
				this.TimelinePos[trackIdx]			= this.JudgementPos[trackIdx];
				this.TimelinePos[trackIdx].x 		+= isRightCurTick ? this.TimelineSyncPixel : -this.TimelineSyncPixel;
				this.CoolbombLinePos[trackIdx]		= this.JudgementPos[trackIdx];
				this.CoolbombLinePos[trackIdx].x 	+= isRightCurTick ? this.TickPixelToCoolbombPixel : -this.TickPixelToCoolbombPixel;
			}

			// 타임라인 #########
			if(!this.DisableNote || !this.DisableEffect)
				this.UpdateTimeline(scorePlayer);

			DMQProgram program = scorePlayer.Program as DMQProgram;

			// 노트 #########
			if(!this.DisableNote)
			{
				// BatchSorter Note updating for Timing.
				this.RenderNotesSorter.BeginUpdate();

				this.RendererDefaultNote.BeginRender(scorePlayer, this);
				this.RendererPressNote.BeginRender(scorePlayer, this);
				this.RendererHoldNote.BeginRender(scorePlayer, this);
				this.RendererDragNote.BeginRender(scorePlayer, this);
				this.RendererOnePointNote.BeginRender(scorePlayer, this);
				this.RendererNoteTimingEffect.BeginRender(scorePlayer, this);
				this.RendererFeverCoolbombEffect.BeginRender(scorePlayer, this);

				// The next node is read before the current one is rendered, so the loop still
				// works if a renderer removes the current node from ViewNoteEvents.
				for(LinkedListNode<OBRAZOScoreEvent> node=scorePlayer.ViewNoteEvents.First; null != node; )
				{
					OBRAZOScoreEvent noteEvent = node.Value;
					node = node.Next;

					// Note types not listed here are not drawn. The three hold variants and the
					// three one-point variants each share one renderer.
					switch(noteEvent.NoteType)
					{
					case OBRAZODefine.ENUM_NOTETYPE_DEFAULT:
						this.RendererDefaultNote.Render(scorePlayer, this, noteEvent);
						break;
					case OBRAZODefine.ENUM_NOTETYPE_PRESS:
						this.RendererPressNote.Render(scorePlayer, this, noteEvent);
						break;
					case OBRAZODefine.ENUM_NOTETYPE_HOLD:
					case OBRAZODefine.ENUM_NOTETYPE_FORCED_FRONT_HOLD:
					case OBRAZODefine.ENUM_NOTETYPE_FORCED_REAR_HOLD:
						this.RendererHoldNote.Render(scorePlayer, this, noteEvent);
						break;
					case OBRAZODefine.ENUM_NOTETYPE_DRAG:
						this.RendererDragNote.Render(scorePlayer, this, noteEvent);
						break;
					case OBRAZODefine.ENUM_NOTETYPE_ONEPOINT:
					case OBRAZODefine.ENUM_NOTETYPE_FORCED_FRONT_ONEPOINT:
					case OBRAZODefine.ENUM_NOTETYPE_FORCED_REAR_ONEPOINT:
						this.RendererOnePointNote.Render(scorePlayer, this, noteEvent);
						break;
					}
				}

				this.RendererDefaultNote.EndRender(scorePlayer, this);
				this.RendererPressNote.EndRender(scorePlayer, this);
				this.RendererHoldNote.EndRender(scorePlayer, this);
				this.RendererDragNote.EndRender(scorePlayer, this);
				this.RendererOnePointNote.EndRender(scorePlayer, this);
				this.RendererNoteTimingEffect.EndRender(scorePlayer, this);
				this.RendererFeverCoolbombEffect.EndRender(scorePlayer, this);

				this.RenderNotesSorter.EndUpdate();

			}

			// 이펙트 #########
			if(!this.DisableEffect)
			{
				// Touch is handled first because it can turn fever on through the fever button.
				// UpdateFeverAnimation then shows that change in the same frame.
				this.UpdateTouch(scorePlayer);
				this.Update321Count(scorePlayer);
				this.UpdateCoolbombAll(scorePlayer);
				this.UpdateFeverAnimation(scorePlayer);
				this.UpdateLifeGauge(scorePlayer);
				this.UpdateJudgementTextInst();
			}
		}
		else if(!this.DisableEffect)
		{
			// Outside the Playing state, only the judgement text is retired, so the last text
			// shown can still finish and hide.
			this.UpdateJudgementTextInst();
		}
	}

	/// <summary>
	/// Freezes the video, touch effects, judgement text, coolbombs and HUD animations by setting
	/// their speed to zero rather than stopping them. Resume can then continue each one from the
	/// frame where it paused.
	/// </summary>
	public void Pause(OBRAZOScorePlayer scorePlayer)
	{
		// disable setting.
		if(this.DisableAll)
		{
			return;
		}

		this.PauseMovie(scorePlayer);
		this.EnableTouch(false);
		this.EnableJudgementText(false);
		this.EnableCoolbombAll(false);
		this.EnableAllHudBaseEffect(false);
	}

	public void Resume(OBRAZOScorePlayer scorePlayer)
	{
		// disable setting.
		if(this.DisableAll)
		{
			return;
		}

		this.ResumeMovie(scorePlayer);
		this.EnableTouch(true);
		this.EnableJudgementText(true);
		this.EnableCoolbombAll(true);
		this.EnableAllHudBaseEffect(true);
	}

	/// <summary>
	/// Keeps the judgement text animating and hides both countdown objects.
	/// </summary>
	public void SetGameOverSpecial(OBRAZOScorePlayer scorePlayer)
	{
		// disable setting.
		if(this.DisableAll)
		{
			return;
		}
		
		this.EnableJudgementText(true);
		this.Count321Top.gameObject.SetActive(false);
		this.Count321Bottom.gameObject.SetActive(false);
	}

	public void Stop(OBRAZOScorePlayer scorePlayer)
	{
		// disable setting.
		if(this.DisableAll)
		{
			return;
		}

		this.StopMovie(scorePlayer);
	}

	/// <summary>
	/// A null texture hides the background object, and any other texture shows it. Nothing happens
	/// when Bg is not assigned.
	/// </summary>
	public void SetBGTexture(Texture tex)
	{
		if(null != this.Bg)
		{
			this.Bg.gameObject.SetActive(null != tex);
			this.Bg.mainTexture = tex;
		}
	}
	#endregion IDMTRenderer

	//======================================================

	#region animation
	public static void EnableAnimation(AnimationState ast)
	{
		// A null state is ignored. Only speed changes, so the current time is kept and the
		// animation resumes where it stopped.
		if(null != ast)
		{
			ast.speed = 1.0f;
		}
	}

	public static void DisableAnimation(AnimationState ast)
	{
		if(null != ast)
		{
			ast.speed = 0.0f;
		}
	}

	/// <summary>
	/// Depth first over the whole tree. On each Animation it changes only the state of the default
	/// clip, so another clip playing on the same component keeps its speed.
	/// </summary>
	private static void EnableAnimationRecursive(Transform t)
	{
		if(t.animation)
		{
			OBRAZOUnityRenderer.EnableAnimation(t.animation[t.animation.clip.name]);
		}
		
		foreach(Transform c in t)
		{
			OBRAZOUnityRenderer.EnableAnimationRecursive(c);
		}
	}

	private static void DisableAnimationRecursive(Transform t)
	{
		if(t.animation)
		{
			OBRAZOUnityRenderer.DisableAnimation(t.animation[t.animation.clip.name]);
		}
		
		foreach(Transform c in t)
		{
			OBRAZOUnityRenderer.DisableAnimationRecursive(c);
		}
	}
	#endregion animation

	#region timeline
	/// <summary>
	/// The offset is positive for rightward lines and negated for leftward ones.
	/// </summary>
	public float GetTimelineCenterOffsetX(bool isRight)
	{
		return isRight ? this.TimelineCenterOffsetX : -this.TimelineCenterOffsetX;
	}

	public float GetTimelineSyncPosOffsetX(bool isRight)
	{
		return isRight ? this.TimelineSyncPixel : -this.TimelineSyncPixel;
	}

	/// <summary>
	/// Draws the main timeline at the current tick. A second copy is drawn on an adjacent line when
	/// the cursor is near a line edge: GetPlusTimeline is tried first, and the sync offset check
	/// runs only if it fails. When neither applies, the copy is hidden and TimelinePlusLineNum is
	/// 0.
	/// </summary>
	private void UpdateTimeline(OBRAZOScorePlayer scorePlayer)
	{
		bool isRight = scorePlayer.IsRightCurTick;

		// Timeline #######
		float tickPos = scorePlayer.TickToPosition(scorePlayer.CurTick, isRight);
		uint line = scorePlayer.GetLine(scorePlayer.CurTick);
		RenderTimeline(scorePlayer, this.Timeline, tickPos, line, isRight);
		
		// TimelinePlus #######
		float plusTickPos;
		uint plusLine;
		uint plusLineNum;
		bool isPlusRight;
		if(GetPlusTimeline(scorePlayer, tickPos, line, isRight, out plusTickPos, out plusLineNum, out plusLine, out isPlusRight)
		|| GetPlusTimelineForSyncPos(scorePlayer, tickPos, line, isRight, out plusTickPos, out plusLineNum, out plusLine, out isPlusRight))
		{
			this.TimelinePlusLineNum = plusLineNum;
			this.TimelinePlus.gameObject.SetActive(true);
			RenderTimeline(scorePlayer, this.TimelinePlus, plusTickPos, plusLine, isPlusRight);
		}
		else
		{
			this.TimelinePlusLineNum = 0;
			this.TimelinePlus.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// x is the line's left edge plus tickPos × width, pushed by TimelineAddPixel in the direction
	/// of travel, and y is the middle of the line. For example, left 100, width 1000, tickPos 0.3
	/// and a 40-pixel add on a rightward line give x 440. The sprite is as tall as the line, and
	/// leftward lines are turned 180° about y to mirror it.
	/// </summary>
	private void RenderTimeline(OBRAZOScorePlayer scorePlayer, CachedGameObjectForNGUI timeline, float tickPos, uint line, bool isRight)
	{
		float h = scorePlayer.LineRect[line].Height;
		Vector2 pos = new Vector2();
		pos.x = (scorePlayer.LineRect[line].Width) * tickPos + scorePlayer.LineRect[line].left;
		pos.x += isRight ? this.TimelineAddPixel : -this.TimelineAddPixel;
		pos.y = scorePlayer.LineRect[line].top + (h * 0.5f);
		pos = NGUIPosition.PixelPosToNGUILocalPos(pos);
		timeline.sprite.color = this.CalcTimelineColor(scorePlayer);
		timeline.transform.localPosition = new Vector3(pos.x, pos.y, 1);
		timeline.transform.localScale = new Vector3(this.TimelineScaleWidth, h, 1);
		if(isRight)
			timeline.transform.localRotation = Quaternion.Euler(0, 0, 0);
		else
			timeline.transform.localRotation = Quaternion.Euler(0, 180, 0);
	}

	/// <summary>
	/// First checks the next line. If the distance from tickPos to the current run's end is within
	/// the next line's start margin, the copy goes that far into the next line. For example, a
	/// rightward end of 0.95 and tickPos 0.93 give a distance of 0.02; with a rightward start
	/// margin of 0.05 the copy sits at 0.03. Otherwise it checks the previous line the same way
	/// with the start and end swapped, but only when the current line number is above 0.
	/// </summary>
	private bool GetPlusTimeline(OBRAZOScorePlayer scorePlayer, float tickPos, uint line, bool isRight,
		out float plusPos, out uint plusLineNum, out uint plusLine, out bool isPlusRight)
	{
		plusPos = 0;
		plusLineNum = scorePlayer.CurLineNumber + 1;
		plusLine = scorePlayer.GetLineFromLineNumber(plusLineNum);
		isPlusRight = this.IsRightDirectionFromLine(scorePlayer, plusLine);
		float pos = isRight ? scorePlayer.Config.TIMELINE_LR_END : scorePlayer.Config.TIMELINE_RL_END;
		float dist = Mathf.Abs(pos - tickPos);
		float startPos = isPlusRight ? scorePlayer.Config.TIMELINE_LR_START : 1.0f - scorePlayer.Config.TIMELINE_RL_START;
		if(startPos >= dist)
		{
			plusPos = isPlusRight ? startPos - dist : 1.0f - (startPos - dist);
			return true;
		}

		// Checking only when CurLineNumber > 0 keeps the uint subtraction below from wrapping.
		if(0 < scorePlayer.CurLineNumber)
		{
			plusLineNum = scorePlayer.CurLineNumber - 1;
			plusLine = scorePlayer.GetLineFromLineNumber(plusLineNum);
			isPlusRight = this.IsRightDirectionFromLine(scorePlayer, plusLine);
			float pos2 = isRight ? scorePlayer.Config.TIMELINE_LR_START : scorePlayer.Config.TIMELINE_RL_START;
			dist = Mathf.Abs(pos2 - tickPos);
			startPos = isPlusRight ? 1.0f - scorePlayer.Config.TIMELINE_LR_END : scorePlayer.Config.TIMELINE_RL_END;
			if(startPos >= dist)
			{
				plusLineNum = 0 < scorePlayer.CurLineNumber ? scorePlayer.CurLineNumber - 1 : 0;
				plusPos = isPlusRight ? 1.0f - (startPos - dist) : startPos - dist;
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Handles the copy caused by the sync offset alone. The offset is first turned into a fraction
	/// of the screen width. A positive offset checks the span just before the end of the current
	/// run and places the copy on the next line. A negative offset checks just after the start and
	/// places it on the previous line. A zero offset returns false.
	/// </summary>
	private bool GetPlusTimelineForSyncPos(OBRAZOScorePlayer scorePlayer, float tickPos, uint line, bool isRight, 
		out float plusPos, out uint plusLineNum, out uint plusLine, out bool isPlusRight)
	{
		plusPos = 0;
		plusLineNum = 0;
		plusLine = 0;
		isPlusRight = false;

		float screen_width = 1.0f * Screen.width;
		float syncPixel = this.TimelineSyncPixel / screen_width;
		float nextPixel = Mathf.Abs(syncPixel);

		// Example on a rightward line: start 0.05 and end 0.95 give a limit of 0.90. A 40-pixel
		// sync on a 1280-wide screen is 0.03125, so position is 0.86875. A tickPos of 0.88 lies in
		// the range with a distance of 0.01125, so a rightward next line gets plusPos -0.02.
		if(0 < syncPixel)				// default Plus
		{
			float startPixel = isRight ? scorePlayer.Config.TIMELINE_LR_START : 1.0f - scorePlayer.Config.TIMELINE_RL_START;
			float center = startPixel;
			float leftLimit = isRight ? scorePlayer.Config.TIMELINE_LR_END - center : scorePlayer.Config.TIMELINE_RL_END + center;
			float position = isRight ? leftLimit - nextPixel : leftLimit + nextPixel;
			float min = System.Math.Min(position, leftLimit);
			float max = System.Math.Max(position, leftLimit);
			if(min <= tickPos && tickPos <= max)
			{
				plusLineNum		= scorePlayer.CurLineNumber + 1;
				plusLine		= scorePlayer.GetLineFromLineNumber(plusLineNum);
				isPlusRight		= this.IsRightDirectionFromLine(scorePlayer, plusLine);
				float dist		= position > tickPos ? position - tickPos : tickPos - position;
				plusPos			= isPlusRight ? -syncPixel + dist : 1.0f + syncPixel - dist;
				return true;
			}
		}
		else if(0 > syncPixel)			// default Minus
		{
			// Only when a previous line exists, since CurLineNumber - 1 on uint would wrap at 0.
			if(0 < scorePlayer.CurLineNumber)
			{
				uint minusLineNum	= scorePlayer.CurLineNumber - 1;
				uint minusLine		= scorePlayer.GetLineFromLineNumber(minusLineNum);
				bool isMinusRight	= this.IsRightDirectionFromLine(scorePlayer, minusLine);

				float endPixel		= isMinusRight ? 1.0f - scorePlayer.Config.TIMELINE_LR_END : scorePlayer.Config.TIMELINE_RL_END;
				float startPixel	= isRight ? scorePlayer.Config.TIMELINE_LR_START : 1.0f - scorePlayer.Config.TIMELINE_RL_START;
				float center		= endPixel + startPixel;
				float leftLimit		= isRight ? center : 1.0f - center;
				float position		= isRight ? leftLimit + nextPixel : leftLimit - nextPixel;
				float min			= System.Math.Min(leftLimit, position);
				float max			= System.Math.Max(leftLimit, position);
				if(min <= tickPos && tickPos <= max)
				{
					plusLineNum		= minusLineNum;
					plusLine		= minusLine;
					isPlusRight		= isMinusRight;
					float dist		= leftLimit > tickPos ? leftLimit - tickPos : tickPos - leftLimit;
					plusPos			= isPlusRight ? 1.0f + dist : -dist;
					return true;
				}
			}
		}

		return false;
	}
	#endregion timeline
	
	#region touch effect
	private void EnableTouch(bool enable)
	{
		if(null != this.TouchEffects)
		{
			if(enable)
			{
				OBRAZOUnityRenderer.EnableAnimationRecursive(this.TouchEffects);
			}
			else
			{
				OBRAZOUnityRenderer.DisableAnimationRecursive(this.TouchEffects);
			}
		}
	}
	
	/// <summary>
	/// Matches this frame's touches to pooled effects. A Began touch takes any free effect. A Moved
	/// or Stationary touch keeps the effect bound to its finger id, or takes a free one if it has
	/// none. Ended or Canceled touches take none, so their effect is hidden by the final loop.
	/// </summary>
	private void UpdateTouch(OBRAZOScorePlayer scorePlayer)
	{
		TouchEffectCache use = null;

		// Buffer: Make new.
		this.TouchEffectCheckBuffer.Clear();
		for(int i=0, len=this.TouchEffectInst.Length; i<len; ++i)
		{
			this.TouchEffectInst[i].use = false;
			this.TouchEffectCheckBuffer.Add(this.TouchEffectInst[i]);
		}

		// Update.
		Vector2 nguiPos;
		TouchEffectCache newTouch = null;
		// The loop stops early once all six effects are claimed.
		if(0 < Input.touchCount)
		{
			{
				for(int i=0, len=Input.touchCount; i<len; ++i)
				{		
					// No available TouchInst
					if(0 == this.TouchEffectCheckBuffer.Count)
						break;

					Touch touch = Input.GetTouch(i);
					nguiPos = NGUIPosition.GamePosToNGUILocalPos(touch.position);
					int key = touch.fingerId;
					newTouch = null;

					// NewTouch
					if(touch.phase == TouchPhase.Began)
					{
						newTouch = this.FindNewTouchInst();
					}
					else if(touch.phase == TouchPhase.Stationary || touch.phase == TouchPhase.Moved)
					{
						// Prev Touch
						newTouch = this.FindOldTouchInst(key);
					}

					if(null == newTouch)
						continue;
					
					// Show runs only for an effect that is not yet visible, so a finger that keeps
					// its effect does not restart the animation every frame.
					if(!newTouch.visible)
					{
						newTouch.Show(key);
					}
					newTouch.use = true;

					// z is -1, the same depth used by the hidden position.
					newTouch.co.transform.localPosition = new Vector3(nguiPos.x, nguiPos.y, -1);
					
					// The fever button is tested for each touch handled in this loop. Touches in
					// the Moved and Stationary phases can also trigger it.
					this.UpdateFeverBtnTouch(scorePlayer, nguiPos);
				}
			}
		}
		
		// Hide Old, not used Touch
		for(int i=0, len=this.TouchEffectInst.Length; i<len; ++i)
		{
			use = this.TouchEffectInst[i];
			if(use.visible && !use.use)
			{
				use.Hide();
			}
		}
	}
	
	/// <summary>
	/// Searches from the end of the buffer and removes the effect it picks. It returns null when
	/// the buffer is empty or when every remaining entry is marked used.
	/// </summary>
	private TouchEffectCache FindNewTouchInst()
	{
		TouchEffectCache newTouch = null;
		if(0 < this.TouchEffectCheckBuffer.Count)
		{
			// Do not so many Touch Effect.
			for(int i=this.TouchEffectCheckBuffer.Count-1; -1 < i; --i)
			{
				if(!this.TouchEffectCheckBuffer[i].use)
				{
					newTouch = this.TouchEffectCheckBuffer[i];
					this.TouchEffectCheckBuffer.RemoveAt(i);
					break;
				}
			}
		}
		return newTouch;
	}
	
	/// <summary>
	/// First looks for the effect already bound to this finger id. If none is found, it falls back
	/// to any free effect, so a touch whose effect was lost still gets one. It returns null only
	/// when the buffer is empty.
	/// </summary>
	private TouchEffectCache FindOldTouchInst(int key)
	{
		TouchEffectCache newTouch = null;
		if(0 < this.TouchEffectCheckBuffer.Count)
		{
			// Do not so many Touch Effect.
			for(int i=this.TouchEffectCheckBuffer.Count-1; -1 < i; --i)
			{
				if(key == this.TouchEffectCheckBuffer[i].key)
				{
					newTouch = this.TouchEffectCheckBuffer[i];
					this.TouchEffectCheckBuffer.RemoveAt(i);
					break;
				}
			}
			
			if(null == newTouch)
			{
				// Prev Find Failed. Select one more.
				newTouch = this.FindNewTouchInst();
			}
		}
		return newTouch;
	}
	#endregion touch effect

	#region fever button
	/// <summary>
	/// Turns fever on only while the program reports a Full gauge and the touch lies inside
	/// FeverBtnPos. It passes the player's current millisecond time.
	/// </summary>
	private void UpdateFeverBtnTouch(OBRAZOScorePlayer scorePlayer, Vector2 pos)
	{
		DMQProgram program = scorePlayer.Program as DMQProgram;
		if(DMQProgram.FEVER_STATE.Full == program.FeverState)
		{
			if(this.FeverBtnPos.Contains(pos))
			{
				program.FeverOn(scorePlayer, scorePlayer.CurMsTime);
			}
		}
	}
	#endregion fever button

	#region obrazo program
	/// <summary>
	/// Subscribes five program events. Close removes the three fever handlers.
	/// </summary>
	private void InitProgram(OBRAZOScorePlayer scorePlayer)
	{
		DMQProgram program = scorePlayer.Program as DMQProgram;
		program.OnEventFeverOff += this.OnFeverOff;
		program.OnEventFeverFull += this.OnFeverFull;
		program.OnEventFeverOn += this.OnFeverOn;
		program.OnLife += this.OnLifeGauge;
		program.OnGaugeRefill += this.OnGaugeRefill;
	}
	#endregion obrazo program

	#region fever state
	/// <summary>
	/// Returns the fever UI to its counting state: the normal gauge loops and the button reads off.
	/// The bonus text with FeverBonusTemp plays only when the change is not immediate and the
	/// on-gauge was showing. The burn effect is removed only for an immediate change; otherwise it
	/// is left to finish.
	/// </summary>
	private void OnFeverOff(DMQProgram program, bool immediate)
	{
		// 애니
		this.FeverTextStart.gameObject.SetActive(false);
		this.FeverTextStart.animation.Stop();
		this.FeverTextLoop.gameObject.SetActive(false);
		this.FeverTextLoop.animation.Stop();
		if(immediate || !this.FeverGaugeOn.gameObject.activeSelf)
		{
			this.FeverTextBonus.gameObject.SetActive(false);
			this.FeverTextBonus.animation.Stop();
		}
		else
		{
			this.FeverTextBonus.gameObject.SetActive(true);
			this.FeverTextBonus.animation.wrapMode = WrapMode.Default;
			this.FeverTextBonus.animation.Play();
			this.FeverTextBonusNum.Value = program.FeverBonusTemp;
		}
		this.FeverBtnGlow.gameObject.SetActive(false);
		this.FeverBtnGlow.animation.Stop();
		this.FeverBtnTextOn.gameObject.SetActive(false);
		this.FeverBtnTextOff.gameObject.SetActive(true);
		this.FeverBtnTextClickMe.gameObject.SetActive(false);
		this.FeverBtnTextClickMe.animation.Stop();
		this.FeverGauge.gameObject.SetActive(true);
		this.FeverGauge.animation.wrapMode = WrapMode.Loop;
		this.FeverGauge.animation.Play();
		this.FeverGaugeFull.gameObject.SetActive(false);
		this.FeverGaugeFull.animation.Stop();
		this.FeverGaugeOn.animation.Stop();
		this.FeverGaugeOn.gameObject.SetActive(false);
		if(immediate)
		{
			this.FeverBtnBurn.animation.Stop();
			this.FeverBtnBurn.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Shows the ready state: the start text plays once, while the button glow, the click-me text
	/// and the full gauge loop. The normal and on gauges are hidden.
	/// </summary>
	private void OnFeverFull(DMQProgram program, bool immediate)
	{
		// 애니
		this.FeverTextStart.gameObject.SetActive(true);
		this.FeverTextStart.animation.wrapMode = WrapMode.Default;
		this.FeverTextStart.animation.Play();
		this.FeverTextLoop.gameObject.SetActive(false);
		this.FeverTextLoop.animation.Stop();
		this.FeverTextBonus.gameObject.SetActive(false);
		this.FeverTextBonus.animation.Stop();
		this.FeverBtnGlow.gameObject.SetActive(true);
		this.FeverBtnGlow.animation.wrapMode = WrapMode.Loop;
		this.FeverBtnGlow.animation.Play();
		this.FeverBtnTextOn.gameObject.SetActive(false);
		this.FeverBtnTextOff.gameObject.SetActive(false);
		this.FeverBtnTextClickMe.gameObject.SetActive(true);
		this.FeverBtnTextClickMe.animation.wrapMode = WrapMode.Loop;
		this.FeverBtnTextClickMe.animation.Play();
		this.FeverGauge.gameObject.SetActive(false);
		this.FeverGauge.animation.Stop();
		this.FeverGaugeFull.gameObject.SetActive(true);
		this.FeverGaugeFull.animation.wrapMode = WrapMode.Loop;
		this.FeverGaugeFull.animation.Play();
		this.FeverGaugeOn.gameObject.SetActive(false);
		this.FeverGaugeOn.animation.Stop();
	}

	/// <summary>
	/// Switches to the active state. The glow starts only if it is not already active and playing,
	/// so a glow left over from the full state keeps its phase. The on-gauge loops and both fills
	/// are set to full width.
	/// </summary>
	private void OnFeverOn(DMQProgram program, long msTime)
	{
		// 애니
		this.FeverTextLoop.gameObject.SetActive(false);
		this.FeverTextLoop.animation.Stop();
		this.FeverTextBonus.gameObject.SetActive(false);
		this.FeverTextBonus.animation.Stop();
		if(!this.FeverBtnGlow.gameObject.activeSelf)
		{
			this.FeverBtnGlow.gameObject.SetActive(true);
			if(!this.FeverBtnGlow.animation.isPlaying)
			{
				this.FeverBtnGlow.animation.wrapMode = WrapMode.Loop;
				this.FeverBtnGlow.animation.Play();
			}
		}
		this.FeverBtnTextOn.gameObject.SetActive(true);
		this.FeverBtnTextOff.gameObject.SetActive(false);
		this.FeverBtnTextClickMe.gameObject.SetActive(false);
		this.FeverBtnTextClickMe.animation.Stop();
		this.FeverGauge.gameObject.SetActive(false);
		this.FeverGauge.animation.Stop();
		this.FeverGaugeFull.gameObject.SetActive(false);
		this.FeverGaugeFull.animation.Stop();
		this.FeverGaugeOn.gameObject.SetActive(true);
		this.FeverGaugeOn.animation.wrapMode = WrapMode.Loop;
		this.FeverGaugeOn.animation.Play();

		// fever is not counting.
		this.UpdateFeverGauge(1.0f);
	}
	#endregion fever state

	#region fever ui
	/// <summary>
	/// t is the fever fraction from 0 to 1. While the on-gauge is active, the two fills grow to t ×
	/// full width. While the normal gauge is active, the two covers shrink to (1 - t) × their
	/// width; a cover 100 wide at t 0.25 becomes 75. In the full state both objects are inactive
	/// and nothing changes.
	/// </summary>
	private void UpdateFeverGauge(float t)
	{
		if(this.FeverGaugeOn.gameObject.activeSelf)
		{
			Vector2 scale = this.FeverGaugeOnFill1.transform.localScale;
			scale.x = t * this.FeverGaugeOnFillWidth;
			this.FeverGaugeOnFill1.transform.localScale = scale;
			this.FeverGaugeOnFill2.transform.localScale = scale;
		}
		else if(this.FeverGauge.gameObject.activeSelf)
		{
			Vector2 scale = this.FeverGaugeLeftCover.transform.localScale;
			scale.x = (1.0f - t) * this.FeverGaugeLeftCoverWidth;
			this.FeverGaugeLeftCover.transform.localScale = scale;
			scale = this.FeverGaugeRightCover.transform.localScale;
			scale.x = (1.0f - t) * this.FeverGaugeRightCoverWidth;
			this.FeverGaugeRightCover.transform.localScale = scale;
		}
	}

	/// <summary>
	/// Crops the UV width and scales the gauge by t, so the texture is not stretched. For example,
	/// a full width of 200 at t 0.4 gives 80. Whenever the gauge grew since the last call, the burn
	/// effect is restarted at the gauge's new right edge.
	/// </summary>
	private void UpdateFeverBtnGauge(float t)
	{
		Rect uv = new Rect(this.FeverBtnGaugeUV.xMin, this.FeverBtnGaugeUV.yMin, this.FeverBtnGaugeUV.width * t, this.FeverBtnGaugeUV.height);
		this.FeverBtnGaugeSprite.UV = uv;
		float w = this.FeverBtnGaugeWidth * t;
		if(this.FeverBtnGauge.transform.localScale.x < w)
		{
			if(!this.FeverBtnBurn.gameObject.activeSelf)
			{
				this.FeverBtnBurn.gameObject.SetActive(true);
			}
			this.FeverBtnBurn.animation.Stop();
			this.FeverBtnBurn.animation.wrapMode = WrapMode.Default;
			this.FeverBtnBurn.animation.Play();
			this.FeverBtnBurn.transform.localPosition = new Vector3(this.FeverBtnGauge.transform.localPosition.x + w, this.FeverBtnGauge.transform.localPosition.y, this.FeverBtnBurn.transform.localPosition.z);
		}
		this.FeverBtnGauge.transform.localScale = new Vector3(w, this.FeverBtnGauge.transform.localScale.y);
	}

	/// <summary>
	/// Runs each frame. In the On state it hides the start text once that has finished. Otherwise,
	/// with a full gauge, it swaps the finished start text for the looping text. It retires a
	/// finished bonus text and redraws both gauges from the program value.
	/// </summary>
	private void UpdateFeverAnimation(OBRAZOScorePlayer scorePlayer)
	{
		DMQProgram program = scorePlayer.Program as DMQProgram;
		if(DMQProgram.FEVER_STATE.On == program.FeverState)
		{
			if(this.FeverTextStart.gameObject.activeSelf && !this.FeverTextStart.animation.isPlaying)
			{
				this.FeverTextStart.gameObject.SetActive(false);
				this.FeverTextStart.animation.Stop();
			}
		}
		else
		{
			if(1.0f <= program.FeverGauge)
			{
				if(this.FeverTextStart.gameObject.activeSelf && !this.FeverTextStart.animation.isPlaying)
				{
					this.FeverTextStart.gameObject.SetActive(false);
					this.FeverTextLoop.gameObject.SetActive(true);
					this.FeverTextLoop.animation.wrapMode = WrapMode.Loop;
					this.FeverTextLoop.animation.Play();
				}
				if(this.FeverTextLoop.gameObject.activeSelf)
				{
					// Playback speed is the tempo divided by 120 and by the measures per line; for
					// example, tempo 150 with 2 measures gives 0.625.
					this.FeverTextLoop.defaultAnimState.speed = scorePlayer.Score.Tempo / 120.0f / scorePlayer.OneLineMeasure;	// by 120 BPM and TimeSignature
				}
			}
		}

		if(this.FeverTextBonus.gameObject.activeSelf && !this.FeverTextBonus.animation.isPlaying)
		{
			this.FeverTextBonus.gameObject.SetActive(false);
			this.FeverTextBonus.animation.Stop();
		}
		
		this.UpdateFeverGauge(program.FeverGauge);
		this.UpdateFeverBtnGauge(program.FeverGauge);
	}
	#endregion fever ui

	#region 321 count
	/// <summary>
	/// Places one countdown object at the edge where its line begins: the left edge for rightward
	/// lines and the right edge for leftward ones. For leftward lines the object's x scale is
	/// negated and the three digits are turned 180° about y, which flips them back. The animation
	/// is then frozen at time 0, and Update321Count drives it by normalized time.
	/// </summary>
	private void Init321Count(OBRAZOScorePlayer scorePlayer, int lineIdx, CachedGameObjectForNGUI select)
	{
		select.gameObject.SetActive(true);
		select.animation.wrapMode = WrapMode.Loop;
		select.animation.Play();
		OBRAZORect rect = scorePlayer.LineRect[lineIdx];
		float posY = rect.top + (rect.bottom - rect.top) * 0.5f;
		Vector2 pos;
		float scaleX = select.transform.localScale.x;
		if(this.IsRightDirectionFromLine(scorePlayer, (uint)lineIdx))
		{
			pos = NGUIPosition.PixelPosToNGUILocalPos(rect.left, posY);
		}
		else
		{
			pos = NGUIPosition.PixelPosToNGUILocalPos(rect.right, posY);
			scaleX = -scaleX;

			select.transform.Find("Count_1").transform.localRotation = Quaternion.Euler(0, 180, 0);
			select.transform.Find("Count_2").transform.localRotation = Quaternion.Euler(0, 180, 0);
			select.transform.Find("Count_3").transform.localRotation = Quaternion.Euler(0, 180, 0);
		}
		select.transform.localPosition = new Vector3(pos.x, pos.y, select.transform.localPosition.z);
		
		// 라인 사이즈 NGUI 픽셀 비율적용.
		float scaleY = (rect.bottom - rect.top) / 256.0f;
		select.transform.localScale = new Vector3(scaleX, scaleY, select.transform.localScale.z);
		
		select.animation.Play();
		select.defaultAnimState.time = 0.0f;
		select.defaultAnimState.speed = 0.0f;
	}

	/// <summary>
	/// OneLineMeasure × BPM is used as a count of beats per line, and the current tick in beats is
	/// taken modulo it. The countdown shows during the last three beats of each line. For example,
	/// 8 beats per line gives a threshold of 5; at CurTick 3120 with TPB 480 the position is 6.5
	/// beats, so time is 1.5 and the normalized time is 0.5.
	/// </summary>
	private void Update321Count(OBRAZOScorePlayer scorePlayer)
	{
		uint measureTick = scorePlayer.OneLineMeasure * scorePlayer.Score.BPM;		// by TimeSignature and Tempo.
		uint lessThan3 = measureTick - 3;
		float renderTick = ((float)scorePlayer.CurTick / (float)scorePlayer.Score.TPB);
		float renderTickMod = renderTick % (float)measureTick;
		if((float)lessThan3 <= renderTickMod)
		{
			float time = renderTickMod - (float)lessThan3;
			float norm = time / 3.0f;		// 출력 StateTime이 3으로 결합.
			
			uint curLine = scorePlayer.CurLine;
			CachedGameObjectForNGUI select = null;
			if(0 == curLine)
			{
				select = this.Count321Bottom;
				this.Count321Top.gameObject.SetActive(false);
			}
			else
			{
				select = this.Count321Top;
				this.Count321Bottom.gameObject.SetActive(false);
			}
			select.gameObject.SetActive(true);
			select.defaultAnimState.normalizedTime = norm;
		}
		else
		{
			this.Count321Top.gameObject.SetActive(false);
			this.Count321Bottom.gameObject.SetActive(false);
		}
	}
	#endregion 321 count

	#region hud base effect
	/// <summary>
	/// Freezes or unfreezes the HUD tree and both countdown objects, whose speed Init321Count sets
	/// to zero.
	/// </summary>
	private void EnableAllHudBaseEffect(bool enable)
	{
		if(enable)
		{
			OBRAZOUnityRenderer.EnableAnimationRecursive(this.HudBase.transform);
			OBRAZOUnityRenderer.EnableAnimationRecursive(this.Count321Top.transform);
			OBRAZOUnityRenderer.EnableAnimationRecursive(this.Count321Bottom.transform);
		}
		else
		{
			OBRAZOUnityRenderer.DisableAnimationRecursive(this.HudBase.transform);
			OBRAZOUnityRenderer.DisableAnimationRecursive(this.Count321Top.transform);
			OBRAZOUnityRenderer.DisableAnimationRecursive(this.Count321Bottom.transform);
		}
	}

	/// <summary>
	/// Passes StopAnim to ForEachRecursive.Run for the HudBase tree, so each Animation it visits is
	/// stopped.
	/// </summary>
	private void StopAllHudBaseEffect()
	{
		ForEachRecursive.Run<Animation>(this.HudBase.transform, OBRAZOUnityRenderer.StopAnim);
	}

	private static void StopAnim(Animation x)
	{
		x.Stop();
	}
	#endregion hud base effect

	#region judgement
	/// <summary>
	/// Called for each judged note. It starts the coolbomb for the note type, shows judgement text
	/// and pushes score and max combo to the top bar. Nothing runs when all rendering or effects
	/// are disabled. obrazoPos is in pixels: coolbombs use it converted to NGUI space, and the text
	/// uses the pixel value.
	/// </summary>
	public void OnUpdateJudgement(OBRAZOScorePlayer scorePlayer, OBRAZOScoreEvent noteEvent, OBRAZOPoint obrazoPos)
	{
		// disable setting.
		if(this.DisableAll)
		{
			return;
		}

		if(this.DisableEffect)
			return;
		
		Vector2 pos = obrazoPos.ToVector2();
		Vector2 ngPos = NGUIPosition.PixelPosToNGUILocalPos(pos);

		// Coolbombs
		switch(noteEvent.NoteType)
		{
		case OBRAZODefine.ENUM_NOTETYPE_DEFAULT:
			this.RenderCoolbombDefault(scorePlayer, noteEvent, ngPos);
			break;
		case OBRAZODefine.ENUM_NOTETYPE_PRESS:
			this.RenderCoolbombPress(scorePlayer, noteEvent, ngPos);
			break;
		case OBRAZODefine.ENUM_NOTETYPE_HOLD:
		case OBRAZODefine.ENUM_NOTETYPE_FORCED_FRONT_HOLD:
		case OBRAZODefine.ENUM_NOTETYPE_FORCED_REAR_HOLD:
			this.RenderCoolbombHold(scorePlayer, noteEvent, ngPos);
			break;
		case OBRAZODefine.ENUM_NOTETYPE_DRAG:
			this.RenderCoolbombDrag(scorePlayer, noteEvent, ngPos);
			break;
		case OBRAZODefine.ENUM_NOTETYPE_ONEPOINT:
		case OBRAZODefine.ENUM_NOTETYPE_FORCED_FRONT_ONEPOINT:
		case OBRAZODefine.ENUM_NOTETYPE_FORCED_REAR_ONEPOINT:
			if(noteEvent.IsLongNote)
			{
				this.RenderCoolbombOnePointLong(scorePlayer, noteEvent, ngPos);
			}
			else
			{
				this.RenderCoolbombOnePoint(scorePlayer, noteEvent, ngPos);
			}
			break;
		}

		// Text
		DMQProgram program = scorePlayer.Program as DMQProgram;
		// For a break-shield note, text is shown only in the frame whose current tick equals
		// BreakShieldTick. Other notes show text on every call, with Special2 == 1 choosing the
		// lucky text.
		if(noteEvent.BreakShield)
		{
			if(noteEvent.BreakShieldTick == scorePlayer.CurTick)
			{
				this.RenderJudgementText(scorePlayer, false, noteEvent.Judgement, noteEvent.Combo, pos, (int)program.CurrentPlayData.CurCombo);
			}
		}
		else
		{
			this.RenderJudgementText(scorePlayer, (1 == noteEvent.Special2) ? true : false, noteEvent.Judgement, noteEvent.Combo, pos, (int)program.CurrentPlayData.CurCombo);
		}

		// Score
		this.UpdateScore((int)program.CurrentPlayData.PlainScore);
		this.UpdateMaxCombo((int)program.CurrentPlayData.MaxCombo);
	}
	#endregion judgement

	#region coolbombs
	/// <summary>
	/// Allocates every coolbomb pool at PlayTrackCnt entries and fills each slot with a hidden,
	/// stopped clone. It also clears the drag tracking array.
	/// </summary>
	private void BuildCoolbombs()
	{
		// 리소스 생성
		this.CoolbombInstDefault			= new CachedGameObjectForNGUI[this.PlayTrackCnt];
		this.CoolbombInstLucky				= new CachedGameObjectForNGUI[this.PlayTrackCnt];
		this.CoolbombInstOnePointStart		= new CachedGameObjectForNGUI[this.PlayTrackCnt];
		this.CoolbombInstOnePointNote		= new CachedGameObjectForNGUI[this.PlayTrackCnt];
		this.CoolbombInstOnePointLongStart	= new CachedGameObjectForNGUI[this.PlayTrackCnt];
		this.CoolbombInstOnePointLast		= new CachedGameObjectForNGUI[this.PlayTrackCnt];
		this.CoolbombInstOnePointLine		= new CachedGameObjectForNGUI[this.PlayTrackCnt];
		this.CoolbombInstHoldStart			= new CachedGameObjectForNGUI[this.PlayTrackCnt];
		this.CoolbombInstHoldLast			= new CachedGameObjectForNGUI[this.PlayTrackCnt];
		this.CoolbombInstHoldLine			= new CachedGameObjectForNGUI[this.PlayTrackCnt];
		this.CoolbombInstHoldLineNext		= new CachedGameObjectForNGUI[this.PlayTrackCnt];
		this.CoolbombInstDragLine			= new CachedGameObjectForNGUI[this.PlayTrackCnt];
		this.CoolbombInstDragLast			= new CachedGameObjectForNGUI[this.PlayTrackCnt];
		this.CoolbombDragNoteRun			= new OBRAZOScoreEvent[this.PlayTrackCnt];
		for(int i=0, len=this.PlayTrackCnt; i<len; ++i)
		{
			this.CoolbombInstDefault[i] = this.InstantiatePrefabCoolbomb(this.CoolbombPrefabDefault);
			this.CoolbombInstLucky[i] = this.InstantiatePrefabCoolbomb(this.CoolbombPrefabLucky);
			this.CoolbombInstOnePointStart[i] = this.InstantiatePrefabCoolbomb(this.CoolbombPrefabOnePointStart);
			this.CoolbombInstOnePointNote[i] = this.InstantiatePrefabCoolbomb(this.CoolbombPrefabOnePointNote);
			this.CoolbombInstOnePointLongStart[i] = this.InstantiatePrefabCoolbomb(this.CoolbombPrefabOnePointLongStart);
			this.CoolbombInstOnePointLast[i] = this.InstantiatePrefabCoolbomb(this.CoolbombPrefabOnePointLast);
			this.CoolbombInstOnePointLine[i] = this.InstantiatePrefabCoolbomb(this.CoolbombPrefabOnePointLine);
			this.CoolbombInstHoldStart[i] = this.InstantiatePrefabCoolbomb(this.CoolbombPrefabHoldStart);
			this.CoolbombInstHoldLast[i] = this.InstantiatePrefabCoolbomb(this.CoolbombPrefabHoldLast);
			this.CoolbombInstHoldLine[i] = this.InstantiatePrefabCoolbomb(this.CoolbombPrefabHoldLine);
			this.CoolbombInstHoldLineNext[i] = this.InstantiatePrefabCoolbomb(this.CoolbombPrefabHoldLine);
			this.CoolbombInstDragLine[i] = this.InstantiatePrefabCoolbomb(this.CoolbombPrefabDragLine);
			this.CoolbombInstDragLast[i] = this.InstantiatePrefabCoolbomb(this.CoolbombPrefabDragLast);
		}
	}
	
	/// <summary>
	/// The prefab's scale is saved before reparenting under Coolbombs and restored afterwards,
	/// because Unity keeps the world scale when the parent changes. The clone starts stopped and
	/// hidden.
	/// </summary>
	private CachedGameObjectForNGUI InstantiatePrefabCoolbomb(GameObject prefab)
	{
		CachedGameObjectForNGUI inst = new CachedGameObjectForNGUI(Object.Instantiate(prefab) as GameObject);
		Vector3 scale = inst.transform.localScale;
		inst.transform.parent = this.Coolbombs;
		inst.transform.localScale = scale;
		inst.animation.Stop();
		inst.animation.enabled = true;
		inst.transform.localPosition = new Vector3(0, 0, 0);
		inst.AnimationPlayAndShow(false);
		return inst;
	}
	
	/// <summary>
	/// The wrap mode sets how long a coolbomb lives. Default plays once and UpdateCoolbomb hides it
	/// when done. Loop stays until stopped explicitly and is the only mode UpdateLongCoolbomb
	/// moves.
	/// </summary>
	private void PlayCoolbomb(CachedGameObjectForNGUI coolbomb, Vector2 pos, WrapMode wrapMode)
	{
		coolbomb.animation.wrapMode = wrapMode;
		coolbomb.AnimationPlayAndShow(true);
		coolbomb.transform.localPosition = new Vector3(pos.x, pos.y, 0);
	}
	
	private void MoveCoolbomb(CachedGameObjectForNGUI coolbomb, Vector2 pos)
	{
		coolbomb.transform.localPosition = new Vector3(pos.x, pos.y, 0);
	}
	
	private void StopCoolbomb(CachedGameObjectForNGUI coolbomb)
	{
		coolbomb.AnimationPlayAndShow(false);
	}
	
	/// <summary>
	/// Hides an active one-shot coolbomb once its animation stops or passes normalized time 1.
	/// Looping coolbombs are left alone.
	/// </summary>
	private void UpdateCoolbomb(CachedGameObjectForNGUI coolbomb)
	{
		if(coolbomb.gameObject.activeSelf && coolbomb.animation.wrapMode == WrapMode.Default)
		{
			if(!coolbomb.animation.isPlaying || 1.0f <= coolbomb.defaultAnimState.normalizedTime)
			{
				this.StopCoolbomb(coolbomb);
			}
		}
	}
	
	private void UpdateLongCoolbomb(CachedGameObjectForNGUI coolbomb, Vector2 pos)
	{
		if(coolbomb.gameObject.activeSelf && coolbomb.animation.wrapMode == WrapMode.Loop)
		{
			this.MoveCoolbomb(coolbomb, pos);
		}
	}
	
	/// <summary>
	/// The first pass retires finished one-shot coolbombs. The second pass moves the looping ones:
	/// the one-point line follows CoolbombLinePos, the hold line does so while the hold renderer
	/// reports it alive, and the drag line follows its stored drag event.
	/// </summary>
	private void UpdateCoolbombAll(OBRAZOScorePlayer scorePlayer)
	{
		for(int i=0, len=this.PlayTrackCnt; i<len; ++i)
		{
			this.UpdateCoolbomb(this.CoolbombInstDefault[i]);
			this.UpdateCoolbomb(this.CoolbombInstLucky[i]);
			this.UpdateCoolbomb(this.CoolbombInstOnePointStart[i]);
			this.UpdateCoolbomb(this.CoolbombInstOnePointNote[i]);
			this.UpdateCoolbomb(this.CoolbombInstOnePointLongStart[i]);
			this.UpdateCoolbomb(this.CoolbombInstOnePointLast[i]);
			this.UpdateCoolbomb(this.CoolbombInstOnePointLine[i]);
			this.UpdateCoolbomb(this.CoolbombInstHoldStart[i]);
			this.UpdateCoolbomb(this.CoolbombInstHoldLast[i]);
			this.UpdateCoolbomb(this.CoolbombInstHoldLine[i]);
			this.UpdateCoolbomb(this.CoolbombInstHoldLineNext[i]);
			this.UpdateCoolbomb(this.CoolbombInstDragLine[i]);
			this.UpdateCoolbomb(this.CoolbombInstDragLast[i]);
		}
		
		for(uint trackIdx=0; trackIdx<scorePlayer.PlayTrackCnt; ++trackIdx)
		{
			this.UpdateLongCoolbomb(this.CoolbombInstOnePointLine[trackIdx], this.CoolbombLinePos[trackIdx]);
			
			if(this.RendererHoldNote.IsLineCoolbombAlived[trackIdx])
			{
				this.UpdateLongCoolbomb(this.CoolbombInstHoldLine[trackIdx], this.CoolbombLinePos[trackIdx]);
				
				if(this.RendererHoldNote.IsAddedLineCoolbombAlived[trackIdx])
				{
					Vector2 otherPos = NGUIPosition.PixelPosToNGUILocalPos(this.RendererHoldNote.AddedCoolbombPos[trackIdx]);
					// The extra hold line takes its animation time from the main hold line and is
					// sampled at once, so both loops run in step from their first frame.
					if(!this.CoolbombInstHoldLineNext[trackIdx].gameObject.activeSelf)
					{
						this.PlayCoolbomb(this.CoolbombInstHoldLineNext[trackIdx], otherPos, WrapMode.Loop);
						this.CoolbombInstHoldLineNext[trackIdx].defaultAnimState.time = this.CoolbombInstHoldLine[trackIdx].defaultAnimState.time;
						this.CoolbombInstHoldLineNext[trackIdx].animation.Sample();
					}
					else
					{
						this.UpdateLongCoolbomb(this.CoolbombInstHoldLineNext[trackIdx], otherPos);
					}
				}
			}
			if(this.CoolbombInstHoldLineNext[trackIdx].gameObject.activeSelf)
			{
				// The extra line is stopped when either hold flag drops or when the added
				// position's x is float.MinValue, which the hold renderer uses as a marker.
				if(!this.RendererHoldNote.IsLineCoolbombAlived[trackIdx] || !this.RendererHoldNote.IsAddedLineCoolbombAlived[trackIdx] || float.MinValue == this.RendererHoldNote.AddedCoolbombPos[trackIdx].x)
				{
					this.StopCoolbomb(this.CoolbombInstHoldLineNext[trackIdx]);
				}
			}
			
			if(null != this.CoolbombDragNoteRun[trackIdx])
			{
				Vector2 pos = NGUIPosition.PixelPosToNGUILocalPos(this.RendererDragNote.CalcDragNotePos(scorePlayer, this, this.CoolbombDragNoteRun[trackIdx]));
				this.UpdateLongCoolbomb(this.CoolbombInstDragLine[trackIdx], pos);
			}
		}
	}
	
	/// <summary>
	/// Hides every coolbomb on every track and forgets the tracked drag events, so no line keeps
	/// following a note from a previous play.
	/// </summary>
	private void StopCoolbombAll()
	{
		for(int i=0, len=this.PlayTrackCnt; i<len; ++i)
		{
			this.StopCoolbomb(this.CoolbombInstDefault[i]);
			this.StopCoolbomb(this.CoolbombInstLucky[i]);
			this.StopCoolbomb(this.CoolbombInstOnePointStart[i]);
			this.StopCoolbomb(this.CoolbombInstOnePointNote[i]);
			this.StopCoolbomb(this.CoolbombInstOnePointLongStart[i]);
			this.StopCoolbomb(this.CoolbombInstOnePointLast[i]);
			this.StopCoolbomb(this.CoolbombInstOnePointLine[i]);
			this.StopCoolbomb(this.CoolbombInstHoldStart[i]);
			this.StopCoolbomb(this.CoolbombInstHoldLast[i]);
			this.StopCoolbomb(this.CoolbombInstHoldLine[i]);
			this.StopCoolbomb(this.CoolbombInstHoldLineNext[i]);
			this.StopCoolbomb(this.CoolbombInstDragLine[i]);
			this.StopCoolbomb(this.CoolbombInstDragLast[i]);
		}
		
		for(int i=0, len=this.PlayTrackCnt; i<len; ++i)
		{
			this.CoolbombDragNoteRun[i] = null;
		}
	}
	
	/// <summary>
	/// Any exception while walking the tree is logged with the Coolbombs reference and then
	/// swallowed, so pausing or resuming carries on.
	/// </summary>
	private void EnableCoolbombAll(bool enable)
	{
		try
		{
			if(enable)
			{
				OBRAZOUnityRenderer.EnableAnimationRecursive(this.Coolbombs);
			}
			else
			{
				OBRAZOUnityRenderer.DisableAnimationRecursive(this.Coolbombs);
			}
		}
		catch(System.Exception ex)
		{
			Debug.LogWarning("EXCEPTION: COOLBOMBS = " + this.Coolbombs);
			Debug.LogException(ex);
		}
	}
	
	/// <summary>
	/// Misses (NONE) and BREAK judgements play nothing. Special2 == 1 uses the lucky burst instead
	/// of the default one.
	/// </summary>
	public void RenderCoolbombDefault(OBRAZOScorePlayer scorePlayer, OBRAZOScoreEvent noteEvent, Vector2 pos)
	{
		if(noteEvent.Judgement != OBRAZODefine.ENUM_JUDGEMENT_NONE
		&& noteEvent.Judgement != OBRAZODefine.ENUM_JUDGEMENT_BREAK)
		{
			if(1 == noteEvent.Special2)			// Lucky
			{
				this.PlayCoolbomb(this.CoolbombInstLucky[noteEvent.TrackIdx], pos, WrapMode.Default);
			}
			else
			{
				this.PlayCoolbomb(this.CoolbombInstDefault[noteEvent.TrackIdx], pos, WrapMode.Default);
			}
		}
	}
	
	public void RenderCoolbombPress(OBRAZOScorePlayer scorePlayer, OBRAZOScoreEvent noteEvent, Vector2 pos)
	{
		if(noteEvent.Judgement != OBRAZODefine.ENUM_JUDGEMENT_NONE
		&& noteEvent.Judgement != OBRAZODefine.ENUM_JUDGEMENT_BREAK)
		{
			this.PlayCoolbomb(this.CoolbombInstDefault[noteEvent.TrackIdx], pos, WrapMode.Default);
		}
	}
	
	/// <summary>
	/// The start burst plays at the group's first note, on that note's track. A later note in the
	/// group also plays a note burst at its own position.
	/// </summary>
	public void RenderCoolbombOnePoint(OBRAZOScorePlayer scorePlayer, OBRAZOScoreEvent noteEvent, Vector2 pos)
	{
		int trackIdx = (int)noteEvent.TrackIdx;
		if(noteEvent.Judgement != OBRAZODefine.ENUM_JUDGEMENT_NONE
		&& noteEvent.Judgement != OBRAZODefine.ENUM_JUDGEMENT_BREAK)
		{
			Vector2 realPos = noteEvent.FirstNote.RealPosition.ToVector2();
			Vector2 firstNgPos = NGUIPosition.PixelPosToNGUILocalPos(realPos);
			this.PlayCoolbomb(this.CoolbombInstOnePointStart[noteEvent.FirstNote.TrackIdx], firstNgPos, WrapMode.Default);
			if(noteEvent != noteEvent.FirstNote)
			{
				this.PlayCoolbomb(this.CoolbombInstOnePointNote[trackIdx], pos, WrapMode.Default);
			}
		}
	}
	
	/// <summary>
	/// A successful first judgement starts the start burst and the line as loops. The end judgement
	/// stops both and plays the last burst at the end position. A break-shield mid judgement turns
	/// the start into a one-shot on the first judgement, or stops it if it was looping. A failed
	/// judgement stops all three.
	/// </summary>
	public void RenderCoolbombOnePointLong(OBRAZOScorePlayer scorePlayer, OBRAZOScoreEvent noteEvent, Vector2 pos)
	{
		int trackIdx = (int)noteEvent.TrackIdx;
		if(noteEvent.Judgement != OBRAZODefine.ENUM_JUDGEMENT_NONE
		&& noteEvent.Judgement != OBRAZODefine.ENUM_JUDGEMENT_BREAK)
		{
			Vector2 realPos = noteEvent.FirstNote.RealPosition.ToVector2();
			Vector2 firstNgPos = NGUIPosition.PixelPosToNGUILocalPos(realPos);
			if(!noteEvent.IsEndJudgement)
			{
				if(noteEvent.BreakShield)
				{
					bool isAlived = WrapMode.Loop == this.CoolbombInstOnePointLongStart[trackIdx].animation.wrapMode;
					if(noteEvent.IsFirstJudgement)
					{
						this.PlayCoolbomb(this.CoolbombInstOnePointLongStart[trackIdx], firstNgPos, WrapMode.Default);
					}
					else if(isAlived)
					{
						this.StopCoolbomb(this.CoolbombInstOnePointLongStart[trackIdx]);
					}
					if(this.CoolbombInstOnePointLine[trackIdx].animation.isPlaying)
					{
						this.StopCoolbomb(this.CoolbombInstOnePointLine[trackIdx]);
					}
				}
				else if(noteEvent.IsFirstJudgement)
				{
					this.PlayCoolbomb(this.CoolbombInstOnePointLongStart[trackIdx], firstNgPos, WrapMode.Loop);
					Vector2 viewPos = this.CoolbombLinePos[trackIdx];
					// On another row the line takes the note's y. On the same row it takes
					// whichever x lies further along the direction of travel, so the line never
					// starts behind the note.
					if(pos.y != viewPos.y)
					{
						viewPos.y = pos.y;
					}
					else
					{
						bool isRight = noteEvent.IsRight;
						if(isRight && viewPos.x < pos.x || !isRight && viewPos.x > pos.x)
						{
							viewPos.x = pos.x;
						}
					}
					this.PlayCoolbomb(this.CoolbombInstOnePointLine[trackIdx], viewPos, WrapMode.Loop);
				}
			}
			else
			{
				realPos = noteEvent.RealPositionEnd.ToVector2();
				Vector2 endNgPos = NGUIPosition.PixelPosToNGUILocalPos(realPos);
				this.StopCoolbomb(this.CoolbombInstOnePointLongStart[trackIdx]);
				this.StopCoolbomb(this.CoolbombInstOnePointLine[trackIdx]);
				this.PlayCoolbomb(this.CoolbombInstOnePointLast[trackIdx], endNgPos, WrapMode.Default);
			}
		}
		else
		{
			this.StopCoolbomb(this.CoolbombInstOnePointLongStart[trackIdx]);
			this.StopCoolbomb(this.CoolbombInstOnePointLine[trackIdx]);
			this.StopCoolbomb(this.CoolbombInstOnePointLast[trackIdx]);
		}
	}
	
	/// <summary>
	/// Works like the long one-point case, with a second line instance. One difference: when the
	/// note is on another row, the hold line takes the note's whole position, not just its y. An
	/// end judgement with a break shield plays nothing.
	/// </summary>
	public void RenderCoolbombHold(OBRAZOScorePlayer scorePlayer, OBRAZOScoreEvent noteEvent, Vector2 pos)
	{
		int trackIdx = (int)noteEvent.TrackIdx;
		if(noteEvent.Judgement != OBRAZODefine.ENUM_JUDGEMENT_NONE
		&& noteEvent.Judgement != OBRAZODefine.ENUM_JUDGEMENT_BREAK)
		{
			if(!noteEvent.IsEndJudgement)
			{
				if(noteEvent.BreakShield)
				{
					bool isAlived = WrapMode.Loop == this.CoolbombInstHoldStart[trackIdx].animation.wrapMode;
					if(noteEvent.IsFirstJudgement)
					{
						this.PlayCoolbomb(this.CoolbombInstHoldStart[trackIdx], pos, WrapMode.Default);
					}
					else if(isAlived)
					{
						this.StopCoolbomb(this.CoolbombInstHoldStart[trackIdx]);
					}
					if(this.CoolbombInstHoldLine[trackIdx].animation.isPlaying)
					{
						this.StopCoolbomb(this.CoolbombInstHoldLine[trackIdx]);
					}
					if(this.CoolbombInstHoldLineNext[trackIdx].animation.isPlaying)
					{
						this.StopCoolbomb(this.CoolbombInstHoldLineNext[trackIdx]);
					}
				}
				else if(noteEvent.IsFirstJudgement)
				{
					this.PlayCoolbomb(this.CoolbombInstHoldStart[trackIdx], pos, WrapMode.Loop);
					Vector2 viewPos = this.CoolbombLinePos[trackIdx];
					if(pos.y != viewPos.y)
					{
						viewPos = pos;
					}
					else
					{
						bool isRight = noteEvent.IsRight;
						if(isRight && viewPos.x < pos.x || !isRight && viewPos.x > pos.x)
						{
							viewPos.x = pos.x;
						}
					}
					this.PlayCoolbomb(this.CoolbombInstHoldLine[trackIdx], viewPos, WrapMode.Loop);
				}
			}
			else if(!noteEvent.BreakShield)
			{
				Vector2 realPos = noteEvent.RealPositionEnd.ToVector2();
				Vector2 endNgPos = NGUIPosition.PixelPosToNGUILocalPos(realPos);
				this.StopCoolbomb(this.CoolbombInstHoldStart[trackIdx]);
				this.StopCoolbomb(this.CoolbombInstHoldLine[trackIdx]);
				this.StopCoolbomb(this.CoolbombInstHoldLineNext[trackIdx]);
				this.PlayCoolbomb(this.CoolbombInstHoldLast[trackIdx], endNgPos, WrapMode.Default);
			}
		}
		else
		{
			this.StopCoolbomb(this.CoolbombInstHoldStart[trackIdx]);
			this.StopCoolbomb(this.CoolbombInstHoldLine[trackIdx]);
			this.StopCoolbomb(this.CoolbombInstHoldLineNext[trackIdx]);
			this.StopCoolbomb(this.CoolbombInstHoldLast[trackIdx]);
		}
	}
	
	/// <summary>
	/// The first judgement starts the looping line and records the event so the line follows the
	/// drag note. A break shield plays the last burst mid-drag; otherwise the last burst plays at
	/// the end. At the end the recorded event stays, but UpdateLongCoolbomb does not move the
	/// stopped line.
	/// </summary>
	public void RenderCoolbombDrag(OBRAZOScorePlayer scorePlayer, OBRAZOScoreEvent noteEvent, Vector2 pos)
	{
		int trackIdx = (int)noteEvent.TrackIdx;
		if(noteEvent.Judgement != OBRAZODefine.ENUM_JUDGEMENT_NONE
		&& noteEvent.Judgement != OBRAZODefine.ENUM_JUDGEMENT_BREAK)
		{
			if(!noteEvent.IsEndJudgement)
			{
				if(noteEvent.IsFirstJudgement)
				{
					this.PlayCoolbomb(this.CoolbombInstDragLine[trackIdx], pos, WrapMode.Loop);
					this.CoolbombDragNoteRun[trackIdx] = noteEvent;
				}
				if(noteEvent.BreakShield)
				{
					this.PlayCoolbomb(this.CoolbombInstDragLast[trackIdx], pos, WrapMode.Default);
				}
			}
			else
			{
				this.StopCoolbomb(this.CoolbombInstDragLine[trackIdx]);
				if(!noteEvent.BreakShield)
				{
					this.PlayCoolbomb(this.CoolbombInstDragLast[trackIdx], pos, WrapMode.Default);
				}
			}
		}
		else
		{
			this.StopCoolbomb(this.CoolbombInstDragLine[trackIdx]);
			this.StopCoolbomb(this.CoolbombInstDragLast[trackIdx]);
			this.CoolbombDragNoteRun[trackIdx] = null;
		}
	}
	#endregion coolbombs

	#region judgement texts
	private void StopJudgementText(CachedGameObjectForNGUI co)
	{
		if(null != co)
		{
			co.AnimationPlayAndShow(false);
		}
	}
	
	/// <summary>
	/// Loops up to ENUM_JUDGEMENT_TOTAL, skipping empty slots. It also stops the fever and lucky
	/// texts and resets the combo.
	/// </summary>
	private void StopJudgementTextAll()
	{
		for(int i=0; i<(int)OBRAZODefine.ENUM_JUDGEMENT_TOTAL; ++i)
		{
			CachedGameObjectForNGUI select = this.JudgementTextInst[i];
			if(null != select)
			{
				this.StopJudgementText(select);
			}
		}
		if(null != this.JudgementTextFeverInst)
		{
			this.StopJudgementText(this.JudgementTextFeverInst);
		}
		if(null != this.JudgementTextLuckyInst)
		{
			this.StopJudgementText(this.JudgementTextLuckyInst);
		}
		this.StopJudgementCombo();
	}
	
	/// <summary>
	/// Each combo animation is rewound to 0 and sampled before stopping, so its parts stay at the
	/// first frame's pose. The sprites are then hidden.
	/// </summary>
	private void StopJudgementCombo()
	{
		for(int i=0, len=this.JudgementComboAnimStates.Length; i<len; ++i)
		{
			this.JudgementComboAnimStates[i].time = 0.0f;
		}
		for(int i=0, len=this.JudgementComboAnims.Length; i<len; ++i)
		{
			this.JudgementComboAnims[i].Sample();
			this.JudgementComboAnims[i].Stop();
		}
		
		for(int i=0, len=this.JudgementComboSprites.Length; i<len; ++i)
		{
			this.JudgementComboSprites[i].enabled = false;
		}
	}
	
	/// <summary>
	/// Only one text shows at a time. The box is 380×100 pixels (390 wide for lucky, 60 tall for
	/// fever), scaled by t. When the screen scale st is below 1, t = st + (1 - st) × st², so st 0.5
	/// gives t 0.625 and a width of 238. The box is centred on the given pixel and moved inside the
	/// game rect.
	/// </summary>
	private void PlayJudgementText(OBRAZOScorePlayer scorePlayer, CachedGameObjectForNGUI play, Vector2 pixelPos, byte judgement, int curCombo)
	{
		if(null != this.JudgementTextPlayInst)
		{
			this.StopJudgementText(this.JudgementTextPlayInst);
		}
		if(!play.gameObject.activeSelf)
		{
			play.gameObject.SetActive(true);
		}
		play.AnimationPlayAndShow(true);
		
		// Judgement Text의 픽셀 단위시.
		int width = 380;
		int height = 100;
		if(this.JudgementTextLuckyInst == play)
		{
			width = 390;
		}
		if(this.JudgementTextFeverInst == play)
		{
			height = 60;
		}
		float st = scorePlayer.ResolutionScaleH;
		float t = (1.0f <= st) ? st : st + (1.0f - st) * st * st;
		width = (int)(width * t + 0.5f);
		height = (int)(height * t + 0.5f);

		// 판정 박스 센터.
		Rect targetRect = new Rect(pixelPos.x - ((float)width * 0.5f), pixelPos.y - ((float)height * 0.5f), width, height);
		// 가둔 판정위치.
		Rect rect = this.CalcRect(scorePlayer, targetRect);
		// 중점 을 잡는다.
		Vector2 togglePos = NGUIPosition.PixelPosToNGUILocalPos(rect.center);
		play.transform.localPosition = new Vector3(togglePos.x, togglePos.y, play.transform.localPosition.z);
		this.JudgementTextPlayInst = play;
		
		// A combo of -1 hides the combo. Otherwise the digit count is floor(log10) + 1, with 0
		// counting as one digit. The combo is moved left by (digits - 1) × 12 × t; at t 1, combo
		// 123 shifts by 24.
		if(-1 == curCombo)
		{
			this.StopJudgementCombo();
		}
		else
		{
			// combo sprite 시작위치.
			int len = (0 == curCombo) ? 1 : (int)(Mathf.Log10((float)curCombo)) + 1;
			float totalWidth = (float)(len - 1) * (12.0f * t);
			
			this.JudgementCombo.transform.localPosition = new Vector3(togglePos.x - totalWidth, togglePos.y, this.JudgementCombo.transform.localPosition.z);
			if(!this.JudgementCombo.gameObject.activeSelf)
			{
				this.JudgementCombo.gameObject.SetActive(true);
			}
			for(int i=0; i<this.JudgementComboAnims.Length; ++i)
			{
				this.JudgementComboAnims[i].Play();
			}
			for(int i=0, len2=this.JudgementComboSprites.Length; i<len2; ++i)
			{
				this.JudgementComboSprites[i].enabled = true;
			}
			for(int i=0, len2=this.JudgementComboNumControls.Length; i<len2; ++i)
			{
				this.JudgementComboNumControls[i].Value = (uint)curCombo;
			}
		}
	}
	
	/// <summary>
	/// The text is raised by 100 × ResolutionScaleH pixels above the judgement point. BREAK has no
	/// combo. Other judgements pick the lucky text first, then the fever text while fever is on,
	/// then the judgement's own text. The lucky text also has no combo.
	/// </summary>
	public void RenderJudgementText(OBRAZOScorePlayer scorePlayer, bool luckyBonus, byte judgement, uint combo, Vector2 pixelPos, int curCombo)
	{
		Vector2 tempPos = pixelPos;
		tempPos.y -= 100.0f * scorePlayer.ResolutionScaleH;		// 판정위의 메시지로 출력, 판정 높이 100 / 2.
		if(OBRAZODefine.ENUM_JUDGEMENT_BREAK == judgement)
		{
			this.PlayJudgementText(scorePlayer, this.JudgementTextInst[(int)judgement], tempPos, judgement, -1);
		}
		else
		{
			bool isFever = (DMQProgram.FEVER_STATE.On == (scorePlayer.Program as DMQProgram).FeverState);
			CachedGameObjectForNGUI target = luckyBonus ? this.JudgementTextLuckyInst : isFever ? this.JudgementTextFeverInst : this.JudgementTextInst[(int)judgement];
			this.PlayJudgementText(scorePlayer, target, tempPos, judgement, luckyBonus ? -1 : curCombo);
		}
	}
	
	/// <summary>
	/// Retires the current text when its animation has stopped or a one-shot has passed its end. It
	/// hides the combo at the same time.
	/// </summary>
	public void UpdateJudgementTextInst()
	{
		if(null != this.JudgementTextPlayInst)
		{
			if(!this.JudgementTextPlayInst.animation.isPlaying
			|| (1.0f <= this.JudgementTextPlayInst.defaultAnimState.normalizedTime && WrapMode.Default == this.JudgementTextPlayInst.animation.wrapMode) )
			{
				this.StopJudgementText(this.JudgementTextPlayInst);
				this.StopJudgementCombo();
				this.JudgementTextPlayInst = null;
			}
		}
	}
	
	private void EnableJudgementText(bool enable)
	{
		if(null != this.JudgementTextPlayInst)
		{
			if(enable)
			{
				OBRAZOUnityRenderer.EnableAnimation(this.JudgementTextPlayInst.defaultAnimState);
			}
			else
			{
				OBRAZOUnityRenderer.DisableAnimation(this.JudgementTextPlayInst.defaultAnimState);
			}
		}
		
		foreach(AnimationState ast in this.JudgementComboAnimStates)
		{
			if(enable)
			{
				OBRAZOUnityRenderer.EnableAnimation(ast);
			}
			else
			{
				OBRAZOUnityRenderer.DisableAnimation(ast);
			}
		}
	}
	#endregion judgement texts
	
	#region render utils
	/// <summary>
	/// Moves the target, keeping its size, so that it lies inside the game rect: left and top
	/// first, then right and bottom. If the target is larger than the game rect, the right and
	/// bottom edges win. For example, x -50..330 in a 0..1280 rect becomes 0..380.
	/// </summary>
	private Rect CalcRect(OBRAZOScorePlayer scorePlayer, Rect target)
	{
		Rect gamerect = new Rect(scorePlayer.Config.GAME_RECT.left, scorePlayer.Config.GAME_RECT.top, scorePlayer.Config.GAME_RECT.Width, scorePlayer.Config.GAME_RECT.Height);
		Rect backup = target;
		float temp;
		if(gamerect.xMin > target.xMin)
		{
			temp = gamerect.xMin - target.xMin;
			target.xMin += temp;
			target.xMax += temp;
		}
		if(gamerect.yMin > target.yMin)
		{
			temp = gamerect.yMin - target.yMin;
			target.yMin += temp;
			target.yMax += temp;
		}
		if(gamerect.xMax < target.xMax)
		{
			temp = target.xMax - gamerect.xMax;
			target.xMin -= temp;
			target.xMax -= temp;
		}
		if(gamerect.yMax < target.yMax)
		{
			temp = target.yMax - gamerect.yMax;
			target.yMin -= temp;
			target.yMax -= temp;
		}
		return target;
	}
	
	/// <summary>
	/// For the up line, the first letter of the effect id gives the direction; for the down line,
	/// the second letter. R means rightward. With AntiEffector the up line goes right and the down
	/// line left. Any other index or unmatched id returns false.
	/// </summary>
	public bool IsRightDirectionFromLine(OBRAZOScorePlayer scorePlayer, uint lineIdx)
	{
		switch(lineIdx)
		{
		case OBRAZODefine.ENUM_TIMELINE_UP:
			if(this.AntiEffector)
			{
				return true;
			}
			switch(this.TimelineEffectId)
			{
			case OBRAZODefine.EFFECT_TIMELINE.RL:
			case OBRAZODefine.EFFECT_TIMELINE.RR:
				return true;
			case OBRAZODefine.EFFECT_TIMELINE.LL:
			case OBRAZODefine.EFFECT_TIMELINE.LR:
				return false;
			}
			break;
			
		case OBRAZODefine.ENUM_TIMELINE_DOWN:
			if(this.AntiEffector)
			{
				return false;
			}
			switch(this.TimelineEffectId)
			{
			case OBRAZODefine.EFFECT_TIMELINE.RR:
			case OBRAZODefine.EFFECT_TIMELINE.LR:
				return true;
			case OBRAZODefine.EFFECT_TIMELINE.RL:
			case OBRAZODefine.EFFECT_TIMELINE.LL:
				return false;
			}
			break;
		}
		return false;
	}
	
	/// <summary>
	/// If y lies in either of the two pattern rects, it is moved to the same distance above the
	/// other rect's bottom. For example, rects 0..300 and 300..600 map y 250 to 550. A y outside
	/// both rects is returned unchanged.
	/// </summary>
	public Vector2 FlipPos(OBRAZOScorePlayer scorePlayer, Vector2 pos)
	{
		// flipping
		for(uint i=0; i<2; ++i)
		{
			if(scorePlayer.PatternRect[i].top <= pos.y && scorePlayer.PatternRect[i].bottom > pos.y)
			{
				// only flip Y
				uint others = (i + 1) % 2;
				pos.y = scorePlayer.PatternRect[others].bottom - (scorePlayer.PatternRect[i].bottom - pos.y);
				return pos;
			}
		}
		return pos;
	}
	
	/// <summary>
	/// Blink alpha is (sin(2π × CurTick / period) + 1) / 2, which runs from 0 to 1. A quarter
	/// period in gives 1, half gives 0.5 and three quarters gives 0. With None or AntiEffector the
	/// alpha is a plain 1, and with Blind it is 0.
	/// </summary>
	public Color CalcTimelineColor(OBRAZOScorePlayer scorePlayer)
	{
		if(OBRAZODefine.EFFECT_BLINK.None == this.BlinkEffectId || this.AntiEffector)
		{
			return Color.white;
		}
		if(OBRAZODefine.EFFECT_BLINK.Blind == this.BlinkEffectId)
		{
			return new Color(1.0f, 1.0f, 1.0f, 0);
		}
		
		// 패턴 Tick 주기로 sin value에 0 ~ 180' 구해서 0 ~ 2 값을 구해서 1로 Clamp.
		float val = (float)System.Math.Sin((float)scorePlayer.CurTick / this.TimelineBlinkTick * (Mathf.PI*2.0f));
		val = (val + 1.0f) * 0.5f;
		return new Color(1.0f, 1.0f, 1.0f, val);
	}
	
	/// <summary>
	/// For fade-in, alpha is 0 until the note is within NoteFadeTick ticks, rises to 1 at the note,
	/// and stays 1 after. For example, a fade of 960, a note at 2000 and CurTick 1520 give 1 -
	/// 480/960 = 0.5. For fade-out, with a fade of 960, a default of 192, a note at 2000 and
	/// CurTick 1400, the alpha is (600 - 192) / 960 = 0.425. The other cases are opaque white.
	/// </summary>
	public Color CalcNoteColor(OBRAZOScorePlayer scorePlayer, uint tick)
	{
		if(!this.AntiEffector)
		{
			// 노트 출력 시간. (화면에 보여지는 시간) 바로 적용.
			if(OBRAZODefine.EFFECT_FADE.FadeIn == this.FadeEffectId || OBRAZODefine.EFFECT_FADE.FadeIn2 == this.FadeEffectId)
			{
				float val;
				// Signed arithmetic, so a tick smaller than NoteFadeTick gives a negative start
				// instead of wrapping.
				if((long)tick - (long)this.NoteFadeTick > (long)scorePlayer.CurTick)
				{
					val = 0.0f;
				}
				else if(tick < scorePlayer.CurTick)			// 이미 해당 Tick 지나감.
				{
					val = 1.0f;
				}
				else
				{
					val = 1.0f - (float)(tick - scorePlayer.CurTick) / (float)this.NoteFadeTick;
				}
				return new Color(1.0f, 1.0f, 1.0f, val);
			}
			
			// OutEffect 시 판정에 상관없이 사라지는 시간. ( this.NoteFadeOutDefaultTick - this.NoteFadeTick - 0.2 )
			if(OBRAZODefine.EFFECT_FADE.FadeOut == this.FadeEffectId || OBRAZODefine.EFFECT_FADE.FadeOut2 == this.FadeEffectId)
			{
				float val;
				if(tick - this.NoteFadeTick > scorePlayer.CurTick)
				{
					val = 1.0f;
				}
				else if(tick - this.NoteFadeOutDefaultTick < scorePlayer.CurTick)		// 0.2 판정 확인 출력.
				{
					val = 0;
				}
				else
					val = (float)(tick - scorePlayer.CurTick - this.NoteFadeOutDefaultTick) / this.NoteFadeTick;
				return new Color(1.0f, 1.0f, 1.0f, val);
			}
		}
		return Color.white;
	}
	
	/// <summary>
	/// FadeIn2 takes the note colour at the end tick, while FadeOut2 and FadeOut take it at the
	/// start tick. FadeIn ramps from NoteFadeTick before the start to a quarter of NoteFadeTick
	/// before the end. For example, start 2000, end 4000 and a fade of 960 give a ramp from 1040 to
	/// 3760, so CurTick 2400 gives 1360 / 2720 = 0.5.
	/// </summary>
	public Color CalcLineColor(OBRAZOScorePlayer scorePlayer, uint startTick, uint endTick)
	{
		if(!this.AntiEffector)
		{
			// OutEffect 판정에 상관없이 날라오는 노트 체크. (small -> big)
			if(OBRAZODefine.EFFECT_FADE.FadeIn2 == this.FadeEffectId)
			{
				return this.CalcNoteColor(scorePlayer, endTick);
			}
			
			// OutEffect 시 판정에 상관없이 사라지는 시간. (big -> small)
			if(OBRAZODefine.EFFECT_FADE.FadeOut2 == this.FadeEffectId)
			{
				return this.CalcNoteColor(scorePlayer, startTick);
			}
			
			// Long -> end의 0.2에서 노트 출력. (small -> 0.2 1, 0.2 -> 1.0 1, 0.2 -> big 1)
			if(OBRAZODefine.EFFECT_FADE.FadeIn == this.FadeEffectId)
			{
				float val;
				float left = (float)startTick - (float)this.NoteFadeTick;
				float right = endTick - (this.NoteFadeTick * 0.25f);
				if(left > scorePlayer.CurTick)
				{
					val = 0.0f;
				}
				else if(right < scorePlayer.CurTick)			// 이미 해당 Tick 지나감.
				{
					val = 1.0f;
				}
				else
				{
					float range = right - left;
					val = ((float)scorePlayer.CurTick - left) / range;
				}
				return new Color(1.0f, 1.0f, 1.0f, val);
			}
			
			// OutEffect 판정에 상관없이 사라지는 시간. (small -> big)
			if(OBRAZODefine.EFFECT_FADE.FadeOut == this.FadeEffectId)
			{
				return this.CalcNoteColor(scorePlayer, startTick);
			}
		}
		return Color.white;
	}
	
	public bool IsInvalid(OBRAZOScorePlayer scorePlayer, uint tick)
	{
		uint line = (uint)scorePlayer.GetLineNumber(tick);
		float curLineNumber = scorePlayer.GetLineNumber(scorePlayer.CurTick);
		uint curLineNumberInt = (uint)curLineNumber;
		
		// 현재 라인 다음 1줄을 넘어가면 무시 아니면 0.8 후 오케이.
		if(line > curLineNumberInt)
		{
			if((line - curLineNumberInt) == 1)
			{
				float frac = curLineNumber - (float)curLineNumberInt;
				if(0.8 < frac)
					return false;
			}
			return true;
		}
		return false;
	}
	
	public Vector2 CalcTickPosition(OBRAZOScorePlayer scorePlayer, uint trackIdx, uint tick)
	{
		return scorePlayer.TickToRealPosition(trackIdx, tick).ToVector2();
	}
	
	public Vector2 CalcTickPosition(OBRAZOScorePlayer scorePlayer, uint trackIdx, uint tick, bool isRight)
	{
		return scorePlayer.TickToRealPosition(trackIdx, tick, isRight).ToVector2();
	}
	
	/// <summary>
	/// Finds the direction from the tick itself, then shifts the point by the same signed
	/// TickPixelToCoolbombPixel used for CoolbombLinePos, so long-note lines and line coolbombs
	/// line up.
	/// </summary>
	public Vector2 CalcLongLinePosition(OBRAZOScorePlayer scorePlayer, uint trackIdx, uint tick)
	{
		bool isRight = scorePlayer.IsRightDirection(tick);
		Vector2 pos = scorePlayer.TickToRealPosition(trackIdx, tick, isRight).ToVector2();
		pos.x += isRight ? this.TickPixelToCoolbombPixel : -this.TickPixelToCoolbombPixel;
		return pos;
	}
	
	public Vector2 CalcLongLinePosition(OBRAZOScorePlayer scorePlayer, uint trackIdx, uint tick, bool isRight)
	{
		Vector2 pos = scorePlayer.TickToRealPosition(trackIdx, tick, isRight).ToVector2();
		pos.x += isRight ? this.TickPixelToCoolbombPixel : -this.TickPixelToCoolbombPixel;
		return pos;
	}
	
	/// <summary>
	/// Scales (sprCount - 1) by the player's BeatPos and truncates. For example, 8 sprites at
	/// BeatPos 0.5 give frame 3.
	/// </summary>
	public int CalcNoteSprIdx(OBRAZOScorePlayer scorePlayer, int sprCount)
	{
		return (int)((sprCount - 1) * scorePlayer.BeatPos);
	}
	#endregion render utils
	
	#region lifegauge
	/// <summary>
	/// Lights the full-life effect only when life equals the maximum, then redraws the bar from the
	/// life fraction. For changes that are not auto, a positive offset replays the add clip from
	/// frame 0 and a negative offset hides the tail. A zero offset leaves the tail as it was.
	/// </summary>
	private void OnLifeGauge(DMQProgram program, float offset, bool auto)
	{
		bool on = program.LifeMax == program.CurrentPlayData.LifeGauge;
		this.PlayLifeGaugeFullEffect(on);
		
		// GAUGE
		float t = program.CurrentPlayData.LifeGauge / program.LifeMax;
		this.SetLifeGauge(t);
		
		// TAIL
		if(!auto)
		{
			if(0.0f < offset)
			{
				this.LifeGaugeTail.gameObject.SetActive(true);
				this.LifeGaugeTail.animation.clip = this.LifeGaugeTailAnimAdd;
				this.LifeGaugeTailAnimAddState.time = 0.0f;
				this.LifeGaugeTail.animation.Sample();
				this.LifeGaugeTail.animation.Play();
			}
			else if(0.0f > offset)
			{
				this.LifeGaugeTail.gameObject.SetActive(false);
			}
		}
	}
	
	/// <summary>
	/// Rounds up to whole blocks; for example, t 0.5 with 31 blocks gives 16, so the width is 16 ×
	/// 17 + 2 = 274. The tail is then placed at the bar's right end.
	/// </summary>
	private void SetLifeGauge(float t)
	{
		int blockCount = (int)Mathf.Ceil(t * this.LifeGaugeBlockCount);
		float width = blockCount * this.LifeGaugeBlockSize + this.LifeGaugePaddingL;
		float widthSprite = blockCount * this.LifeGaugeBlockSize + this.LifeGaugePaddingL;
		this.LifeGauge.transform.localScale = new Vector3(width, this.LifeGaugeSize.y, 0);
		this.LifeGauge_.OffsetRect = new Rect(this.LifeGauge_.OffsetRect.xMin, this.LifeGauge_.OffsetRect.yMin, widthSprite, this.LifeGauge_.OffsetRect.height);
		
		float tailX = this.LifeGaugeBase.transform.localPosition.x + width;
		this.LifeGaugeTail.transform.localPosition = new Vector3(tailX, this.LifeGaugeTail.transform.localPosition.y, this.LifeGaugeTail.transform.localPosition.z);
	}
	
	/// <summary>
	/// A true value replays the refill clip on the tail from frame 0, and a false value hides the
	/// tail at once.
	/// </summary>
	private void OnGaugeRefill(DMQProgram program, bool on)
	{
		if(on)
		{
			this.LifeGaugeTail.gameObject.SetActive(true);
			this.LifeGaugeTail.animation.clip = this.LifeGaugeTailAnimGaugeRefill;
			this.LifeGaugeTailAnimGaugeRefillState.time = 0.0f;
			this.LifeGaugeTail.animation.Sample();
			this.LifeGaugeTail.animation.Play();
		}
		else
		{
			this.LifeGaugeTail.gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// Skipped while the HUD is disabled. It keeps the full-life effect matched to the life value
	/// and hides the tail once its clip ends.
	/// </summary>
	public void UpdateLifeGauge(OBRAZOScorePlayer scorePlayer)
	{
		if(!this.DisableHUD)
		{
			DMQProgram program = scorePlayer.Program as DMQProgram;
			this.PlayLifeGaugeFullEffect(program.LifeMax == program.CurrentPlayData.LifeGauge);
			
			if(this.LifeGaugeTail.gameObject.activeSelf && !this.LifeGaugeTail.animation.isPlaying)
			{
				this.LifeGaugeTail.gameObject.SetActive(false);
			}
		}
	}
	
	/// <summary>
	/// Restarts the looping effect from normalized time 0 only when it is inactive or not playing.
	/// It stops and hides the effect only while it is playing, so repeated calls each frame do not
	/// restart it.
	/// </summary>
	private void PlayLifeGaugeFullEffect(bool on)
	{
		if(on)
		{
			if(!this.LifeGaugeEffect.gameObject.activeSelf || !this.LifeGaugeEffect.animation.isPlaying)
			{
				this.LifeGaugeEffect.gameObject.SetActive(true);
				this.LifeGaugeEffect.animation.wrapMode = WrapMode.Loop;
				this.LifeGaugeEffect.defaultAnimState.normalizedTime = 0.0f;	// 항상 새로 시작해야한다.
				this.LifeGaugeEffect.animation.Play();
			}
		}
		else
		{
			if(this.LifeGaugeEffect.animation.isPlaying)
			{
				this.LifeGaugeEffect.animation.Stop();
				this.LifeGaugeEffect.gameObject.SetActive(false);
			}
		}
	}
	#endregion lifegauge
	
	#region score
	public void UpdateScore(int value)
	{
		this.TopBarScore.Value = (uint)value;
	}
	
	public void UpdateMaxCombo(int value)
	{
		this.TopBarMaxCombo.Value = (uint)value;
	}
	#endregion score
	
	#region movie
	/// <summary>
	/// Does nothing unless video mode is on and the background video is enabled. The first call
	/// creates the video from BgaPath, and later resets only rewind it to 0. The renderer stays
	/// hidden until the callback reports state 102. Its uvRect then uses a negative height, which
	/// flips the texture vertically.
	/// </summary>
	private void InitMovie()
	{
		if(this.DisableAll || this.DisableBga)
			return;
		if(!this.VideoMode)
			return;

		this.BackgroundVideoRenderer.gameObject.SetActive(false);
		if(null == this.BackgroundVideo)
		{
			this.BackgroundVideo = GPUVForCS.Create(this.BgaPath, false, false, 0,
				(GPUVForCS.Video v, int state) =>
				{
					if(state == 102)
					{
						this.BackgroundVideoRenderer.gameObject.SetActive(true);
						this.BackgroundVideoRenderer.mainTexture = v.Texture;
						this.BackgroundVideoRenderer.uvRect = new Rect(0, v.HeightTexCoord, v.WidthTexCoord, -v.HeightTexCoord);
					}
				} );
		}
		else
		{
			this.BackgroundVideo.Time = 0;
		}
	}
	
	public void PlayMovie(OBRAZOScorePlayer scorePlayer)
	{
		if(this.DisableAll || this.DisableBga)
			return;
		if(!this.VideoMode)
			return;

		if(null != this.BackgroundVideo)
		{
			this.BackgroundVideo.Play = true;
		}
	}

	public void PauseMovie(OBRAZOScorePlayer scorePlayer)
	{
		if(this.DisableAll || this.DisableBga)
			return;
		if(!this.VideoMode)
			return;

		if(null != this.BackgroundVideo)
		{
			this.BackgroundVideo.Pause = true;
		}
	}
	
	public void ResumeMovie(OBRAZOScorePlayer scorePlayer)
	{
		if(this.DisableAll || this.DisableBga)
			return;
		if(!this.VideoMode)
			return;

		if(null != this.BackgroundVideo)
		{
			this.BackgroundVideo.Pause = false;
		}
	}
	
	public void StopMovie(OBRAZOScorePlayer scorePlayer)
	{
		if(this.DisableAll || this.DisableBga)
			return;
		if(!this.VideoMode)
			return;

		if(null != this.BackgroundVideo)
		{
			this.BackgroundVideo.Play = false;
		}
	}
	
	/// <summary>
	/// Hides the renderer, drops its texture and disposes the video, then sets the reference to
	/// null so that the next InitMovie creates a fresh one.
	/// </summary>
	public void CloseMovie(OBRAZOScorePlayer scorePlayer)
	{
		if(this.DisableAll || this.DisableBga)
			return;
		if(!this.VideoMode)
			return;

		if(null != this.BackgroundVideo)
		{
			this.BackgroundVideoRenderer.gameObject.SetActive(false);
			this.BackgroundVideoRenderer.mainTexture = null;
			this.BackgroundVideo.Dispose();
			this.BackgroundVideo = null;
		}
	}
	#endregion movie

	#region Note Skin
	/// <summary>
	/// Returns early when the atlas is unchanged, because Reset calls this before every play.
	/// Otherwise it passes the atlas to the sorter, each note renderer and both timeline sprites,
	/// and selects img_timeline on the timeline sprites.
	/// </summary>
	public void SetNoteSkin(UIAtlas noteSkinAtlas)
	{
		// Is Same?
		if(noteSkinAtlas == this.NoteSkinAtlas)
		{
			return;
		}

		UIAtlas prev = this.NoteSkinAtlas;
		this.NoteSkinAtlas = noteSkinAtlas;
		this.RenderNotesSorter.SetAtlas(this.NoteSkinAtlas);
		this.RendererDefaultNote.SetNoteSkinAtlas(this.NoteSkinAtlas);
		this.RendererPressNote.SetNoteSkinAtlas(this.NoteSkinAtlas);
		this.RendererOnePointNote.SetNoteSkinAtlas(this.NoteSkinAtlas);
		this.RendererHoldNote.SetNoteSkinAtlas(this.NoteSkinAtlas);
		this.RendererDragNote.SetNoteSkinAtlas(this.NoteSkinAtlas);
		this.RendererNoteTimingEffect.SetNoteSkinAtlas(this.NoteSkinAtlas);
		this.RendererFeverCoolbombEffect.SetNoteSkinAtlas(this.NoteSkinAtlas);
		this.Timeline.sprite.atlas = this.NoteSkinAtlas;
		this.Timeline.sprite.spriteName = "img_timeline";
		this.TimelinePlus.sprite.atlas = this.NoteSkinAtlas;
		this.TimelinePlus.sprite.spriteName = "img_timeline";
	}

	public void SetStatusBarSkin(UIAtlas statusBarSkinAtlas)
	{
		// Is same?
		if(statusBarSkinAtlas == this.StatusBarSkinAtlas)
		{
			return;
		}
		
		UIAtlas prev = this.StatusBarSkinAtlas;
		this.StatusBarSkinAtlas = statusBarSkinAtlas;
		this.TopBarBg.sprite.atlas = this.StatusBarSkinAtlas;
	}
	#endregion Note Skin

	#region resolution
	/// <summary>
	/// Fits every layer to the screen. _x and _y are the overall scale factors, and _line_x and
	/// _line_y are the line-only factors. Countdown and touch effect sizes multiply their current
	/// scale. Coolbombs and judgement texts are rebuilt from prefab or stored base sizes, so
	/// repeated calls do not compound for them.
	/// </summary>
	public void SetResolutionScale(OBRAZOScorePlayer scorePlayer)
	{
		// disable setting.
		if(this.DisableAll)
		{
			return;
		}

		// 가로, 세로 배율.
		float _x = scorePlayer.ResolutionScaleW;
		float _y = scorePlayer.ResolutionScaleH;
		Vector3 _0 = new Vector3(_x, _y, 1.0f);
		// Max 대비 line만 변경된 비율.
		float _line_x = scorePlayer.ResolutionLineScaleW;
		float _line_y = scorePlayer.ResolutionLineScaleH;
		Vector3 _line = new Vector3(_line_x, _line_y, 1.0f);
		
		// uniform으로 쓸 scale 구함. X, Y 왜곡 방지를 위해 Min, Max 중앙 값으로 사용.
		float _minX = _x, _maxX = _x, _avgX = _x;
		float _lineMinX = _line_x, _lineMaxX = _line_x;
		float _minY = _x;
		_minX = Mathf.Min(_x, _y);
		_maxX = Mathf.Max(_x, _y);
		_avgX = (_minX + _maxX) * 0.5f;
		_lineMinX = Mathf.Min(_line_x, _line_y);
		_lineMaxX = Mathf.Max(_line_x, _line_y);
		_minY = (_lineMinX + _lineMaxX) * 0.5f;
		
		// 라인 종류가 1칸 가로로 넓음. 1칸으로 X 늘려줌.

		this.Count321Top.transform.localScale = new Vector3(this.Count321Top.transform.localScale.x * _line_x, this.Count321Top.transform.localScale.y, 1.0f);
		this.Count321Bottom.transform.localScale = new Vector3(this.Count321Bottom.transform.localScale.x * _line_x, this.Count321Bottom.transform.localScale.y, 1.0f);
		// Touch effects are scaled uniformly by the smaller line factor, so they keep their shape
		// on stretched screens.
		foreach(TouchEffectCache tec in this.TouchEffectInst)
		{
			tec.co.transform.localScale = new Vector3(tec.co.transform.localScale.x * _lineMinX, tec.co.transform.localScale.y * _lineMinX, 1.0f);
		}

		this.TimelineScaleWidth = this.Timeline.transform.localScale.x * _line_x;
		this.TimelineCenterOffsetX = this.TIMELINE_CENTER_OFFSET_X * _line_x;

		// HUD 영역
		this.HudBase.transform.localScale = _0;

		// TopbarBackground repositioning
		if(GameDefine.MAJOR_PLATFORM.WINDOWS == GameDefine.MajorPlatform)
		{
		}
		else if(GameDefine.MAJOR_PLATFORM.Phone == GameDefine.MajorPlatform)
		{
			// The top bar is rearranged only on phones. The Windows branch leaves it as laid out.
			this.TopbarBackgroundRepositionAndResize(scorePlayer);
		}
		
		// Feverbtn Hit Area
		Vector2 geVerBtnGaugePos = this.FeverBtnGauge.transform.position - this.Panel.transform.position;
		geVerBtnGaugePos = NGUIPosition.ConvertNGUIWorldPosToLocalPos(geVerBtnGaugePos);		//adapt to UIPanel and Render scale.
		Vector2 feverBtnGaugeSize = NGUIPosition.ConvertNGUIWorldPosToLocalPos(this.FeverBtnGauge.transform.lossyScale);
		this.FeverBtnPos = new Rect(geVerBtnGaugePos.x, geVerBtnGaugePos.y - feverBtnGaugeSize.y * 0.5f, feverBtnGaugeSize.x, feverBtnGaugeSize.y);
		
		// 팝업 영역
		if(GameDefine.MAJOR_PLATFORM.WINDOWS == GameDefine.MajorPlatform)
		{
			// 팝업 영역은 Portrait 형태로 사용한다. 그대로 사용.
			this.PopupBase.transform.localScale = _0;
		}
		else
		{
			// Outside Windows the popup layer is scaled uniformly by the height factor, so it
			// keeps its shape.
			this.PopupBase.transform.localScale = new Vector3(_y, _y, 1.0f);
		}
		
		// 이펙트 영역.
		// 게임 Mask영역 위치.
		Rect gamerect = new Rect(scorePlayer.Config.GAME_RECT.left, scorePlayer.Config.GAME_RECT.top, scorePlayer.Config.GAME_RECT.right - scorePlayer.Config.GAME_RECT.left, scorePlayer.Config.GAME_RECT.bottom - scorePlayer.Config.GAME_RECT.top);
		Vector2 renderPos = NGUIPosition.PixelPosToNGUILocalPos(gamerect.x, gamerect.y);
		Vector2 renderSize = new Vector3(gamerect.width, gamerect.height, 1.0f);
		
		// 동영상 출력 크기 변경.
		if(null != this.BackgroundVideoRenderer)
		{
			this.BackgroundVideoRenderer.transform.localPosition = new Vector3(renderPos.x, renderPos.y, this.BackgroundVideoRenderer.transform.localPosition.z);
			this.BackgroundVideoRenderer.transform.localScale = renderSize;
		}
		
		// 백그라운드 출력 크기 변경.
		if(null != this.Bg)
		{
			this.Bg.transform.localPosition = new Vector3(renderPos.x, renderPos.y, this.Bg.transform.localPosition.z);
			this.Bg.transform.localScale = renderSize;
		}

		// 판정, 코인 이펙트, 노트 크기 변경.
		this.RendererDefaultNote.SetResolutionScale(scorePlayer);
		this.RendererPressNote.SetResolutionScale(scorePlayer);
		this.RendererOnePointNote.SetResolutionScale(scorePlayer);
		this.RendererHoldNote.SetResolutionScale(scorePlayer);
		this.RendererDragNote.SetResolutionScale(scorePlayer);
		// The drag lines are closed and reopened so that they are rebuilt at the new scale.
		this.RendererDragNote.CloseDragLines(scorePlayer, this);
		this.RendererDragNote.OpenDragLines(scorePlayer, this);
		this.RendererNoteTimingEffect.SetResolutionScale(scorePlayer);
		this.RendererFeverCoolbombEffect.SetResolutionScale(scorePlayer);

		// 하단 이펙트.
		for(int i=0, len=this.PlayTrackCnt; i<len; ++i)
		{
			// Each coolbomb's size is the prefab scale with x and y multiplied by the line height
			// factor, so every coolbomb scales with line height.
			this.CoolbombInstDefault[i].transform.localScale				= this.CoolbombPrefabDefault.transform.localScale.ScaleXY(_line_y, _line_y);
			this.CoolbombInstLucky[i].transform.localScale					= this.CoolbombPrefabLucky.transform.localScale.ScaleXY(_line_y, _line_y);
			this.CoolbombInstOnePointStart[i].transform.localScale			= this.CoolbombPrefabOnePointStart.transform.localScale.ScaleXY(_line_y, _line_y);
			this.CoolbombInstOnePointNote[i].transform.localScale			= this.CoolbombPrefabOnePointNote.transform.localScale.ScaleXY(_line_y, _line_y);
			this.CoolbombInstOnePointLongStart[i].transform.localScale		= this.CoolbombPrefabOnePointLongStart.transform.localScale.ScaleXY(_line_y, _line_y);
			this.CoolbombInstOnePointLast[i].transform.localScale			= this.CoolbombPrefabOnePointLast.transform.localScale.ScaleXY(_line_y, _line_y);
			this.CoolbombInstOnePointLine[i].transform.localScale			= this.CoolbombPrefabOnePointLine.transform.localScale.ScaleXY(_line_y, _line_y);
			this.CoolbombInstHoldStart[i].transform.localScale				= this.CoolbombPrefabHoldStart.transform.localScale.ScaleXY(_line_y, _line_y);
			this.CoolbombInstHoldLast[i].transform.localScale				= this.CoolbombPrefabHoldLast.transform.localScale.ScaleXY(_line_y, _line_y);
			this.CoolbombInstHoldLine[i].transform.localScale				= this.CoolbombPrefabHoldLine.transform.localScale.ScaleXY(_line_y, _line_y);
			this.CoolbombInstHoldLineNext[i].transform.localScale			= this.CoolbombPrefabHoldLine.transform.localScale.ScaleXY(_line_y, _line_y);
			this.CoolbombInstDragLine[i].transform.localScale				= this.CoolbombPrefabDragLine.transform.localScale.ScaleXY(_line_y, _line_y);
			this.CoolbombInstDragLast[i].transform.localScale				= this.CoolbombPrefabDragLast.transform.localScale.ScaleXY(_line_y, _line_y);
		}
		
		for(int i=0; i<(int)OBRAZODefine.ENUM_JUDGEMENT_TOTAL; ++i)
		{
			if(null != this.JudgementTextInst[i])
			{
				this.JudgementTextInst[i].transform.localScale = this.JudgementTextInstSize[i].ScaleXY(_y, _y);
			}
		}
		this.JudgementTextFeverInst.transform.localScale = this.JudgementTextFeverSize.ScaleXY(_y, _y);
		this.JudgementTextLuckyInst.transform.localScale = this.JudgementTextLuckySize.ScaleXY(_y, _y);
		this.JudgementCombo.transform.localScale = this.JudgementComboSize.ScaleXY(_y, _y);
	}
	
	/// <summary>
	/// Scales the dummy's position by both factors and its size by the height factor. It stretches
	/// the background to the current screen width: a 1000-wide background at _y 0.8 is 800 wide, so
	/// a 1200-wide screen gives a factor of 1.5. It then shifts the side contents by half the width
	/// difference in reference units and resizes the life gauge.
	/// </summary>
	private void TopbarBackgroundRepositionAndResize(OBRAZOScorePlayer scorePlayer)
	{
		float _x = scorePlayer.ResolutionScaleW;
		float _y = scorePlayer.ResolutionScaleH;

		// G-Star Symbol ~ FEVER button 까지 Ratio Width 해석으로 인한 Aspect Rato Width 변경.
		this.TopBarBgDummy.transform.MultiplyLocalPositionXY(_x, _y);
		this.TopBarBgDummy.transform.MultiplyLocalScaleXY(_y, _y);

		float bgbw = this.TopBarBg.transform.localScale.x * _y;
		float sw = scorePlayer.ResolutionCurrentW / bgbw;
		this.TopBarBg.transform.MultiplyLocalScaleX(sw);

		// TopBar 나머지 영역 Spacing 조절.
		float currentRefW = scorePlayer.ResolutionCurrentW / _y;
		float refW = scorePlayer.ResolutionReferenceW;
		// Example: a 1200-wide screen at _y 0.8 is 1500 reference units, and with a reference
		// width of 1280 gw is -110. Each element then moves 110 units further from the centre.
		float gw = (refW - currentRefW) / 2.0f;
		
		TopbarSubContentsRepositionAndResize(scorePlayer, this.TopBarBackContents.transform, gw);
		TopbarSubContentsRepositionAndResize(scorePlayer, this.TopBarPauseBtn.transform, gw);
		TopbarSubContentsRepositionAndResize(scorePlayer, this.FeverBtnBase.transform, gw);
		TopbarSubContentsRepositionAndResize(scorePlayer, this.TopBarMaxCombo.transform, gw);
		TopbarSubContentsRepositionAndResize(scorePlayer, this.TopBarScore.transform, gw);
		TopbarSubContentsRepositionAndResize(scorePlayer, this.LifeGaugeBase.transform, gw);
		TopbarSubContentsRepositionAndResize(scorePlayer, this.LifeGaugeEffect.transform, gw);

		this.TopbarLifeGaugeResize(scorePlayer);
	}
	
	/// <summary>
	/// Elements left of the centre (negative x) move by +gw, and all others by -gw. A negative gw
	/// spreads them outward and a positive gw pulls them in.
	/// </summary>
	private void TopbarSubContentsRepositionAndResize(OBRAZOScorePlayer scorePlayer, Transform t, float gw)
	{
		Vector3 p = t.localPosition;
		p.x += p.x < 0 ? gw : -gw;
		t.localPosition = p;
	}

	/// <summary>
	/// Runs only when the screen is relatively narrower than the reference ratio. The width left
	/// for the gauge, in reference units, sets the block count (truncated and capped at the
	/// maximum), the effect width and the back sprite width. The bar is then redrawn full.
	/// </summary>
	private void TopbarLifeGaugeResize(OBRAZOScorePlayer scorePlayer)
	{
		// 비율의 기준. (화면에 따른 상대 위치)
		float _x = scorePlayer.ResolutionScaleW;
		float _y = scorePlayer.ResolutionScaleH;
		// 가로 UNIFORM(3.0) 에서 화면 변경 지표.
		float _RefRatio = scorePlayer.ResolutionAspectRatioRef;
		// 현재 화면 비율.
		float _CurRatio = scorePlayer.ResolutionAspectRatioCurrent;
		
		if(_RefRatio > _CurRatio)
		{
			float cRatio3_0 = scorePlayer.ResolutionCurrentW / _y;
			float areaEnd3_0 = scorePlayer.ResolutionReferenceW - this.LifeGaugeRangeSize;
			float gw = cRatio3_0 - areaEnd3_0;
			// Example: a 1200-wide screen at _y 0.8 is 1500 units, and 1280 - 672 leaves 608, so
			// gw is 892. 892 / 17 ≈ 52.5, which is capped to 39 blocks.
			this.LifeGaugeBlockCount = (int)Mathf.Min(gw / this.LifeGaugeBlockSize, this.LifeGaugeBlockCountMaximum);
			this.LifeGaugeEffect.transform.MultiplyLocalScaleX(gw / this.LifeGaugeSize.x);
			
			Rect back = this.LifeGaugeBack_.OffsetRect;
			float backAreaEnd3_0 = scorePlayer.ResolutionReferenceW - back.xMax;
			float backArea = cRatio3_0 - backAreaEnd3_0;
			// The back sprite is clipped to the space left on screen and never grows past its
			// authored right edge. Its scale x is set to match the new width.
			back.xMax = Mathf.Min(backArea, back.xMax);
			this.LifeGaugeBack_.OffsetRect = back;
			this.LifeGaugeBack_.transform.localScale = new Vector3(back.xMax, this.LifeGaugeBack_.transform.localScale.y, this.LifeGaugeBack_.transform.localScale.z);
			
			// Gauge 사이즈 조절. (Back width와 비율처럼.)
			this.SetLifeGauge(1);
		}
	}
	#endregion resolution
}
