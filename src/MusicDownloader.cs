/*
 * Downloads a queue of disc content one item at a time and reports each step through one static
 * callback. AppendInstall builds the queue from a disc's missing parts. Open stores the queue in
 * static state, totals the bytes needed and starts the first item. Package and video items first
 * poll the game server for a URL in a coroutine, while eyecatch items load at once; each
 * successful load advances the index and starts the next. Only one queue can be open at a time,
 * and Close resets the shared state.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public static class MusicDownloaderExtension
{
	/// <summary>
	/// Adds up to three entries, in the order package, video, full eyecatch, skipping any part the
	/// disc reports as installed; a fully installed disc adds nothing.
	/// </summary>
	public static void AppendInstall(
		this DiscInfo discInfo, FastArray<MusicDownloader.DownloadData> downloadList)
	{
		if( discInfo.IsInstalledFpk == false ){
			downloadList.Add( new MusicDownloader.DownloadData( discInfo.Id, MusicDownloader.TYPE.Fpk, discInfo.InstallName, discInfo.InstallPathFull, discInfo.ByteSizeFpk ) );
		}
		
		if( discInfo.IsInstalledBga == false ){
			downloadList.Add( new MusicDownloader.DownloadData( discInfo.Id, MusicDownloader.TYPE.Video, discInfo.BgaName, discInfo.BgaPathFull, discInfo.ByteSizeBga ) );
		}
		
		if( discInfo.IsInstalledFullEyecat == false ){
			downloadList.Add( new MusicDownloader.DownloadData( discInfo.Id, MusicDownloader.TYPE.Eyecatch, discInfo.FullEyecatchName, discInfo.FullEyecatchPathFull, discInfo.ByteSizeFullEyecat ) );
		}
	}
}
public sealed class MusicDownloader
{
	public enum STATE
	{
		Next,
		Succeed,
		Completed,
		Canceled,
		NetworkError,
		StorageError,
		AlreadyOpenError,
	};
	
	public static FastArray<DownloadData> DownloadList{get; private set;}
	
	public static int DownloadIdx{get; private set;}
	
	public static DownloadData DownloadCurrent
	{
		get{
			if( DownloadList != null && 0 <= DownloadIdx && DownloadIdx < DownloadList.Count ){
				return DownloadList[DownloadIdx];
			}
			return null;
		}
	}
	
	
	public static float DownloadProgress
	{
		get{
			if( DownloadRet != null ){
				return DownloadRet.Progress;
			}
			return 0.0f;
		}
	}
	
	/// <summary>
	/// Finished items plus the current item's own progress, over the item count: with 4 items,
	/// index 1 and current progress 0.5, this gives 1.5 / 4 = 0.375.
	/// </summary>
	public static float DownloadAllProgress
	{
		get{
			float progress = (float)(DownloadIdx) + DownloadProgress;
			return Mathf.Clamp01(progress/(float)(DownloadList.Count));
		}
	}
	
	public static long NeedByteSize{get; private set;}
	
	public static bool IsOpened{get; private set;}
	
	static OnUpdateCallback Callback;
	
	public static void Open(FastArray<DownloadData> downloadList, OnUpdateCallback callback)
	{
		if( IsOpened ){
			if( callback != null ){
				callback(STATE.AlreadyOpenError);
			}
			return;
		}
		IsOpened = true;
		DownloadList = downloadList;
		DownloadIdx = 0;
		Callback = callback;
		
		// Total size plus a fixed 10 MiB margin: for items of 5 MiB and 3 MiB, NeedByteSize is 18
		// MiB.
		long reserve = 10*1024*1024;
		long byteSizeAll = 0;
		for( int i = 0, imax = DownloadList.Count; i < imax; ++i ){
			byteSizeAll += DownloadList[i].byteSize;
		}
		NeedByteSize = byteSizeAll + reserve ;
		
		// An empty list reaches DownloadNext with index 0 and sends Completed at once, without any
		// Next.
		DownloadNext();
	}
	
	public static void Close()
	{
		if( IsOpened ){
			IsOpened = false;
			if( DownloadRet != null ){
				DownloadRet.Close();
				DownloadRet = null;
			}
			DownloadList = null;
			// With -1, DownloadCurrent returns null while closed.
			DownloadIdx = -1;
			Callback = null;
		}
	}
	
	/// <summary>
	/// Restarts the item at the current index, for example after a NetworkError, since errors leave
	/// the queue open and the index unchanged.
	/// </summary>
	public static void Retry()
	{
		if( IsOpened ){
			DownloadNext();
		}
	}
	
	public static void Cancel()
	{
		if( IsOpened ){
			// Canceled is sent before Close clears the callback, so the listener still receives
			// it.
			Send(STATE.Canceled);
			Close();
		}
	}
	
	static void Send(STATE state)
	{
		if( Callback != null ){
			Callback(state);
		}
	}
	
	static DlcLoader.Result DownloadRet = null;
	
	static void DownloadNext()
	{
		// Drops any earlier loader result before the item at DownloadIdx starts.
		if( DownloadRet != null ){
			DownloadRet.Close();
			DownloadRet = null;
		}
		
		if( DownloadIdx >= DownloadList.Count ){
			Send(STATE.Completed);
		}
		else {
			Send(STATE.Next);
			
			DownloadData downloadData = DownloadList[DownloadIdx];
			switch( downloadData.type ){
				case TYPE.Fpk:
				case TYPE.Video:
					CoroutineTaskManager.AddTask(OnWaitSongUrl(downloadData));
					break;
				case TYPE.Eyecatch:
					// Eyecatch items need no server lookup; their URL is a fixed base path joined
					// with the item name.
					OnLoad(downloadData, "http://cdn.example/dmq/viewImg/eye/" + downloadData.name);
					break;
			}
		}
	}
	
	static IEnumerator OnWaitSongUrl(DownloadData downloadData)
	{
		if( IsOpened == false ) yield break;
		CGameSystem.Req_GetSongUrl(downloadData.id);
		
		string url = string.Empty;
		
		// Polls the game server every 0.1 seconds: 0 means the reply is ready, an error code sends
		// NetworkError and ends the coroutine, and anything else waits again. The IsOpened checks
		// end it quietly if Close ran while it waited.
		for( ; ; ){
			int ret = CGameSystem.UpdateGS();
			if( ret == 0 ) {
				switch( downloadData.type ){
					case TYPE.Fpk:
					case TYPE.Video:
						// Index 0 selects the package URL and 1 the video URL.
						url = CGameSystem.ToStr(CGameSystem.GetSongURL(downloadData.type == TYPE.Fpk ? 0 : 1));
						break;
				}
				break;
			} else if( CGameSystem.IsError( ret ) ) {
				Debug.Log(url + ", " + ret);
				Send(STATE.NetworkError);
				yield break;
			}
			yield return wfs_01;
			if( IsOpened == false ) yield break;
		}
		if( IsOpened == false ) yield break;
		
		OnLoad(downloadData, url);
	}
	
	static DlcLoader.OnResultCallback gr;
	
	static void OnLoad(DownloadData downloadData, string url)
	{
		DownloadRet = DlcLoader.Load(url, downloadData.save, true, true, true, ( DlcLoader.Result ret ) => {
			
			// Success is read before the result is closed and cleared; if the downloader was
			// closed in the meantime, no state is sent.
			bool isSucceed = DownloadRet.IsSucceed;
			DownloadRet.Close();
			DownloadRet = null;
			if( IsOpened == false ) return;
			
			if( isSucceed ){
				Send(STATE.Succeed);
				// Each success advances the index and chains into the next item, until
				// DownloadNext runs past the end and sends Completed.
				++DownloadIdx;
				DownloadNext();
			}
			else {
				Send(STATE.NetworkError);
			}
		});
	}
	
	static WaitForSeconds wfs_01 = new WaitForSeconds(0.1f);
	
	
	public enum TYPE{
		Fpk,
		Video,
		Eyecatch,
	};
	
	public sealed class DownloadData
	{
		public int id;
		public TYPE type;
		public string name;
		public string save;
		public long byteSize;
		public int percent;
		
		public DownloadData(int id, TYPE type, string name, string save, long byteSize)
		{
			this.id = id;
			this.type = type;
			this.name = name;
			this.save = save;
			this.byteSize = byteSize;
		}
	}
	
	public delegate void OnUpdateCallback(STATE state);
};
