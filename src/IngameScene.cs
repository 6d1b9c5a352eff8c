/*
 * Runs one play session of the in-game scene. OnOpen reads the launch parameters, and a chain of
 * per-frame states set with SetState then drives the session: network requests, pattern download,
 * background parsing, status and note-skin setup, a ten-frame warm-up and finally playback. LD
 * holds all per-session state. It is created in OnOpen and dropped in OnClose, so every state and
 * handler in between relies on it being non-null. LoadingState picks the branch OnNetwork and
 * StartLoading take, and it also carries completion or error back from the coroutines to
 * OnLoading. PopupState is set by the pause, resume and game-over handlers and read each frame by
 * OnPlaying, which unlocks input or resumes once the popup animations end.
 */
using System;
using System.Collections;
using System.Threading;
using UnityEngine;


public sealed class IngameScene : SceneUnity
{
	/// <summary>
	/// None means no popup is up. Pause is the pause popup, Continue is the resume countdown that
	/// is still running, and GameOver is the game-over popup. OnPlaying and OnResume branch on
	/// these values.
	/// </summary>
	public enum INGAME_POPUP_STATE
	{
		None,
		Pause,
		Continue,
		GameOver,
	}


	/// <summary>
	/// A network start moves Network to Network2 to Download to Loading to Done, and a restart
	/// moves Restart to Done. The coroutines set Error when they fail. When OnStart has a pattern
	/// path, StartLoading is entered from None and goes on only in TestMode.
	/// </summary>
	public enum INGAME_LOADING_STATE
	{
		None,
		Network,
		Network2,
		Download,
		Restart,
		Loading,
		Done,
		Error,
	}


	/// <summary>
	/// Per-session container. OnOpen replaces it with a fresh instance, so event subscriptions and
	/// flags never carry over from an earlier session.
	/// </summary>
	public sealed class LoadedData
	{
		public IngameSceneConfig Config;
		public LoadingEyecatch LoadingEyecatch;
		public bool IsPaused;
		public TALRARA.OBRAZOScorePlayer Player;
		public OBRAZOUnityConfig PlayerConfig;
		public OBRAZOUnityRenderer PlayerRenderer;
		/// <summary>
		/// Stays 0 unless TestMode supplies a tick in param[3]; OnReady passes it to Player.Play.
		/// </summary>
		public uint PlayerStartTick;
		/// <summary>
		/// Counts the warm-up frames in OnReady and is reset to 0 while the app is suspended.
		/// </summary>
		public int SkipFrame;
		public INGAME_POPUP_STATE PopupState;
		public DMQProgram PlayerProgram = new DMQProgram();
		public DMQInput PlayerInput = new DMQInput();
		public IngameTutorialPopup IngameTutorialPopup;
		public string DiscName;
		public string PatternFilePath;
		public bool IsTutorialMode;
		public bool IsGuestMode;
		public bool IsGuestModeGameOverEnd;
		public INGAME_LOADING_STATE LoadingState;
		/// <summary>
		/// The atlas currently opened through SetNoteSkinName. It is closed when a different name
		/// or null is passed.
		/// </summary>
		public string LastLoadNoteSkinAtlasName;
		/// <summary>
		/// True until the first time OnLoading sees Done, so the TestMode invincibility is applied
		/// only once.
		/// </summary>
		public bool IsStarted = true;
		/// <summary>
		/// Handle from playing the countdown sound. -1 means none is playing, so OnResume stops it
		/// only when it is set.
		/// </summary>
		public int Count321SfxPlayHandle = -1;
	}


	public LoadedData LD = null;


	/// <summary>
	/// These values are passed as ints to SceneSfxs.Play, and their order lines up with the six
	/// names given to SceneSfxs.Open in LoadingTask. MaxNum equals the count of sounds.
	/// </summary>
	public enum SFX
	{
		None = -1,
		Fever1, Fever2, OverStart, Pause, Count, Lucky,
		MaxNum,
	}


	private Color JudgeColor = Color.white;
	/// <summary>
	/// Indexes into the param array of OnOpen, which therefore needs at least eight entries:
	/// string, string, bool, uint, bool, DisableMode or null, bool, bool. Index 3 is read only in
	/// TestMode.
	/// </summary>
	private const int N_IDX_DISCNAME = 0;
	private const int N_IDX_PT_PATH = 1;
	private const int N_IDX_TEST = 2;
	private const int N_IDX_START_TICK = 3;
	private const int N_IDX_VIDEO_MODE = 4;
	private const int N_IDX_DISABLE_MODE = 5;
	private const int N_IDX_TUTORIAL = 6;
	private const int N_IDX_GUEST = 7;
	/// <summary>
	/// Event codes handled in OnEvent.
	/// </summary>
	public const int EVENT_PAUSE = 100;
	public const int EVENT_RESUME = 1000;
	public const int EVENT_RESTART = 1001;
	public const int EVENT_SELECTMUSIC = 1002;
	public const int EVENT_SHOP = 1003;
	/// <summary>
	/// Stored by GoNextScene so that the fade-out callback knows where to go.
	/// </summary>
	private int NextsceneId = 0;
	/// <summary>
	/// Comes from param[2]. It skips the server status and BGA lookup, uses a fixed note skin,
	/// makes the player invincible, and quits the application instead of changing scene.
	/// </summary>
	private bool TestMode = false;

	/// <summary>
	/// Rendering and sound switches that LoadingTask copies onto the renderer and score. Because
	/// this is a struct, assigning it from param copies the flags.
	/// </summary>
	public struct DisableMode
	{
		public void Clear()
		{
			DisableRenderer = false;
			DisableNote = false;
			DisableEffect = false;
			DisableBga = false;
			DisableHUD = false;
			DisableBgm = false;
			DisableKeySound = false;
		}

		public bool DisableRenderer;
		public bool DisableNote;
		public bool DisableEffect;
		public bool DisableBga;
		public bool DisableHUD;
		public bool DisableBgm;
		public bool DisableKeySound;
	}


	public IngameScene()
		: base(GameDefine.ENUM_SCENE_INGAME)
	{
	}


	/// <summary>
	/// The three handlers are subscribed in OnOpen to PlayerProgram events. They ignore their
	/// arguments and play a scene sound.
	/// </summary>
	private void Fever1(DMQProgram program, bool __)
	{
		SceneSfxs.Play((int)SFX.Fever1);
	}

	private void Fever2(DMQProgram program, long __)
	{
		SceneSfxs.Play((int)SFX.Fever2);
	}

	private void Lucky(DMQProgram program)
	{
		SceneSfxs.Play((int)SFX.Lucky);
	}

	/// <summary>
	/// Used with ForEachRecursive in OnOpen to stop every Animation under the main panel.
	/// </summary>
	private static void StopAnim(Animation anim)
	{
		anim.Stop();
	}


	/// <summary>
	/// These getters return defaults when LD is null, which is the case before OnOpen and after
	/// OnClose.
	/// </summary>
	public TALRARA.OBRAZOScorePlayer GetPlayer()
	{
		return (LD != null ? LD.Player : null);
	}


	public INGAME_LOADING_STATE GetLoadingState()
	{
		return (LD != null ? LD.LoadingState : INGAME_LOADING_STATE.None);
	}


	public INGAME_POPUP_STATE GetPopupState()
	{
		return (LD != null ? LD.PopupState : INGAME_POPUP_STATE.None);
	}

	public IngameTutorialPopup GetTutorialPopup()
	{
		return (LD != null ? LD.IngameTutorialPopup : null);
	}


	/// <summary>
	/// Cleared at every OnOpen, so a session that passes no DisableMode gets all features on.
	/// </summary>
	DisableMode Disables = new DisableMode();


	protected override bool OnOpen(object[] param)
	{
		// If the base open fails, the method stops before LD is created.
		if (!base.OnOpen(param)) {
			return false;
		}
		LD = new LoadedData();
		var config = LD.Config = this.GetSceneConfigComponent<IngameSceneConfig>();
		ForEachRecursive.Run<Animation>(config.MainPanel.transform, StopAnim);
		if (MainFrame.IsOpen) {
			MainFrame.Close();
		}
		LD.LoadingEyecatch = LoadingEyecatch.Find(NGUIScreen.Inst.CameraTrans);
		LD.PlayerConfig = config.obrazoConfig;
		LD.PlayerRenderer = config.obrazoRenderer;
		LD.PlayerStartTick = 0;
		// The loading eyecatch's box texture becomes the background only outside video mode. When
		// no eyecatch is found, null is passed.
		LD.PlayerRenderer.VideoMode = (bool)param[N_IDX_VIDEO_MODE];
		if (!LD.PlayerRenderer.VideoMode) {
			Texture tex = null;
			if (null != LD.LoadingEyecatch) {
				tex = LD.LoadingEyecatch.BoxImg.mainTexture;
			}
			LD.PlayerRenderer.SetBGTexture(tex);
		}
		// PlayerProgram is new with each LoadedData, so these subscriptions do not pile up across
		// reopenings.
		LD.PlayerProgram.OnEventFeverFull += Fever1;
		LD.PlayerProgram.OnEventFeverOn += Fever2;
		LD.PlayerProgram.OnLucky += Lucky;
		LD.PlayerStartTick = 0;
		LD.PatternFilePath = (string)param[N_IDX_PT_PATH];
		TestMode = (bool)param[N_IDX_TEST];
		if (TestMode) {
			LD.PlayerStartTick = (uint)param[N_IDX_START_TICK];
		}
		LD.DiscName = (string)param[N_IDX_DISCNAME];
		LD.PlayerRenderer.FadeEffectId = TDM.PlayInfo.EffectFade;
		LD.PlayerRenderer.TimelineEffectId = TDM.PlayInfo.EffectTimeline;
		LD.PlayerRenderer.BlinkEffectId = TDM.PlayInfo.EffectBlink;

		Disables.Clear();
		// A null entry keeps the cleared flags. A non-null entry must be a boxed DisableMode or
		// the cast throws.
		if (param[N_IDX_DISABLE_MODE] != null) {
			Disables = (DisableMode)param[N_IDX_DISABLE_MODE];
		}
		LD.IsTutorialMode = (bool)param[N_IDX_TUTORIAL];
		LD.IsGuestMode = (bool)param[N_IDX_GUEST];
		// Popups are wrapped here because the pause, resume and game-over handlers use the wrapped
		// objects.
		config.PopupGameOver = new CachedGameObjectForNGUI(config.PopupGameOver_);
		config.PopupPause = new CachedGameObjectForNGUI(config.PopupPause_);
		config.PopupPauseCount = new CachedGameObjectForNGUI(config.PopupPauseCount_);
		// Guest mode hides, disables or recolours each configured object and skips null entries
		// and null fields. The game-over popup switches to its guest animation only when the
		// disable list exists. Outside guest mode the total play count goes up instead.
		if (LD.IsGuestMode) {
			if (config.GuestModeDisableObjects != null) {
				for (var i = 0; i < config.GuestModeDisableObjects.Length; ++i) {
					var o = config.GuestModeDisableObjects[i];
					if (o == null) {
						continue;
					}
					if (null != o.hide) {
						o.hide.SetActive(false);
					}
					if (null != o.disableBtn) {
						o.disableBtn.isEnabled = false;
					}
					if (null != o.animInitialColor) {
						o.animInitialColor.ForceUpdate(o.color);
						o.animInitialColor.Initial = o.color;
					}
					if (null != o.disableCustonScript) {
						o.disableCustonScript.enabled = false;
					}
				}
				if (config.PopupGameOver != null) {
					config.PopupGameOver.ChangeAnim("Gameover_Guest");
				}
			}
		} else {
			TDM.My.AddTotalPlayCount();
		}
		// All three popups start hidden. The event handlers show them later.
		config.PopupGameOver.AnimationPlayAndShow(false);
		config.PopupPause.AnimationPlayAndShow(false);
		config.PopupPauseCount.AnimationPlayAndShow(false);
		return	true;
	}


	protected override void OnStart(object[] param)
	{
		base.OnStart(param);
		var config = LD.Config;
		// An empty pattern path starts the network chain. Otherwise loading starts directly from
		// LoadingState None, which StartLoading accepts only in TestMode.
		if (String.IsNullOrEmpty(LD.PatternFilePath)) {
			StartNetwork(false);
		} else {
			StartLoading(null);
		}
		// Kept on during loading. OnReady turns it off just before playback starts.
		Application.runInBackground = true;
	}


	protected override void OnStop()
	{
		base.OnStop();
		var config = LD.Config;
		// StopDisc does nothing when LD or the player is missing or already closed.
		StopDisc();
		// MOTION プレビュー終了時に未破棄のFSMオブジェクトを破棄させる
		LLAudio.ResetContext();
		// MOTION プレビュー終了時に未破棄のSEオブジェクトを破棄させる
		CommonSfxs.Restore();
		// MOTION プレビュー終了時に開いているストリーミングファイルを
		// 閉じる(ただし、次のシーンで利用される場合は閉じない)
		if (SceneManager.NextSceneId != GameDefine.ENUM_SCENE_RESULT
			&& SceneManager.NextSceneId != GameDefine.ENUM_SCENE_INGAME) {
			DiscInfo.ClosePackAll();
		}
		// Undoes the setting made in OnStart or StartNetwork.
		Application.runInBackground = false;
	}


	protected override void OnClose()
	{
		NGUIScreen.Inst.CameraUI.allowMultiTouch = false;
		// Closes the loaded note-skin atlas. This must run before LD is cleared, because
		// SetNoteSkinName reads LD.
		SetNoteSkinName(null, null);
		LD = null;
		base.OnClose();
		// Restores the landscape autorotation that OnLoading switched off for play.
		Screen.autorotateToLandscapeLeft = true;
		Screen.autorotateToLandscapeRight = true;
		Screen.autorotateToPortrait = false;
		Screen.autorotateToPortraitUpsideDown = false;
		TDM.My.ItemCollection.LoadAll();
	}


	/// <summary>
	/// SetState(null) comes first so OnNetwork stops polling the old request. Only a retry sends
	/// Req_PlayGame; the first call just polls.
	/// </summary>
	private void StartNetwork(bool retry)
	{
		SetState(null);
		if (retry) {
			CGameSystem.Req_PlayGame();
		}
		LD.LoadingState = INGAME_LOADING_STATE.Network;
		SetState(new State(OnNetwork));
		Application.runInBackground = true;
	}


	private void StartNetwork2()
	{
		SetState(null);
		// Requests the pattern URL, passing the negated Speaker option.
		CGameSystem.Req_GetPatternUrl(!TDM.My.Option.Speaker);
		LD.LoadingState = INGAME_LOADING_STATE.Network2;
		SetState(new State(OnNetwork));
		Application.runInBackground = true;
	}


	private void StartRestart()
	{
		SetState(null);
		CGameSystem.Req_PlayGame();
		LD.LoadingState = INGAME_LOADING_STATE.Restart;
		SetState(new State(OnNetwork));
	}


	/// <summary>
	/// Polled every frame while a request is in flight. Status 0 advances by LoadingState, and
	/// other non-error statuses keep it polling. On error it stops, and the popup's retry reruns
	/// the step that failed while close returns to quick play.
	/// </summary>
	private void OnNetwork()
	{
		var status = CGameSystem.UpdateGS();
		if (status == 0) {
			if (LD.LoadingState == INGAME_LOADING_STATE.Network) {
				StartNetwork2();
			} else if (LD.LoadingState == INGAME_LOADING_STATE.Network2) {
				StartDownload();
			} else if (LD.LoadingState == INGAME_LOADING_STATE.Restart) {
				StartLoading(null);
			} else {
				Debug.LogError("LOGIC_ERROR: " + LD.LoadingState);
			}
		} else if (CGameSystem.IsError(status)) {
			SetState(null);
			CommonPopup.OpenTwoBtn(null,
			                       StringTable.Inst[StringTable.ID.NETWORK_FAILED_001], true,
			                       StringTable.Inst[StringTable.ID.COMMON_MB_008_RETRY],
			                       StringTable.Inst[StringTable.ID.COMMON_MB_007_CLOSE],
			                       (x) => {
				if (x.ok) {
					if (LD.LoadingState == INGAME_LOADING_STATE.Network) {
						StartNetwork(true);
					} else if (LD.LoadingState == INGAME_LOADING_STATE.Network2) {
						StartNetwork2();
					} else if (LD.LoadingState == INGAME_LOADING_STATE.Restart) {
						StartRestart();
					} else {
						Debug.LogError("LOGIC_ERROR: " + LD.LoadingState);
					}
				} else {
					GoNextScene(GameDefine.ENUM_SCENE_QUICK_PLAY, 0.4f, true);
				}
			});
		}
	}


	private void StartDownload()
	{
		SetState(null);
		LD.LoadingState = INGAME_LOADING_STATE.Download;
		// On success the bytes go to StartLoading while LoadingState is Download. On failure,
		// retry goes back to StartNetwork2, so the URL is fetched again.
		var uri = CGameSystem.ToStr(CGameSystem.GetPatternURL());
		DlcLoader.Load(uri, null, false, true, true, (ret) => {
			if (ret.IsSucceed) {
				StartLoading(ret.Bytes);
			} else {
				CommonPopup.OpenTwoBtn(null,
				                       StringTable.Inst[StringTable.ID.NETWORK_FAILED_001], true,
				                       StringTable.Inst[StringTable.ID.COMMON_MB_008_RETRY],
				                       StringTable.Inst[StringTable.ID.COMMON_MB_007_CLOSE],
				                       (x) => {
					if (x.ok) {
						StartNetwork2();
					} else {
						GoNextScene(GameDefine.ENUM_SCENE_QUICK_PLAY, 0.4f, true);
					}
				});
			}
		});
	}


	private void StartLoading(byte[] bytes)
	{
		SetState(null);
		// Androidだとトラック情報が取得できないので、TracklistBase.TrackinfoPackIdがMOTIONページの物になってしまう
		if (TDM.PlayInfo.DiscId != -1) {
			var discInfo = TDM.DiscStock[TDM.PlayInfo.DiscId];
			OBRAZOUnityScore.FPKID = discInfo.PackId;
		}
		// Download or TestMode does a full load. In tutorial mode the popup loads first, and the
		// state opens it once it is ready; loading starts only after IsOpenCompleted.
		if (LD.LoadingState == INGAME_LOADING_STATE.Download || TestMode) {
			LD.LoadingState = INGAME_LOADING_STATE.Loading;
			if (LD.IsTutorialMode) {
				LoadTutorial();
				SetState(new State(() => {
					// ロード済 かつ 未オープン
					if (!LD.IngameTutorialPopup.IsOpened && LD.IngameTutorialPopup.IsReady) {
						LD.IngameTutorialPopup.Open(null);
					} else if (LD.IngameTutorialPopup.IsOpenCompleted) {
						// チュートリアルを閉じてやっとロード開始
						SetState(new State(OnLoading));
						CoroutineTaskManager.AddTask(LoadingTask(LD.DiscName, LD.PatternFilePath,
						                                         bytes));
					}
				}));
			} else {
				SetState(new State(OnLoading));
				CoroutineTaskManager.AddTask(LoadingTask(LD.DiscName, LD.PatternFilePath, bytes));
			}
		} else if (LD.LoadingState == INGAME_LOADING_STATE.Restart) {
			SetState(new State(OnLoading));
			CoroutineTaskManager.AddTask(LoadingIngameStatusTask(true));
		} else {
			Debug.LogError("LOGIC_ERROR: " + LD.LoadingState);
		}
	}


	private IEnumerator LoadingTask(string discName, string patternFilePath, byte[] bytes)
	{
		var wfs0_1 = new WaitForSeconds(0.1f);

		// 楽曲再生のインスタンスを作成
		try {
			// The player is created once and reused. Later loads close it before opening the new
			// pattern.
			if (LD.Player == null) {
				LD.Player = new TALRARA.OBRAZOScorePlayer(
					new OBRAZOUnityScore(),
					LD.PlayerConfig, LD.PlayerRenderer, LD.PlayerProgram, LD.PlayerInput);
			} else {
				LD.Player.Close();
			}
		} catch (Exception e) {
			Debug.LogWarning(e.StackTrace);
			Debug.LogException(e);
			yield break;
		}

		// パターンファイルのダウンロードが完了していない場合
		int pathType;
		// With no downloaded bytes the pattern is loaded from patternFilePath with pathType 3.
		// Downloaded bytes use pathType 2. The parser receives the pathType.
		if (bytes == null) {
			// パターンをダウンロードして受け取り
			NFL.Result ret = null;
			pathType = 3;
			yield return NFLU.LoadYield(pathType, 0, patternFilePath,
			                            (r) => { ret = r; });
			bytes = ret[0].Bytes;
			yield return 0;
		} else {
			// 受け取ったパターンを再生
			pathType = 2;
		}

		// パターンファイルを解析
		TORVOTEC.ScoreLoadData4Mobile patternData = null;
		// Parsing runs on a worker thread while the coroutine checks every 0.1 s until the thread
		// ends. An exception on the thread sets Error, which is checked after the wait.
		var t = new Thread(new ThreadStart(() => {
			try {
				patternData =
					TORVOTEC.ScoreLoadDataBytesParser4Mobile.Parse(bytes, discName,
					                                         pathType,
					                                         patternFilePath);
			} catch (Exception e) {
				Debug.LogError(e.ToString());
				LD.LoadingState = INGAME_LOADING_STATE.Error;
			}
		}));
		t.Start();
		while (t.IsAlive) {
			yield return wfs0_1;
		}
		if (LD.LoadingState == INGAME_LOADING_STATE.Error) {
			yield break;
		}

		try {
			var score = (OBRAZOUnityScore)LD.Player.Score;
			var renderer = (OBRAZOUnityRenderer)LD.Player.Renderer;

			// The BGA path needs a real DiscId, so it is skipped in TestMode.
			if (!TestMode) {
				var discInfo = TDM.DiscStock[TDM.PlayInfo.DiscId];
				renderer.SetupBgaPath(discInfo.BgaUriFull);
			}
			// Example: a calibration option of 30 becomes 130, and Player.Calibration becomes
			// -130. With no user option it becomes -100. The sync-beat offset is subtracted again
			// on every run of LoadingTask.
			int calibration =
				TDM.My == null || TDM.My.Option == null ? 0 : TDM.My.Option.Calibration;
			renderer.TIMELINE_SYNC_BEAT -= 0.178f;
			calibration += 100;
			LD.Player.Calibration = -calibration;

			// エフェクトを含む演出を無効にする設定
			renderer.DisableAll = Disables.DisableRenderer;
			renderer.DisableNote = Disables.DisableNote;
			renderer.DisableEffect = Disables.DisableEffect;
			renderer.DisableBga = Disables.DisableBga;
			renderer.DisableHUD = Disables.DisableHUD;
			score.DisableBgm = Disables.DisableBgm;
			score.DisableKeySound = Disables.DisableKeySound;

			// 再生解像度
			LD.Player.SetResolutionScale(
				NGUIScreen.Inst.RateScaleWidth, NGUIScreen.Inst.RateScaleHeight,
				NGUIScreen.Inst.AspectRatioManual, NGUIScreen.Inst.AspectRatioCurrent,
				NGUIScreen.Inst.ManualWidth, NGUIScreen.Inst.ManualHeight);
			// スクリプトイベントのOn/Off
			LD.Player.SetPlayEventNotify(17, true);
			// キー音
			if (!TDM.My.Option.KeySound) {
				LD.Player.SetPlayEventNotify(19, true);
				LD.Player.DisableKeySounds = true;
			}
		} catch (Exception e) {
			Debug.LogWarning(e.StackTrace);
			Debug.LogException(e);
			LD.LoadingState = INGAME_LOADING_STATE.Error;
			yield break;
		}

		// 楽曲再生の状態関係(チケット/スコア/所持パーツ)を作成またはリセット
		yield return CoroutineTaskManager.AddTask(LoadingIngameStatusTask(false));

		// MOTIONのプレビューでサインにチェックをつけると再生されないのでリセットする
		LLAudio.ResetContext();
		CommonSfxs.Restore();
		SceneSfxs.Open(
			"game_fever_1",
			"game_fever_2",
			"game_overstart",
			"game_pause",
			"game_count",
		    "game_lucky"
		);

		// 楽曲再生のインスタンスにパターンをセット
		try {
			LD.Player.Open(patternData);
		} catch (Exception e) {
			Debug.LogWarning(e.StackTrace);
			Debug.LogException(e);
			LD.LoadingState = INGAME_LOADING_STATE.Error;
			yield break;
		}

		// Done is what OnLoading waits for before moving to OnReady.
		LD.LoadingState = INGAME_LOADING_STATE.Done;
	}


	private static string NoteSkinAtlasName_TestRandom
	{
		get {
			// Example: v = 7 gives "7", which has one digit, becomes "07" and returns "d_nk07".
			var v = UnityEngine.Random.Range(0, 10);
			string str = v.ToString();
			if (UINumber.CalcDigitCount((uint)v) == 1) {
				str = '0' + str;
			}
			return "d_nk" + str;
		}
	}


	/// <summary>
	/// ノートスキンを指定してロードが完了したらコールバックで実ファイル名を通知する
	/// ノートスキンを無効にするときは、引数skinNameにnullを指定することでコールバックが
	/// 呼ばれる
	/// </summary>
	public void SetNoteSkinName(string skinName, UIDlcSprite.OnAtlasLoadCompleteCallback callback)
	{
		if (!String.IsNullOrEmpty(skinName)) {
			// Opening a different name first closes the previous atlas, so at most one atlas is
			// tracked.
			if (!String.IsNullOrEmpty(LD.LastLoadNoteSkinAtlasName)
			    && !skinName.Equals(LD.LastLoadNoteSkinAtlasName)) {
				// 違う名前のNoteSkinのロードを行うので現在開いているNoteSkinをすべて閉じる
				UIDlcSprite.CloseUnmanagedDlcAtlas(LD.LastLoadNoteSkinAtlasName);
				LD.LastLoadNoteSkinAtlasName = null;
			}
			LD.LastLoadNoteSkinAtlasName = skinName;

			// An atlas that is already enabled is handed to the callback right away. Otherwise it
			// opens asynchronously and the callback fires when loading completes. Callers wait on
			// that callback.
			if (UIDlcSprite.IsEnabled(LD.LastLoadNoteSkinAtlasName)) {
				// 前回ロードを行ったものと同じ場合は直接スキンを割り当てる
				if (null != callback) {
					callback(UIDlcSprite.GetUnmanagedDlcAtlas(LD.LastLoadNoteSkinAtlasName));
				}
			} else {
				// 前回ロードを行ったものと違う場合はロードを行う
				UIDlcSprite.OpenUnmanagedDlcAtlas(LD.LastLoadNoteSkinAtlasName, callback);
			}
		} else {
			// skinNameがnullだった場合、存在している場合はすべて閉じる
			if (!String.IsNullOrEmpty(LD.LastLoadNoteSkinAtlasName)) {
				UIDlcSprite.CloseUnmanagedDlcAtlas(LD.LastLoadNoteSkinAtlasName);
				LD.LastLoadNoteSkinAtlasName = null;
			}
			// 今回はskinNameでアトラスを更新しない
			if (null != callback) {
				callback(null);
			}
		}
	}


	private IEnumerator LoadingIngameStatusTask(bool isRestart)
	{
		// TestMode uses fixed status values and the "d_nk00" skin, and waits in 0.1 s steps for
		// the skin callback.
		if (TestMode) {
			LD.PlayerProgram.SetupStatus(false, 5, 0, 2f, 0, 2, 0f, 0f, 0f, false);
			LD.PlayerRenderer.SetupStatus(false);
			bool testWait = true;
			SetNoteSkinName("d_nk00", (noteSkinAtlas) => {
				LD.PlayerProgram.SetNoteSkin(noteSkinAtlas);
				testWait = false;
			});
			var wfs0_1 = new WaitForSeconds(0.1f);
			while (testWait) {
				yield return wfs0_1;
			}
			// On restart, this task resets the player and reports Done itself. On a first load,
			// LoadingTask sets Done later.
			if (isRestart) {
				LD.Player.Reset();
				LD.LoadingState = INGAME_LOADING_STATE.Done;
			}
			yield break;
		}

		//
		// スコアの暗号化を解除
		//
		var ns = CGameSystem.GetFPCount();
		var fp = CGameSystem.GetFPValue();
		var ac = CGameSystem.GetABCount();
		var ab = (byte)CGameSystem.GetABValue();
		var gr = CGameSystem.GetGRValue();
		var lp = CGameSystem.GetLPValue();
		var rp = CGameSystem.GetRPValue();

		// パーツ情報の読み込み
		TDM.My.ItemCollection.LoadEquipItem();
		// The buff type comes from the equipped add-on when the item table knows its id. Otherwise
		// it stays None.
		ItemBuffInfo.TYPE buffType = ItemBuffInfo.TYPE.None;
		if (TDM.My != null && TDM.My.ItemCollection != null
		    && TDM.ItemTable != null && TDM.ItemTable.Items != null
		    && TDM.ItemTable.Items.ContainsKey(TDM.My.ItemCollection.EquipAddOnId)) {
			var buff = TDM.ItemTable.Items[TDM.My.ItemCollection.EquipAddOnId].Buff;
			buffType = buff.Type;
		}

		// Vibration is false when there are no options. Luck is clamped to 0..100, so 130 becomes
		// 100 and -5 becomes 0.
		LD.PlayerProgram.SetupStatus(
			TDM.My == null || TDM.My.Option == null ? false : TDM.My.Option.Vibration,
		    Mathf.Clamp(CGameSystem.GetLuckCount(), 0, 100), // 幸運Max
			ns, fp, ac, ab, gr, lp, rp,
			ItemBuffInfo.TYPE.AntiGameOver == buffType);
		LD.PlayerRenderer.SetupStatus(ItemBuffInfo.TYPE.AntiEffector == buffType);
		// The status bar skin is applied only on a first load, not on restart.
		if (!isRestart && TopBarFrame.StatusBarSkinName != null) {
			LD.PlayerProgram.SetStatusBarSkin(
				UIDlcSprite.GetUnmanagedDlcAtlas(TopBarFrame.StatusBarSkinName));
		}

		//
		// ノーツスキンの切り替え
		//
		string equipName = null;
		string atlasName = null;
		MyInfo.MyItem equipItem = null;
		// The equipped skin's image name is used when its id is non-zero and the item is found.
		// Otherwise the default is used.
		if (TDM.My.ItemCollection.EquipNoteSkinId != 0
		    && (equipItem =
				TDM.My.ItemCollection.FindMyItem(TDM.My.ItemCollection.EquipNoteSkinId)) !=
		    null) {
			equipName = equipItem.ImageName;
		} else {
			equipName = "i0_nk00";
		}
		// Keeps the text after the first underscore, so "i0_nk00" becomes "d_nk00". A name without
		// an underscore is kept whole: "abc" becomes "d_abc".
		atlasName =
			"d_"
			+ equipName.Substring(equipName.IndexOf('_') + 1);
		bool wait = true;
		SetNoteSkinName(atlasName, (noteSkinAtlas) => {
			// ノートスキン適用
			LD.PlayerProgram.SetNoteSkin(noteSkinAtlas);
			wait = false;
		});
		var wfs0_1_2 = new WaitForSeconds(0.1f);
		while (wait) {
			yield return wfs0_1_2;
		}

		if (isRestart) {
			LD.Player.Reset();
			LD.LoadingState = INGAME_LOADING_STATE.Done;
		}
	}


	private void OnLoading()
	{
		var config = LD.Config;

		// Once loading is Done, this waits until the player stops waiting and the tutorial is no
		// longer loading. It then locks rotation, frees unused assets and memory before play, and
		// moves to OnReady.
		if (LD.LoadingState == INGAME_LOADING_STATE.Done) {
			if (LD.Player.Waiting()) {
				return;
			}

			// チュートリアルがロード中なので切り替えを待つ
			if (IngameTutorialPopup.IsLoaded) {
				return;
			}

			// 初変更
			if (LD.IsStarted) {
				LD.IsStarted = false;

				// TEST: 無敵
				if (TestMode) {
					LD.Player.Invincible = true;
				}
			}

			Screen.autorotateToLandscapeLeft = false;
			Screen.autorotateToLandscapeRight = false;
			Screen.autorotateToPortrait = false;
			Screen.autorotateToPortraitUpsideDown = false;

			LD.SkipFrame = 0;
			Resources.UnloadUnusedAssets();
			GC.Collect();
			SetState(new State(OnReady));
		} else if (LD.LoadingState == INGAME_LOADING_STATE.Error) {
			if (null != LD.LoadingEyecatch && LD.LoadingEyecatch.BoxImg) {
				LD.LoadingEyecatch.BoxImg.enabled = false;
			}
			LD.LoadingState = INGAME_LOADING_STATE.None;
			SetState(null);
		}
	}


	private void OnReady()
	{
		// While suspended the warm-up count restarts, so ten fresh frames pass after a resume.
		if (IsSuspended) {
			LD.SkipFrame = 0;
			return;
		}
		if (LD.Player != null) {
			LD.Player.Update(true);
		}

		// The player updates every frame during the warm-up. Calls 1 to 10 raise SkipFrame to 10,
		// and call 11 goes on to start playback.
		if (10 > LD.SkipFrame) {
			++LD.SkipFrame;
			return;
		}

		if (LD.LoadingEyecatch) {
			LD.LoadingEyecatch.Hide();
			LoadingIndicator.Close();
		}
		if (IsFadeOut) {
			CloseFadeOut(true, false);
		}

		NGUIScreen.Inst.CameraUI.allowMultiTouch = true;
		Application.runInBackground = false;

		// Playback starts from PlayerStartTick, and from here each frame runs OnPlaying.
		LD.Player.Play(LD.PlayerStartTick);
		SetState(new State(OnPlaying), null);
	}


	private void OnPlaying()
	{
		var config = LD.Config;

		if (LD.Player != null) {
			LD.Player.Update(true);
			// GoNextScene clears the state, so OnPlaying stops once the end or a scene change
			// begins.
			if (LD.Player.End) {
				GoNextScene(GameDefine.ENUM_SCENE_RESULT, 0.4f);
			}
			// Game over is handled only while the player is still Playing. OnEventGameover pauses
			// it, so the call happens once.
			if (LD.Player.Gameover
			    && TORVOTEC.ScorePlayerBase.STATE.Playing == LD.Player.State) {
				OnEventGameover();
			}
			switch (LD.Player.State) {
			case TORVOTEC.ScorePlayerBase.STATE.Playing:
				if (LD.PopupState == INGAME_POPUP_STATE.Pause
				    && LD.Player.State != TORVOTEC.ScorePlayerBase.STATE.Paused) {
					try {
						LD.Player.Pause();
					} catch (Exception) {
					}
				}
				break;
			case TORVOTEC.ScorePlayerBase.STATE.Paused:
				// After the pause popup animation ends, the buttons get their colours back and
				// input unlocks. Restart and song selection stay disabled for guests.
				if (LD.PopupState == INGAME_POPUP_STATE.Pause) {
					if (!config.PopupPause.animation.isPlaying && LockInputState) {
						ForceUpdatePopupBtnColorEnd(
							config.PopupPause.transform, "btn_resume", true);
						ForceUpdatePopupBtnColorEnd(
							config.PopupPause.transform, "btn_restart", !LD.IsGuestMode);
						ForceUpdatePopupBtnColorEnd(
							config.PopupPause.transform, "btn_selectmusic", !LD.IsGuestMode);
						LockInput(false);
					}
				} else if (LD.PopupState == INGAME_POPUP_STATE.Continue) {
					if (!config.PopupPauseCount.animation.isPlaying) {
						LockInput(false);
						FirePause(false);
						config.PopupPauseCount.AnimationPlayAndShow(false);
						LD.Count321SfxPlayHandle = -1;
						LD.PopupState = INGAME_POPUP_STATE.None;
					}
				} else if (LD.PopupState == INGAME_POPUP_STATE.GameOver) {
					if (!config.PopupGameOver.animation.isPlaying && LockInputState) {
						ForceUpdatePopupBtnColorEnd(
							config.PopupGameOver.transform, "btn_restart", !LD.IsGuestMode);
						ForceUpdatePopupBtnColorEnd(
							config.PopupGameOver.transform, "btn_selectmusic", !LD.IsGuestMode);
						LockInput(false);
					}
					// IsGuestModeGameOverEnd is set by the delay event from OnEventGameover, and
					// it sends guests back to the title.
					if (LD.IsGuestMode && LD.IsGuestModeGameOverEnd) {
						SceneHistory.ClearHistory();
						GoNextScene(GameDefine.ENUM_SCENE_TITLE, 0.5f);
					}
				}
				break;
			}
		}
	}


	private void StopDisc()
	{
		if (LD == null || LD.Player == null) {
			return;
		}
		if (LD.Player.State == TORVOTEC.ScorePlayerBase.STATE.Closed) {
			return;
		}
		LD.Player.Close();
	}


	private void GoNextScene(int nextsceneId, float fadeOutTime, params object[] param)
	{
		NextsceneId = nextsceneId;
		// Stopping the state halts per-frame work during the fade. The callback then restarts in
		// place for the in-game target and quits in TestMode. Guests and the title target get a
		// clean reboot; otherwise the next scene opens. Result receives CurrentPlayData.
		SetState(null);
		OpenFadeOut(fadeOutTime, 0, 0.5f, (x) => {
			if (LD.LoadingEyecatch) {
				LD.LoadingEyecatch.Close();
				LD.LoadingEyecatch = null;
			}
			if (NextsceneId == GameDefine.ENUM_SCENE_INGAME) {
				// リスタート
				StartRestart();
			} else if (TestMode) {
				Application.Quit();
			} else if (LD.IsGuestMode || NextsceneId == GameDefine.ENUM_SCENE_TITLE) {
				// JUMP
				SceneHistory.ClearHistory();
				Startup.Restart();
			} else {
				LoadingIndicator.Open(true, true);
				if (NextsceneId == GameDefine.ENUM_SCENE_RESULT) {
					// Result
					SceneManager.OpenScene(
						GameDefine.ENUM_SCENE_RESULT, true, LD.PlayerProgram.CurrentPlayData);
				} else {
					// SaelctMusic
					SceneManager.OpenScene(NextsceneId, true, param);
				}
			}
		});
	}



	/// <summary>
	/// イベント受信
	/// </summary>
	/// <param name='what'>
	/// イベント内容
	/// </param>
	public override bool OnEvent(int what)
	{
		// Back is consumed without any action, and base handling gets the first chance at other
		// events.
		if (what == EVENT_BACK) {
			return true;
		}

		if (base.OnEvent(what)) {
			return true;
		}

		switch (what) {
		case EVENT_PAUSE:
			// Pause is accepted only while Playing, and resume only while Paused. Restart, song
			// selection and shop run in any state.
			if (TORVOTEC.ScorePlayerBase.STATE.Playing == LD.Player.State) {
				OnEventPause();
			}
			return true;
		case EVENT_RESUME:
			if (TORVOTEC.ScorePlayerBase.STATE.Paused == LD.Player.State) {
				OnEventResume();
			}
			return true;
		case EVENT_RESTART:
			OnEventRestart();
			return true;
		case EVENT_SELECTMUSIC:
			OnEventSelectMusic();
			return true;
		case EVENT_SHOP:
			OnEventShop();
			return true;
		default:
			break;
		}

		return false;
	}

	public void OnEventPause()
	{
		// A second pause is ignored while the pause or game-over popup is up, so OnResume can call
		// this safely.
		if (LD.PopupState == INGAME_POPUP_STATE.Pause
		    || LD.PopupState == INGAME_POPUP_STATE.GameOver) {
			return;
		}
		var config = LD.Config;
		FirePause(true);
		SceneSfxs.Play((int)SFX.Pause);
		// The Begin calls lock the button colour animation. OnPlaying ends them once the popup
		// animation finishes.
		ForceUpdatePopupBtnColorBegin(config.PopupPause.transform, "btn_resume");
		ForceUpdatePopupBtnColorBegin(config.PopupPause.transform, "btn_restart");
		ForceUpdatePopupBtnColorBegin(config.PopupPause.transform, "btn_selectmusic");
		config.PopupPause.animation.wrapMode = WrapMode.Default;
		config.PopupPause.AnimationPlayAndShow(true);
		LD.PopupState = INGAME_POPUP_STATE.Pause;
		NGUIScreen.Inst.CameraUI.allowMultiTouch = false;
		LockInput(true);
	}

	public void OnEventResume()
	{
		var config = LD.Config;
		config.PopupPause.AnimationPlayAndShow(false);
		CommonSfxs.Play(CommonSfxs.ID.Ok1);
		// The player stays paused. OnPlaying resumes it when the countdown animation ends.
		LD.Count321SfxPlayHandle = SceneSfxs.Play((int)SFX.Count);
		config.PopupPauseCount.animation.wrapMode = WrapMode.Default;
		config.PopupPauseCount.AnimationPlayAndShow(true);
		LD.PopupState = INGAME_POPUP_STATE.Continue;
		NGUIScreen.Inst.CameraUI.allowMultiTouch = true;
		LockInput(true);
	}

	public void OnEventRestart()
	{
		var config = LD.Config;
		LD.IsPaused = false;
		// Re-enables the pause button that FirePause disabled, hides every popup, then restarts
		// through GoNextScene.
		if (null != config.BtnPause) {
			var btn = config.BtnPause.GetComponent<UIButton>();
			btn.enabled = true;
			btn.UpdateColor(true, true);
		}
		CommonSfxs.Play(CommonSfxs.ID.Ok1);
		config.PopupGameOver.AnimationPlayAndShow(false);
		config.PopupPause.AnimationPlayAndShow(false);
		config.PopupPauseCount.AnimationPlayAndShow(false);
		LD.PopupState = INGAME_POPUP_STATE.None;
		GoNextScene(GameDefine.ENUM_SCENE_INGAME, 0.25f);
	}

	public void OnEventSelectMusic()
	{
		CommonSfxs.Play(CommonSfxs.ID.Ok1);
		GoNextScene(GameDefine.ENUM_SCENE_QUICK_PLAY, 0.4f, true);
	}

	public void OnEventShop()
	{
		CommonSfxs.Play(CommonSfxs.ID.Ok1);
		// Opens the purchase flow for the product of item 40001. GoToCash leads to the shop scene.
		// Succeed equips the item and shows a message once the slots are reset.
		ProductInfo si = TDM.ItemTable.GetSimpleProductByItemId(
			40001);
		TPM.Open(si, null,
		         new TPM.OnResultCallback((TPM.STATE state) => {
			switch (state) {
			case TPM.STATE.GoToCash:
				GoNextScene(GameDefine.ENUM_SCENE_SHOP, 0.4f, ItemTable.CATEGORY.Point, 0);
				break;
			case TPM.STATE.Succeed:
				TDM.My.ItemCollection.EquipItems(
					new int[] { 40001 },
				    new MyInfo.MyItemCollection.OnResetSlotItemsCallback(
					(partner, addOn, noteSkin, statusBarSkin) => {
					// リセットしたのでポップアップを開く
					CommonPopup.OpenOneBtn(
						string.Empty,
						StringTable.Inst[StringTable.ID.SPECIAL_MESSAGE_001_ITEMEQUIP],
					    false,
						StringTable.Inst[StringTable.ID.COMMON_MB_001_OK],
					    null);
				}));
				break;
			default:
				break;
			}
		}));
	}

	public void OnEventGameover()
	{
		// Repeated game-over signals are ignored once the popup is showing.
		if (LD.PopupState == INGAME_POPUP_STATE.GameOver) {
			return;
		}
		var config = LD.Config;
		LD.Player.Pause();
		LD.PlayerRenderer.SetGameOverSpecial(LD.Player);
		SceneSfxs.Play((int)SFX.OverStart);
		ForceUpdatePopupBtnColorBegin(config.PopupGameOver.transform, "btn_restart");
		ForceUpdatePopupBtnColorBegin(config.PopupGameOver.transform, "btn_selectmusic");
		config.ImageGameOverBuyItem.gameObject.SetActive(false);
		config.PopupGameOver.animation.wrapMode = WrapMode.Default;
		config.PopupGameOver.AnimationPlayAndShow(true);
		// Guests get no purchase panel; the delay event later sets the flag that OnPlaying uses to
		// leave. Other players see item 40001's image, name, description, stamina and price.
		if (LD.IsGuestMode) {
			// ゲスト用
			AddDelayEvent(null, 3500, 0xa, (x) => {
				LD.IsGuestModeGameOverEnd = true;
			});
		} else {
			config.ImageGameOverBuyItem.gameObject.SetActive(true);
			config.ImageGameOverBuyItem.SetDlcSpriteName(
				TDM.ItemTable.Items[40001].ImageName);
			config.TextGameOverBuyItemName.text =
					TDM.ItemTable.Items[40001].Name;
			config.TextGameOverBuyItemDescription.text =
					TDM.ItemTable.Items[40001].Description;
			// The shared builder is cleared before it is reused for the stamina text.
			SB.Length = 0;
			config.TextGameOverBuyItemStamina.text = SB.AppendFormat(
				StringTable.Inst[StringTable.ID.ITEMSHOP_002_ITEMSTAMINA],
				TDM.ItemTable.Items[40001].StaminaMax.ToString())
				.ToString();
			ProductInfo toa = TDM.ItemTable.GetSimpleProductByItemId(
				40001);
			config.TextGameOverBuyItemPrice.text = toa.Price.ToString();
		}

		LD.PopupState = INGAME_POPUP_STATE.GameOver;
		NGUIScreen.Inst.CameraUI.allowMultiTouch = false;
		LockInput(true);
	}

	private void ForceUpdatePopupBtnColorBegin(Transform t, string name)
	{
		// A child that is missing is skipped. Otherwise the sprite colour resets and the button's
		// colour animation locks until the matching End call.
		var o = t.Find(name);
		if (null == o) {
			return;
		}

		var color = o.GetComponent<UISpriteColor>();
		color.ForceUpdate(color.Initial);

		var btn = o.GetComponent<UIButton>();
		btn.animLock = true;
	}

	private void ForceUpdatePopupBtnColorEnd(Transform t, string name,
	                                         bool enabled)
	{
		var o = t.Find(name);
		if (null == o) {
			return;
		}

		// The current sprite colour becomes the button's default before the enabled state is
		// applied and the lock released.
		var btn = o.GetComponent<UIButton>();
		btn.defaultColor = o.GetComponent<UISpriteColor>().Color;
		btn.UpdateColor(enabled, false);
		btn.animLock = false;
	}

	private void FirePause(bool pause)
	{
		var config = LD.Config;
		// Exceptions from pausing are swallowed. Resume runs only from Paused. The pause button is
		// disabled for as long as play is paused.
		if (pause) {
			// ポーズ
			try {
				LD.Player.Pause();
			} catch (Exception) {

			}
		} else {
			// 再開
			if (LD.Player.State == TORVOTEC.ScorePlayerBase.STATE.Paused) {
				LD.Player.Resume();
			}
		}
		LD.IsPaused = pause;

		if (null != config.BtnPause) {
			var btn = config.BtnPause.GetComponent<UIButton>();
			btn.enabled = !pause;
			btn.UpdateColor(btn.enabled, true);
		}
	}

	protected override void OnSuspend()
	{
		SceneUnity.StartSuspendedTimer();
		// Play is paused on suspend unless the game is already over.
		if (LD.Player != null) {
			if (!LD.Player.Gameover) {
				try {
					LD.Player.Pause();
				} catch (Exception) {

				}
			}
		}
	}

	protected override void OnResume()
	{
		EndSuspendedTimer();
		SceneUnity.CheckSuspendedTimeout();
		if (LD.Player == null) {
			return;
		}
		if (!LD.Player.Gameover) {
			if (TORVOTEC.ScorePlayerBase.STATE.Playing == LD.Player.State ||
				TORVOTEC.ScorePlayerBase.STATE.Paused == LD.Player.State) {
				// After a resume with no popup, the pause popup opens. A countdown that was
				// running is cancelled, its sound stopped, and the pause popup reopened. An open
				// pause or game-over popup stays as it is.
				if (INGAME_POPUP_STATE.None == LD.PopupState) {
					OnEventPause();
				} else if (INGAME_POPUP_STATE.Continue == LD.PopupState) {
					LD.Config.PopupPauseCount.AnimationPlayAndShow(false);
					try {
						if (LD.Count321SfxPlayHandle != -1) {
							LLAudio.Stop(LD.Count321SfxPlayHandle);
						}
					} catch (Exception e) {
						Debug.LogWarning(e);
					}
					LD.Count321SfxPlayHandle = -1;
					LD.PopupState = INGAME_POPUP_STATE.None;
					OnEventPause();
				}
			}
		}
	}

	private void LoadTutorial()
	{
		// The tutorial popup loads at most once per session.
		if (null == LD.IngameTutorialPopup) {
			LD.IngameTutorialPopup = IngameTutorialPopup.Load();
		}
	}

	public override bool OnMessage(int what, object data)
	{
		if (base.OnMessage(what, data)) {
			return true;
		}

		// The base gets messages first. When the tutorial popup consumes one, its reference is
		// dropped.
		if (null != LD.IngameTutorialPopup) {
			if (LD.IngameTutorialPopup.OnMessage(what, data)) {
				LD.IngameTutorialPopup = null;
				return true;
			}
		}

		return false;
	}
}
