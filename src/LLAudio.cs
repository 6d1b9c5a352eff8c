using System;

/// <summary>
/// The game's sound handle on top of SimpleALForCS. A PCM sound's Handle is its buffer id (each Play
/// gives a new play id); a streamed sound's Handle is its play id. States: 101 playing, 102 paused,
/// 103 stopped, -1 invalid. Play takes (volume, pan, seconds offset, loop).
/// </summary>
public class LLAudio
{
	public delegate void LogFunction(object message);

	/// <summary>Player slots of LLAudioPlayer; slot 0 is CommonSfxs'.</summary>
	public static class TYPE
	{
		public const int SE = 1;
	}

	public enum PLAY_TYPE { None, PCM, Streaming }

	public struct ErrLogData
	{
		public string msg;
		public int state;
		public PLAY_TYPE playType;
		public int ret;
		public int handle;
		public string uri;
		public DateTime time;
	}

	public static List<ErrLogData> ErrLogBuffer = new List<ErrLogData>();

	static LogFunction LogInfo, LogErr;
	static List<LLAudio> OpenList = new List<LLAudio>();
	static List<LLAudio> OneshotList = new List<LLAudio>();

	public int Handle { get; private set; }
	public PLAY_TYPE PlayType { get; private set; }
	public bool IsPlayNoExcept { get; set; }
	public string Uri { get; private set; }
	int Key, LastPlayId = -1;
	float LastVolume = 1f;
	bool LastLoop;

	public LLAudio()
	{
		Handle = -1;
	}

	//------------------------------------ static

	public static void StartUp(bool verbose, LogFunction log, LogFunction warn, LogFunction err)
	{
		LogInfo = verbose ? log : null;
		LogErr = err;
		if (!SimpleALForCS.IsActivate())
			SimpleALForCS.Init(512, 64, 60f);
		SimpleALForCS.OpenJni("com.unity3d.player.UnityPlayer");
	}

	public static void CleanUp()
	{
		CloseAll();
		SimpleALForCS.Terminate();
		SimpleALForCS.CloseJni();
	}

	public static void Update(float deltaTime)
	{
		SimpleALForCS.Update(deltaTime);
		// One-shot sounds free their buffer once their play is over.
		for (int i = OneshotList.Count - 1; 0 <= i; --i)
		{
			int state = GetState(OneshotList[i].LastPlayId);
			if (state != SimpleALForCS.SAL_STATE_PLAYING && state != SimpleALForCS.SAL_STATE_PAUSED)
			{
				OneshotList[i].Close();
				OneshotList.RemoveAt(i);
			}
		}
	}

	public static void UpdateLock(bool lock_) { SimpleALForCS.UpdateLock(lock_); }
	public static bool IsUpdating() { return SimpleALForCS.IsUpdating(); }
	public static void PauseAll(bool pause) { SimpleALForCS.PauseAll(pause); }
	public static void StopPCMAll() { SimpleALForCS.StopPCMAll(); }
	public static void ResetContext() { SimpleALForCS.Reset(); }

	public static void CloseAll()
	{
		for (int i = OpenList.Count - 1; 0 <= i; --i)
			OpenList[i].Close();
		OneshotList.Clear();
	}

	/// <summary>Returns the opened sound, or null (the error goes to ErrLogBuffer).</summary>
	public static LLAudio OpenOneshot(string uri, bool streaming)
	{
		LLAudio audio = new LLAudio();
		return audio.Open(uri, streaming) ? audio : null;
	}

	/// <summary>Opens a PCM sound and plays it once; its buffer is freed by Update after the play ends.</summary>
	public static int OpenAndPlayOneshot(string uri, float volume, float pan, float secOffset)
	{
		LLAudio audio = OpenOneshot(uri, false);
		if (audio == null)
			return -1;
		audio.IsPlayNoExcept = true;
		int playId = audio.Play(volume, pan, secOffset, false);
		OneshotList.Add(audio);
		return playId;
	}

	public static int GetState(int playId)
	{
		if (playId < 0)
			return -1;
		int state = SimpleALForCS.GetState(playId);
		return (state < 0) ? -1 : state;
	}

	public static bool Stop(int playId) { return 0 <= playId && SimpleALForCS.Stop(playId); }
	public static bool Pause(int playId) { return 0 <= playId && SimpleALForCS.Pause(playId); }
	public static bool Resume(int playId) { return 0 <= playId && SimpleALForCS.Resume(playId); }
	public static float GetSecTime(int playId) { return (playId < 0) ? 0f : SimpleALForCS.GetSecTime(playId); }
	public static float GetSecTimeTotal(int playId) { return (playId < 0) ? 0f : SimpleALForCS.GetSecTimeTotal(playId); }
	public static bool SetSecTime(int playId, float sec) { return 0 <= playId && SimpleALForCS.SetSecTime(playId, sec); }
	public static float GetNormalizedTime(int playId) { return (playId < 0) ? 0f : SimpleALForCS.GetNormalizedTime(playId); }
	public static bool SetNormalizedTime(int playId, float t) { return 0 <= playId && SimpleALForCS.SetNormalizedTime(playId, t); }
	public static float GetVolume(int playId) { return (playId < 0) ? 0f : Math.Max(0f, SimpleALForCS.GetVolume(playId)); }
	public static bool SetVolume(int playId, float volume) { return 0 <= playId && SimpleALForCS.SetVolume(playId, volume); }
	public static bool IsValid(int playId, int uniqueKey) { return 0 <= playId && SimpleALForCS.IsValid(playId, uniqueKey); }
	public static int GetPCMPlayUniqueKey(int playId) { return (playId < 0) ? 0 : SimpleALForCS.GetUniqueKey(playId); }

	static void AddErr(string msg, int ret, LLAudio audio, string uri)
	{
		ErrLogData d = new ErrLogData();
		d.msg = msg;
		d.ret = ret;
		d.uri = uri;
		d.handle = (audio != null) ? audio.Handle : -1;
		d.playType = (audio != null) ? audio.PlayType : PLAY_TYPE.None;
		d.state = GetState(d.playType == PLAY_TYPE.Streaming ? d.handle : -1);
		d.time = DateTime.Now;
		ErrLogBuffer.Add(d);
		if (LogErr != null)
			LogErr("LLAudio: " + (msg ?? ("ret = " + ret)) + " (" + uri + ")");
	}

	//------------------------------------ instance

	/// <summary>Opens a plain path or an fpk://id:/sub entry; a missing file gives false.</summary>
	public bool Open(string uri, bool streaming)
	{
		Close();
		int ret;
		try
		{
			ret = streaming ? SimpleALForCS.LoadALBuffer_OVStreamingFromUri(uri, 4, 2, 0.5f)
							: SimpleALForCS.LoadALBuffer_OVFromUri(uri);
		}
		catch (Exception e)
		{
			AddErr(e.Message, 0, null, uri);
			return false;
		}
		if (ret < 0)
		{
			AddErr(null, ret, null, uri);
			return false;
		}
		Handle = ret;
		PlayType = streaming ? PLAY_TYPE.Streaming : PLAY_TYPE.PCM;
		Key = streaming ? SimpleALForCS.GetUniqueKey(ret) : SimpleALForCS.GetALBufferUniqueKey(ret);
		Uri = uri;
		OpenList.Add(this);
		if (LogInfo != null)
			LogInfo("LLAudio open " + uri + " = " + ret);
		return true;
	}

	/// <summary>Returns the play id (a streamed sound's is its Handle), or -1.</summary>
	public int Play(float volume, float pan, float secOffset, bool loop)
	{
		if (Handle < 0)
			return -1;
		LastVolume = volume;
		LastLoop = loop;
		int ret;
		if (PlayType == PLAY_TYPE.Streaming)
			ret = IsPlayNoExcept ? SimpleALForCS.PlayStreaming_NoException(Handle, loop, volume, secOffset)
								 : SimpleALForCS.PlayStreaming(Handle, loop, volume, secOffset);
		else
			ret = IsPlayNoExcept ? SimpleALForCS.PlayAdvanced_NoException(Handle, loop, volume, secOffset, pan)
								 : SimpleALForCS.PlayAdvanced(Handle, loop, volume, secOffset, pan);
		if (ret < 0)
		{
			AddErr(null, ret, this, Uri);
			ret = -1;
		}
		return LastPlayId = ret;
	}

	/// <summary>Opens the stream again at its start; with play, starts it as the last Play did.</summary>
	public void RewindStreaming(bool play)
	{
		if (PlayType != PLAY_TYPE.Streaming)
			return;
		if (Open(Uri, true) && play)
			Play(LastVolume, 0f, 0f, LastLoop);
	}

	public void Close()
	{
		if (Handle < 0)
			return;
		if (PlayType == PLAY_TYPE.Streaming)
		{
			if (SimpleALForCS.IsValid(Handle, Key))
				SimpleALForCS.Stop(Handle);
		}
		else
		{
			SimpleALForCS.ReleaseALBuffer(Handle);
		}
		Handle = -1;
		PlayType = PLAY_TYPE.None;
		OpenList.Remove(this);
	}
}
