using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;
using TALRARA;


public sealed class OBRAZOUnityScore : OBRAZOScore
{
	private bool OVLoadStart;
	private bool OVLoadDone;
	private float startTime;

	public OBRAZOUnityScore()
	{
		DisableBgm = false;
		DisableKeySound = false;
	}

	/// <summary>
	/// When true, the background track is opened as a stream, otherwise it is loaded fully into
	/// memory like the key sounds.
	/// </summary>
	public static bool BGM_SOLUTION_STREAMING = true;

	/// <summary>
	/// Collects formatted audio error messages until WriteLogFile flushes them; the buffer is not
	/// cleared by writing.
	/// </summary>
	public static List<string> LOG_BUFFER = new List<string>(128);
	private static StringBuilder LOG_SB = new StringBuilder(512);
	private static StringBuilder SB = new StringBuilder(256);

	public static int FPKID = 0;



	/// <inheritdoc/>
	protected override TORVOTEC.ScoreSoundBase OnAllocSound()
	{ return new OBRAZOUnitySound(); }

	/// <summary>
	/// 게임 리플레이 시 BGM 미재생 플래그
	/// </summary>
	public bool DisableBgm		{ get; set; }

	/// <summary>
	/// 게임 리플레이 시 키음 미재생 플래그
	/// </summary>
	public bool DisableKeySound	{ get; set; }



	/// <summary>
	/// 쌓여 있는 Log 버퍼들을 파일로 기록한다.
	/// </summary>
	public static void WriteLogFile()
	{
		// Appends when the file already exists, so repeated writes accumulate until DeleteLogFile
		// is called.
		string logFilePath = Application.temporaryCachePath + "/llaudio.log";
		FileMode logFileMode = File.Exists(logFilePath) ? FileMode.Append : FileMode.Create;

		using(FileStream fileStream = new FileStream(logFilePath, logFileMode))
		{
			using(StreamWriter sw = new StreamWriter(fileStream))
			{
				for(int i=0, iN=LOG_BUFFER.Count; i<iN; ++i)
				{ sw.Write(LOG_BUFFER[i]); }
			}
		}
	}

	/// <summary>
	/// Logging 파일을 삭제한다.
	/// </summary>
	public static void DeleteLogFile()
	{
		string logFilePath = Application.temporaryCachePath + "/llaudio.log";
		File.Delete(logFilePath);
	}

	/// <summary>
	/// Log 버퍼의 내용을 비운다.
	/// </summary>
	public static void ClearLogBuffer()
	{
		LOG_BUFFER.Clear();
	}

	/// <summary>
	/// LLAudio.ErrLogBuffer 내용을 읽어서, Log 버퍼에 내용을 기록한다.
	/// </summary>
	public static void ReadLLAudioLogs()
	{
		// Entries with their own message are copied as is; the rest are built from state, play
		// type, return code, handle, uri and time.
		for(int i=0, iN=LLAudio.ErrLogBuffer.Count; i<iN; ++i)
		{
			LLAudio.ErrLogData data = LLAudio.ErrLogBuffer[i];
			if(!string.IsNullOrEmpty(data.msg))
			{
				LOG_BUFFER.Add(data.msg);
			}
			else
			{
				LOG_SB.Length = 0;
				LOG_SB.Append("[SCENE:").Append(SceneManager.CurrentSceneId)
						.Append("] STATE:").Append(data.state)
						.Append(", TYPE:").Append(data.playType.ToString())
						.Append(", RET:").Append(data.ret)
						.Append(", ID:").Append(data.handle)
						.Append("\n[URI:").Append(data.uri).Append(']')
						.Append("\n[TIME:").Append(data.time.ToString()).Append(']')
						.Append("\n\n");

				LOG_BUFFER.Add(LOG_SB.ToString());
			}
		}

		// Clears the source buffer so the same errors are not copied again on the next read.
		LLAudio.ErrLogBuffer.Clear();
	}



	protected override void OnOpen(TORVOTEC.ScoreLoadData4Mobile scoreLoadData)
	{
		OVLoadDone = false;
		// Audio updates stay locked while the loading task runs and are unlocked by the first
		// OnLoading call after loading finishes.
		LLAudio.UpdateLock(true);
		startTime = Time.realtimeSinceStartup;
		OVLoadStart = true;
		CoroutineTaskManager.AddTask(OnLoadingTask());
	}

	protected override void OnReset()
	{
		LLAudio.StopPCMAll();
	}

	protected override void OnClose()
	{
		LLAudio.CloseAll();
	}

	protected override void OnUpdate(long currentTimeMs)
	{
	}



	/// <summary>
	/// 각 리소스의 경로와 사운드 파라미터들을 생성하는 작업
	/// </summary>
	/// <returns></returns>
	private IEnumerator OnLoadingTask()
	{
		// 각 사운드 파일 로딩
		while(LLAudio.IsUpdating()) { }		// LLSound 의 Update 로직 처리 완료 후 까지
		
		SB.Length = 0;
		SB.Append("fpk://").Append(FPKID).Append(":/");
		int baseLength = SB.Length;

		// Used to yield about every tenth of the sound list; with fewer than ten sounds this is
		// zero and loading never yields.
		int soundsDiv10 = Sounds.Length / 10;

		// Slot zero is skipped and slot one is treated as the background track.
		for(int i=1; i<Sounds.Length; ++i)
		{
			try
			{
				TORVOTEC.ScoreSoundBase sndBase = Sounds[i];
				if(sndBase == null) continue;

				OBRAZOUnitySound sound = sndBase as OBRAZOUnitySound;

				bool isBgm = (i == 1);
				// Disabled sounds keep their slot but never open audio, so Play and the other
				// calls return early for them.
				if((isBgm && DisableBgm) || (!isBgm && DisableKeySound))
				{
					sound.Disabled = true;
					continue;
				}

				// 키음 재생 설정일 경우, 키음 파일을 읽는다.
				if(TDM.My.Option.KeySound)
				{
					// 키음 파일 소리의 경로
					SB.Length = baseLength;
					SB.Append(sound.SoundName);
					string oggPath = SB.ToString();

					try
					{
						if(isBgm && BGM_SOLUTION_STREAMING)
							sound.SettingStreaming(LLAudio.OpenOneshot(oggPath, true));
						else
							sound.Setting(LLAudio.OpenOneshot(oggPath, false));
					}
					catch(Exception exp)
					{
						Debug.LogError(exp);
						// An error while opening one key sound is logged and loading moves on to
						// the remaining sounds.
						continue;
					}
				}

				// 그렇지 않은 경우, 배경음만을 읽는다.
				else if(isBgm)
				{
					SB.Length = baseLength;
					// Without key sounds the background track is opened by the score name with an
					// ".a.ogg" suffix rather than by its own sound name.
					SB.Append(Name).Append(".a.ogg");
					string oggPath = SB.ToString();

					if(isBgm && BGM_SOLUTION_STREAMING)
						sound.SettingStreaming(LLAudio.OpenOneshot(oggPath, true));
					else
						sound.Setting(LLAudio.OpenOneshot(oggPath, false));
				}
			}
			catch(Exception exp)
			{
				Debug.LogWarning(exp.StackTrace);
				Debug.LogException(exp);
			}

			// 퍼포먼스 개선을 위해 분할적으로 로딩한다
			if(soundsDiv10 > 0 && i % soundsDiv10 == 0) yield return new WaitForSeconds(0.01f);
		}

		// Set only after the loop, so OnLoading reports false until every sound has been
		// processed.
		OVLoadDone = true;
	}

	public bool OnLoading()
	{
		// Polled until loading finishes; the unlock runs only once because OVLoadStart is cleared
		// here.
		if(!OVLoadDone) return false;

		if(OVLoadStart)
		{
			OVLoadStart = false;
			LLAudio.UpdateLock(false);
		}

		return true;
	}
}
