/*
 * Turns a loaded score's events into playable notes on two alternating on-screen lines, judges
 * touch input against them each update, and forwards lifecycle calls to optional config, program,
 * input and renderer components. OnOpen chooses two, three or four play tracks, builds the line
 * and pattern rectangles, then classifies every play-track event into a note type and links
 * multi-part notes through PrevNote, NextNote and FirstNote. Drag curves are sampled once and kept
 * in a pool. OnReset fills the play queue. Each playing update moves the position, reads input,
 * narrows the queue to a visible window, judges the first pending note of each track and fades key
 * sounds. Timing results run from 1 (miss) up to 12, and 0 means no result yet.
 */
using System;
using TORVOTEC;
using System.Collections.Generic;

namespace TALRARA
{
	/// <summary>
	/// OBRAZOScorePlayer 专用
	/// </summary>
	public sealed class OBRAZOScorePlayer : ScorePlayerBase
	{
		/// <summary>
		/// Scratch state shared by note building and judging. The per-track arrays are sized by
		/// CheckNoteTrackCount, so they only exist after OnOpen; the fixed ten-slot arrays are
		/// indexed directly by track index.
		/// </summary>
		private sealed class InternalData
		{
			/// <summary>
			/// While MakeNoteEvents walks the events, this holds the latest one-point note of each
			/// track's open path, so the next path event can link back to it. A closing attribute
			/// (11, 51 or 61) sets the slot back to null.
			/// </summary>
			public OBRAZOScoreEvent[]							TempPrevOnePointNote;
			/// <summary>
			/// First note of each track's open one-point path. A closing event that finds this slot
			/// null makes MakeNoteEvents throw. Every later note in the path copies this reference
			/// into FirstNote.
			/// </summary>
			public OBRAZOScoreEvent[]							TempFirstOnePointNote;
			/// <summary>
			/// Per track, the touch key that began a drag note, or -1 when no drag is held.
			/// JudgementDrag sets it on the drag's first judgement and clears it at the end.
			/// UpdateInput compares new touches against it so that a drag touch plays no key sound.
			/// </summary>
			public int[]									DragNoteHandle;
			/// <summary>
			/// Collects the degree-attribute events inside one drag note's tick range.
			/// MakeNoteEvents clears it after each MakeDragNoteLine call, so no points carry over
			/// to the next drag.
			/// </summary>
			public FixedArray<OBRAZOScoreEvent_Simple>			TempDragNoteDegreeAttr = new FixedArray<OBRAZOScoreEvent_Simple>(16);
			/// <summary>
			/// One spline builder is reused for every drag note, and each MakeDragNoteLine call
			/// replaces its control points.
			/// </summary>
			public DMTBSpline								TempDragNoteBSplineMaker = new DMTBSpline(16);
			/// <summary>
			/// Marks which tracks already had a note judged during one UpdateJudgement pass. It is
			/// cleared at the start of every pass.
			/// </summary>
			public bool[]									CheckTracks = new bool[ 10 ];
			/// <summary>
			/// Per track, the earliest note still in PlayNoteEvents. OnPlay and UpdateJudgement
			/// refresh it, and UpdateInput uses it to choose which key sound to play.
			/// </summary>
			public OBRAZOScoreEvent[]							NextTouchNoteEvents = new OBRAZOScoreEvent[ 10 ];
		}

		/// <summary>
		/// Precomputed geometry of one drag note. It lives in DragNoteInfos, and the note's Param
		/// holds its index there.
		/// </summary>
		public sealed class DragNoteInfo
		{
			/// <summary>
			/// Copied from the note in MakeDragNoteLine. SetTemp sets it to uint.MaxValue, which
			/// marks it as unset.
			/// </summary>
			public uint									trackIdx;
			public uint									eventIdx;
			/// <summary>
			/// Spline control points: the start point, then either the end point alone or one point
			/// per degree attribute.
			/// </summary>
			public FixedValueArray<OBRAZOPoint>			splinePoints = new FixedValueArray<OBRAZOPoint>( 16 );
			/// <summary>
			/// Points sampled every OneLineMeasure ticks across the drag's duration.
			/// GetDragNoteCurvePos reads them to find the judged position.
			/// </summary>
			public FixedValueArray<OBRAZOPoint>			dragPoints = new FixedValueArray<OBRAZOPoint>( 256, 128 );

			public DragNoteInfo()
			{
			}

			/// <summary>
			/// Resets the info to its unset state, so an instance taken from the pool starts with
			/// no points from an earlier use.
			/// </summary>
			public void SetTemp()
			{
				this.trackIdx	= uint.MaxValue;
				this.eventIdx	= uint.MaxValue;

				//初期化
				this.splinePoints.Clear();
				this.dragPoints.Clear();
			}
		}
		
		//自動再生中情報格納構造体
		struct StopSemiAutoPlayData
		{
			/// <summary>
			/// Index into NoteEvents, not into Score.Events. It equals the note's NoteIdx.
			/// </summary>
			public uint		NoteIdx;			//ノートINDEX
			/// <summary>
			/// Id returned by PlayEvent. Entries are only added when it is not -1.
			/// </summary>
			public int		AudioPlayId;		//オーディオ管理ＩＤ
			/// <summary>
			/// Passed with the id to LLAudio.IsValid, so an entry only touches the sound it
			/// started.
			/// </summary>
			public int		AudioPlayUniqueKey;	//ＩＤ検査用鍵
			/// <summary>
			/// Current volume. UpdateSemiAutoPlayings lowers it by FadeOutSpeed on each update once
			/// the note stops auto-playing.
			/// </summary>
			public float	Volume;				//ボリューム
			/// <summary>
			/// Zero until ChangeSemiAutoStatus computes a speed after a miss. While it is zero, the
			/// volume never falls.
			/// </summary>
			public float	FadeOutSpeed;		//フェードスピード
		}

		//自動再生中リスト
		private CachedList<StopSemiAutoPlayData>	SemiAutoPlayings;
		//内部データ
		private InternalData						Internal = new InternalData();

		/// <summary>
		/// Stores the components, which may be null. It then sets fixed capacities: 6000 notes, 128
		/// tracked key sounds and a drag pool whose factory creates empty DragNoteInfo objects.
		/// Buffers that depend on the track count are allocated later, in OnOpen.
		/// </summary>
		public OBRAZOScorePlayer( ScoreBase score, IDMTConfig config, IDMTRenderer renderer, IDMTProgram program, OBRAZOInputBase input ) : base( score )
		{
			// 設定
			this.Config				= config;
			this.Renderer			= renderer;
			this.Program			= program;
			this.Input				= input;

			// パラメータ初期化
			this.Invincible			= false;
			this.Gameover			= false;
			this.End				= false;
			this.LineRect			= new OBRAZORect[ 2 ];
			this.PatternRect		= new OBRAZORect[ 2 ];
			// Both queues hold references to the same event objects as NoteEvents, so removing a
			// note from a queue leaves NoteEvents intact.
			this.PlayNoteEvents		= new CachedList<OBRAZOScoreEvent>( 6000 );
			this.ViewNoteEvents		= new CachedList<OBRAZOScoreEvent>( 6000 );

			this.SemiAutoPlayings	= new CachedList<StopSemiAutoPlayData>( 128 );
			
			this.NoteEvents			= new FixedArray<OBRAZOScoreEvent>( 6000 );
			this.DefaultNoteEvents	= new FixedValueArray<int>( 6000 );
			this.DragNoteInfos		= new FixedPool<DragNoteInfo>( 128, 16, delegate( FixedPool<DragNoteInfo> p ){ return new DragNoteInfo(); } );

			// Neutral scale and aspect values stay in effect until SetResolutionScale is called.
			// CheckNoteTrackCount and SetupLines read ResolutionScaleW and ResolutionScaleH during
			// OnOpen, so the scale must be set before opening to take effect there.
			this.ResolutionScaleW		= 1.0f;
			this.ResolutionScaleH		= 1.0f;
			this.ResolutionAspectRatioRef	= 1.0f;
			this.ResolutionAspectRatioCurrent	= 1.0f;
			this.ResolutionAspectRatioGap	= 1.0f;
			this.ResolutionAspectRatio43	= false;
			this.ResolutionReferenceW	= 1;
			this.ResolutionReferenceH	= 1;
			this.ResolutionCurrentW		= 1.0f;
			this.ResolutionCurrentH		= 1.0f;
		}
		
		//設定
		public IDMTConfig	Config				{ get; private set; }
		//表示
		public IDMTRenderer	Renderer			{ get; private set; }
		//プログラム
		public IDMTProgram	Program				{ get; private set; }
		//操作
		public OBRAZOInputBase	Input				{ get; private set; }

		//ノート個数
		public uint			NoteCount			{ get; private set; }
		//速度
		public uint			Speed				{ get; private set; }
		//1レーンの小節数
		public uint			OneLineMeasure		{ get; private set; }

		//ラインレクト
		public OBRAZORect[]	LineRect			{ get; private set; }
		//パターンレクト
		public OBRAZORect[]	PatternRect			{ get; private set; }

		//表示解像度スケール横
		public float		ResolutionScaleW			{ get; private set; }
		/// <summary>
		/// Vertical counterpart of ResolutionScaleW, used for ResolutionCurrentH and
		/// ResolutionLineScaleH.
		/// </summary>
		public float		ResolutionScaleH			{ get; private set; }
		//解像度反映用横高さスケール（中央位置等に使用）
		public float		ResolutionLineScaleW		{ get; private set; }
		/// <summary>
		/// Resolution scale multiplied by a per-platform factor that depends on the track count.
		/// CheckNoteTrackCount sets it.
		/// </summary>
		public float		ResolutionLineScaleH		{ get; private set; }
		//リファレンスアスペクト比
		public float		ResolutionAspectRatioRef	{ get; private set; }
		//カレントアスペクト比
		public float		ResolutionAspectRatioCurrent{ get; private set; }
		//アスペクト比ギャップ
		public float		ResolutionAspectRatioGap	{ get; private set; }
		//4:3ディスプレイ
		public bool			ResolutionAspectRatio43		{ get; private set; }
		//リファレンス解像度
		public int			ResolutionReferenceW		{ get; private set; }
		/// <summary>
		/// Reference height in pixels. Multiplied by ResolutionScaleH, it gives ResolutionCurrentH.
		/// </summary>
		public int			ResolutionReferenceH		{ get; private set; }
		//カレント解像度サイズ（スケール換算後）
		public float		ResolutionCurrentW			{ get; private set; }
		/// <summary>
		/// Reference size times scale. For example, a width of 1280 at scale 1.5 gives 1920.
		/// </summary>
		public float		ResolutionCurrentH			{ get; private set; }

		//タッチ判定距離(ピクセル)
		public float		TouchDistance			{ get; private set; }

		//１拍位置
		public float		BeatPos					{ get; private set; }
		//１小節位置
		public float		MeasurePos				{ get; private set; }
		//１レーン分小節位置
		public float		OneLinePos				{ get; private set; }
		//現在のTICKが右向きか
		public bool			IsRightCurTick			{ get; private set; }
		//補正部分のTICKが右向きか
		public bool			IsRightCalibrationTick	{ get; private set; }
		//現在のレーン番号
		public uint			CurLineNumber			{ get; private set; }
		//現在のレーン
		public uint			CurLine					{ get; private set; }

		//連打ノーツ1tick毎のゲージ増加量
		public float		DurJudgementOneTick		{ get; private set; }

		//BGAパス
		public string		BgaPath					{ get; private set; }

		//非同期設定
		public bool			AsyncMode				{ get; set; }

		//キーSE再生を使用しているか
		public bool			IsUsingSemiAuto			{ get; private set; }
		//キーSE効果有効化
		public bool			SemiAuto				{ get; private set; }

		//リストプール（ドラッグノート用）
		public FixedPool<DragNoteInfo>	DragNoteInfos	{ get; private set; }

		//当たり判定無効
		public bool			Invincible				{ get; set; }
		//ゲームオーバー
		public bool			Gameover				{ get; set; }
		//終了
		public bool			End						{ get; set; }

		//演奏ノーツイベントキュー
		public CachedList<OBRAZOScoreEvent>			PlayNoteEvents		{ get; private set; }
		//タイムラインノーツイベントキュー
		public CachedList<OBRAZOScoreEvent>			ViewNoteEvents		{ get; private set; }
		//ノーツイベント
		public FixedArray<OBRAZOScoreEvent>			NoteEvents			{ get; private set; }
		//デフォルトノートイベント
		public FixedValueArray<int>					DefaultNoteEvents	{ get; private set; }

		//-----------------------------------------------------------------------------------------
		// noteEvent以降のイベントを取得
		//-----------------------------------------------------------------------------------------
		public OBRAZOScoreEvent GetNextNoteEvent( OBRAZOScoreEvent noteEvent, bool isNextTick )
		{
			// Returns null for a null note or for the last note. NoteIdx is the note's index in
			// NoteEvents, so with 10 notes, index 9 has no successor.
			if( noteEvent == null || NoteEvents.Count - 1 <= noteEvent.NoteIdx )
				return null;

			// With isNextTick, the method recurses past every note that shares the current tick.
			// For notes at ticks 100, 100 and 120, asking from the first one returns the note at
			// 120. If all remaining notes share the tick, it returns null.
			if( isNextTick )
			{
				OBRAZOScoreEvent nextNoteEvent = NoteEvents[ (int)noteEvent.NoteIdx + 1 ];
				if( nextNoteEvent.Tick == noteEvent.Tick )
					return GetNextNoteEvent( nextNoteEvent, true );
				else
					return nextNoteEvent;
			}
			else
			{
				// Without isNextTick, returns the immediate successor, even when it sits on the
				// same tick.
				return NoteEvents[ (int)noteEvent.NoteIdx + 1 ];
			}
		}

		//-----------------------------------------------------------------------------------------
		// 解像度スケールを設定
		//-----------------------------------------------------------------------------------------
		public void SetResolutionScale(
			float	resolutionScaleW,
			float	resolutionScaleH,
			float	aspectRatioRef,
			float	aspectRatioCur,
			int		refW,
			int		refH
		)
		{
			this.ResolutionScaleW				= resolutionScaleW;
			this.ResolutionScaleH				= resolutionScaleH;
			this.ResolutionAspectRatioRef		= aspectRatioRef;
			this.ResolutionAspectRatioCurrent	= aspectRatioCur;
			// Ratio of current to reference aspect. For example, a 4:3 screen (1.333) against a
			// 16:9 reference (1.778) gives 0.75.
			this.ResolutionAspectRatioGap		= aspectRatioCur / aspectRatioRef;
			// Counts as 4:3 when the current aspect is within 0.05 of 1.333. That range covers
			// roughly 1.28 to 1.38, so 16:10 (1.6) does not qualify.
			this.ResolutionAspectRatio43		= ( Math.Abs( 1.333334f - aspectRatioCur ) < 0.05f );
			this.ResolutionReferenceW			= refW;
			this.ResolutionReferenceH			= refH;
			// Current size is the reference size times the scale.
			this.ResolutionCurrentW				= this.ResolutionReferenceW * this.ResolutionScaleW;
			this.ResolutionCurrentH				= this.ResolutionReferenceH * this.ResolutionScaleH;
		}

		/// <summary>
		/// 開く
		/// </summary>
		/// <param name="scoreLoadData">譜面返還情報</param>
		protected override void OnOpen( ScoreLoadData4Mobile scoreLoadData )
		{
			// キーSE再生を使用しているか
			this.IsUsingSemiAuto		= ( ( DisableKeySounds == false ) && ( this.Calibration < -20 || 20 < this.Calibration ) );

			// ノートの数からトラック数を変更する
			CheckNoteTrackCount();

			// 設定
			if( Config != null )
			{
				// Config opens after the track count is set and before SetupLines. SetupLines
				// reads GAME_RECT, the paddings, the measure counts and the touch distance from
				// Config.
				Config.Open( this );
			}

			// ラインとパターンの矩形を確定
			SetupLines();

			// 表示ノーツデータ生成
			MakeNoteEvents();

			// プログラム
			if( Program != null )
			{
				// Program, Input and Renderer open only after MakeNoteEvents, so NoteEvents and
				// DragNoteInfos are already filled when they are called.
				Program.Open( this );
			}

			// 操作
			if( Input != null )
			{
				Input.Open( this );
			}

			// 表示
			if( Renderer != null )
			{
				Renderer.Open( this );
			}
		}

		/// <summary>
		/// リセット
		/// </summary>
		protected override void OnReset()
		{
			// 設定
			if( Config != null )
			{
				// Config resets first, matching the order used in OnOpen.
				Config.Reset( this );
			}

			// DragNoteHandleリセット
			for( int i = 0;i < PlayTrackCnt;i++ )
			{
				// Releases every drag handle. The array is sized by CheckNoteTrackCount, so a
				// reset must follow OnOpen.
				Internal.DragNoteHandle[i] = -1;
			}

			// 演奏ノーツイベント準備
			PreparePlayNoteEvents();

			// 各モード初期化
			Gameover		= false;
			End				= false;
			// Key-sound assistance starts enabled whenever the score uses it. ChangeSemiAutoStatus
			// turns it off on a miss and back on after a hit.
			SemiAuto		= IsUsingSemiAuto;

			// プログラム
			if( Program != null )
			{
				Program.Reset( this );
			}

			// 操作
			if( Input != null )
			{
				Input.Reset( this );
			}

			// 表示
			if( Renderer != null )
			{
				Renderer.Reset( this );
			}

			// オーディオ停止
			LLAudio.StopPCMAll();
		}

		/// <summary>
		/// 閉じる
		/// </summary>
		protected override void OnClose()
		{
			// 表示
			if( Renderer != null )
			{
				// Components close in the reverse of their open order: renderer, input, program,
				// then config.
				Renderer.Close( this );
			}

			// 操作
			if( Input != null )
			{
				Input.Close( this );
			}

			// プログラム
			if( Program != null )
			{
				Program.Close( this );
			}
			
			// 設定
			if( Config != null )
			{
				Config.Close( this );
			}
		}

		/// <summary>
		/// 待機
		/// </summary>
		protected override bool OnWaiting( WAIT_STATE waitState )
		{
			// One flag per source. During OpenLock, a becomes true once the score reports it is no
			// longer loading; program and renderer supply their own answers.
			bool	a = false;
			bool	b = false;
			bool	c = false;

			switch( waitState )
			{
			case WAIT_STATE.OpenLock:	// ロック解除
				{
					OBRAZOUnityScore	score = Score as OBRAZOUnityScore;
					// Score is cast to OBRAZOUnityScore with no type check.
					if( !score.OnLoading() )
					{
						a	= true;
					}
				}
				break;
			}

			// プログラム
			if( Program != null )
			{
				b	= Program.Waiting( this, waitState );
			}

			// 表示
			if( Renderer != null )
			{
				c	= Renderer.Waiting( this, waitState );
			}

			// The result is true when any of the three sources is true. For wait states other than
			// OpenLock, only the program and the renderer are consulted.
			return ( a || b || c );
		}

		//-----------------------------------------------------------------------------------------
		// ノートトラック数を数える
		//-----------------------------------------------------------------------------------------
		void CheckNoteTrackCount()
		{
			// Any Default event on track 3 sets four tracks. Otherwise any Default event on track
			// 2 sets three. A score with notes only on tracks 0 and 1 keeps two.
			uint	traceCnt	= 2;
			for( int i = 0;i < this.Score.TrackEvents[ 3 ].Count;i++ )
			{
				if( this.Score.TrackEvents[ 3 ][i].Type == ScoreDefine4Mobile.EVENT_TYPE.Default )
				{
					traceCnt	= 4;
					break;
				}
			}

			if( traceCnt == 2 )
			{
				for( int i = 0;i < this.Score.TrackEvents[ 2 ].Count;i++ )
				{
					if( this.Score.TrackEvents[ 2 ][i].Type == ScoreDefine4Mobile.EVENT_TYPE.Default )
					{
						traceCnt	= 3;
						break;
					}
				}
			}

			// 一時バッファに領域を確保
			Internal.TempPrevOnePointNote	= new OBRAZOScoreEvent[ traceCnt ];
			// These per-track buffers are sized to the chosen count, so the loops over
			// PlayTrackCnt stay within bounds.
			Internal.TempFirstOnePointNote	= new OBRAZOScoreEvent[ traceCnt ];

			// DragNote用
			Internal.DragNoteHandle			= new int[ traceCnt ];

			// レーン位置の解像度スケール
			float		scaleLine	= 1.0f;
			// Per-platform line scale. For example, a phone with three tracks uses 0.95, and
			// platforms other than Cabinet and Phone keep 1.0.
			if( GameDefine.MajorPlatform == GameDefine.MAJOR_PLATFORM.Cabinet )
			{
				scaleLine	= ( traceCnt == 2 ? 1.25f : ( traceCnt == 3 ? 1.05f : 0.85f ) );
			}
			else if( GameDefine.MajorPlatform == GameDefine.MAJOR_PLATFORM.Phone )
			{
				scaleLine	= ( traceCnt == 2 ? 1.30f : ( traceCnt == 3 ? 0.95f : 0.80f ) );
			}

			// Uses whatever ResolutionScaleW and ResolutionScaleH hold at open time.
			ResolutionLineScaleW	= ResolutionScaleW * scaleLine;
			ResolutionLineScaleH	= ResolutionScaleH * scaleLine;

			// トラック数を変更
			SetPlayTrackNum( 0, traceCnt );
		}

		//-----------------------------------------------------------------------------------------
		// ラインとパターンの矩形を確定
		//-----------------------------------------------------------------------------------------
		void SetupLines()
		{
			// パターンの余白
			float	scale	= ( PlayTrackCnt == 2 ? 2.0f : 1.0f );

			// ラインの数から１ラインの高さを確定
			float	lineHeight	= ( Config.GAME_RECT.bottom - Config.GAME_RECT.top ) / 2.0f;
			for( uint i = 0;i < 2;i++ )
			{
				//ラインの矩形算出
				LineRect[i].left	= Config.GAME_RECT.left;
				LineRect[i].right	= Config.GAME_RECT.right;
				LineRect[i].top		= lineHeight * i + Config.GAME_RECT.top;
				LineRect[i].bottom	= LineRect[i].top + lineHeight;

				//パターンの矩形算出
				PatternRect[i]			= LineRect[i];
				// The padding index is 0, 1 or 2 for two, three or four tracks. With two tracks,
				// the paddings are also doubled by scale.
				int		paddingIdx		= (int)PlayTrackCnt - 2;
				PatternRect[i].top		+= ( i == 0 ? Config.GetGameRectPaddingTop( paddingIdx ) * scale : Config.GetGameRectPaddingCenterDown( paddingIdx ) * scale );
				PatternRect[i].bottom	-= ( i == 0 ? Config.GetGameRectPaddingCenterUp( paddingIdx ) * scale : Config.GetGameRectPaddingBottom( paddingIdx ) * scale );
			}

			//スピード算出（デフォルト x1.0）。とりあえず、1か2しか検査しない。
			if( 0 < Score.TrackEvents[ 18 ].Count )
			{
				// Speed comes from the Attribute of the first event on track 18. With no event
				// there, it defaults to 1, and only Speed 1 selects SPEED1_MEASURE_COUNT.
				Speed	= (uint)Score.TrackEvents[ 18 ][0].Attribute;
			}
			else
			{
				Speed	= 1;
			}

			//DurJudgementOneTick
			this.DurJudgementOneTick	= (float)Score.TPB / (float)Config.BEAT_PER_COMBO;

			//1レーンの小節数
			this.OneLineMeasure			= ( Speed == 1 ? Config.SPEED1_MEASURE_COUNT : Config.SPEED2_MEASURE_COUNT );

			//タッチ判定距離
			this.TouchDistance			= (float)Config.FRONT_TOUCH_DISTANCE * ResolutionScaleW;
			// The touch distance is at least one track's height within a line. For example, a
			// 300-pixel line with three tracks raises a smaller configured distance to 100.
			float	trackDistance		= lineHeight / (float)PlayTrackCnt;
			if( this.TouchDistance < trackDistance ) this.TouchDistance = trackDistance;
		}
			
		//-----------------------------------------------------------------------------------------
		// デフォルトノートのうち単ノートのみの判定を行う
		//-----------------------------------------------------------------------------------------
		bool IsDefaultPressNote( bool isPressStart, int n, int nMax, OBRAZOScoreEvent noteEvent, OBRAZOScoreEvent prevEvent )
		{
			//桁ノートを防止
			if( isPressStart && noteEvent.Tick != prevEvent.Tick )
			{
				// This check runs only while a long press is open and this note's tick differs
				// from the previous chain note's. Because of the short-circuit, prevEvent is read
				// only in that case, so it may be null otherwise. The loop then looks at the
				// events that follow in Score.Events.
				int	trackIdx = (int)noteEvent.TrackIdx;
				while( trackIdx < PlayTrackCnt )
				{
					n	+= 1;
					// Reaching the end of the score's events counts as a press-chain note.
					if( nMax <= n )
						return true;

					// Null entries are skipped without counting toward the track limit.
					OBRAZOScoreEvent	e	= Score.Events[n] as OBRAZOScoreEvent;		//次のイベントを参照
					if( e == null )
						continue;

					// The first following event on a later tick means no press end shares this
					// tick, so the note joins the chain.
					if( noteEvent.Tick != e.Tick )
						return true;

					// A press end (attribute 6) on the same tick stops this note from joining the
					// chain.
					if( e.Attribute == 6 )
						return false;

					//桁ノートのキーを数える
					trackIdx++;
				}
			}

			// Also reached when the same-tick scan uses up the tracks from this note's track to
			// PlayTrackCnt. For example, a note on track 1 of three tracks checks at most two
			// following events.
			return false;
		}
			
		//-----------------------------------------------------------------------------------------
		// ノーツイベントを生成する
		//-----------------------------------------------------------------------------------------
		void MakeNoteEvents()
		{
			//ノート数初期化
			this.NoteCount	= 0;

			//声付きドラッグ関連リスト初期化
			this.DragNoteInfos.Clear();

			//ロングフラグ
			bool			isLong			= false;
			// Most recent note of the open long-press chain. It is null before the first press
			// start and again after each press end.
			OBRAZOScoreEvent	lastNoteEvent	= null;

			//ノート登録ベースをゲット
			this.NoteEvents.Clear();

			//Temp初期化
			Array.Clear( Internal.TempPrevOnePointNote,		0, Internal.TempPrevOnePointNote.Length );
			// Clearing the open one-point paths keeps a rebuild from linking to chains left by an
			// earlier build.
			Array.Clear( Internal.TempFirstOnePointNote,	0, Internal.TempFirstOnePointNote.Length );

			//処理
			uint	idxDegreePress	= 0;
			// Position within the current one-point path. It is a single counter shared by all
			// tracks, set back to 0 by each opening attribute.
			uint	idxDegree		= 0;
			
			//カウントイベント再生有りかつフリップ指定ありイベントを検索
			for( int n = 0, nMax = Score.Events.Count;n < nMax;n++ )
			{
				OBRAZOScoreEvent	noteEvent	= Score.Events[n] as OBRAZOScoreEvent;
				if( noteEvent == null )
					continue;

				//表示ノーツで無い場合はスルー
				if( TrackInfo[ noteEvent.TrackIdx ].IsPlayTrack == false || noteEvent.Type != ScoreDefine4Mobile.EVENT_TYPE.Default )
					continue;

				// Counts every Default event on a play track, including any that later stay out of
				// NoteEvents.
				this.NoteCount++;

				//フリップ指定検査
				ScoreEventBase	noteEventCount	= Score.FindEvent(
													noteEvent.SortIdx,
													4 + noteEvent.TrackIdx,
													noteEvent.Tick
												);
				
				if( noteEventCount != null )
				{
					//フリップ対応処理
					noteEvent.Tick--;
					if( noteEvent.Duration != 0 ) noteEvent.Duration--;		// ロングの場合はデュレーション調整
					noteEvent.Flip	= true;
				}
				else
				{
					noteEvent.Flip	= false;
				}
			}

			//表示ノーツイベント作成（カウント数も考慮）
			for( int n = 0, nMax = Score.Events.Count;n < nMax;n++ )
			{
				// Second pass: gives each note a NoteType and links it to its chain. The pass sees
				// the ticks already moved by the flip pass.
				OBRAZOScoreEvent	noteEvent	= Score.Events[n] as OBRAZOScoreEvent;
				if( noteEvent == null )
					continue;

				//表示ノーツで無い場合はスルー
				if( TrackInfo[ noteEvent.TrackIdx ].IsPlayTrack == false || noteEvent.Type != ScoreDefine4Mobile.EVENT_TYPE.Default )
					continue;
				
				//ノーツの属性により分岐
				if( (		noteEvent.Attribute == 10
						||	noteEvent.Attribute == 50
						||	noteEvent.Attribute == 60
					)
				)
				{
					//またぎ１回目
					idxDegree	= 0;
					// Opening attributes 10, 50 and 60 become types 2, 5 and 7. Repeated openers
					// on one track keep extending the same path until a closing attribute arrives.
					switch( noteEvent.Attribute )
					{
						case 10:	noteEvent.NoteType	= 2;	break;
						case 50:	noteEvent.NoteType	= 5;	break;
						case 60:	noteEvent.NoteType	= 7;	break;
					}

					// PrevNote is null for the first note of a path.
					noteEvent.PrevNote	= Internal.TempPrevOnePointNote[ noteEvent.TrackIdx ];
					noteEvent.Param		= idxDegree;

					//ワンポイントの紐づけ
					if( Internal.TempPrevOnePointNote[ noteEvent.TrackIdx ] != null )
						Internal.TempPrevOnePointNote[ noteEvent.TrackIdx ].NextNote = noteEvent;

					//パス最初のノートであるかどうかを記憶
					if( Internal.TempFirstOnePointNote[ noteEvent.TrackIdx ] == null )
						Internal.TempFirstOnePointNote[ noteEvent.TrackIdx ] = noteEvent;
					// Every note in the path shares the first note as FirstNote. JudgementOnepoint
					// checks touches at that note's position.
					noteEvent.FirstNote = Internal.TempFirstOnePointNote[ noteEvent.TrackIdx ];

					//ここからスイングパスを保持
					Internal.TempPrevOnePointNote[ noteEvent.TrackIdx ] = noteEvent;

					//ステートを進める
					idxDegree++;
				}
				else if( (		noteEvent.Attribute == 11
							||	noteEvent.Attribute == 51
							||	noteEvent.Attribute == 61
						 )
				)
				{
					if( Internal.TempFirstOnePointNote[ noteEvent.TrackIdx ] == null )
					{
						// A closing event with no open path on its track is a malformed score. The
						// message names the tick, event, track and sound.
						throw new Exception( "ERROR: internal error.(onepoint first not fount) tick = " + noteEvent.Tick + ", no = " + noteEvent.EventIdx + ", track = " + noteEvent.TrackIdx + ", ins no = " + noteEvent.InsNo + ", ins name = " + Score.Sounds[ (int)noteEvent.InsNo ].SoundName );
					}

					//またぎ２回目
					switch( noteEvent.Attribute )
					{
						// Closing attributes 11, 51 and 61 map to the same types as their openers.
						case 11:	noteEvent.NoteType	= 2;	break;
						case 51:	noteEvent.NoteType	= 5;	break;
						case 61:	noteEvent.NoteType	= 7;	break;
					}

					// Links the closing note to the path's previous note and to its first note.
					noteEvent.PrevNote	= Internal.TempPrevOnePointNote[ noteEvent.TrackIdx ];
					noteEvent.FirstNote	= Internal.TempFirstOnePointNote[ noteEvent.TrackIdx ];
					noteEvent.Param		= idxDegree;

					//ワンポイントの紐づけ
					if( Internal.TempPrevOnePointNote[ noteEvent.TrackIdx ] != null )
						Internal.TempPrevOnePointNote[ noteEvent.TrackIdx ].NextNote = noteEvent;

					//パスはここで解散
					Internal.TempPrevOnePointNote[ noteEvent.TrackIdx ] = null;
					// Clearing both slots ends the path, so the next opener on this track starts a
					// new one.
					Internal.TempFirstOnePointNote[ noteEvent.TrackIdx ] = null;

					//ステートを進める
					idxDegree++;
				}
				else if( noteEvent.Attribute == 5 )
				{
					//ロングプレス
					if( isLong )
						throw new Exception( "ERROR: internal error.(press start) tick = " + noteEvent.Tick + ", no = " + noteEvent.EventIdx + ", track = " + noteEvent.TrackIdx + ", ins no = " + noteEvent.InsNo + ", ins name = " + Score.Sounds[ (int)noteEvent.InsNo ].SoundName );

					// Attribute 5 starts a long press, and a second start before an end throws.
					// The press counter restarts at 0.
					idxDegreePress	= 0;
					isLong			= true;

					// Start, intermediate and end notes of a press all use type 1. Param gives
					// each one's position in the chain, counting from 0.
					noteEvent.NoteType	= 1;
					noteEvent.Param		= idxDegreePress;
					noteEvent.FirstNote	= noteEvent;		//LongStartは自身
					// The chain's last note is kept so the next intermediate or end note can link
					// to it.
					lastNoteEvent		= noteEvent;

					//ステートを進める
					idxDegreePress++;
				}
				else if( noteEvent.Attribute == 6 )
				{
					//ロングプレス
					if( !isLong )
						throw new Exception( "ERROR: internal error.(press end) tick = " + noteEvent.Tick + ", no = " + noteEvent.EventIdx + ", track = " + noteEvent.TrackIdx + ", ins no = " + noteEvent.InsNo + ", ins name = " + Score.Sounds[ (int)noteEvent.InsNo ].SoundName );

					// An end (attribute 6) with no open press throws. Otherwise it closes the
					// chain, links to the last note and inherits the start note as FirstNote.
					isLong = false;

					//Note登録
					lastNoteEvent.NextNote	= noteEvent;
					// Links the end note back to the chain's last note.
					noteEvent.PrevNote		= lastNoteEvent;
					// The end note keeps type 1 and takes the next chain position as Param.
					noteEvent.NoteType		= 1;
					noteEvent.Param			= idxDegreePress;
					noteEvent.FirstNote		= lastNoteEvent.FirstNote;
					// Clearing the chain pointer lets the next press start without throwing.
					lastNoteEvent			= null;

					//ステートを進める
					idxDegreePress++;
				}
				else if( noteEvent.Attribute == 0 )
				{
					//注意：弾きノートは数えないという仕様を踏まえて判定している
					if( IsDefaultPressNote( isLong, n, nMax, noteEvent, lastNoteEvent ) )
					{
						//東方連打ノーツとして扱う
						lastNoteEvent.NextNote	= noteEvent;
						// A plain note accepted by IsDefaultPressNote becomes an intermediate
						// chain note and the new chain tail.
						noteEvent.PrevNote		= lastNoteEvent;	
						noteEvent.NoteType		= 1;
						noteEvent.Param			= idxDegreePress;
						noteEvent.FirstNote		= lastNoteEvent.FirstNote;
						lastNoteEvent			= noteEvent;

						//ステートを進める
						idxDegreePress++;
					}
					else if( noteEvent.IsLongNote )
					{
						//ドラッグノートとして扱う
						noteEvent.NoteType			= 4;

						//DegreeAttributeからポイントリストを生成する
						FixedArray<ScoreEventBase>	eventList	= Score.TrackEvents[ 4 + noteEvent.TrackIdx ];
						// Collects the degree attributes on track 4 plus the note's track from the
						// note's Tick through EndTick + 1. The break assumes the list is in tick
						// order, and any entry that is not OBRAZOScoreEvent_Simple throws.
						OBRAZOScoreEvent_Simple		degreeAttr	= null;

						for( int i = 0, iMax = eventList.Count;i < iMax;i++ )
						{
							degreeAttr	= eventList[i] as OBRAZOScoreEvent_Simple;
							if( degreeAttr == null )
							{
								throw new Exception( "ERROR: internal error. pattern alloc failed" );
							}

							//始点以前であれば
							if( degreeAttr.Tick < noteEvent.Tick )
								continue;

							//終点以降であれば
							if( degreeAttr.Tick > noteEvent.EndTick + 1 )
								break;

							// The collected attribute becomes a control point for the drag's
							// spline.
							Internal.TempDragNoteDegreeAttr.Add( degreeAttr );
						}

						// Param stores the index of this drag's DragNoteInfo in DragNoteInfos.
						noteEvent.Param	= MakeDragNoteLine( noteEvent, Internal.TempDragNoteDegreeAttr.ToArray(), Internal.TempDragNoteDegreeAttr.Count );
						// Clearing the scratch list keeps these attributes out of the next drag
						// note.
						Internal.TempDragNoteDegreeAttr.Clear();
					}
					else
					{
						//単ノート
						noteEvent.NoteType			= 0;
					}
				}
				else if( (		noteEvent.Attribute == 12
							||	noteEvent.Attribute == 52
							||	noteEvent.Attribute == 62
						 )
				)
				{
					// Attributes 12, 52 and 62 become types 3, 6 and 8, which UpdateJudgement
					// sends to JudgementHold. Any other attribute leaves NoteType as it was.
					switch( noteEvent.Attribute )
					{
					case 12:	noteEvent.NoteType	= 3;	break;	//破壊可能
					case 52:	noteEvent.NoteType	= 6;	break;	//破壊不可
					case 62:	noteEvent.NoteType	= 8;	break;	//自動演奏
					}
				}

				// Events with NoteType 9 are not registered. Every other note gets NoteIdx equal
				// to its index in NoteEvents, which GetNextNoteEvent and the key-sound list rely
				// on.
				if( noteEvent.NoteType != 9 ) 
				{
					//ノート登録
					noteEvent.NoteIdx = (uint)NoteEvents.Count;
					// Adds the note to NoteEvents at the index just stored in NoteIdx.
					NoteEvents.Add( noteEvent );
				}
			}

			//デフォルトノートイベント登録
			DefaultNoteEvents.Clear();
			// DefaultNoteEvents keeps the indices of plain single notes (type 0) only.
			for( int i = 0;i < NoteEvents.Count;i++ )
			{
				if( NoteEvents[ i ].NoteType == 0 )
					DefaultNoteEvents.Add( i );
			}
		}

		//-----------------------------------------------------------------------------------------
		// ドラッグノートの生成
		//-----------------------------------------------------------------------------------------
		uint MakeDragNoteLine( OBRAZOScoreEvent noteEvent, OBRAZOScoreEvent_Simple[] attrs, int attrCount )
		{
			//表示始点
			OBRAZOPoint		startPoint		= TickToRealPosition( noteEvent.TrackIdx, noteEvent.Tick );

			//表示終点
			OBRAZOPoint		endPoint		= TickToRealPosition( noteEvent.TrackIdx, noteEvent.EndTick );

			//DragNoteインフォ用ID
			int				dragNoteInfoIdx	= DragNoteInfos.Count;

			//DragNoteBuffer確保
			DragNoteInfo	dragNoteInfo	= DragNoteInfos.Alloc();

			//初期化
			dragNoteInfo.SetTemp();

			//設定
			dragNoteInfo.trackIdx			= noteEvent.TrackIdx;
			// The returned index is the pool count read before Alloc, so it is the position of the
			// info just allocated.
			dragNoteInfo.eventIdx			= noteEvent.EventIdx;

			//スプラインの座標を作成
			dragNoteInfo.splinePoints.Add( startPoint );

			{
				//属性が無い場合は直線にする
				if( attrCount == 0 )
				{
					// Without attributes, the spline is a straight two-point line from start to
					// end.
					dragNoteInfo.splinePoints.Add( endPoint );
				}
				else
				{
					//処理位置（スタート位置から始める）
					OBRAZOPoint		prevPoint	= startPoint;

					// Each attribute adds a point at its tick's on-screen position, shifted
					// vertically in proportion to its horizontal distance from the previous point.
					for( int i = 0;i < attrCount;i++ )
					{
						OBRAZOScoreEvent_Simple	degreeAttr	= attrs[i];
						// The point's base position comes from its tick on the note's track.
						OBRAZOPoint				curPoint	= TickToRealPosition( noteEvent.TrackIdx, degreeAttr.Tick );

						//前の点との横方向の距離
						float distanceX		= curPoint.x - prevPoint.x		>= 0.0f ? curPoint.x - prevPoint.x		: -( curPoint.x - prevPoint.x );

						// The horizontal distance is divided by
						// NGUIScreen.Inst.RateScaleAspectRatio before it sets the vertical shift.
						distanceX		*= ( 1.0f / NGUIScreen.Inst.RateScaleAspectRatio );

						// An attribute equal to DEFAULT_DRAG_ATTR gives curve 0 and no shift. For
						// example, with a default of 100, an attribute of 150 gives 0.5, so a
						// distance of 40 moves the point 20 down; 50 gives -0.5 and moves it 20
						// up.
						float	curve		= ( degreeAttr.Attribute / (float)Config.DEFAULT_DRAG_ATTR ) - 1.0f;
						float	newCurveY	= curve * distanceX; 

						//アトリビュートを与えて、Ｙ方向にずらす
						curPoint.y	+= newCurveY;

						//処理位置チェンジ
						prevPoint	= curPoint;

						// prevPoint keeps the shifted point, but only its x feeds the next
						// distance.
						dragNoteInfo.splinePoints.Add( curPoint );
					}
				}
			}

			//スプライン値を作成するガワを作成
			Internal.TempDragNoteBSplineMaker.MakePoint( dragNoteInfo.splinePoints.ToArray(), dragNoteInfo.splinePoints.Count, false );

			//注意：この２点の時間差分オフセットする
			OBRAZOPoint		dragNoteOffsetPoint		= Internal.TempDragNoteBSplineMaker.Evaluate( 0 );
			// Evaluating at 0 and 1 gives the spline's own end points, which can differ from the
			// real start and end points.
			OBRAZOPoint		dragNoteOffsetEndPoint	= Internal.TempDragNoteBSplineMaker.Evaluate( 1 );
		
			//SE用オフセット位置に変える（Touch領域判定に使われるから）
			{
				// The offset between the spline start and the real start is subtracted from every
				// sample, so the samples begin on the note's start point.
				float xAtack		= dragNoteOffsetPoint.x		- startPoint.x;
				float yAtack		= dragNoteOffsetPoint.y		- startPoint.y;

				//注意：座標位置を合わせる。
				float	xScale		= ( endPoint.x - startPoint.x ) / ( dragNoteOffsetEndPoint.x - dragNoteOffsetPoint.x );

				// firstPoint holds the previous raw spline sample, and prevPoint holds the
				// previous adjusted sample.
				OBRAZOPoint		firstPoint		= dragNoteOffsetPoint;
				OBRAZOPoint		prevPoint		= dragNoteOffsetPoint;

				// Sampling steps by OneLineMeasure ticks across Duration. For example, a duration
				// of 480 with OneLineMeasure 2 samples i = 0, 2, ... 478, which gives 240 points.
				uint		tick			= noteEvent.Duration;
				uint		dragTick		= OneLineMeasure;

				for( uint i = 0;i < tick;i += dragTick )
				{
					//時間軸の正規化位置
					float		normal		= (float)i / (float)tick;
					// Since i stays below tick, normal never exceeds 1. When OneLineMeasure is 2
					// and i is tick - 2, the last sample is pushed to the spline's end. For a
					// duration of 480, i = 478 evaluates at 1.0 instead of 0.9958; an odd duration
					// never hits this case.
					if( 1.0f < normal || ( i == tick - 2 && OneLineMeasure == 2 ) )
						normal		= 1.0f;

					//位置取得
					OBRAZOPoint	newPoint	= Internal.TempDragNoteBSplineMaker.Evaluate( normal );

					OBRAZOPoint	calcPoint	= newPoint;
					// The first sample stays raw. Each later sample adds the raw step since the
					// previous sample, scaled by xScale on both axes, to the previous adjusted
					// point. xScale is the real horizontal span divided by the spline's horizontal
					// span.
					if( normal != 0 )
					{
						calcPoint.x	= prevPoint.x + ( calcPoint.x - firstPoint.x )	* xScale;
						calcPoint.y	= prevPoint.y + ( calcPoint.y - firstPoint.y )	* xScale;
					}
					
					//代入
					firstPoint		= newPoint;
					prevPoint		= calcPoint;

					//移動（Attack値分移動する）
					calcPoint.x	-= xAtack;
					calcPoint.y	-= yAtack;

					//ライン間隔でポイントを保存する
					dragNoteInfo.dragPoints.Add( calcPoint );
				}
			}
			
			// The index is stored as the note's Param.
			return (uint)dragNoteInfoIdx;
		}

		//-----------------------------------------------------------------------------------------
		// 演奏可能ノートを準備する
		//-----------------------------------------------------------------------------------------
		void PreparePlayNoteEvents()
		{
			//演奏ノートイベント準備
			this.PlayNoteEvents.Clear();
			// Calls Prepare on each note and appends it in NoteEvents order, so the play queue
			// starts in registration order. The per-track touch targets are then cleared, and
			// OnPlay refills them.
			for( int i = 0, iMax = NoteEvents.Count;i < iMax;i++ )
			{
				NoteEvents[ i ].Prepare( this );
				PlayNoteEvents.AddLast( NoteEvents[ i ] );
			}
			//タッチ対象を準備
			Array.Clear( Internal.NextTouchNoteEvents, 0, Internal.NextTouchNoteEvents.Length );
		}

		//-----------------------------------------------------------------------------------------
		// 表示対象のノートを準備する
		//-----------------------------------------------------------------------------------------
		void PrepareViewNoteEvents()
		{
			// Rebuilt on every playing update from the front of the play queue.
			this.ViewNoteEvents.Clear();

			//描画対象を準備する
			uint	endTick		= GetViewNoteEndTick();

			//演奏対象とした
			for(
				LinkedListNode<OBRAZOScoreEvent>	node	= PlayNoteEvents.First;
				node != null;
				node	= node.Next
			)
			{
				// Copies notes from the front of the play queue until the first one whose tick
				// passes GetViewNoteEndTick. The loop stops there, even if later queue entries
				// fall inside the window.
				OBRAZOScoreEvent	noteEvent	= node.Value;

				//表示範囲外であれば終了
				if( endTick < noteEvent.Tick )
					break;

				//追加
				ViewNoteEvents.AddLast( noteEvent );
			}
		}

		//-----------------------------------------------------------------------------------------
		// 位置を更新
		//-----------------------------------------------------------------------------------------
		void UpdatePos()
		{
			//１拍毎の表示位置を作成
			BeatPos					= (float)( this.CurTick % Score.TPB ) / (float)Score.TPB;
			// Each value is the fraction of a beat, measure or line span already passed. For
			// example, with TPB 480 and CurTick 1320, BeatPos is 360/480 = 0.75; with TPM 1920,
			// MeasurePos is 0.6875.
			MeasurePos				= (float)( this.CurTick % Score.TPM ) / (float)Score.TPM;
			OneLinePos				= (float)( this.CurTick % ( Score.TPM * OneLineMeasure ) ) / (float)( Score.TPM * OneLineMeasure );

			//方向
			IsRightCurTick			= IsRightDirection( CurTick );
			// Direction is also computed at the calibrated tick, which can fall on a different
			// line than CurTick.
			IsRightCalibrationTick	= IsRightDirection( CurCalibrationTick );

			//処理ライン数を計算（現在）
			CurLineNumber			= (uint)GetLineNumber( this.CurTick );
			CurLine					= GetLineFromLineNumber( CurLineNumber );
		}

		//-----------------------------------------------------------------------------------------
		// 入力更新
		//-----------------------------------------------------------------------------------------
		void UpdateJudgement()
		{
			// isJudgement is true when the current note finished and leaves both queues.
			bool	isJudgement	= false;
			// Number of distinct tracks whose front note was judged in this pass.
			int		trackCount	= 0;

			//全てのトラックのノートが判定の対象となったら抜ける
			Array.Clear( Internal.CheckTracks, 0, Internal.CheckTracks.Length );

			//判定範囲の表示対象が無いと不可
			if( 0 < ViewNoteEvents.Count )
			{
				//判定注意：ドラッグだと、タッチ座標が無くても判定できる
				LinkedListNode<OBRAZOScoreEvent>	listNodeNext;
				LinkedListNode<OBRAZOScoreEvent>	listNodeScan;
				// Walks the view queue and judges only the first note met on each track. Later
				// notes on a track already judged are skipped. Once every play track has been
				// judged, the next skipped note ends the loop.
				for(
					LinkedListNode<OBRAZOScoreEvent>	listNode	= ViewNoteEvents.First;
					listNode != null;
				)
				{
					OBRAZOScoreEvent	noteEvent	= listNode.Value;

					//最大トラックチェック
					if( Internal.CheckTracks[ noteEvent.TrackIdx ] )
					{
						// All tracks are covered, so the rest of the queue cannot be judged in
						// this pass.
						if( PlayTrackCnt <= trackCount )
							break;

						//判定済みトラックのためスルー
						listNode	= listNode.Next;
						continue;
					}
					
					//チェック状態に
					Internal.CheckTracks[ noteEvent.TrackIdx ]	= true;
					trackCount++;
					
					//判定
					switch( noteEvent.NoteType )
					{
					// ノーマル
					case 0:
					case 1:
						// Single notes and press-chain notes both go through JudgementDefault.
						isJudgement	= JudgementDefault( noteEvent );
						break;

					// ワンポイント
					case 2:
					case 5:
					case 7:
						{
							// forcedInput is 0 for type 2, 1 for type 5 and 2 for type 7.
							int	forcedInput	= 0;
							switch( noteEvent.NoteType )
							{
							case 5:		forcedInput	= 1;	break;
							case 7:		forcedInput	= 2;	break;
							}
							
							// One-point notes with a duration use the held-note judgement; others
							// are judged as taps.
							if( noteEvent.IsLongNote )
							{
								isJudgement	= JudgementOnepointLong( noteEvent, forcedInput );
							}
							else
							{
								isJudgement	= JudgementOnepoint( noteEvent, forcedInput );
							}
						}
						break;

					// ロング
					case 3:
					case 6:
					case 8:
						{
							// forcedInput is 0 for type 3, 1 for type 6 and 2 for type 8.
							int	forcedInput	= 0;
							switch( noteEvent.NoteType )
							{
							case 6:		forcedInput	= 1;	break;
							case 8:		forcedInput	= 2;	break;
							}

							//破壊不可の場合はHOLD扱い
							isJudgement	= JudgementHold( noteEvent, forcedInput );
						}
						break;

					// ドラッグ
					case 4:
						// Drag notes are judged at their current curve position, using presses on
						// any track.
						isJudgement	= JudgementDrag( noteEvent );
						break;
					}

					// A finished note leaves both queues. The track's touch target then moves to
					// the first remaining note of that track in the play queue.
					if( isJudgement )
					{
						//次の物を取得
						listNodeNext	= listNode.Next;

						//現在のノートワンポイント
						ViewNoteEvents.Remove( listNode );
						// The play queue is a separate list holding the same event, so it is
						// removed by value.
						PlayNoteEvents.Remove( listNode.Value );

						//次のアイテムと入れ替え
						for(
							listNodeScan = PlayNoteEvents.First;
							listNodeScan != null;
							listNodeScan	= listNodeScan.Next
						)
						{
							if( listNodeScan.Value.TrackIdx == noteEvent.TrackIdx )
							{
								Internal.NextTouchNoteEvents[ noteEvent.TrackIdx ] = listNodeScan.Value;
								break;
							}
						}

						//次へ
						listNode = listNodeNext;
					}
					else
					{
						// 自動判定状態検査を行う
						CheckSemiAutoPlay( noteEvent );

						//判定前であれば次へ
						listNode	= listNode.Next;
					}
				}
			}
		}

		protected override void OnPlay( uint tick )
		{
			//既にミス範囲を過ぎたノートを除外する
			LinkedListNode<OBRAZOScoreEvent>	listNode	= PlayNoteEvents.First;
			// Drops notes from the front of the play queue whose EndTick is already beyond the
			// miss window, setting their Judgement to 0. It stops at the first note still in
			// range. With isPress false, CalcJudgement returns only 1 or 0.
			while( listNode != null )
			{
				OBRAZOScoreEvent	noteEvent	= listNode.Value;

				byte	noJudg	= CalcJudgement( noteEvent.EndTick, this.TimeSection.CalcTickToTime( noteEvent.EndTick ), false );
				if( noJudg == 1 )
				{
					//現在のノートワンポイント
					LinkedListNode<OBRAZOScoreEvent>	listNodeNext = listNode.Next;

					noteEvent.Judgement		= 0;
					PlayNoteEvents.Remove( listNode );

					//次へ
					listNode = listNodeNext;
				}
				else
				{
					break;
				}
			}

			//全てのトラックの先頭要素をタッチ対象とする
			for( int trackIdx = 0;trackIdx < PlayTrackCnt;trackIdx++ )
			{
				// The scan restarts from the queue's head for each track. The first match becomes
				// that track's touch target.
				LinkedListNode<OBRAZOScoreEvent>	listNodeScan;
				for(
					listNodeScan = PlayNoteEvents.First;
					listNodeScan != null;
					listNodeScan	= listNodeScan.Next
				)
				{
					OBRAZOScoreEvent	noteEvent	= listNodeScan.Value;

					//指定トラック
					if( noteEvent.TrackIdx == trackIdx )
					{
						Internal.NextTouchNoteEvents[ trackIdx ] = noteEvent;
						break;
					}
				}
			}
		}

		protected override void OnStop()
		{
			// プログラム
			if( Program != null )
			{
				// Stop, Pause and Resume all notify the program first, then the renderer, then
				// input.
				Program.Stop( this );
			}

			// 表示
			if( Renderer != null )
			{
				Renderer.Stop( this );
			}

			// 操作
			if( Input != null )
			{
				Input.Stop( this );
			}
		}

		protected override void OnPause()
		{
			// プログラム
			if( Program != null )
			{
				Program.Pause( this );
			}

			// 表示
			if( Renderer != null )
			{
				Renderer.Pause( this );
			}

			// 操作
			if( Input != null )
			{
				Input.Pause( this );
			}
		}

		protected override void OnResume()
		{
			// プログラム
			if( Program != null )
			{
				Program.Resume( this );
			}

			// 表示
			if( Renderer != null )
			{
				Renderer.Resume( this );
			}

			// 操作
			if( Input != null )
			{
				Input.Resume( this );
			}
		}

		protected override void OnUpdate( bool isMainLoop )
		{
			// A closed or stopped player does nothing on update.
			if( State == STATE.Closed || State == STATE.Stop )
				return;

			// The steps run in a fixed order: position, input, view window, judgement, key-sound
			// fade. Judgement walks the view queue just built, and the fade sees flags changed by
			// judgement. Once CurTick reaches the score's end or End is set, the player stops
			// itself.
			if( State == STATE.Playing )
			{
				// 位置情報更新
				UpdatePos();

				// 入力更新
				UpdateInput();

				// タイムラインの準備
				PrepareViewNoteEvents();

				// 判定評価
				UpdateJudgement();

				// 自動演奏状態更新
				UpdateSemiAutoPlayings();

				// メインループがの場合はプログラム・表示を実行
				if( isMainLoop )
				{
					// プログラム
					if( Program != null )
					{
						// Program and renderer run only on main-loop updates, while position,
						// input and judgement run on every update.
						Program.Run( this );
					}

					// 表示
					if( Renderer != null )
					{
						Renderer.Run( this );
					}
				}

				// 終了チェック
				if( Score.EndTick <= CurTick || this.End == true )
				{
					// 終了
					this.End	= true;

					// 自動停止
					Stop();
				}
			}
			else if( State == STATE.Paused )
			{
				// 表示
				if( Renderer != null )
				{
					// While paused, only the renderer runs.
					Renderer.Run( this );
				}
			}
		}

		protected override void OnSetTempo( float tempo )
		{
		}

		//-----------------------------------------------------------------------------------------
		// サウンドイベント通知用
		//-----------------------------------------------------------------------------------------
		protected override void OnNotifyPlayEvent( TrackInfomation trackInfo, ScoreEventBase scoreEvent, uint elapsedTick )
		{
			// Notifications come only from tracks 17 and 19. Track 17 with attribute 100 starts
			// the movie, and track 19 with attribute 150 plays sound 1.
			switch( trackInfo.TrackIdx )
			{
			case 17:
				{
					//トラックイベント
					if( scoreEvent.Attribute == 100 )
					{
						//ムービー開始
						if( Renderer != null )
						{
							Renderer.PlayMovie( this );
						}
					}
				}
				break;

			case 19:
				if( scoreEvent.Attribute == 150 )
				{
					//ゲームオーバー
					ScoreSoundBase	s	= Score.GetSound( 1 );
					// Does nothing if the score has no sound 1.
					if( s == null )
						return;

					//再生
					PlayAdvancedSound( trackInfo, scoreEvent, s, elapsedTick );
				}
				break;
			}
		}

		//-----------------------------------------------------------------------------------------
		// 指定時間軸小節終了時間を取得
		//-----------------------------------------------------------------------------------------
		public uint GetViewNoteEndTick()
		{
			uint	oneLineMeasureTick	= Score.TPM * OneLineMeasure;
			uint	curLineMeasure		= (uint)GetLineNumber( this.CurTick );
			uint	nextLineMeasure		= curLineMeasure + 1;						//注意：次の小節

			float	oneLinePos			= (float)( this.CurTick % oneLineMeasureTick ) / (float)( oneLineMeasureTick );
			uint	calcLine			= ( 0.1f <= oneLinePos ) ? (uint)1 : (uint)0;	//小節が代わったので描画行を一つ下げる
			uint	endLine				= nextLineMeasure + calcLine;
			return	( endLine * oneLineMeasureTick ) - 1;
		}

		//-----------------------------------------------------------------------------------------
		// 現在の位置のX座標を得る
		//-----------------------------------------------------------------------------------------
		public float CurTickToPosition()
		{
			return TickToPosition( this.CurTick );
		}
		
		//-----------------------------------------------------------------------------------------
		// 補正部分の位置のX座標を得る
		//-----------------------------------------------------------------------------------------
		public float CalibrationTickToPosition()
		{
			// Same as CurTickToPosition, but for the calibrated tick.
			return TickToPosition( this.CurCalibrationTick );
		}
		
		//-----------------------------------------------------------------------------------------
		// 指定TICKのXYZ方向の正規化された位置を得る
		//-----------------------------------------------------------------------------------------
		public float TickToNormal( uint tick )
		{
			// Fraction of the current line span. For example, tick 5000 with a span of 3840 gives
			// 1160/3840 = 0.302.
			return (float)( tick % ( Score.TPM * OneLineMeasure ) ) / (float)( Score.TPM * OneLineMeasure );
		}
			
		//-----------------------------------------------------------------------------------------
		// 指定TICKのX座標を得る
		//-----------------------------------------------------------------------------------------
		public float TickToPosition( uint tick )
		{
			// Throws while OneLineMeasure is still 0, which is the case before SetupLines runs.
			if( 0 >= OneLineMeasure )
				throw new Exception( "ERROR: internal error" );

			//正規化した位置を得る
			float	normal		= TickToNormal( tick );

			//方向でTickの現在位置は変わる
			bool	isRight		= IsRightDirection( tick );
			// Interpolates between the start and end values for the tick's direction. For example,
			// with an RL start of 0.9, an end of 0.1 and normal 0.25, the result is 0.7.
			float	rotStart	= isRight ? Config.TIMELINE_LR_START : Config.TIMELINE_RL_START;
			float	rotEnd		= isRight ? Config.TIMELINE_LR_END : Config.TIMELINE_RL_END;

			return	( rotEnd - rotStart ) * normal + rotStart;
		}
		
		//-----------------------------------------------------------------------------------------
		// 指定TICKのX座標を得る（右方向から開始か）
		//-----------------------------------------------------------------------------------------
		public float TickToPosition( uint tick, bool isRight )
		{
			// Same as above, but the caller chooses the direction instead of the renderer.
			if( 0 >= OneLineMeasure )
				throw new Exception( "ERROR: internal error" );

			//正規化した位置を得る
			float	normal		= TickToNormal( tick );
			float	rotStart	= isRight ? Config.TIMELINE_LR_START : Config.TIMELINE_RL_START;
			float	rotEnd		= isRight ? Config.TIMELINE_LR_END : Config.TIMELINE_RL_END;

			return	( rotEnd - rotStart ) * normal + rotStart;
		}
		
		//-----------------------------------------------------------------------------------------
		// 指定TICKのX座標とY座標を取得する
		//-----------------------------------------------------------------------------------------
		public OBRAZOPoint TickToRealPosition( uint trackIdx, uint tick )
		{
			// x is placed across the pattern rectangle of the tick's line, and y is the centre of
			// the track's band. For example, with top 100, bottom 400 and three tracks, the band
			// is 100 high, so track 2 sits at y = 350.
			float	position		= TickToPosition( tick );
			uint	line			= GetLine( tick );
			float	patternTH		= ( PatternRect[ line ].bottom - PatternRect[ line ].top ) / (float)PlayTrackCnt;

			OBRAZOPoint	point;
			point.x					= ( PatternRect[ line ].right - PatternRect[ line ].left ) * position + PatternRect[ line ].left;
			point.y					= patternTH * trackIdx + PatternRect[ line ].top + ( patternTH / 2.0f );

			return point;
		}
		
		//-----------------------------------------------------------------------------------------
		// 指定TICKのX座標とY座標を取得する
		//-----------------------------------------------------------------------------------------
		public OBRAZOPoint TickToRealPosition( uint trackIdx, uint tick, bool isRight )
		{
			// Same as above, with the direction supplied by the caller.
			float	position		= TickToPosition( tick, isRight );
			uint	line			= GetLine( tick );
			float	patternTH		= ( PatternRect[ line ].bottom - PatternRect[ line ].top ) / (float)PlayTrackCnt;

			OBRAZOPoint	point;
			point.x					= ( PatternRect[ line ].right - PatternRect[ line ].left ) * position + PatternRect[ line ].left;
			point.y					= patternTH * trackIdx + PatternRect[ line ].top + ( patternTH / 2.0f );

			return point;
		}
		
		//-----------------------------------------------------------------------------------------
		// 補正部分のライン番号を取得する
		//-----------------------------------------------------------------------------------------
		public float GetCalibrationLine()
		{
			return (float)GetLine( this.CurCalibrationTick );
		}
			
		//-----------------------------------------------------------------------------------------
		// 指定Tickの処理ライン番号を取得する
		//-----------------------------------------------------------------------------------------
		public uint GetLine( uint tick )
		{
			return (uint)GetLineNumber( tick ) % 2;
		}
			
		//-----------------------------------------------------------------------------------------
		// 指定ライン番号の処理ライン番号を取得する
		//-----------------------------------------------------------------------------------------
		public uint GetLineFromLineNumber( uint lineNumber )
		{
			return lineNumber % 2;
		}

		//-----------------------------------------------------------------------------------------
		// Tickのライン番号を取得する
		//-----------------------------------------------------------------------------------------
		public float GetLineNumber( uint tick )
		{
			// Returned as a float, so callers that need an integer truncate it. For example,
			// 5000/3840 gives 1.302.
			return (float)tick / (float)( Score.TPM * OneLineMeasure );
		}

		//-----------------------------------------------------------------------------------------
		// 指定座標のトラック番号を取得
		//-----------------------------------------------------------------------------------------
		public bool GetTrackIdx( float y, out uint trackIdx )
		{
			// Each pattern rectangle includes its top and excludes its bottom. For example, with
			// top 100 and a band 100 high, y = 260 gives track 1. A y in the padding or outside
			// both rectangles returns false with uint.MaxValue.
			for( uint i = 0;i < 2;i++ )
			{
				if( PatternRect[i].top <= y && PatternRect[i].bottom > y )
				{
					float	heigt	= ( PatternRect[i].bottom - PatternRect[i].top ) / (float)PlayTrackCnt;
					trackIdx		= (uint)( ( y - PatternRect[ i ].top ) / heigt );
					return true;
				}
			}

			trackIdx	= uint.MaxValue;
			return false;
		}
		
		//-----------------------------------------------------------------------------------------
		// 右方向か判定
		//-----------------------------------------------------------------------------------------
		public bool IsRightDirection( uint tick )
		{
			// Without a renderer, every line counts as not right-directed.
			return ( Renderer != null ? Renderer.IsRightDirectionFromLine( this, GetLine( tick ) ) : false );
		}

		//-----------------------------------------------------------------------------------------
		// 判定を算出
		//-----------------------------------------------------------------------------------------
		public byte CalcJudgement( uint eventTick, long eventMsTime, bool isPress )
		{
			// Ｍｉｓｓ判定
			if( CurCalibrationMsTime > eventMsTime + (long)( Config.JUDGEMENT_MSTIME_DELTA[ 1 ] * 0.6 ) )
			{
				// A miss happens once the calibrated time passes the event time by 0.6 ×
				// JUDGEMENT_MSTIME_DELTA[1]. For example, a delta of 200 misses after 120 ms late,
				// whether or not a press happened.
				return 1;
			}

			// Ｎｏ叩き（判定なし）
			if( isPress == false )
			{
				// Without a press, only a miss or no result is possible.
				return 0;
			}

			// Early presses are checked against windows widened by 1.4, and late presses against
			// windows narrowed by 0.6.
			if( CurCalibrationMsTime < eventMsTime )
			{
				// Ｆａｓｔ判定（早押し）
				long	msec	= ( eventMsTime - CurCalibrationMsTime );
				// Returns the highest index whose scaled window contains the offset. For example,
				// 30 ms early with deltas of 20 at index 12 and 40 at index 11 fails 28 and passes
				// 56, giving 11.
				for( byte noj = 12;noj >= 1;noj-- )
				{
					if( msec <= (long)( Config.JUDGEMENT_MSTIME_DELTA[ noj ] * 1.4 ) )
						return noj;
				}
			}
			else
			{
				// Ｓｌｏｗ判定（遅押し）
				long	msec	= ( CurCalibrationMsTime - eventMsTime );
				for( byte noj = 12;noj >= 1;noj-- )
				{
					if( msec <= (long)( Config.JUDGEMENT_MSTIME_DELTA[ noj ] * 0.6 ) )
						return noj;
				}
			}

			// An offset outside every window gives no result.
			return 0;
		}

		//-----------------------------------------------------------------------------------------
		// 疑似連打付き判定を算出（前回からの連打増加数を返却）
		//-----------------------------------------------------------------------------------------
		public uint CalcLongCombo( uint eventTick, uint eventDurTick, uint startTick, uint lastTick )
		{
			// Returns the combo gained since the last judgement: the count at CurTick minus the
			// count at lastTick. It throws if the count would go down.
			uint	cnt		= CalcLongCombo( eventDurTick, startTick, CurTick );
			uint	prev	= CalcLongCombo( eventDurTick, startTick, lastTick );
			if( cnt < prev )
			{
				throw new Exception(
					"ERROR: BAD_LONG_EVENT_TIMING:"
				+	"EVENT_TICK:" + eventTick + ", "
				+	"DUR_TICK:" + eventDurTick + ", "
				+	"START_TICK:" + startTick + ", "
				+	"LAST_TICK:" + lastTick + ", "
				+	"CUR_TICK:" + CurTick + ", "
				+	"CUR_CNT:" + cnt + ", "
				+	"PREV_CNT:" + prev + ", "
				+	"CNT:" + ( cnt - prev )
				);
			}
			return cnt - prev;
		}

		//連打カウントを算出
		uint CalcLongCombo( uint eventDurTick, uint startTick, uint checkTick )
		{
			// Elapsed ticks since the start, capped at the duration, divided by
			// DurJudgementOneTick and plus 1. For example, TPB 480 with BEAT_PER_COMBO 4 gives
			// 120, so 300 elapsed ticks give 3 and 200 give 2.
			uint	s		= checkTick - startTick;
			if( eventDurTick <= s )
				s = eventDurTick;
			return (uint)( s / DurJudgementOneTick ) + 1;
		}

		//-----------------------------------------------------------------------------------------
		// 開始から終了までのライン数を得る
		//-----------------------------------------------------------------------------------------
		public uint GetDurLineCnt( uint startTick, uint endTick )
		{
			// Throws for an empty or reversed range.
			if( startTick >= endTick )
				throw new Exception( "ERROR: internal error" );

			uint	startLineNumber = startTick / ( Score.TPM * OneLineMeasure );
			uint	endLineNumber	= ( endTick - 1 ) / ( Score.TPM * OneLineMeasure );

			return endLineNumber - startLineNumber + 1;
		}

		//-----------------------------------------------------------------------------------------
		// 単ノートの判定処理
		//-----------------------------------------------------------------------------------------
		bool JudgementDefault( OBRAZOScoreEvent noteEvent )
		{
			// The touch must start inside TouchDistance of the note's own position on its track.
			OBRAZOPoint		judgementPos		= noteEvent.RealPosition;

			// 指定トラック上押下中検査
			bool			isPress				= ( Input == null ? false : Input.CheckBounds(
														(int)GameDefine.CONTROLLER_ID.User,
														noteEvent.TrackIdx,
														judgementPos,
														TouchDistance,
														OBRAZOInputBase.PRESS_STATE.PressIn
													 ) );

			//判定
			byte	noj					= CalcJudgement( noteEvent.Tick, this.TimeSection.CalcTickToTime( noteEvent.Tick ), isPress );
			// 0 means not decided yet, so the note stays. A miss adds combo 0 and a hit adds 1,
			// and both flags are true, so any result finishes the note.
			if( noj == 0 )
				return false;
			else
				return PlayJudgement( noteEvent, noj, ( noj == 1 ? (uint)0 : (uint)1 ), CurTick, judgementPos, true, true );
		}

		//-----------------------------------------------------------------------------------------
		// ワンポイントの判定処理
		//-----------------------------------------------------------------------------------------
		bool JudgementOnepoint( OBRAZOScoreEvent noteEvent, int forcedInput )
		{
			//判定位置
			OBRAZOPoint		judgementPos		= noteEvent.RealPosition;
			// The touch is checked at the path's first note, while effects are reported at this
			// note's own position.
			OBRAZOPoint		evaluatePos			= noteEvent.FirstNote.RealPosition;	//ポイント位置は代表が持つ

			// 指定トラック上押下中検査
			bool			isPress				= ( Input == null ? false : Input.CheckBounds(
														(int)GameDefine.CONTROLLER_ID.User,
														noteEvent.TrackIdx,
														evaluatePos,
														TouchDistance,
														OBRAZOInputBase.PRESS_STATE.PressIn
													) );

			//判定
			byte	noj					= CalcJudgement( noteEvent.Tick, this.TimeSection.CalcTickToTime( noteEvent.Tick ), isPress );
			if( noj == 0 )
				return false;
			else
				return PlayJudgement( noteEvent, noj, ( noj == 1 ? (uint)0 : (uint)1 ), CurTick, judgementPos, true, true );
		}

		//-----------------------------------------------------------------------------------------
		// ロングワンポイントの判定処理
		//-----------------------------------------------------------------------------------------
		bool JudgementOnepointLong( OBRAZOScoreEvent noteEvent, int forcedInput )
		{
			OBRAZOPoint	judgementPos		= noteEvent.RealPosition;
			OBRAZOPoint	evaluatePos			= noteEvent.FirstNote.RealPosition;	//ポイント位置は代表が持つ

			// A JudgementStartTick of 0 means the note has not started yet.
			bool	isFirstEvent;	// 開始
			bool	isEndEvent;		// 終端
			byte	judgement;
			uint	addCombo;

			// 開始か
			isFirstEvent		= ( noteEvent.JudgementStartTick == 0 );

			// 判定
			isEndEvent			= JudgementDurEvent( noteEvent, evaluatePos, out judgement, out addCombo, false );
			// With no judgement, the end flag from JudgementDurEvent passes through unchanged.
			if( judgement == 0 )
				return isEndEvent;

			// 開始があれば優先する
			uint	judgementTick	= ( isFirstEvent ? CurTick : noteEvent.JudgementStartTick );
			// After the first judgement, the original start tick is kept, so CalcLongCombo keeps
			// counting from the start.
			return PlayJudgement( noteEvent, judgement, addCombo, judgementTick, judgementPos, isFirstEvent, isEndEvent );
		}

		//-----------------------------------------------------------------------------------------
		// ホールドの判定処理
		//-----------------------------------------------------------------------------------------
		bool JudgementHold( OBRAZOScoreEvent noteEvent, int forcedInput )
		{
			// Same flow as the long one-point judgement, but the touch is checked at the note's
			// own position.
			OBRAZOPoint	judgementPos		= noteEvent.RealPosition;

			bool	isFirstEvent;	// 開始
			bool	isEndEvent;		// 終端
			byte	judgement;
			uint	addCombo;

			// 開始か
			isFirstEvent		= ( noteEvent.JudgementStartTick == 0 );

			// 判定
			isEndEvent			= JudgementDurEvent( noteEvent, judgementPos, out judgement, out addCombo, false );
			if( judgement == 0 )
				return isEndEvent;

			// 開始があれば優先する
			uint	judgementTick	= ( isFirstEvent ? CurTick : noteEvent.JudgementStartTick );
			return PlayJudgement( noteEvent, judgement, addCombo, judgementTick, judgementPos, isFirstEvent, isEndEvent );
		}

		//-----------------------------------------------------------------------------------------
		// 指定ドラッグノートのカーブ上の現在座標を計算し渡す
		//-----------------------------------------------------------------------------------------
		public OBRAZOPoint GetDragNoteCurvePos( OBRAZOScoreEvent noteEvent )
		{
			// a is the fraction of the duration already passed, 0 before the note's tick.
			float	a	= 0.0f;
			if( noteEvent.Tick < CurTick )
				a = (float)( CurTick - noteEvent.Tick ) / noteEvent.Duration;

			DragNoteInfo	dragInfo	= DragNoteInfos[ (int)noteEvent.Param ];
			// The sample index follows that fraction, and a of 1 or more takes the last sample.
			// For example, with 240 samples and a = 0.5, the index is 120.
			int				idx			= a >= 1.0f ? dragInfo.dragPoints.Count - 1 : (int)( dragInfo.dragPoints.Count * a );
			OBRAZOPoint		p			= dragInfo.dragPoints[ idx ];

			float			startX		= dragInfo.dragPoints[ 0 ].x;
			float			endX		= dragInfo.dragPoints[ dragInfo.dragPoints.Count - 1 ].x;

			// y comes from the sample, while x is interpolated straight between the first and last
			// sample x.
			p.x	= startX + ( endX - startX ) * a;

			return p;
		}
			
		//-----------------------------------------------------------------------------------------
		// ドラッグ（ロング線が無いドラッグノート型）の判定処理
		//-----------------------------------------------------------------------------------------
		bool JudgementDrag( OBRAZOScoreEvent noteEvent )
		{
			// The curve position moves with CurTick, so the judged point follows the drag.
			OBRAZOPoint	judgementPos		= GetDragNoteCurvePos( noteEvent );

			//判定
			bool	isFirstEvent;	// 開始
			bool	isEndEvent;		// 終端
			byte	judgement;
			uint	addCombo;

			// 開始か
			isFirstEvent		= ( noteEvent.JudgementStartTick == 0 );

			// 判定
			isEndEvent			= JudgementDurEvent( noteEvent, judgementPos, out judgement, out addCombo, true );
			if( judgement == 0 )
				return isEndEvent;

			// 開始があれば優先する
			uint	judgementTick	= ( isFirstEvent ? CurTick : noteEvent.JudgementStartTick );
			isEndEvent			= PlayJudgement( noteEvent, judgement, addCombo, judgementTick, judgementPos, isFirstEvent, isEndEvent );

			// 判定完了でハンドル初期化
			if( isEndEvent )
			{
				// The handle is released when the drag ends. On the first judgement, it records
				// the touch key that began the press so UpdateInput can recognise that touch.
				Internal.DragNoteHandle[ noteEvent.TrackIdx ]	= -1;
			}
			else if( isFirstEvent )
			{
				// 初回判定ならハンドル保持
				Internal.DragNoteHandle[ noteEvent.TrackIdx ]	= Input.GetTouchKeyLast(
																	(int)GameDefine.CONTROLLER_ID.User,
																	noteEvent.TrackIdx,
																	OBRAZOInputBase.PRESS_STATE.PressIn
																);
			}

			return isEndEvent;
		}

		//-----------------------------------------------------------------------------------------
		// ロングドラッグ共通処理
		//-----------------------------------------------------------------------------------------
		bool JudgementDurEvent( OBRAZOScoreEvent noteEvent, OBRAZOPoint judgementPos, out byte outJudgement, out uint outCount, bool isNoCheckTrack )
		{
			// The outputs start at 0, so every early return reports no judgement and no combo
			// unless set.
			outJudgement	= 0;
			outCount		= 0;

			// ノートのスタートかが未確認の場合はPERFECT〜BAD判定
			if( noteEvent.JudgementStartTick == 0 )
			{
				// 指定トラック上押下中検査
				bool			isPress	= ( Input == null ? false : Input.CheckBounds(
													(int)GameDefine.CONTROLLER_ID.User,
													noteEvent.TrackIdx,
													judgementPos,
													TouchDistance,
													OBRAZOInputBase.PRESS_STATE.PressIn
												) );

				//判定
				outJudgement	= CalcJudgement( noteEvent.Tick, this.TimeSection.CalcTickToTime( noteEvent.Tick ), isPress );
				// Before the start: no press gives 0 and false, and a miss gives 1 and finishes
				// the note. A hit returns false so the hold goes on, while the caller records the
				// hit as the start.
				if( outJudgement == 0 )
					return false;

				//完了
				if( outJudgement == 1 )
					return true;

				// 続行
				return false;
			}

			//破壊不可の場合はMissにならない（離した判定状態は保持する）
			if( noteEvent.BreakShield )
			{
				// Notes with BreakShield never miss after they start. Once Duration ticks have
				// passed since the start, they finish with the judgement they already hold.
				outJudgement	= 0;

				//判定
				if( noteEvent.Duration < CurTick - noteEvent.JudgementStartTick )
				{
					outJudgement	= noteEvent.Judgement;//注意：判定は維持する
					return true; 
				}

				return false;
			}

			// 加算判定
			{
				//コンボ数算出
				outCount		= CalcLongCombo( noteEvent.Tick, (uint)noteEvent.Duration, noteEvent.JudgementStartTick, noteEvent.JudgementLastTick );

				// isPress means a touch is held on the track, and isPressBounds means that held
				// touch is also within TouchDistance of judgementPos.
				bool			isPress			= false;
				bool			isPressBounds	= false;

				//検査方法
				if( isNoCheckTrack )
				{
					//ドラッグ系のノートは全トラックの情報から判定する
					for( int i = 0;i <  PlayTrackCnt;i++ )
					{
						//指定トラック上押下中検査
						isPress	= ( Input == null ? false : Input.IsPressing(
														(int)GameDefine.CONTROLLER_ID.User,
														(uint)i
														) );

						// Drags accept a held touch on any track and stop at the first one inside
						// range.
						if( isPress )
						{
							//押し中判定
							isPressBounds	= ( Input == null ? false : Input.CheckBounds(
															(int)GameDefine.CONTROLLER_ID.User,
															(uint)i,
															judgementPos,
															TouchDistance,
															OBRAZOInputBase.PRESS_STATE.Pressing
															) );
							if( isPressBounds )
								break;
						}
					}
				}
				else
				{
					//トラックのみ
					isPress		= ( Input == null ? false : Input.IsPressing(
													(int)GameDefine.CONTROLLER_ID.User,
													noteEvent.TrackIdx
													) );

					// Other held notes check only their own track.
					isPressBounds	= ( Input == null ? false : Input.CheckBounds(
													(int)GameDefine.CONTROLLER_ID.User,
													noteEvent.TrackIdx,
													judgementPos,
													TouchDistance,
													OBRAZOInputBase.PRESS_STATE.Pressing
													) );
				}

				//離した判定
				if( !isPress )
				{
					//規定時間を押していれば判定維持
					if( noteEvent.EndTick < CurTick || (float)( noteEvent.EndTick - CurTick ) < noteEvent.Duration * 0.2f )
					{
						// A release keeps the judgement once EndTick has passed or less than 20%
						// of the duration remains. For example, with a duration of 480 and EndTick
						// 2000, a release after tick 1904 keeps it; an earlier release gives a
						// miss.
						outJudgement	= noteEvent.Judgement;
						return true;
					}

					//停止フラグ
					outJudgement	= 1;
					// Judgement 1 with true finishes the note as a miss.
					return true;
				}

				//範囲外判定
				if( !isPressBounds )
				{
					//終了後であれば判定維持（連打加算無し）
					if( noteEvent.EndTick < CurTick || (float)( noteEvent.EndTick - CurTick ) < noteEvent.Duration * 0.0f )
					{
						// The 0.0 factor makes the second test impossible, so a touch outside
						// range keeps the judgement only after EndTick, with the new combo
						// dropped. Earlier, it is a miss.
						outJudgement	= noteEvent.Judgement;
						outCount		= 0;
						return true;
					}

					//停止フラグ
					outJudgement	= 1;
					// An out-of-range touch before EndTick finishes the note as a miss.
					return true;
				}

				//Miss頻発する事象の対策
				if( outCount == 0 && noteEvent.Duration < CurTick - noteEvent.JudgementStartTick )
				{
					// Ends with the held judgement once the duration has passed and no new combo
					// remains.
					outJudgement	= noteEvent.Judgement;
					return true;
				}

				//新規判定
				if( 0 < outCount )
						outJudgement	= noteEvent.Judgement;
			}
			// The note is still being held, so it is not finished.
			return false;
		}

		//-----------------------------------------------------------------------------------------
		// 判定をすすめる
		//-----------------------------------------------------------------------------------------
		bool PlayJudgement( OBRAZOScoreEvent noteEvent, byte judgement, uint addCombo, uint judgementStartTick, OBRAZOPoint pos, bool isFirstEvent, bool isEndEvent )
		{
			//判定が得られていないなら何もしない
			if( judgement == 0 )
				return false;

			//値の代入
			noteEvent.Judgement				= judgement;
			// Combo accumulates across calls, while AddCombo holds only this call's gain.
			noteEvent.AddCombo				= addCombo;
			noteEvent.Combo					+= addCombo;
			noteEvent.JudgementStartTick	= judgementStartTick;
			// The last tick is recorded so the next CalcLongCombo call counts only ticks after it.
			noteEvent.JudgementLastTick		= CurTick;
			noteEvent.IsFirstJudgement		= isFirstEvent;
			noteEvent.IsEndJudgement		= isEndEvent;

			//各構成へ通知
			if( Program != null )
				Program.OnUpdateJudgment( this, noteEvent, pos );
			if( Renderer != null )
				Renderer.OnUpdateJudgement( this, noteEvent, pos );

			// 破壊不可の場合はミスした時点で再生
			if(	judgement == 1
			&&	judgement < noteEvent.Judgement
			&&	noteEvent.BreakShield
			&&	noteEvent.IsFirstJudgement
			&&	noteEvent.SemiAutoPlaying == false
			)
			{
				// 再生
				PlayEvent( noteEvent.TrackIdx, noteEvent, (uint)0, false, false );
			}

			//注意：このタイミングが良いかどうか
			ChangeSemiAutoStatus( judgement );

			// The caller removes the note when this flag is true.
			return noteEvent.IsEndJudgement;
		}
			
		//----------------------------------------
		// 自動再生効果状態処理
		//----------------------------------------
		void ChangeSemiAutoStatus( byte judgement )
		{
			//自動演奏がサポートされていなければスルー
			if( IsUsingSemiAuto == false )
				return;

			//存在判定
			if( judgement == 1 )
			{
				// フェードを開始するためのトリガー
				//経過状態を更新
				for( LinkedListNode<StopSemiAutoPlayData>	node = SemiAutoPlayings.First;node != null;node = node.Next )
				{
					// On a miss, each tracked sound whose note is still auto-playing and judged as
					// a miss starts fading. Clearing SemiAutoPlaying lets UpdateSemiAutoPlayings
					// apply the fade. The struct is copied, changed and written back.
					OBRAZOScoreEvent	noteEvent	= NoteEvents[ (int)node.Value.NoteIdx ];

					if( noteEvent.SemiAutoPlaying && noteEvent.Judgement == 1 )
					{
						noteEvent.SemiAutoPlaying = false;		//コールバックがあるが発信されるタイミングが遅い＆フラグ操作が無い

						//リストで操作している値をコピー
						StopSemiAutoPlayData	temp	= node.Value;
						
						//フェードスピード調整
						if( LLAudio.IsValid( temp.AudioPlayId, temp.AudioPlayUniqueKey ) )
						{
							float	total	= LLAudio.GetSecTimeTotal( temp.AudioPlayId );
							float	now		= LLAudio.GetSecTime( temp.AudioPlayId );
							int		frame	= (int)( ( total - now ) * 20f );
							if( 20 < frame ) frame = 20;
							// Fades over the remaining sound time at 20 steps per second, capped
							// at 20 steps. For example, 0.4 s left gives 8 steps, so a volume of
							// 0.8 falls by 0.1 each update. A sound that is no longer valid gets
							// volume 0 and is removed on the next update.
							temp.FadeOutSpeed	= temp.Volume / frame;
						}
						else
						{
							temp.Volume		= 0;
						}

						//変更して打ち込み
						node.Value	= temp;
					}
				}

				//自動演奏停止
				SemiAuto	= false;
			}
			else
			{
				//（弾きノートは全て押されているので色々処理されないが問題無し）
				SemiAuto	= true;
			}
		}

		//----------------------------------------
		// 自動再生状態を検査する
		//----------------------------------------
		void CheckSemiAutoPlay( OBRAZOScoreEvent noteEvent )
		{
			//自動演奏がサポートされていなければスルー
			if( IsUsingSemiAuto == false )
				return;

			//自動再生情報格納
			StopSemiAutoPlayData	setting = new StopSemiAutoPlayData();

			//条件チェック
			if(	SemiAuto == true
			&&	noteEvent.SemiAutoPlaying == false
			&&	noteEvent.Judgement == 0
			&&	noteEvent.Tick < CurTick
			)
			{
				// Starts the key sound when assistance is on, the note is not already
				// auto-playing, it has no judgement, and its tick has passed. The flag is set
				// before playing, so a failed or throwing play is not retried for this note.
				noteEvent.SemiAutoPlaying = true;	//実行中フラグ（演奏停止する時に落とす）
				try
				{
					setting.NoteIdx				= noteEvent.NoteIdx;
					// PlayEvent returns -1 on failure, and then nothing is tracked.
					setting.AudioPlayId			= PlayEvent( noteEvent.TrackIdx, noteEvent, (uint)0, false, false );

					if( setting.AudioPlayId != -1 )				//再生成功
					{
						// A unique key of 0 also leaves the sound untracked.
						setting.AudioPlayUniqueKey	= LLAudio.GetPCMPlayUniqueKey( setting.AudioPlayId );

						if( setting.AudioPlayUniqueKey != 0 )						//オーディオリソース取得成功
						{
							//値格納
							setting.Volume				= LLAudio.GetVolume( setting.AudioPlayId );
							// No fade until a miss sets a speed.
							setting.FadeOutSpeed		= 0;

							//リスト登録
							SemiAutoPlayings.AddLast( setting );
						}
					} 
				}
				catch( Exception )
				{
					//ポジティブに行こうぜ
				}
			}
		}

		//----------------------------------------
		// 自動演奏再生状態を更新する
		//----------------------------------------
		void UpdateSemiAutoPlayings()
		{
			// Runs once per playing update over the tracked key sounds.
			for(
				LinkedListNode<StopSemiAutoPlayData>	node	= SemiAutoPlayings.First;
				node != null;
			)
			{
				// Each tracked sound is looked up through its note, by index into NoteEvents.
				OBRAZOScoreEvent	noteEvent	= NoteEvents[ (int)node.Value.NoteIdx ];

				// A note no longer auto-playing fades by FadeOutSpeed per update. While its volume
				// stays positive and the sound is valid, the new volume is applied and written
				// back; otherwise the sound is stopped and removed.
				if( noteEvent.SemiAutoPlaying == false )
				{
					//リストで操作している値をコピー
					StopSemiAutoPlayData	temp	= node.Value;

					//ボリューム制御
					temp.Volume	-= temp.FadeOutSpeed;

					//ボリュームダウン
					if( 0 < temp.Volume && LLAudio.IsValid( temp.AudioPlayId, temp.AudioPlayUniqueKey ) )
					{
						//ボリューム設定
						LLAudio.SetVolume( temp.AudioPlayId, temp.Volume );

						//変更して打ち込み
						node.Value	= temp;
					}
					else
					{
						// The sound is stopped only if its id and key still match.
						if( LLAudio.IsValid( temp.AudioPlayId, temp.AudioPlayUniqueKey ) )
							LLAudio.Stop( temp.AudioPlayId );
						// Next is read before Remove, because a removed node has no Next.
						LinkedListNode<StopSemiAutoPlayData>	next = node.Next;
						SemiAutoPlayings.Remove( node );
						node		= next;
						continue;
					}
				}
				else
				{
					//ヒット判定が出ていたらリストから外す
					if( 1 < noteEvent.Judgement )
					{
						// A hit (judgement above 1) drops the entry without stopping it, so the
						// sound plays on.
						LinkedListNode<StopSemiAutoPlayData>	next = node.Next;
						SemiAutoPlayings.Remove( node );
						node		= next;
						continue;
					}
				}

				//次へ
				node	= node.Next;
			}
		}

		//-----------------------------------------------------------------------------------------
		// 操作状態を反映させる
		//-----------------------------------------------------------------------------------------
		void UpdateInput()
		{
			// 操作
			if( Input != null )
			{
				// Input runs first, then UpdateLast turns the current state into the held state,
				// before any press checks.
				Input.Run( this );
			}

			// 更新の前に現在値をHoldに変更しておく
			if( Input != null )
			{
				// Called after Input.Run, so the press checks below see this update's input.
				Input.UpdateLast( this );
			}

			//押下したトラックのキー音を鳴らす
			{
				bool	isPress;
				// For each track with a new press and a target note, plays the target's key sound,
				// unless the touch's key equals a held drag handle.
				for( uint i = 0;i < PlayTrackCnt;i++ )
				{
					OBRAZOScoreEvent	noteEvent	= Internal.NextTouchNoteEvents[i];
					if( noteEvent != null && Input != null && Input.IsPressIn( (int)GameDefine.CONTROLLER_ID.User, i ) )
					{
						//注意：ドラッグだった場合は、そのトラックのドラッグハンドルを見て判定再設定だけする

						//ドラッグ
						isPress = false;
						for( int j = 0;j < PlayTrackCnt;j++ )
						{
							if( Internal.DragNoteHandle[ j ] != -1 )
							{
								// Matches the key of the touch on track i against any track's drag
								// handle.
								if( Input.GetTouchKeyLast( (int)GameDefine.CONTROLLER_ID.User, i, OBRAZOInputBase.PRESS_STATE.PressIn ) == Internal.DragNoteHandle[ j ] )
								{
									isPress = true;
									break;
								}
							}
						}

						//注意：ドラッグ中のタッチではキー音を鳴らさない
						if( isPress == false )
						{
							if( IsUsingSemiAuto == true )
							{
								// With assistance, a note already auto-playing gets no second
								// sound on its first touch; SemiAutoOverTouch is set, so a later
								// touch does play.
								if( noteEvent.SemiAutoPlaying == false || noteEvent.SemiAutoOverTouch == true )
								{
									PlayEvent( i, noteEvent, 0, false, false );
								}
								else
								{
									//注意：短い音の場合、押下中断すると次の指にスライドした場合に音が鳴らない事があるのでボリュ−ム調整で対応する
									noteEvent.SemiAutoOverTouch	= true;
								}
							}
							else
							{
								// Without assistance, every new press plays the target note's
								// sound.
								PlayEvent( i, noteEvent, 0, false, false );
							}
						}
					}
				}
			}

		}
	}
}
