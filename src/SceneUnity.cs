/*
 * Base class for scenes backed by a prefab. OnOpen locks input, instantiates the prefab named
 * after the concrete class under the NGUI camera and makes sure a shared fade-out panel exists.
 * OnStart tells the prefab's config that it started and releases that lock. Static services are
 * shared by every such scene: a counted input lock that switches NGUI touch, Escape handling
 * routed through OnEvent, a background timer that forces a restart after more than 30 minutes
 * away, and a fade-out panel driven by a SceneManager global task.
 */
using UnityEngine;
using System.Text;
using System.Diagnostics;

/// <summary>
/// Unity のシーンをシーンとして使用するための拡張
/// これを継承して使用するシーンを作成する
/// </summary>
public abstract class SceneUnity : Scene
{
	protected static StringBuilder SB = new StringBuilder(1024);

	protected GameObject SceneObject;
	protected SceneUnityConfig SceneConfig;
	protected Transform SceneTrans;

	protected SceneUnity(int sceneId) : base(sceneId) {}

	/// <summary>
	/// シーンオブジェクトの有効・無効を切り替える
	/// </summary>
	public void SetActive(bool on)
	{
            SceneObject.SetActive(on);
	}


	#region 画面操作を管理する

	/// <summary>ロック回数</summary>
	public static int LockInputCount { get; private set; }

	/// <summary>ロック中か</summary>
	public static bool LockInputState { get { return (0 < LockInputCount) && !LockInputDisable; } }
    
	/// <summary>画面操作をロックする（回数で管理する）</summary>
	/// <param name="on">[true]ロックする。[false]ロックを一つ解除する。</param>
	public static void LockInput(bool on)
	{
		// Each lock must be matched by one release. The count clamps at zero, so extra releases
		// cannot make it negative. Example: true, true, false leaves a count of 1, so touch stays
		// off.
		LockInputCount += on ? 1 : -1;
		if (0 > LockInputCount) LockInputCount = 0;
		OnEnableInput(!LockInputState);
	}

	/// <summary>カウンタによらず画面操作を強制的にロックを無効化（使用は慎重に）</summary>
	public static void LockInputForceDisable(bool on)
	{
		// While this is on, LockInputState is false and touch is enabled whatever the count. The
		// count itself is kept and applies again once this is turned off.
		LockInputDisable = on;
		OnEnableInput(!LockInputState);
	}

	/// <summary>カウンタをクリアして画面操作のロックを解除する</summary>
	public static void ClearLockInput()
	{
		// This resets only the count. LockInputDisable keeps its value.
		LockInputCount = 0;
		OnEnableInput(true);
	}

	/// <summary>ロックの強制無効化</summary>
	private static bool LockInputDisable;

	/// <summary>
	/// 画面操作有効・無効を切り替えたときに呼ばれる
	/// </summary>
	private static void OnEnableInput(bool enable)
	{
		// With no NGUI main camera nothing changes, so the lock state is only applied at a later
		// call.
		if (null == UICamera.mainCamera) return;
		UICamera ngui = UICamera.mainCamera.GetComponent<UICamera>();
		// Mouse, keyboard and controller input are always switched off, and only touch follows the
		// lock. UpdateBackBtn reads Escape through Input rather than through NGUI.
		ngui.useMouse      = false;                   
		ngui.useKeyboard   = false;                           
		ngui.useController = false;
		ngui.useTouch      = enable;
	}


	/// <summary>
	/// 指定エリア内で開始されたタッチが一つでもあればtrue、無ければfalseを返す
	/// </summary>
	public static bool TouchCheck(Rect bounds)
	{
		foreach (var touch in Input.touches)
		{
			// Only touches in their Began phase count. A finger that touched down elsewhere and
			// then moved into the rectangle does not.
			if ((TouchPhase.Began == touch.phase) && bounds.Contains(touch.position)) return true;
		}
		return false;
	}
	#endregion

	
	/// <summary>
	/// シーンコンフィグコンポーネントを取得する
	/// </summary>
	protected T GetSceneConfigComponent<T>() where T : MonoBehaviour
	{
		// Returns null when the config component is not of type T.
		return SceneConfig as T;
	}
	

	/// <summary>
	/// チェック用配列の全項目をfalseにする
	/// </summary>
	protected static void InitPreloaded(bool[] checkArr)
	{
		for (int i=0,e=checkArr.Length; i<e; i++)
		{
			checkArr[i] = false;
		}
	}
	
	
	/// <summary>
	/// 指定したチェック用配列の状態で全て読み込まれているかどうかを確認する
	/// </summary>
	protected static bool CheckPreloaded(bool[] checkArr)
	{
		// Returns true only when every flag is set. An empty array counts as fully loaded.
		for (int i=0,e=checkArr.Length; i<e; i++)
		{
			if (!checkArr[i]) return false;
		}
		return true;
	}


	/// <summary>
	/// このシーンから戻ったときにタイムアウトを判定するシーン
	/// </summary>
	private const int SCENEID_TIMEOUT_CHECK = GameDefine.ENUM_SCENE_ALBUM;


	/// <summary>
	/// シーンを開く
	/// </summary>
	protected override bool OnOpen(object[] param)
	{
		// OnStart releases this lock, so input stays off while the prefab loads and until its
		// config reports back through SceneManager.CloseScene.
		LockInput(true);

		// 初期化
		NGUIScreen.Inst.Camera.clearFlags = CameraClearFlags.Color;
		NGUIScreen.Inst.Camera.backgroundColor = Color.black;

		SB.Length = 0;
		// The path is Prefabs/Scenes/ followed by the concrete class name, so each subclass needs
		// a prefab with exactly that name.
		GameObject so = (GameObject)ResourcesLoader.Load(SB.Append("Prefabs/Scenes/").Append(GetType().Name).ToString());
		SceneObject = (GameObject)GameObject.Instantiate(so, Vector3.zero, Quaternion.identity);
		SceneConfig = SceneObject.GetComponent<SceneUnityConfig>();
		SceneTrans = SceneObject.transform;
		SceneTrans.parent = NGUIScreen.Inst.CameraTrans;
		SceneTrans.localPosition = Vector3.zero;
		SceneTrans.localScale = Vector3.one;

		// FadeOutPanelオブジェクトが無い場合、生成する
		if (null == FadeOutPanel)
		{
			// The panel is static and shared, so this runs only until one exists. An existing
			// child named FadeOutPanel under the camera is reused. The panel starts inactive, so
			// IsFadeOut is false.
			Transform fpt = NGUIScreen.Inst.CameraTrans.Find("FadeOutPanel");
			if (fpt)
			{
				FadeOutPanel = fpt.gameObject;
			}
			else
			{
				FadeOutPanel = (GameObject)GameObject.Instantiate(ResourcesLoader.Load("Prefabs/GUI/FadeOutPanel"));
				FadeOutPanel.name = "FadeOutPanel";
				fpt = FadeOutPanel.transform;
				fpt.parent = NGUIScreen.Inst.CameraTrans;
				fpt.localPosition = Vector3.zero;
				fpt.localScale = Vector3.one;
			}
			Black = new CachedGameObjectForNGUI(fpt.Find("Black"));
			FadeOutPanel.SetActive(false);
		}

		return true;
	}
	/// <summary>
	/// StartCompleted reactivates the prefab if its config deactivated it during Start, so the
	/// scene only becomes visible now.
	/// </summary>
	protected override void OnStart(object[] param)
	{   
		// Configのスタートを通知
		SceneConfig.StartCompleted();

		// タップ解禁
		LockInput(false);

		// タイムアウト判定
		if (SCENEID_TIMEOUT_CHECK == SceneManager.PrevSceneId)
		{
			// Only returning from the album checks the background timeout here; other returns rely
			// on OnResume.
			CheckSuspendedTimeout();
		}
	}


	protected override void OnStop()
	{
	}


	protected override void OnClose()
	{
		// The object is unparented and deactivated before Destroy because Destroy only takes
		// effect at the end of the frame. Any exception is logged, not rethrown.
		SceneTrans.parent = null;
		SceneObject.SetActive(false);
		try
		{
			GameObject.Destroy(SceneObject);
		}
		catch (System.Exception e)
		{
            UnityEngine.Debug.LogWarning(e);
		}
		SceneObject = null;
		SceneConfig = null;
		SceneTrans = null;
	}


	protected override void OnUpdateGC(bool isUpdateGC)
	{
		// The RAM image cache is pruned on every switch. Unused assets are unloaded only when the
		// switch asked for GC.
		WWWImage.RemoveUnusedRamCacheAll();
		if (isUpdateGC) Resources.UnloadUnusedAssets();
		UIDlcSprite.Refresh();
	}


	/// <summary>
	/// バックボタンのチェック
	/// </summary>
	public static void UpdateBackBtn()
	{
		SceneUnity scene = SceneManager.GetCurrentScene() as SceneUnity;
		if (null == scene) return;

		// Escape sends EVENT_BACK only when input is not locked and either the scene config allows
		// back or a common popup accepts events.
		if (!LockInputState)
		{
			if (scene.SceneConfig.BackBtnEnabled || CommonPopup.IsEventEnabled)
			{
				if (Input.GetKeyDown(KeyCode.Escape))
				{
					scene.OnEvent(SceneUnity.EVENT_BACK);
				}
			}
		}
	}

	/// <summary>バックボタン通知</summary>
	public virtual bool OnBack()
	{
		// The default back behaviour walks the scene history, and at the root it asks whether to
		// quit.
		SceneHistory.OpenPrevScene();
		return true;
	}

	/// <summary>イベント</summary>
	public override bool OnEvent(int what)
	{
		// Popups and the main frame are tried first, in this order. The first that returns true
		// consumes the event, and EVENT_BACK then never reaches OnBack.
		if (CommonPopup.OnEvent(what)) return true;
		if (InviteFriendsPopup.OnEvent(what)) return true;
		if (MainFrame.OnEvent(what)) return true;

		switch (what)
		{
			case SceneUnity.EVENT_BACK: return OnBack();
		}
		return false;
	}

	/// <summary>メッセージ</summary>
	public override bool OnMessage(int what, object data)
	{
		// Each handler is tried in turn, and the first that returns true stops the chain.
		if (MusicRankingScene.OnMessage(what, data)) return true;
		if (CommonPopup.OnMessage(what, data)) return true;
		if (InviteFriendsPopup.OnMessage(what, data)) return true;
		if (MainFrame.OnMessage(what, data)) return true;
		return false;
	}
	

	#region フリーズ対策
	/// <summary>バックグラウンドからの復帰計測：取得したバックグラウンド開始時間（ms）</summary>
	public static long SuspendedTimeStart { get; protected set; }

	/// <summary>バックグラウンドからの復帰計測：取得（ms）</summary>
	public static long SuspendedTimeDelta { get; protected set; }

	/// <summary>バックグラウンド開始時間の取得</summary>
	public static void StartSuspendedTimer()
	{
		SuspendedTimeStart = TORVOTEC.ScoreTimer.GetMsTime();
	}

	/// <summary>
	/// バックグラウンドからの復帰時間を取得して、バックグラウンドにいた時間を計測する
	/// </summary>
	public static void EndSuspendedTimer()
	{
		long endTime = TORVOTEC.ScoreTimer.GetMsTime();
		// Gives the milliseconds since StartSuspendedTimer. CheckSuspendedTimeout consumes this
		// value and resets it to zero.
		SuspendedTimeDelta = TORVOTEC.ScoreTimer.GetTimeIntervalue(endTime, SuspendedTimeStart);
	}


	/// <summary>タイムアウトによる再起動待ちか</summary>
	protected static bool IsSuspendedTimeout = false;
	
	/// <summary>バックグラウンドにいた時間が30分（＝１,８００,０００ms）を超えていれば、タイムアウトとして再起動させる</summary>
	public static void CheckSuspendedTimeout()
	{
		// While a timeout restart is pending, further checks do nothing until the restart callback
		// clears the flag.
		if (IsSuspendedTimeout) return;

		long delta = SuspendedTimeDelta;
		// The delta is cleared before the test, so each absence is judged once. Example: 1,800,001
		// ms triggers a restart and 1,800,000 ms does not.
		SuspendedTimeDelta = 0;

		if (1800000 < delta)
		{
		    IsSuspendedTimeout = true;

            Scene scene = SceneManager.GetCurrentScene();
		    // Dropping all global tasks also unregisters a running fade-out task.
		    scene.ClearStateAndTasks();

		    SceneManager.ClearGlobalTasks();

		    if (LoadingIndicator.IsOpened)
		    {
		        LoadingIndicator.Close();
		    }
			// The OK popup is shown, then IsIgnoreAnotherPopups is set so other popups are ignored
			// until it is answered. If a fade is already showing, the callback locks input and
			// schedules the restart through a delay event. Otherwise it starts a new fade, which
			// registers its task again after the clear above.
			CommonPopup.OpenOneBtnNegative(string.Empty, StringTable.Inst[StringTable.ID.APPLICATION_TIMEOUT_001],
				true, StringTable.Inst[StringTable.ID.COMMON_MB_001_OK], (CommonPopup.PopupData x) =>
				{
					CommonPopup.IsIgnoreAnotherPopups = false;
					if (IsFadeOut)
					{
						LockInput(true);
						scene.AddDelayEvent(null, 600, 4,  (object y) =>
						{
							LockInput(false);
							IsSuspendedTimeout = false;
							Startup.Restart();
						});
						return;
					}
					// The animation takes 0.3 s from its start, followed by 0.3 s of full black
					// before the restart runs.
					OpenFadeOut(0.3f, 0.0f, 0.3f, (object y) =>
					{
						IsSuspendedTimeout = false;
						Startup.Restart();
					}, null);

				});
			CommonPopup.IsIgnoreAnotherPopups = true;
        }
	}
	#endregion


	#region サスペンド
	protected override void OnSuspend()
	{
		LLAudio.PauseAll(true);
		// Suspend pauses all audio and stamps the start time. Resume must measure before checking,
		// which OnResume does.
		StartSuspendedTimer();
	}
	protected override void OnResume()
	{
		LLAudio.PauseAll(false);
		EndSuspendedTimer();
		CheckSuspendedTimeout();
	}
	#endregion


	#region フェードアウト
	/// <summary>フェードアウトアニメーションパネル</summary>
	protected static GameObject FadeOutPanel = null;
	
	/// <summary>フェードアウト用黒パネル</summary>
	protected static CachedGameObjectForNGUI Black = null;

	/// <summary>フェードアウト完了時に指定した param を渡す</summary>
	public delegate void OnFadeOutCompletedCallback(object param);
	
	/// <summary>フェードアウト完了コールバック</summary>
	protected static OnFadeOutCompletedCallback OnFadeOutCompleted = null;
	
	/// <summary>フェードアウト完了コールバックパラメータ</summary>
	protected static object OnFadeOutCompletedParam = null;
	
	/// <summary>フェードアウト完了・演出時間</summary>
	protected static float FadeOutCompletedDelayTime = 0.0f;
	
	/// <summary>フェードアウト完了・演出開始時間（経過判定専用）</summary>
	protected static float FadeOutCompletedStartTime = -1.0f;
	
	/// <summary>フェードアウト時のロック復帰保存</summary>
	protected static bool FadeOutLockInputSave = false;

	/// <summary>フレーム単位でフェード画面を閉じる</summary>
	protected static int FadeOutCloseFrame = -1;

	/// <summary>フェードアウトパネルが開いている最中か否か [true = フェードアウトパネルがアクティブ] [false = 非アクティブ]</summary>
	public static bool IsFadeOut { get { return (null != FadeOutPanel) && FadeOutPanel.activeSelf; } }
	
	/// <summary>フェードアウトが完了しているか否か [true 黒アニメ再生完了済] [false 黒アニメ再生中またはフェードアウトしていない]</summary>
	public static bool IsFadeOutCompleted { get { return IsFadeOut && !Black.animation.isPlaying; } }
	
	
	/// <summary>フェードアウト画面：フェードアウトを開始する。（IsFadeOutが真を返すようになる）</summary>
	protected static void OpenFadeOut(float animationTime, float animationOffset, float foCompletedBlackScreenDelayTime,
		                              OnFadeOutCompletedCallback foCompletedCallback, object foCompletedCallbackParam = null)
	{
		// Nothing happens while a fade is already showing, so the earlier callback stays in place.
		if (IsFadeOut) return;

		// 共通設定
		FadeOutLockInputSave = false;
		// This takes one count of the input lock. TerminateFadeOut releases it unless a close
		// asked to keep input locked.
		LockInput(true);
		FadeOutPanel.SetActive(true);
		Black.animation.Play();
		// The offset is clamped to 0..1 of the clip. Speed 1/animationTime plays a 1 s clip in
		// animationTime seconds, for example 0.3 s. Sample shows the starting frame at once.
		Black.defaultAnimState.normalizedTime = Mathf.Clamp01(animationOffset);
		Black.defaultAnimState.speed = 1.0f / animationTime;
		Black.animation.Sample();

		// 完了状態管理
		OnFadeOutCompleted = foCompletedCallback;
		OnFadeOutCompletedParam = foCompletedCallbackParam;
		FadeOutCompletedDelayTime = foCompletedBlackScreenDelayTime;
		// A start time of -1 means the completion delay has not begun.
		FadeOutCompletedStartTime = -1.0f;
		FadeOutCloseFrame = -1;
		SceneManager.AddGlobalTask(OnFadeOutTask);
	}


	/// <summary>フェードアウト画面：フェードアウトを終了する。即時終了したいときは true にしておく。（IsFadeOut が偽を返すようになる）</summary>
	public static void CloseFadeOut(bool immediate = false)
	{
		if (!IsFadeOut) return;

		// The close counter is decremented on each task run. Example: 2 counts down to 1, 0 and
		// -1, so the panel closes on the third PostUpdate run, while 0 closes it on the first.
		FadeOutCloseFrame = immediate ? 0 : 2;
	}
	
	/// <summary>フェードアウト画面：終了後の入力ロック状態を指定してフェードアウトを終了する。即時終了したいときは true にしておく。（IsFadeOut が偽を返すようになる）</summary>
	public static void CloseFadeOut(bool immediate, bool forceInputLock)
	{
		if (!IsFadeOut) return;
		
		FadeOutCloseFrame = immediate ? 0 : 2;
		// Passing true keeps the fade's lock count held after the panel closes.
		FadeOutLockInputSave = forceInputLock;
	}
	
	
	/// <summary>フェードアウトパネルの監視タスク</summary>
	protected static void OnFadeOutTask()
	{
		// フェードアウト終了
		if (-1 < FadeOutCloseFrame)
		{
			if (--FadeOutCloseFrame < 0)
			{
				TerminateFadeOut();
				return;
			}
		}
		
		// 完了コールバック・ブラックアウトアニメ再生時間を考慮して実行
		if (null != OnFadeOutCompleted && IsFadeOutCompleted)
		{
			// The delay is timed from the first task run after the black animation has finished,
			// not from OpenFadeOut. Example: a delay of 0.3 fires on the first run more than 0.3 s
			// after that point.
			float time = Time.time;
			if (FadeOutCompletedStartTime == -1.0f) FadeOutCompletedStartTime = time;
			if (FadeOutCompletedDelayTime < (time - FadeOutCompletedStartTime))
			{
				// The callback and its parameter are cleared before the call, so the callback
				// fires once even though the panel stays open.
				OnFadeOutCompletedCallback func = OnFadeOutCompleted;
				object param = OnFadeOutCompletedParam;
				OnFadeOutCompleted = null;
				OnFadeOutCompletedParam = null;
				func(param);
			}
		}
	}
	
	/// <summary>フェードアウト画面を強制終了する</summary>
	protected static void TerminateFadeOut()
	{
		if (!IsFadeOut) return;
		
		Black.animation.Stop();
		FadeOutPanel.SetActive(false);
		OnFadeOutCompleted = null;
		OnFadeOutCompletedParam = null;
		FadeOutCloseFrame = -1;
		// The fade's own lock is released unless the close asked to keep input locked.
		if (!FadeOutLockInputSave) LockInput(false);
		SceneManager.RemoveGlobalTask(OnFadeOutTask);
	}


	/// <summary>フェードアウト画面を完全停止して、開始カウンタはクリアする</summary>
	public static void CleanUp()
	{
		// Ends any running fade, then destroys the shared panel at once so that the next OnOpen
		// finds or creates a new one. It also clears every input lock count and all background
		// timer state.
		TerminateFadeOut();
		if (FadeOutPanel)
		{
			FadeOutPanel.transform.parent = null;
			FadeOutPanel.SetActive(false);
			GameObject.DestroyImmediate(FadeOutPanel); FadeOutPanel = null;
		}
		ClearLockInput();
		SuspendedTimeStart = 0;
		SuspendedTimeDelta = 0;
		IsSuspendedTimeout = false;
	}
	#endregion
}
