/*
 * Base scene lifecycle. It runs Preload, Open, Start, per-frame Update and PostUpdate, Stop and
 * Close, and subclasses fill in the On hooks. Update runs the current state delegate, then Tasks,
 * then any delay events that are due. SetState replaces the per-frame state. Delay events first
 * wait out their frame count, then a time measured from scene open.
 */
using UnityEngine;
using System;

public interface ISceneEvent
{
	bool OnEvent(int what);
}

public interface ISceneMessage
{
	bool OnMessage(int what, object data);		// UI Event from scene(Shared)
}

public interface IScenePost
{
	bool OnPost(string title, object data);
}

public abstract partial class Scene : ISceneEvent, ISceneMessage, IScenePost
{
	public const int EVENT_BACK = 10000;

	/// <summary>
	/// Read once when the class is first used, as the baseline for GetAbsMs.
	/// </summary>
	private static readonly long APPLICATION_START_TICK = DateTime.Now.Ticks;

	public delegate void State();
	public delegate void Task();
	public delegate void DelayedEvent(object param);

	public event Task Tasks = null;

	public State CurrentUpdateState { get; private set; }
	public State CurrentPostUpdateState { get; private set; }

	public int SceneId { get; private set; }
	public bool IsStated { get; private set; }
	public bool IsSuspended { get; private set; }

	///////////////////////////////////////////////////////////

	public sealed class DelayEventData
	{
		public DelayedEvent even;
		public object param;
		/// <summary>
		/// Target time in scene-relative milliseconds (GetMs). It is checked only after
		/// remainFrameCount reaches 0.
		/// </summary>
		public long destMs;
		public long remainFrameCount;
		public DelayEventData(DelayedEvent e, object p, long ms, int fpc)
		{
			even = e;
			param = p;
			destMs = ms;
			remainFrameCount = fpc;
		}
	}

	public FastArray<DelayEventData> DelayEvents { get; private set; }

	/////////////////////////////////////////////////////////////////////
							    
	protected Scene(int sceneId)
	{
		DelayEvents = new FastArray<DelayEventData>(4);
		
		SceneId = sceneId;
		IsStated = false;
	}

	public bool Preload(bool isChange, int frameCount, object[] param)
	{
		return OnPreload(isChange, frameCount, param);
	}

	public bool Open(object[] param)
	{
		// Records the open time before OnOpen, so GetMs counts from this call.
		SceneOpenMs = GetAbsMs();
		CurrentUpdateState = null;
		CurrentPostUpdateState = null;
		return OnOpen(param);
	}

	public void Start(object[] param)
	{
		IsStated = true;
		OnStart(param);
	}

	/// <summary>
	/// Clears state and Tasks before OnStop. Queued delay events remain until Close purges them.
	/// </summary>
	public void Stop()
	{
		IsStated = false;
		CurrentUpdateState = null;
		CurrentPostUpdateState = null;
		Tasks = null;
		OnStop();
	}

	public void Close()
	{
		DelayEvents.Purge(4);
		OnClose();
	}

	public void UpdateGC(bool isUpdateGC)
	{
		OnUpdateGC(isUpdateGC);
	}

	public void Update()
	{
		if (CurrentUpdateState != null)
			CurrentUpdateState();

		if (Tasks != null)
			Tasks();

		UpdateDelayedEvents();
	}

	public void PostUpdate()
	{
		if (CurrentPostUpdateState != null)
			CurrentPostUpdateState();
	}

	public void Suspend()
	{
		AndroidJavaClass ajc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject activity = ajc.GetStatic<AndroidJavaObject>("currentActivity");

		AndroidJavaClass pluginClass = new AndroidJavaClass("com.kakao.inter.KakaoInterface");
		pluginClass.CallStatic("OnPause", activity);

		IsSuspended = true;
		OnSuspend();	
	}

	public void Resume()
	{
		AndroidJavaClass ajc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject activity = ajc.GetStatic<AndroidJavaObject>("currentActivity");

		AndroidJavaClass pluginClass = new AndroidJavaClass("com.kakao.inter.KakaoInterface");
		pluginClass.CallStatic("OnResume", activity);

		IsSuspended = false;
		OnResume();
	}

	public void SetState(State nextState)
	{
		SetState(nextState, null);
	}

	/// <summary>
	/// Both delegates are replaced. The one-argument overload therefore also clears the post-update
	/// state.
	/// </summary>
	public void SetState(State nextState, State nextPostUpdateState)
	{
		if (nextState != CurrentUpdateState)
			CurrentUpdateState = nextState;

		if (nextPostUpdateState != CurrentPostUpdateState)
			CurrentPostUpdateState = nextPostUpdateState;
	}

	protected abstract bool OnOpen(object[] param);
	protected abstract void OnClose();

	protected virtual bool OnPreload(bool isChange, int frameCount, object[] param) { return true; }
	protected virtual void OnStart(object[] param) { }
	protected virtual void OnStop() { }
	protected virtual void OnUpdateGC(bool isUpdateGC) { }
	protected virtual void OnSuspend() { }
	protected virtual void OnResume() { }

	public virtual bool OnEvent(int what) { return false; }
	public virtual bool OnMessage(int what, object data) { return false; }
	public virtual bool OnPost(string title, object data) { return false; }
}

public partial class Scene
{
	public long SceneOpenMs { get; private set; }

	/// <summary>
	/// Null callbacks are ignored. For example, delayMs 100 with 5 frames skips the next 5 Update
	/// calls, then fires on the first Update once GetMs reaches the add time plus 100.
	/// </summary>
	public void AddDelayEvent(object param, int delayMs, int delayFrameCount, DelayedEvent even)
	{
		if (null == even)
			return;

		long ms = GetMs() + delayMs;

		DelayEvents.Add(new DelayEventData(even, param, ms, delayFrameCount));
	}

	public void ClearStateAndTasks()
	{
		SetState(null);
		Tasks = null;

		DelayEvents.Clear();
	}

	void UpdateDelayedEvents()
	{
		long ms = GetMs();

		// The count is read once, so events added by a callback wait for the next frame. A fired
		// entry is set to null for removal. If the callback changed the list, for example through
		// ClearStateAndTasks, the loop stops without touching index n.
		for (int n = 0, le = DelayEvents.Count; n < le; ++n)
		{
			DelayEventData data = DelayEvents[n];

			if (0 < data.remainFrameCount)
			{
				--data.remainFrameCount;
				continue;
			}

			if (ms < data.destMs)
				continue;

			// it's time
			data.even(data.param);
			if (n >= DelayEvents.Count || DelayEvents[n] != data)
				break;
			DelayEvents[n] = null;
		}

		// Removing from the end keeps the remaining indices valid.
		for (int n = DelayEvents.Count - 1; -1 != n; --n)
			if (null == DelayEvents[n])
				DelayEvents.RemoveAt(n);
	}

	public long GetAbsMs()
	{
		return (DateTime.Now.Ticks - APPLICATION_START_TICK) / 10000;
		// 1 tick == 100ns == 0.0001ms
	}

	public long GetMs()
	{
		return GetAbsMs() - SceneOpenMs;
	}
}
