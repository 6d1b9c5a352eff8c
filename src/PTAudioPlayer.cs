/*
 * Plays an OBRAZOUnityScore through ScorePlayerBase and exposes the position either in seconds or
 * as a 0–1 fraction. Playback is deferred while the base reports Wait: PlayAudio then only sets
 * doPlayAudio, and UpdateAudioProcessing, which has to be called regularly, runs Waiting and, once
 * the wait ends, starts play from TickCached. Seeking converts the time to a tick, stores it, and
 * restarts playback at that tick when the player is playing or paused.
 */
using UnityEngine;
using TORVOTEC;

public sealed class PTAudioPlayer : ScorePlayerBase {

	/// <summary>
	/// Set when play was requested during Wait. It makes IsPlaying true before audio actually
	/// starts.
	/// </summary>
	private bool doPlayAudio = false;

	private uint TickCached = 0;

	public PTAudioPlayer() : base(new OBRAZOUnityScore()) { }

	public float NormalizedTime {
		get {
			return Mathf.Clamp01(SecTime / Score.PlayTimeSec);
		}
		set {
			// Example: with PlayTimeSec 120, a value of 0.5 gives 60000 ms, which TimeSection
			// converts to a tick.
			long ms = (long)(Mathf.Clamp01(value) * Score.PlayTimeSec * 1000f);
			RefreshAudio(TimeSection.CalcTimeToTick(ms));
		}
	}

	public float SecTime {
		get {
			return Mathf.Min(CurMsTime * 0.001f, Score.PlayTimeSec);
		}
		set {
			long ms = (long)(Mathf.Min(value, Score.PlayTimeSec) * 1000f);
			RefreshAudio(TimeSection.CalcTimeToTick(ms));
		}
	}

	public bool IsEnd {
		get {
			// SecTime is capped at PlayTimeSec, so the fraction reaches exactly 1 at the end of
			// the score.
			return !doPlayAudio && (NormalizedTime == 1f);
		}
	}

	public bool IsClosed {
		get {
			return !doPlayAudio && STATE.Closed == State;
		}
	}

	public bool IsPlaying {
		get {
			return doPlayAudio || STATE.Playing == State;
		}
	}

	public bool IsPaused {
		get {
			return STATE.Paused == State;
		}
	}

	public bool IsOpened {
		get {
			return !IsClosed;
		}
	}

	public void PlayAudio()
	{
		STATE state = State;
		
		if (Wait)
		{
			doPlayAudio = true;
			return;
		}
		
		if (state == STATE.Playing || state == STATE.Paused)
			Stop();
		Play(TickCached);
	}

	public void StopAudio()
	{

		if (!Wait)
		{
			if (State == STATE.Playing || State == STATE.Paused)
				Stop();
		}
		TickCached = 0;
		doPlayAudio = false;
	}

	public void UpdateAudioProcessing()
	{
		if (Wait)
		{
			Waiting();
			return;
		}

		if (doPlayAudio)
		{
			doPlayAudio = false;
			Debug.Log("!!");
			Play(TickCached);
			return;
		}

		if (State == STATE.Playing)
			Update(true);	// during music only, restart. 
	}

	void RefreshAudio(uint tick)
	{
		TickCached = tick;

		if (Wait)
			return;

		STATE state = State;

		if (state == STATE.Playing || state == STATE.Paused)
		{
			Stop();
			Play(TickCached);
			// Restarting resumes playback, so a player that was paused is paused again at the new
			// position.
			if (state == STATE.Paused)
				Pause();
		}
	}

	protected override void OnOpen(ScoreLoadData4Mobile scoreLoadData) { }
	protected override void OnReset() { }
	protected override void OnClose() { }
	protected override bool OnWaiting(WAIT_STATE waitState) {

		bool ret = false;

		switch (waitState)
		{
			case WAIT_STATE.OpenLock:
				OBRAZOUnityScore _score = Score as OBRAZOUnityScore;
				// Only OpenLock can return true, once the score's OnLoading returns false. Every
				// other wait state returns false.
				if (_score.OnLoading() == false)
					ret = true;
                break;
		}

		return ret;
	}
	protected override void OnUpdate(bool isMainLoop) { }
	protected override void OnNotifyPlayEvent(TrackInfomation trackInfo, ScoreEventBase scoreEvent, uint elapsedTick) { }
}
