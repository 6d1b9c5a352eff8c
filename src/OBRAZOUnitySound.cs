/*
 * Plays one score sound through LLAudio. Instrument number 1 is treated as the background track
 * and every other number as a key sound. Setting or SettingStreaming attaches the opened audio,
 * and Play starts it. For the background track, Play also records the offset between score time
 * and track time, and Update compares the track's playback time with the score clock, reseeking
 * after repeated drift. Once Disabled is set, Play, Update, Stop, Pause, Resume, SetVolume and the
 * setup methods return early.
 */
using System;
using System.Text;
using TORVOTEC;
using TALRARA;
using UnityEngine;

public sealed class OBRAZOUnitySound : ScoreSoundBase
{
	public static bool DEBUG_SYNC = false;

	/// <summary>
	/// 로직 싱크 후 딜레이 시간
	/// </summary>
	public const float F_LATENCY_CHECK = 0.1f;

	private static StringBuilder SB = new StringBuilder(256);



	public bool Disabled	{ get; set; }

	public PLAYTYPE PlayType { get; private set; }
	public LLAudio Audio { get; private set; }

	/// <summary>
	/// The value -1 means there is no tracked playback; only the background track ever stores a
	/// handle here.
	/// </summary>
	private int PlayId = -1;



	/// <summary>
	/// 사운드를 재생 한다
	/// </summary>
	/// <param name="vol">음량</param>
	/// <param name="pan">좌우 음량 비율</param>
	/// <param name="seekTimeMs">Seek 를 시도할 사운드의 재생 시간 (ms 단위)</param>
	/// <param name="playStartTimeMs">전체 Score 의 재생 시간 (ms 단위) 중에서 seek 시간 대신 적용 할 시간 (ms 단위)</param>
	/// <returns>사운드의 ID (-1 일 경우 재생 실패)</returns>
	public sealed override int Play(float vol, float pan, long seekTimeMs, long playStartTimeMs)
	{
		if(Disabled) return -1;

		if(Audio == null)
		{
			SB.Length = 0;
			SB.Append("sound is null = "); SB.Append(SoundName); SB.Append('['); SB.Append(InsNo); SB.Append(']');
			Debug.LogWarning(SB.ToString());
			return -1;
		}

		int playedId = -1;

		if(InsNo == 1)
		{
			int pcmTime = 0;
			// pcmTime is 0, so the seek is just converted to seconds: 2500 ms becomes 2.5.
			float logicalPlayTime = (seekTimeMs + pcmTime) * 0.001f;

			// This is the score time in seconds at which playback started; Update subtracts it
			// from the clock. For example, 4000 ms becomes 4.0.
			this.bgmTimeSync = (playStartTimeMs - pcmTime) * 0.001f;
			this.bgmTimeSyncCount = 0;

			// BGM 을 재생한다

			try
			{
				if((PlayId = Audio.Play(vol, pan, logicalPlayTime, false)) > -1)
				{
					playedId = PlayId;
					if(Debug.isDebugBuild)
						Debug.Log("play bgm time = " + this.bgmTimeSync + ", seek = " + logicalPlayTime + ", vol = " + vol + ", pan = " + pan);
				}
			}
			catch(Exception e)
			{
				Debug.LogError(e.Message);
			}
		}
		else if(TDM.My.Option.KeySound)
		{
			// Key sounds always start from the beginning, and their id is not kept, so Update,
			// Stop and Pause never touch them.
			playedId = Audio.Play(vol, pan, 0, false);
		}

		return playedId;
	}

	public sealed override void Update(long currentTimeMs)
	{
		if(Disabled) return;

		if(InsNo != 1 || PlayId == -1) return;

		int state = LLAudio.GetState(PlayId);
		if(state == 101)
		{
			float physicalPlayTime = LLAudio.GetSecTime(PlayId);
			// Example: at 10000 ms with a sync of 4.0, logical time is 6.0. A physical time of
			// 6.15 gives a latency of 0.15, which is at least 0.1.
			float logicalPlayTime = currentTimeMs * 0.001f - this.bgmTimeSync;

			float latency = (physicalPlayTime > logicalPlayTime) ? (physicalPlayTime - logicalPlayTime) : (logicalPlayTime - physicalPlayTime);
			if(latency >= F_LATENCY_CHECK)
			{
				// Only more than 10 drifting readings in a row trigger a reseek, and any reading
				// within 0.1 s resets the count. The count is not reset after a reseek, so later
				// drifting readings try again.
				++bgmTimeSyncCount;

				if(bgmTimeSyncCount > 10)
				{
					// 10번 넘게 연속으로 싱크가 맞지 않으면 재생 시간을 다시 맞춘다
					if(LLAudio.SetSecTime(PlayId, logicalPlayTime))
					{
						if(Debug.isDebugBuild || DEBUG_SYNC)
						{
							SB.Length = 0;
							Debug.Log(SB.Append("bgm time : physicalPlayTime = ")
										.Append(physicalPlayTime).Append(", logicalPlayTime = ")
										.Append(logicalPlayTime).Append(", latency = ").Append(latency).ToString());
						}
					}
					else if(Debug.isDebugBuild || DEBUG_SYNC)
					{
						Debug.Log("automatic bgm time synchronize : FAILED");
					}
				}
			}
			else bgmTimeSyncCount = 0;
		}
		else if(state == 103)
		{
			// Dropping the handle in state 103 makes every later background-track operation skip
			// it.
			PlayId = -1;
		}
	}

	public sealed override void Stop()
	{
		if(Disabled) return;

		if(InsNo == 1)
		{
			if(PlayId != -1) LLAudio.Stop(PlayId);
			// Only the background track calls LLAudio.Stop; a key sound just clears PlayId.
			this.bgmTimeSync = 0;
		}

		PlayId = -1;
	}

	public sealed override void Pause()
	{
		if(Disabled) return;

		if(InsNo == 1 && PlayId != -1 && LLAudio.GetState(PlayId) == 101)
			LLAudio.Pause(PlayId);
	}

	public sealed override void Resume()
	{
		if(Disabled) return;

		if(InsNo == 1 && PlayId != -1 && LLAudio.GetState(PlayId) == 102)
			LLAudio.Resume(PlayId);
	}

	public sealed override void SetVolume(float vol)
	{
		if(Disabled) return;

		if(InsNo == 1 && PlayId != -1)
			LLAudio.SetVolume(PlayId, vol);
	}

	public OBRAZOUnitySound()
	{
		Disabled = false;
	}

	/// <inheritdoc/>
	protected sealed override bool OnOpen(ScoreBase score__, bool isStream, bool isForceCreate)
	{
		PlayType = PLAYTYPE.None;
		return true;
	}

	public void Setting(LLAudio audio)
	{
		if(Disabled) return;

		Audio = audio;
		if(Audio != null) Audio.IsPlayNoExcept = true;
		PlayType = PLAYTYPE.PCMFull;
	}

	public void SettingStreaming(LLAudio audio)
	{
		if(Disabled) return;

		Audio = audio;
		if(Audio != null) Audio.IsPlayNoExcept = true;
		PlayType = PLAYTYPE.PCMStreaming;
	}

	protected sealed override void OnReset(ScoreBase score)
	{
		if(Disabled) return;

		// Streaming audio is rewound instead of stopped, so it can play again from the start.
		if(PlayType == PLAYTYPE.PCMStreaming)
		{
			if(Audio != null) Audio.RewindStreaming(false);
		}
		else Stop();
	}

	protected sealed override void OnClose(ScoreBase score)
	{
		if(Disabled) return;

		Stop();

		if(Audio != null)
		{
			// The audio is closed and cleared, so any later Play logs a warning and returns -1.
			Audio.Close();
			Audio = null;
		}
	}



	/// <summary>
	/// These fields hold the score-time offset in seconds and the count of consecutive out-of-sync
	/// readings.
	/// </summary>
	private float bgmTimeSync;
	private int bgmTimeSyncCount;



	public enum PLAYTYPE
	{
		None,
		PCMFull,
		PCMStreaming,
	};
}
