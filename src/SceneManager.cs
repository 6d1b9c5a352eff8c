/*
 * Drives scene changes through a static facade over one private instance that holds the scene
 * array, indexed by scene id. OpenScene only records the target and sets Preload. Each Main pass
 * of Run then calls the target's Preload until it returns true, stops the old scene, opens the new
 * one and waits. OnChangeSceneEnd, reached from CloseScene or directly on a same-id reopen, closes
 * the previous scene, optionally collects garbage and starts the new one. A later Main pass then
 * runs UpdateGC on the previous scene. Post passes update the started scene and run the registered
 * global tasks.
 */
using System;

/// <summary>
/// シーンの切り替えを管理する
/// </summary>
public sealed class SceneManager
{
	/// <summary>シーンなし</summary>
	public const int SCENEID_NONE = -1;

	/// <summary>シーン切り替えの状態</summary>
	public enum CHANGE_STATE : int
	{
		None      = 0,
		Preload   = 1,
		OpenStart = 2,
		WaitEnd   = 3,
		EndAfter  = 4,
	}

	/// <summary>実行の種類</summary>
	public enum RUN_T : int
	{
		Main = 0,
		Post = 1,
	}

	/// <summary>シーンに依存しないタスク</summary>
	public delegate void GlobalTask();


	/// <summary>唯一のインスタンス</summary>
	private static SceneManager Singleton;

	/// <summary>再開待ちか</summary>
	private static bool IsResumeStart;

	/// <summary>プリロードのフレーム数</summary>
	private static int PreloadFrameCount = 0;

	/// <summary>シーン一覧</summary>
	private Scene[] SceneList;

	/// <summary>シーンに依存しないタスクの入れ物</summary>
	private event GlobalTask GlobalTasks;


	/// <summary>
	/// コンストラクタ
	/// </summary>
	private SceneManager(Scene[] scenes)
	{
		SceneList = scenes;
	}


	/// <summary>前のシーン</summary>
	public static int PrevSceneId { get; private set; }

	/// <summary>現在のシーン</summary>
	public static int CurrentSceneId { get; private set; }

	/// <summary>次のシーン</summary>
	public static int NextSceneId { get; private set; }

	/// <summary>シーン切り替え中か</summary>
	public static bool IsChanging { get { return SCENEID_NONE != NextSceneId; } }

	/// <summary>シーン切り替えの状態</summary>
	public static CHANGE_STATE ChangeState { get; private set; }

	/// <summary>中断中か</summary>
	public static bool IsSuspended { get; private set; }

	/// <summary>シーンマネージャが有効か</summary>
	public static bool IsAlive { get { return null != Singleton; } }

	/// <summary>切り替え時にメモリを解放するか</summary>
	public static bool IsUpdateGC { get; private set; }

	/// <summary>シーンに渡すパラメータ</summary>
	public static object[] SceneParam { get; set; }

	/// <summary>シーンが開始済みか</summary>
	public static bool IsStated { get; private set; }


	/// <summary>
	/// 現在のシーンを取得する
	/// </summary>
	public static Scene GetCurrentScene()
	{
		if (null == Singleton) return null;
		if (SCENEID_NONE == CurrentSceneId) return null;
		// Scene ids are direct indexes into the array given to Open, so an id outside its bounds
		// throws here.
		return Singleton.SceneList[CurrentSceneId];
	}


	/// <summary>
	/// シーンマネージャを開始する
	/// </summary>
	public static void Open(Scene[] scenes, int sceneId, params object[] param)
	{
		// A second Open while the manager is alive throws. All ids start at SCENEID_NONE, so the
		// first switch has no previous scene to stop or close.
		if (null != Singleton) throw new Exception("ERROR: SceneManager is already exists !");
		if (null == scenes) throw new Exception("ERROR: scenes is null !");

		NextSceneId = CurrentSceneId = PrevSceneId = SCENEID_NONE;
		Singleton = new SceneManager(scenes);
		OpenScene(sceneId, false, param);
	}


	/// <summary>
	/// シーンマネージャを終了する
	/// </summary>
	public static void Close()
	{
		if (null == Singleton) return;

		Scene scene = GetCurrentScene();
		if (null != scene)
		{
			scene.Stop();
			scene.Close();
			scene.UpdateGC(false);
		}
		Singleton = null;
		// After Close the ids read 0, not SCENEID_NONE. GetCurrentScene still returns null because
		// the instance has been cleared.
		PrevSceneId = 0;
		CurrentSceneId = 0;
		NextSceneId = 0;
		ChangeState = CHANGE_STATE.None;
		PreloadFrameCount = 0;
		IsSuspended = false;
		IsResumeStart = false;
		IsUpdateGC = false;
		SceneParam = null;
		IsStated = false;
	}


	/// <summary>
	/// 毎フレームの処理
	/// </summary>
	public static void Run(RUN_T runType)
	{
		// A resume requested through Resume takes effect at the start of the next Main pass,
		// before the suspended check. The scene's Resume therefore runs, and the same pass goes on
		// to Update.
		if (RUN_T.Main == runType && IsResumeStart)
		{
			IsSuspended = false;
			IsResumeStart = false;
			if (null != Singleton)
			{
				Scene scene = GetCurrentScene();
				if (null != scene) scene.Resume();
			}
		}
		// While suspended, neither pass updates the scene or runs global tasks.
		if (IsSuspended) return;

		if (null != Singleton)
		{
			if (RUN_T.Main == runType)
			{
				Singleton.Update();
			}
			else if (RUN_T.Post == runType)
			{
				Singleton.PostUpdate();
			}
		}
	}


	/// <summary>
	/// 中断する
	/// </summary>
	public static void Suspend()
	{
		// The flag is set even when there is no instance, so a later Resume can still clear it.
		if (IsSuspended) return;

		IsSuspended = true;
		if (null == Singleton) return;

		Scene scene = GetCurrentScene();
		if (null != scene) scene.Suspend();
	}


	/// <summary>
	/// 再開する（次のメイン処理で再開される）
	/// </summary>
	public static void Resume()
	{
		if (!IsSuspended) return;

		IsResumeStart = true;
	}


	/// <summary>
	/// シーンを切り替える
	/// </summary>
	public static bool OpenScene(int sceneId, bool isUpdateGC, params object[] param)
	{
		// A switch is accepted only when the state is None or EndAfter. During Preload, OpenStart
		// or WaitEnd the request is dropped and false is returned. A switch accepted in EndAfter
		// replaces that state, so the previous scene's UpdateGC call for the earlier switch never
		// runs.
		if (CHANGE_STATE.None != ChangeState && CHANGE_STATE.EndAfter != ChangeState) return false;

		NextSceneId = sceneId;
		SceneParam = param;
		IsUpdateGC = isUpdateGC;
		ChangeState = CHANGE_STATE.Preload;
		PreloadFrameCount = 0;
		return true;
	}


	/// <summary>
	/// シーンの切り替えを完了させる
	/// </summary>
	public static void CloseScene()
	{
		// SceneUnityConfig.Start calls this once the opened scene's prefab has started. It
		// completes a switch that is waiting in WaitEnd.
		if (null != Singleton) Singleton.OnChangeSceneEnd();
	}


	/// <summary>
	/// グローバルタスクを登録する
	/// </summary>
	public static void AddGlobalTask(GlobalTask task)
	{
		if (null != Singleton) Singleton.GlobalTasks += task;
	}


	/// <summary>
	/// グローバルタスクを削除する
	/// </summary>
	public static void RemoveGlobalTask(GlobalTask task)
	{
		if (null != Singleton) Singleton.GlobalTasks -= task;
	}


	/// <summary>
	/// グローバルタスクを全て削除する
	/// </summary>
	public static void ClearGlobalTasks()
	{
		if (null != Singleton) Singleton.GlobalTasks = null;
	}


	/// <summary>
	/// グローバルタスクが登録済みか
	/// </summary>
	public static bool IsAddedGlobalTask(GlobalTask task)
	{
		// Each entry in the invocation list is compared with Equals. This is true for the same
		// static method, or for the same method on the same target.
		if (null != Singleton && null != Singleton.GlobalTasks)
		{
			Delegate[] list = Singleton.GlobalTasks.GetInvocationList();
			for (int i = 0; i < list.Length; i++)
			{
				if (list[i].Equals(task)) return true;
			}
		}
		return false;
	}


	/// <summary>
	/// メイン処理
	/// </summary>
	private void Update()
	{
		// The three checks run one after another, not as alternatives. Example: reopening the
		// current id with a Preload that returns true at once goes Preload, OpenStart, End,
		// EndAfter and back to None in a single frame.
		if (CHANGE_STATE.None != ChangeState)
		{
			if (CHANGE_STATE.Preload == ChangeState) OnChangeScenePreload();
			if (CHANGE_STATE.OpenStart == ChangeState) OnChangeSceneBegin();
			if (CHANGE_STATE.EndAfter == ChangeState) OnChangeSceneEndAfter();
		}
		// IsStated stays false from the moment a different scene is opened until OnChangeSceneEnd.
		// The incoming scene therefore gets no Update or PostUpdate before its Start.
		if (IsStated)
		{
			Scene scene = GetCurrentScene();
			if (null != scene) scene.Update();
		}
	}


	/// <summary>
	/// メイン処理の後処理
	/// </summary>
	private void PostUpdate()
	{
		if (IsStated)
		{
			Scene scene = GetCurrentScene();
			if (null != scene) scene.PostUpdate();
			if (null != GlobalTasks) GlobalTasks();
		}
	}


	/// <summary>
	/// 切り替え：プリロード
	/// </summary>
	private void OnChangeScenePreload()
	{
		bool isChanged = CurrentSceneId != NextSceneId;
		Scene next = SceneList[NextSceneId];
		if (null == next) throw new Exception("ERROR: BAD SCENE ID = " + NextSceneId);

		// Successive calls pass frame counts 0, 1, 2 and so on. isChanged tells Preload whether
		// the target differs from the current scene.
		if (next.Preload(isChanged, PreloadFrameCount++, SceneParam))
		{
			ChangeState = CHANGE_STATE.OpenStart;
		}
	}


	/// <summary>
	/// 切り替え：開始
	/// </summary>
	private void OnChangeSceneBegin()
	{
		bool isChanged = CurrentSceneId != NextSceneId;
		Scene current = (SCENEID_NONE != CurrentSceneId) ? SceneList[CurrentSceneId] : null;
		Scene next = SceneList[NextSceneId];
		if (null == next) throw new Exception("ERROR: BAD SCENE ID = " + NextSceneId);

		// The old scene is stopped before the ids shift, and PrevSceneId then keeps it so
		// OnChangeSceneEnd can close it.
		if (null != current) current.Stop();
		PrevSceneId = CurrentSceneId;
		CurrentSceneId = NextSceneId;
		NextSceneId = SCENEID_NONE;
		ChangeState = CHANGE_STATE.WaitEnd;
		// A different scene is opened and the switch pauses in WaitEnd until CloseScene. Reopening
		// the same id finishes at once.
		if (isChanged)
		{
			IsStated = false;
			SceneSfxs.Reset();
			next.Open(SceneParam);
		}
		else
		{
			OnChangeSceneEnd();
		}
	}


	/// <summary>
	/// 切り替え：終了
	/// </summary>
	private void OnChangeSceneEnd()
	{
		// Close is skipped when a scene reopens itself, so a same-id switch only runs Stop and
		// then Start again.
		bool isChanged = CurrentSceneId != PrevSceneId;
		Scene prev = (SCENEID_NONE != PrevSceneId) ? SceneList[PrevSceneId] : null;
		Scene current = SceneList[CurrentSceneId];
		if (isChanged && null != prev) prev.Close();
		if (IsUpdateGC) GC.Collect();
		IsStated = true;
		// The state is set to EndAfter before Start, so an OpenScene issued from inside Start is
		// accepted.
		ChangeState = CHANGE_STATE.EndAfter;
		current.Start(SceneParam);
	}


	/// <summary>
	/// 切り替え：終了後
	/// </summary>
	private void OnChangeSceneEndAfter()
	{
		Scene prev = (SCENEID_NONE != PrevSceneId) ? SceneList[PrevSceneId] : null;
		// For a same-id reopen the previous id is the current scene, so the current scene receives
		// this UpdateGC call.
		if (null != prev) prev.UpdateGC(IsUpdateGC);
		ChangeState = CHANGE_STATE.None;
	}
}
