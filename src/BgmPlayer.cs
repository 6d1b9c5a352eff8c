/*
 * Keeps a list of named background tracks, each wrapping an LLAudio opened from a path, and plays,
 * preloads, polls and stops them by name. Create must run first and only once per Destroy, since
 * BgmList stays null until then and most methods read it. The plain Play and Preload variants
 * build the path from BgmFolder plus the name in the shared StringBuilder SB. The CustomFolder
 * variants use the name itself as the path. Preloaded entries wait in the list until a Play with
 * the same name starts them. Update drops non-looping entries once GetState returns -1 or 103.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;

/// <summary>
/// バックグラウンドミュージックプレイヤー.BGM再生マネージャー.
/// Usage:BGM再生の際は Create() して Update() を呼び出すのが前提.
///		使い方は、まず Create() してから Update() を呼ぶ.
/// </summary>
public static class BgmPlayer
{
	/// <summary>
	/// When non-empty it always ends in '/', so a name can be appended directly. Destroy sets it to
	/// empty.
	/// </summary>
	public static string BgmFolder { get; private set; }
	
	/// <summary>
	/// Null means not created. FindIndex matches names in list order, so only the first entry with
	/// a given name is ever found.
	/// </summary>
	private static List<BgmData> BgmList;

	/// <summary>
	/// Bgmフォルダを指定して初期化 例:"Resources/Bgm".
	/// 指定したパスにBGMが入っていることが前提.
	/// </summary>
	/// <param name="bgmFolder">Bgm file folder. path</param>
	public static void Create(string bgmFolder)
	{
		// A second Create without Destroy throws rather than dropping the tracks still in the
		// list.
		if (BgmList != null)
		{
			throw new System.Exception("ERROR: BgmPlayer.Create()");
		}
		BgmFolder = bgmFolder;
		if (BgmFolder != null && 0 < BgmFolder.Length)
		{
			// Example: "Resources\Bgm" becomes "Resources/Bgm/". A null or empty folder is kept as
			// is, so Play then uses the bare name as the path.
			BgmFolder = BgmFolder.Replace('\\', '/');
			if (BgmFolder[BgmFolder.Length - 1] != '/')
			{
				BgmFolder += '/';
			}
		}
		BgmList = new List<BgmData>(64);
	}


	public static void Destroy()
	{
		if (null != BgmList)
		{
	        // Closes every entry's audio before the list is dropped.
	        StopAll();
	        BgmList = null;
			BgmFolder = string.Empty;
		}
	}


    //***************************************
    // public.
    public static bool PreloadInternal(string path, string name, bool streaming)
    {
		// Nothing is added when opening fails, so a false return leaves the list unchanged. isWait
		// marks the entry as loaded but not started, and PlayInternal starts it later.
		LLAudio audio = LoadAudio(path, streaming);
		if(audio == null)
			return false;
		
		//リストに追加.
		BgmData data = new BgmData();
		data.name = name;
		data.audio = audio;
        data.isStreaming = streaming;
        data.isWait = true;
		BgmList.Add(data);
		return true;
    }
	
	private static LLAudio PlayInternal(string path, string name, bool loop, float volume, bool streaming)
	{
		// An existing entry is started only if it is still waiting from a preload. One that is
		// already playing makes this return null instead of restarting.
		int findIdx = FindIndex(name);
		//見つかった
		if (-1 != findIdx)
		{
			BgmData a = BgmList[findIdx];
            if (!a.isWait)
            {
                return null;
            }
            a.isWait = false;
            a.isLoop = loop;
            int playId = a.audio.Play(volume, 0.5f, 0.0f, loop);
			
			//PCMならプレイIDを保存しておく
			if( streaming == false ){
				// Only the PCM play id is kept, because Stop stops PCM by that id but stops
				// streaming audio by its handle.
				a.pcmPlayId = playId;
			}
			return a.audio;
		}
		
		//音の読み込み.
		LLAudio playAudio = ( streaming == true) ? LoadAndPlayStreamingAudio(path, loop, volume)
                                                 : LoadAudio(path, false);

        // Streaming audio was already started inside LoadAndPlayStreamingAudio, so only PCM is
        // played below, after this null check.
        if(playAudio == null)
			return null;
        
        BgmData data = new BgmData();
        data.name = name;
        data.audio = playAudio;
        data.isLoop = loop;
        data.isStreaming = streaming;

        //リストに追加.
        if (!streaming )
        {
            data.pcmPlayId = data.audio.Play(volume, 0.5f, 0.0f, loop);
        }
        data.isWait = false;
        BgmList.Add(data);

        return data.audio;
    }


	/// <summary>
	/// Example: with BgmFolder "Resources/Bgm/", Play("title", true) opens "Resources/Bgm/title" as
	/// streaming audio and registers it under "title".
	/// </summary>
	public static LLAudio Play(string name, bool loop, float volume = 1.0f)
	{
		SB.Length = 0;
		return PlayInternal(SB.Append(BgmFolder).Append(name).ToString(), name, loop, volume, true);
	}
	

	public static LLAudio PlayCustomFolder(string name, bool loop, float volume = 1.0f)
	{
        return PlayInternal(name, name, loop, volume, true);
    }


	public static LLAudio PlayPCM(string name, bool loop, float volume)
	{
		SB.Length = 0;
		return PlayInternal(SB.Append(BgmFolder).Append(name).ToString(), name, loop, volume, false);
    }
	

	public static LLAudio PlayPCMCustomFolder(string name, bool loop, float volume)
	{
        return PlayInternal(name, name, loop, volume, false);
    }
	

	public static bool Preload(string name)
	{
		SB.Length = 0;
		return PreloadInternal(SB.Append(BgmFolder).Append(name).ToString(), name, true);
	}
	
	
	public static bool PreloadCustomFolder(string name)
	{
		SB.Length = 0;
		return PreloadInternal(name, name, true);
    }
	

	public static bool PreloadPCM(string name)
	{
		SB.Length = 0;
		return PreloadInternal(SB.Append(BgmFolder).Append(name).ToString(), name, false);
    }


	public static bool PreloadPCMCustomFolder(string name)
	{
		SB.Length = 0;
		return PreloadInternal(name, name, false);
    }


    public static bool Stop(string name)
    {
        int findIdx = FindIndex(name);
        if (-1 == findIdx)
            return false;

        BgmData data = BgmList[findIdx];

		// The stop call must use the id that matches how the entry was played. The audio is then
		// closed and the entry removed, so a later Play reloads it from its path.
		if( data.isStreaming == true)
		{
			LLAudio.Stop(data.audio.Handle);
		}else{
			LLAudio.Stop(data.pcmPlayId);
		}
		
        data.Close();
        BgmList.RemoveAt(findIdx);

        return true;
    }


	public static void Update()
    {
        // Walks backward so RemoveAt does not shift entries that are not yet visited. Looping
        // entries are never removed here, only by Stop, StopAll or Destroy.
        for (int idx = BgmList.Count - 1; -1 != idx; --idx)
        {
            BgmData data = BgmList[idx];

            if (!data.isLoop)
            {
                int state = LLAudio.GetState(data.audio.Handle);
                if (state == -1 || state == 103)
                {
                    data.Close();
                    BgmList.RemoveAt(idx);
                }
            }
        }
    }


    public static bool IsPlaying(string name)
    {
        return -1 != FindIndex(name);
    }


	/// <summary>
	/// Linear scan where the first match wins, returning -1 when no entry has the name.
	/// </summary>
	public static int FindIndex(string name)
    {
		for(int idx = 0; idx < BgmList.Count; ++idx)
		{
	        if (0 == name.CompareTo(BgmList[idx].name))
	            return idx;
	    }
		
		return -1;
    }


    /// <summary>
    /// Same removal rule as Update, applied to one index. A non-looping entry in state -1 or 103 is
    /// closed, removed and reported as null, and later indices shift down by one.
    /// </summary>
    public static LLAudio GetAt(int idx)
    {
        bool isLoop = BgmList[idx].isLoop;
        BgmData data = BgmList[idx];
        int state = LLAudio.GetState(data.audio.Handle);

        if (state == -1 || state == 103)
        {
            if (!isLoop)
            {
                data.Close();
                BgmList.RemoveAt(idx);
                return null;
            }
        }
        
        return data.audio;
    }


    public static void StopAll()
    {
        // Closes every entry's audio, then empties the list, which stays usable for further plays.
        for(int idx = BgmList.Count-1; -1 != idx; --idx)
            BgmList[idx].Close();
        BgmList.Clear();
    }




    //***************************************
    //private.
    #region Original Implement

    private static StringBuilder SB = new StringBuilder(1024);

    /// <summary>
    /// One list entry. isWait is true from preload until the first play, and pcmPlayId stays -1
    /// unless the entry is played as PCM.
    /// </summary>
    private class BgmData
    {
        public string name;
        public LLAudio audio;
        public bool isLoop;
        public bool isStreaming;
        public bool isWait;
		public int pcmPlayId = -1;

		public void Close()
		{
			// Nulling audio after closing it makes a repeated Close do nothing.
			if(this.audio != null)
			{
				this.audio.Close();
				this.audio = null;
			}
		}
    }

	static LLAudio LoadAndPlayStreamingAudio(string path, bool isLoop, float volume)
	{
		LLAudio audio = null;
		if ((audio = LLAudio.OpenOneshot(path, true)) != null)
		{
			audio.Play(volume, 0.5f, 0.0f, isLoop);
		}
		return audio;
	}
	
	static LLAudio LoadAudio(string path, bool streaming)
	{
		return LLAudio.OpenOneshot(path, streaming);
	}
	
	#endregion //Original Implement
}
