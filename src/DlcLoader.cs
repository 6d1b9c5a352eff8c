/*
 * Queues file downloads behind a local file cache and processes them one at a time in a single
 * coroutine. Load either finishes at once from an existing file (pre-download only, not forced) or
 * wraps the request in a LoadInfo, puts it on the shared LoadList and starts OnLoad through
 * CoroutineTaskManager when no coroutine is running. OnLoad takes requests from the list's tail.
 * It reads the cached file through a file URL when allowed; otherwise it deletes the cache and
 * downloads from the stored URL or a per-request one-time URL, saving the bytes via a .bak file.
 * Results reach the caller through the shared Result object and the callback, and Result.Close
 * cancels a request between polls.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;

public static class DlcLoader
{
    /// <summary>
    /// Created lazily by the first Load. OnLoad takes from Last, so entries added with AddLast run
    /// next and entries added with AddFirst wait behind everything already queued.
    /// </summary>
    private static LinkedList<LoadInfo> LoadList = null;
    /// <summary>
    /// Load starts a coroutine only while this is true; OnLoad clears it when it begins and sets it
    /// again once the list is empty.
    /// </summary>
    private static bool IsCoroutineSleep = true;

    //キャッシュがあれば返し、なければ新しくダウンロードして上書き
    public static Result Load(string url, string saveFilePath, bool isPreDownloadOnly, bool isForceUpdate, bool foremost, OnResultCallback callback)
    {
        // Same as the full overload with no one-time URL callback.
        return Load(url, saveFilePath, isPreDownloadOnly, isForceUpdate, foremost, callback, null);
    }

    //キャッシュがあれば返し、なければ新しくダウンロードして上書き
    public delegate string OnOnetimeUrlCallback(Result ret);
    public static Result Load(string url, string saveFilePath, bool isPreDownloadOnly, bool isForceUpdate, bool foremost, OnResultCallback callback, OnOnetimeUrlCallback onetimeUrlCallback)
    {
        // A null or empty url is accepted only when a callback will supply the URL later.
        if (string.IsNullOrEmpty(url) && null == onetimeUrlCallback)
        {
            return null;
        }

        if (null == LoadList)
        {
            LoadList = new LinkedList<LoadInfo>();
        }

        Result ret = new Result(url, saveFilePath);

        // Fast path: the callback runs synchronously before Load returns, with success true and no
        // bytes.
        if (!isForceUpdate && isPreDownloadOnly && (!string.IsNullOrEmpty(saveFilePath)) && File.Exists(saveFilePath))
        {
            ret.Open(null);
            ret.Complete(null, true);
            if (null != callback)
            {
                callback(ret);
            }
        }
        else
        {
            ret.SetUpdating();

            LoadInfo info = new LoadInfo();
            info.ret = ret;
            info.callback = callback;
            info.onetimeUrlCallback = onetimeUrlCallback;
            info.isPreDownloadOnly = isPreDownloadOnly;
            info.isForceUpdate = isForceUpdate;

            // Example: queue [A]; Load B with foremost gives [A,B] and B runs next; Load C without
            // it gives [C,A,B], so C runs last.
            if (foremost)
            {
                LoadList.AddLast(info);
            }
            else
            {
                LoadList.AddFirst(info);
            }

            if (IsCoroutineSleep)
            {
                CoroutineTaskManager.AddTask(OnLoad());
            }
        }

        return ret;
    }

    public static bool IsExist(string saveFilePath)
    {
        return File.Exists(saveFilePath);
    }

    private static IEnumerator OnLoad()
    {
        IsCoroutineSleep = false;

        // One shared poll interval for every wait in the loop.
        WaitForSeconds wfs = new WaitForSeconds(0.05f);

        while (null != LoadList && 0 < LoadList.Count)
        {
            LoadInfo loadInfo = null;
            WWW www = null;
            byte[] bytes = null;

            try
            {
                // If this fails the warning is logged and the loop exits, which still resets
                // IsCoroutineSleep below.
                loadInfo = LoadList.Last.Value;
                LoadList.RemoveLast();
            }
            catch (Exception e)
            {
                Debug.LogWarning(e);
                break;
            }

            // Canceled requests are dropped without Complete, so their callback never fires.
            if (loadInfo.ret.IsCanceled) { continue; }

            bool existsFile = false;

            if (!string.IsNullOrEmpty(loadInfo.ret.SaveFilePath))
            {
                try
                {
                    existsFile = File.Exists(loadInfo.ret.SaveFilePath);

                    // Creates the directory only when the file is missing, so the later write has
                    // a target; failures are just logged.
                    if (!existsFile && !Directory.Exists(loadInfo.ret.SaveDirPath))
                    {
                        Directory.CreateDirectory(loadInfo.ret.SaveDirPath);
                    }
                }
                catch (Exception e)
                {
                    Debug.LogWarning(e);
                }
            }

            // Cache hit: the saved file is read through WWW using the URL built by
            // MakeFileUrl.Rebuild.
            if (existsFile && !loadInfo.isForceUpdate)
            {
                try
                {
                    var saveFileUrl = MakeFileUrl.Rebuild(loadInfo.ret.SaveFilePath);
                    www = new WWW(saveFileUrl);
                }
                catch (Exception e)
                {
                    Except(e, ref www, ref bytes);
                }

                if (null != www)
                {
                    loadInfo.Open(www);

                    while (!www.isDone)
                    {
                        yield return wfs;

                        if (null == LoadList || loadInfo.ret.IsCanceled) { break; }
                    }

                    if (null == LoadList) { break; } //break loop

                    if (loadInfo.ret.IsCanceled) { continue; }

                    try
                    {
                        // A failed cache read disposes www and leaves it null, which sends the
                        // request into the download branch below.
                        if (!string.IsNullOrEmpty(www.error))
                        {
                            Error(ref www, ref bytes);
                        }
                    }
                    catch (Exception e)
                    {
                        Except(e, ref www, ref bytes);
                    }
                }
            }

            bool isDownloadSucceed = true;

            // Reached on a cache miss, a forced update or a failed cache read; any existing cache
            // file is deleted first.
            if (null == www)
            {
                if (existsFile)
                {
                    RemoveFileCache(loadInfo.ret.SaveFilePath);
                }

                string url = null;

                if (null != loadInfo.onetimeUrlCallback)
                {
                    // GetOnetimeUrl turns callback exceptions into an empty string, so those fail
                    // immediately instead of retrying.
                    while (null == (url = GetOnetimeUrl(loadInfo)))
                    {
                        yield return wfs;

                        if (null == LoadList || loadInfo.ret.IsCanceled) { break; }
                    }

                    if (null == LoadList) { break; } //break loop

                    if (loadInfo.ret.IsCanceled) { continue; }

                    if (0 == url.Length)
                    {
                        Error(ref www, ref bytes);
                        isDownloadSucceed = false;
                    }
                }
                else
                {
                    url = loadInfo.ret.Url;
                }

                if (isDownloadSucceed)
                {
                    try
                    {
                        www = new WWW(url);
                    }
                    catch (Exception e)
                    {
                        Except(e, ref www, ref bytes);
                        isDownloadSucceed = false;
                    }
                }

                if (null != www)
                {
                    loadInfo.Open(www);

                    while (!www.isDone)
                    {
                        yield return wfs;

                        if ((null == LoadList) || loadInfo.ret.IsCanceled) { break; }
                    }

                    if (null == LoadList) { break; } //break loop

                    if (loadInfo.ret.IsCanceled) { continue; }

                    if (!string.IsNullOrEmpty(www.error))
                    {
                        Error(ref www, ref bytes);
                        isDownloadSucceed = false;
                    }
                    else if ((0 < loadInfo.hurdleByteSize)
                          && (www.size < loadInfo.hurdleByteSize))
                    {
                        Except(
                            new Exception(
                                "DlcLoader error: bad Wi-Fi. img size = " + www.size
                              + ", hurdle size = " + loadInfo.hurdleByteSize
                            ), ref www, ref bytes);
                        isDownloadSucceed = false;
                    }
                    else
                    {
                        bytes = www.bytes;

                        if (!string.IsNullOrEmpty(loadInfo.ret.SaveFilePath))
                        {
                            try
                            {
                                if (null != bytes)
                                {
                                    // Writes to a .bak file and then moves it into place.
                                    // File.Move throws if the destination exists, which the
                                    // earlier RemoveFileCache call relies on preventing.
                                    string bakPath = loadInfo.ret.SaveFilePath + ".bak";
                                    File.WriteAllBytes(bakPath, bytes);
                                    File.Move(bakPath, loadInfo.ret.SaveFilePath);
                                }
                            }
                            catch (Exception e)
                            {
                                Except(e, ref www, ref bytes);
                                isDownloadSucceed = false;
                            }
                        }
                    }
                }
            }

            if (null == www)
            {
                loadInfo.ret.WWW = null;
            }

            if (loadInfo.isPreDownloadOnly)
            {
                loadInfo.Complete(null, isDownloadSucceed);
            }
            else
            {
                loadInfo.Complete(bytes, (null != www));
            }

            // Waits one interval between requests.
            yield return wfs;

            if (null == LoadList) { break; } //break loop
        }

        IsCoroutineSleep = true;
    }

    /// <summary>
    /// Logs the URL and exception, disposes www and nulls both refs; callers treat a null www as
    /// failure.
    /// </summary>
    private static void Except(Exception e, ref WWW www, ref byte[] bytes)
    {
        if (null != www)
        {
            Debug.LogWarning(www.url);
        }

        Debug.LogWarning(e);

        if (null != www)
        {
            www.Dispose();
            www = null;
        }

        bytes = null;
    }


    /// <summary>
    /// Like Except, but logs the URL, error and response text only when www reports an error.
    /// </summary>
    private static void Error(ref WWW www, ref byte[] bytes)
    {
        if (null != www)
        {
            if (!string.IsNullOrEmpty(www.error))
            {
                Debug.LogWarning(www.url);
                Debug.LogWarning(www.error);
                Debug.LogWarning(www.text);
            }

            www.Dispose();
            www = null;
        }

        bytes = null;
    }

    /// <summary>
    /// Exceptions become an empty string, which the coroutine treats as a failed request.
    /// </summary>
    private static string GetOnetimeUrl(LoadInfo loadInfo)
    {
        try
        {
            return loadInfo.onetimeUrlCallback(loadInfo.ret);
        }
        catch (Exception e)
        {
            Debug.LogWarning(e);
            return string.Empty;
        }
    }

    /// <summary>
    /// Handle returned to the caller and updated in place by the coroutine as the request
    /// progresses.
    /// </summary>
    public sealed class Result
    {
        public string Url;
        public string SaveFilePath;
        public string SaveDirPath;

        public WWW WWW;
        private byte[] Bytes_ = null;

        public Result(string url, string saveFilePath)
        {
            Url = url;
            SaveFilePath = saveFilePath;

            if (string.IsNullOrEmpty(saveFilePath))
            {
                SaveDirPath = null;
            }
            else
            {
                SaveDirPath = Path.GetDirectoryName(saveFilePath);
            }

            IsCanceled = false;
        }

        public byte[] Bytes
        {
            get
            {
                if (null == Bytes_ && (null != WWW))
                {
                    Bytes_ = WWW.bytes;
                }

                return Bytes_;
            }
        }

        public bool IsAllocated
        {
            get
            {
                return (null != Bytes);
            }
        }

        public bool IsDone { get; private set; }
        public bool IsSucceed { get; private set; }
        public bool IsCanceled { get; private set; }

        public float Progress
        {
            get
            {
                return null != WWW ? WWW.progress : 0;
            }
        }

        public bool IsUpdating { get; private set; }
        public void SetUpdating() { IsUpdating = true; }

        /// <summary>
        /// Resets completion state each time a new WWW is attached.
        /// </summary>
        public void Open(WWW www)
        {
            WWW = www;
            Bytes_ = null;
            IsDone = false;
            IsSucceed = false;
        }

        public void Complete(byte[] bytes, bool succeed)
        {
            Bytes_ = bytes;
            IsDone = true;
            IsSucceed = succeed;
        }

        /// <summary>
        /// Disposes the WWW, resets state and sets IsCanceled; the coroutine then drops the request
        /// without calling its callback.
        /// </summary>
        public void Close()
        {
            if (null != WWW)
            {
                WWW.Dispose();
                WWW = null;
            }

            Bytes_ = null;

            IsDone = false;
            IsSucceed = false;
            IsUpdating = false;

            IsCanceled = true;
        }
    }

    /// <summary>
    /// Per-request queue entry that pairs the Result with its callback and options.
    /// </summary>
    private sealed class LoadInfo
    {
        public Result ret;
        public OnResultCallback callback;
        public OnOnetimeUrlCallback onetimeUrlCallback;

        public bool isPreDownloadOnly;
        public bool isForceUpdate;

        public int hurdleByteSize;

        public void Open(WWW www)
        {
            ret.Open(www);
        }

        public void Complete(byte[] bytes, bool succeed)
        {
            ret.Complete(bytes, succeed);

            if (null != callback)
            {
                // Callback exceptions are logged so they cannot stop the coroutine loop.
                try
                {
                    callback(ret);
                }
                catch (Exception e)
                {
                    Debug.LogWarning(e);
                }
            }
        }
    }

    public delegate void OnResultCallback(Result ret);

    /// <summary>
    /// True only when the file existed and was deleted; false for an empty path, a missing file or
    /// a failed delete.
    /// </summary>
    public static bool RemoveFileCache(string cacheFilePath)
    {
        if (string.IsNullOrEmpty(cacheFilePath))
        {
            return false;
        }

        bool ret = false;

        try
        {
            if (File.Exists(cacheFilePath))
            {
                File.Delete(cacheFilePath);
                ret = true;
            }
        }

        catch (Exception e)
        {
            Debug.LogWarning(e);
        }

        return ret;
    }
}
