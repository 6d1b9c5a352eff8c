/*
 * Loads images as Texture2D from web URLs, from StreamingAssets, or from a PNG disk cache under
 * the temporary cache path, with an optional RAM cache kept in a PoolDictionary. Every public
 * Load* wrapper only chooses cache flags and a queue mode, then calls Load. On a RAM hit, Load
 * returns the existing entry; otherwise it builds a Data entry and a LoadInfo, and either starts
 * OnLoad at once or queues it in LoadList for the OnLoadTask coroutine. OnLoad checks the disk
 * cache, downloads, writes the cache and calls LoadInfo.Complete, which stores the texture and
 * runs the callbacks. Data finalizers queue textures that Update must destroy, so Update has to be
 * called regularly.
 */
using UnityEngine;
using System;
using System.IO;
using System.Text;
using System.Collections;
using System.Collections.Generic;



/// <summary>
/// 画像ロードと管理
/// </summary>
public static class WWWImage
{
    /// <summary>
    /// ファイルキャッシュ保存先
    /// </summary>
    public static readonly string STR_SAVE_DIR_PATH = Application.temporaryCachePath + "/www_img/";
    /// <summary>
    /// The same cache directory in URL form, used when a cached PNG is read back through WWW;
    /// STR_SA is the StreamingAssets URL with a trailing slash.
    /// </summary>
    public static readonly string STR_SAVE_DIR_URL = MakeFileUrl.Rebuild(STR_SAVE_DIR_PATH);
    public static readonly string STR_SA = MakeFileUrl.Rebuild(Application.streamingAssetsPath) + '/';
    /// <summary>
    /// Shared path builders, each seeded with its prefix. Every use first cuts Length back to the
    /// prefix length and then appends, so the result is always prefix + name. The string must be
    /// taken with ToString before the next use of the same builder.
    /// </summary>
    private static StringBuilder SB_PATH = new StringBuilder(STR_SAVE_DIR_PATH, 0, STR_SAVE_DIR_PATH.Length, 256);
    private static StringBuilder SB_URL = new StringBuilder(STR_SAVE_DIR_URL, 0, STR_SAVE_DIR_URL.Length, 256);
    private static StringBuilder SB_SA_URL = new StringBuilder(STR_SA, 0, STR_SA.Length, 256);
    /// <summary>
    /// 作成済み Texture2D の RAM キャッシュ
    /// </summary>
    private static PoolDictionary<string, Data> RamCacheMap;
    /// <summary>
    /// データ保持最大要素数（無制限=0）
    /// </summary>
    public static int Capacity = 128;
    /// <summary>
    /// データ保持最大バイトサイズ（無制限=0）
    /// （GC.GetTotalMemory None の場合は、データ要素数の平均以上にできるだけ大きく取ります（1KB以下は無保障なので 1MB で目安を））
    /// </summary>
    public static int MemoryCapacity = 1024*1024*32;
    /// <summary>
    /// 未ロード分のリスト
    /// </summary>
    private static LinkedList<LoadInfo> LoadList;
    /// <summary>
    /// 次フレーム以降解放するもの
    /// （基本的スレッドセーフではないので、Update() に入れてる前提でいる）
    /// </summary>
    public static bool __UnusedTextureSwitch = false;
    /// <summary>
    /// Filled by Data finalizers, which can run outside Update, and drained by Update; both sides
    /// lock on the queue itself.
    /// </summary>
    public static Queue<Texture2D> __UnusedTextures = new Queue<Texture2D>(128);
    /// <summary>
    /// Destroys every queued texture, but only while the switch is set. A null or already destroyed
    /// entry is skipped by the Unity bool test. A failing Destroy is logged and the loop goes on.
    /// </summary>
    public static void Update()
    {
        if (__UnusedTextureSwitch) {
            lock (__UnusedTextures) {
                while (0 < __UnusedTextures.Count) {
                    var tex = __UnusedTextures.Dequeue();
                    if (tex) {
                        try {
                            GameObject.Destroy(tex);
                        } catch (Exception e) {
                            Debug.LogWarning(e);
                        }
                    }
                }
                __UnusedTextureSwitch = false;
            }
        }
    }
    /// <summary>
    /// WWW インスタンスを１回のみ使い捨てキャッシュする
    /// （同じ URL で何度か同じ画像をロードする場合向け）
    /// </summary>                                    
    public static Result LoadOneTime(string url, int hurdleByteSize, bool isAutoDelete, bool foremost, OnResultCallback callback)
    {
        // No Ram flag, so nothing is kept in RamCacheMap and every call downloads again. A nonzero
        // hurdleByteSize rejects responses smaller than that many bytes, and 0 turns the check
        // off.
        return Load(url, (isAutoDelete ? CACHE_FLAG.AutoDelete : CACHE_FLAG.None), null, 0, hurdleByteSize, foremost ? LOAD_T.Foremost : LOAD_T.Default, callback);
    }
    /// <summary>
    /// Solo variants skip LoadList and hand OnLoad straight to CoroutineTaskManager, so they do not
    /// wait behind queued loads.
    /// </summary>
    public static Result LoadOneTime_Solo(string url, int hurdleByteSize, bool isAutoDelete, OnResultCallback callback)
    {
        return Load(url, (isAutoDelete ? CACHE_FLAG.AutoDelete : CACHE_FLAG.None), null, 0, hurdleByteSize, LOAD_T.Solo, callback);
    }
    /// <summary>
    /// RAMにしかキャシュ記録しないケース
    /// 参照されない場合はGC
    /// （WWW経由でダウンロード後にメモリに保持）
    /// </summary>
    public static Result LoadFrom_RAM_or_WWW(string url, int hurdleByteSize, bool foremost, OnResultCallback callback)
    {
        // With Ram, a later request for the same URL is answered from RamCacheMap whenever
        // ret.Commit finds the entry.
        return Load(url, CACHE_FLAG.Ram, null, 0, hurdleByteSize, foremost ? LOAD_T.Foremost : LOAD_T.Default, callback);
    }
    public static Result LoadFrom_RAM_or_WWW_Solo(string url, int hurdleByteSize, OnResultCallback callback)
    {
        return Load(url, CACHE_FLAG.Ram, null, 0, hurdleByteSize, LOAD_T.Solo, callback);
    }
    /// <summary>
    /// Disk（タイムスタンプ or ready flag）のみにキャシュ記録、不明なケース
    /// （ディスクキャッシュファイルが古い場合は、WWW経由でダウンロード後にディスクに記録）
    /// </summary>
    public static Result LoadFrom_FILE_or_WWW(string url, string cacheFileName, int cacheFileVersion, int hurdleByteSize, bool isAutoDelete, bool foremost, OnResultCallback callback)
    {
        // The literal 0 converts to CACHE_FLAG so that both ternary branches have one type.
        // cacheFileVersion is compared with the number stored beside the cached file, and any
        // mismatch forces a new download.
        return Load(url, CACHE_FLAG.File | (isAutoDelete ? CACHE_FLAG.AutoDelete : 0), cacheFileName, cacheFileVersion, hurdleByteSize, foremost ? LOAD_T.Foremost : LOAD_T.Default, callback);
    }
    public static Result LoadFrom_FILE_or_WWW_Solo(string url, string cacheFileName, int cacheFileVersion, int hurdleByteSize, bool isAutoDelete, OnResultCallback callback)
    {
        return Load(url, CACHE_FLAG.File | (isAutoDelete ? CACHE_FLAG.AutoDelete : 0), cacheFileName, cacheFileVersion, hurdleByteSize, LOAD_T.Solo, callback);
    }
    /// <summary>
    /// ディスク（タイムスタンプ or ready flag）と RAM にキャシュ記録
    /// </summary>
    public static Result LoadFrom_RAM_or_FILE_or_WWW(string url, string cacheFileName, int cacheFileVersion, int hurdleByteSize, bool foremost, OnResultCallback callback)
    {
        // On a RAM miss, the disk cache is tried next, then the network.
        return Load(url, CACHE_FLAG.Ram | CACHE_FLAG.File, cacheFileName, cacheFileVersion, hurdleByteSize, foremost ? LOAD_T.Foremost : LOAD_T.Default, callback);
    }
    public static Result LoadFrom_RAM_or_FILE_or_WWW_Solo(string url, string cacheFileName, int cacheFileVersion, int hurdleByteSize, OnResultCallback callback)
    {
        return Load(url, CACHE_FLAG.Ram | CACHE_FLAG.File, cacheFileName, cacheFileVersion, hurdleByteSize, LOAD_T.Solo, callback);
    }
    /// <summary>
    /// StreamingAssets 内ファイルから
    /// ※WWWによるロード
    /// 参照 StreamingAssets から（サブフォルダ込み）
    ///       disk cache 不使用
    /// </summary>
    public static Result LoadFrom_SA(string saPath, bool foremost, bool isAutoDelete, OnResultCallback callback)
    {
        // The URL becomes STR_SA + saPath. No cache file name and a hurdle of 0 mean no disk cache
        // and no size check.
        SB_SA_URL.Length = STR_SA.Length;
        SB_SA_URL.Append(saPath);
        return Load(SB_SA_URL.ToString(), CACHE_FLAG.FileFromStreamingAssets | (isAutoDelete ? CACHE_FLAG.AutoDelete : 0), null, 0, 0, foremost ? LOAD_T.Foremost : LOAD_T.Default, callback);
    }
    public static Result LoadFrom_SA_Solo(string saPath, bool isAutoDelete, OnResultCallback callback)
    {
        SB_SA_URL.Length = STR_SA.Length;
        SB_SA_URL.Append(saPath);
        return Load(SB_SA_URL.ToString(), CACHE_FLAG.FileFromStreamingAssets | (isAutoDelete ? CACHE_FLAG.AutoDelete : 0), null, 0, 0, LOAD_T.Solo, callback);
    }
    /// <summary>
    /// StreamingAssets 内ファイルから
    /// ※WWWによるロード
    /// 参照 StreamingAssets から（サブフォルダ込み）
    ///       disk cache 不使用
    /// </summary>
    public static Result LoadFrom_SA_or_RAM(string saPath, bool foremost, OnResultCallback callback)
    {
        // The RAM key is the full StreamingAssets URL, so different saPath values are cached
        // separately.
        SB_SA_URL.Length = STR_SA.Length;
        SB_SA_URL.Append(saPath);
        return Load(SB_SA_URL.ToString(), CACHE_FLAG.Ram | CACHE_FLAG.FileFromStreamingAssets, null, 0, 0, foremost ? LOAD_T.Foremost : LOAD_T.Default, callback);
    }
    public static Result LoadFrom_SA_or_RAM_Solo(string saPath, bool foremost, OnResultCallback callback)
    {
        SB_SA_URL.Length = STR_SA.Length;
        SB_SA_URL.Append(saPath);
        return Load(SB_SA_URL.ToString(), CACHE_FLAG.Ram | CACHE_FLAG.FileFromStreamingAssets, null, 0, 0, LOAD_T.Solo, callback);
    }
    /// <summary>
    /// コールバック得るパターン
    /// </summary>
    public delegate void OnResultCallback(Result ret);
    /// <summary>
    /// Load checks FileFromStreamingAssets before File, so when both flags are set the
    /// StreamingAssets branch wins and File is ignored.
    /// </summary>
    [Flags]
    public enum CACHE_FLAG
    {
        None = 0, //!< 操作対象、その都度ロード
        Ram = 0x1, //!< RAMキャッシュで操作
        File = 0x4, //!< 事前 テンポラリキャッシュディレクトリを作成 Application.temporaryCachePath + "/www_img/"
        FileFromStreamingAssets = 0x8, //!< ダイレクトに infos.streamingAssetsPath 参照
        AutoDelete = 0x10, //!< 取得した画像を使い捨てにする場合は、RamCacheMap に記録しないようにする
    }
    /// <summary>
    /// Selects where Load puts a request: the end of LoadList (Foremost), the front (Default), or
    /// its own coroutine (Solo).
    /// </summary>
    private enum LOAD_T
    {
        Default,
        Foremost,
        Solo,
    }

    
    /// <summary>
    /// 戻り値情報
    /// </summary>
    public sealed class Data
    {
        /// <summary>
        /// Stays null when the load failed; IsSucceed is derived from it.
        /// </summary>
        public Texture2D Texture
        {
            get;
            private set;
        }
        /// <summary>
        /// Becomes true once a load has finished, on success and on failure alike, but never for a
        /// load that was canceled midway.
        /// </summary>
        public bool IsDone
        {
            get;
            private set;
        }
        public bool IsSucceed
        {
            get { return null != Texture; }
        }
        /// <summary>
        /// ロード中の処理でDictionary から削除された場合は、ロードをキャンセルする
        /// </summary>
        public bool IsCanceled
        {
            // Set by Result.Cancel. OnLoad checks it before starting and again after each
            // download, and stops without calling Complete if it is set.
            get;
            set;
        }
        /// <summary>
        /// Decides whether the finalizer hands the texture to Update for destruction.
        /// </summary>
        public CACHE_FLAG CacheFlags
        {
            get;
            private set;
        }
        /// <summary>
        /// Callbacks of RAM hits made while this load was still running; they run when it
        /// completes.
        /// </summary>
        public Action OnDone;
        public Data(CACHE_FLAG flags)
        {
            this.CacheFlags = flags;
            IsDone = false;
        }
        /// <summary>
        /// Stores the texture only if it is a live Unity object, yet marks the entry done in every
        /// case.
        /// </summary>
        public void __InternalSet(Texture2D tex)
        {
            if (tex)
            {
                Texture = tex;
            }
            IsDone = true;
        }
        /// <summary>
        /// ファイナライザ (フレーム毎で処理される ***Dictionary から排除された時点で )
        /// </summary>
        ~Data()
        {
            // Only Ram or AutoDelete entries give up their texture here. The texture may be null;
            // Update skips such entries. Destruction is left to Update rather than done in the
            // finalizer.
            if ((CacheFlags & CACHE_FLAG.Ram) != 0 ||
                (CacheFlags & CACHE_FLAG.AutoDelete) != 0)
            {
                lock (__UnusedTextures)
                {
                    __UnusedTextures.Enqueue(Texture);
                    __UnusedTextureSwitch = true;
                }
            }
        }
    }
    /// <summary>
    /// 統合処理
    /// </summary>
    private static Result Load(string url, CACHE_FLAG cacheFlag, string cacheFileName, int cacheFileVersion, int hurdleByteSize, LOAD_T loadType, OnResultCallback callback)
    {
        // Created lazily. StopTasks sets it to null, so the next Load after a stop builds a fresh
        // list.
        if (null == LoadList) {
            LoadList = new LinkedList<LoadInfo>();
        }
        // Commit returning true counts as a RAM hit, and ret then shares the existing Data.
        var ret = new Result();
        // A RAM hit calls the callback at once, inside Load, before Load returns; a hit on a load
        // still running is called back when that load completes.
        if ((cacheFlag & CACHE_FLAG.Ram) != 0 && RamCacheMap != null &&
            ret.Commit(url, RamCacheMap)) {
            if (callback != null) {
                if (ret.Value.IsDone) {
                    callback(ret);
                } else {
                    // The lambda captures this ret, so the waiter receives its own handle once the
                    // first load completes.
                    ret.Value.OnDone += () => callback(ret);
                }
            }
        } else {
            // Dictionary 登録
            if ((cacheFlag & CACHE_FLAG.Ram) != 0) {
                // The map is built on the first RAM miss using the Capacity and MemoryCapacity
                // values at that moment. Later changes to those fields apply only after
                // RemoveRamCacheAll drops the map.
                if (null == RamCacheMap) {
                    RamCacheMap = new PoolDictionary<string, Data>(Capacity, MemoryCapacity);
                }
                // Registered with weight 0; LoadInfo.Complete sets the real weight once the
                // texture size is known.
                ret.Add(url, new Data(cacheFlag), 0, RamCacheMap);
            } else {
                // No shared map is passed here, so without Ram each call gets its own Data and its
                // own load.
                ret.ForceSet(url, new Data(cacheFlag));
            }
            // ロードスタック情報を生成
            var info = new LoadInfo();
            info.ret = ret;
            if ((cacheFlag & CACHE_FLAG.FileFromStreamingAssets) != 0) {
                info.isStreamingAssets = true;
            }
            else if ((cacheFlag & CACHE_FLAG.File) != 0 &&
                !string.IsNullOrEmpty(cacheFileName)) {
                // SB_PATH still holds the cache file path when ".ver" is appended, so for a name
                // "g/a.png" the files are ".../www_img/g/a.png" and ".../www_img/g/a.png.ver".
                // File without a cache file name falls through to a plain download.
                SB_PATH.Length = STR_SAVE_DIR_PATH.Length;
                info.cacheFilePath = SB_PATH.Append(cacheFileName).ToString();
                SB_URL.Length = STR_SAVE_DIR_URL.Length;
                info.cacheFileLoadUrl = SB_URL.Append(cacheFileName).ToString();
                info.cacheFileName = cacheFileName;
                info.cacheFileVersionPath = SB_PATH.Append(".ver").ToString();
                info.cacheFileVersion = cacheFileVersion;
            }
            info.hurdleByteSize = hurdleByteSize;
            info.callback = callback;
            if (loadType == LOAD_T.Solo) {
                CoroutineTaskManager.AddTask(OnLoad(info));
            } else {
                // OnLoadTask always takes the last node. For example, queuing Default A, Default B
                // and then Foremost C gives the list [B, A, C], which runs in the order C, A, B.
                if (loadType == LOAD_T.Foremost) {
                    LoadList.AddLast(info);
                } else {
                    LoadList.AddFirst(info);
                }
                // True only when no drain coroutine is active, so only the first queued request
                // starts one.
                if (IsCoroutineSleep) {
                    CoroutineTaskManager.AddTask(OnLoadTask());
                }
            }
        }
        return ret;
    }
    /// <summary>
    /// コルーチン処理
    /// </summary>
    private static IEnumerator OnLoadTask()
    {
        // Removes one request from the tail, yields what AddTask returns for its OnLoad, then
        // waits wfs before the next. The loop ends when the list is empty or null.
        IsCoroutineSleep = false;
        while (null != LoadList && 0 < LoadList.Count) {
            LoadInfo info = null;
            try {
                info = LoadList.Last.Value;
                LoadList.RemoveLast();
            } catch (Exception e) {
                Debug.LogWarning(e);
                break;
            }
            if (true) {
                yield return CoroutineTaskManager.AddTask(OnLoad(info));
                // StopTasks may have set LoadList to null while this coroutine was waiting.
                if (null == LoadList) {
                    break;
                }
            }
            yield return wfs;
        }
        // Lets the next Load start a fresh drain coroutine.
        IsCoroutineSleep = true;
    }
    private static bool IsCoroutineSleep = true;
    private static WaitForSeconds wfs = new WaitForSeconds(0.05f);
    /// <summary>
    /// スタックにある情報を元に download を実行
    /// ※ CoroutineTaskManager から実行される前提で
    /// </summary>
    private static IEnumerator OnLoad(LoadInfo loadInfo)
    {
        // A request canceled, or stopped with StopTasks, before it starts never reaches Complete,
        // so its callback is never called.
        if (null == LoadList || loadInfo.ret.Value.IsCanceled) {
            yield break;
        }
        WWW www = null;
        Texture2D texture = null;
        string _url;
        // For StreamingAssets requests, the entry key is already the full URL.
        if (loadInfo.isStreamingAssets) {
            _url = loadInfo.ret.Key;
            try {
                www = new WWW(_url);
            } catch(Exception e) {
                Except(e, ref www);
            }
            if (null != www) {
                while (!www.isDone) {
                    yield return wfs;
                }
                // A cancel or StopTasks during the download discards the result and skips
                // Complete.
                if (null == LoadList || loadInfo.ret.Value.IsCanceled) {
                    www.Dispose();
                    www = null;
                    yield break;
                }
                try {
                    if (!string.IsNullOrEmpty(www.error)) {
                        Error(ref www);
                    } else {
                        texture = www.texture;
                    }
                } catch (Exception e2) {
                    Except(e2, ref www);
                }
            }
        }
        else {
            if (!string.IsNullOrEmpty(loadInfo.cacheFilePath)) {
                bool existsDirectory = false;
                bool existsCacheFile = false;
                bool existsCacheFileVersion = false;
                try {
                    var dirPath = Path.GetDirectoryName(loadInfo.cacheFilePath);
                    // Creates any subdirectories named inside cacheFileName. If this step throws,
                    // the cache is not read and the image is downloaded instead.
                    if (!Directory.Exists(dirPath)) {
                        Directory.CreateDirectory(dirPath);
                    }
                    existsDirectory = true;
                    existsCacheFile = File.Exists(loadInfo.cacheFilePath);
                    existsCacheFileVersion = File.Exists(loadInfo.cacheFileVersionPath);
                } catch (Exception e) {
                    Except(e, ref www);
                }
                // バージョンファイルがあるなら
                if (existsDirectory && existsCacheFile && existsCacheFileVersion) {
                    // 保存バージョンが新しければ
                    bool isValidVersion = false;
                    try {
                        // Version file format written further down: an Int32 version, then the
                        // source URL as a BinaryWriter string. The cache is valid only when both
                        // match this request.
                        var reader = new BinaryReader(File.OpenRead(loadInfo.cacheFileVersionPath));
                        int version = reader.ReadInt32();
                        if (version == loadInfo.cacheFileVersion) {
                            var oldUrl = reader.ReadString();
                            if (0 == oldUrl.CompareTo(loadInfo.ret.Key)) {
                                isValidVersion = true;
                            }
                        }
                        reader.Close();
                    } catch (Exception e) {
                        Except(e, ref www);
                    }
                    // ファイルキャッシュからロード
                    if (isValidVersion) {
                        // Reads the cached PNG through WWW using its file URL.
                        _url = loadInfo.cacheFileLoadUrl;
                        try {
                            www = new WWW(_url);
                        } catch (Exception e) {
                            Except(e, ref www);
                        }
                        if (null != www) {
                            while (!www.isDone) {
                                yield return wfs;
                            }
                            if (null == LoadList || loadInfo.ret.Value.IsCanceled) {
                                www.Dispose();
                                www = null;
                                yield break;
                            }
                            try {
                                if (!string.IsNullOrEmpty(www.error)) {
                                    Error(ref www);
                                }
                                else {
                                    texture = www.texture;
                                }
                            } catch (Exception e) {
                                Except(e, ref www);
                            }
                        }
                    }
                }
                // キャッシュから読めなかった場合
                if (null == texture) {
                    // A cache that could not be used is deleted first, whether the image or the
                    // version file was present, so that the new download can move its files into
                    // place.
                    if (existsCacheFile || existsCacheFileVersion) {
                        RemoveFileCache(loadInfo.cacheFileName);
                    }
                }
            }
            // WWWをインスタンス化
            if (null == texture) {
                // Network download, reached when there is no disk cache or the cache gave no
                // texture.
                _url = loadInfo.ret.Key;
                try {
                    www = new WWW(_url);
                } catch (Exception e) {
                    Except(e, ref www);
                }
                if (null != www) {
                    while (!www.isDone) {
                        yield return wfs;
                    }
                    if (null == LoadList || loadInfo.ret.Value.IsCanceled) {
                        www.Dispose();
                        www = null;
                        yield break;
                    }
                    try {
                        if (!string.IsNullOrEmpty(www.error)) {
                            Error(ref www);
                        }
                        else if (0 < loadInfo.hurdleByteSize && www.size < loadInfo.hurdleByteSize) {
                            Except(new Exception("WWWImage error: bad Wi-Fi. img size = " + www.size + ", hurdle size = " + loadInfo.hurdleByteSize), ref www);
                        }
                        else {
                            texture = www.texture;
                            // Saves a PNG re-encoding of the texture, not the downloaded bytes.
                            // Each file is written under ".bak" and then renamed, and the version
                            // file comes last, so it only appears after the image is in place.
                            if (texture && !string.IsNullOrEmpty(loadInfo.cacheFilePath)) {
                                var path = loadInfo.cacheFilePath + ".bak";
                                File.WriteAllBytes(path, texture.EncodeToPNG());
                                File.Move(path, loadInfo.cacheFilePath);
                                path = loadInfo.cacheFileVersionPath + ".bak";
                                var writer = new BinaryWriter(File.Create(path));
                                writer.Write(loadInfo.cacheFileVersion);
                                writer.Write(loadInfo.ret.Key);
                                writer.Close();
                                File.Move(path, loadInfo.cacheFileVersionPath);
                            }
                        }
                    } catch (Exception e) {
                        Except(e, ref www);
                    }
                }
            }
        }
        // Reached on success and on failure; on failure texture is null.
        loadInfo.Complete(texture);
    }
    /// <summary>
    /// Logs the exception and disposes the caller's WWW, setting it to null through ref so that
    /// later null checks skip it.
    /// </summary>
    private static void Except(Exception e, ref WWW www)
    {
        Debug.LogWarning(e);
        if (null != www) {
            www.Dispose();
            www = null;
        }
    }
    /// <summary>
    /// Logs the WWW error text if there is any, then disposes the WWW and sets the caller's
    /// variable to null.
    /// </summary>
    private static void Error(ref WWW www)
    {
        if (null != www) {
            if (!string.IsNullOrEmpty(www.error)) {
                Debug.LogWarning(www.error);
            }
            www.Dispose();
            www = null;
        }
    }
    /// <summary>
    /// RAMキャッシュ削除
    /// 全画像
    /// </summary>
    public static void RemoveRamCacheAll()
    {
        // Dropping the map makes the next RAM load build a new one with the current limits.
        if (RamCacheMap != null) {
            RamCacheMap.Purge();
            RamCacheMap = null;
        }
    }
    /// <summary>
    /// RAMキャッシュ削除
    /// 参照されていない画像のみ
    /// </summary>
    public static void RemoveUnusedRamCacheAll()
    {
        // Hands pruning to the map's RemoveUnusedAll; the map itself is kept.
        if (RamCacheMap != null) {
            RamCacheMap.RemoveUnusedAll();
        }
    }
    /// <summary>
    /// 画像のダウンロード要求タスクを中止
    /// </summary>
    public static void StopTasks()
    {
        // Cancels every request still waiting in the queue. Loads already running notice that
        // LoadList is null after their current wait and exit without Complete; Solo loads check
        // the same field.
        if (null != LoadList) {
            for (var it = LoadList.First; null != it; it = it.Next) {
                if (it.Value != null && it.Value.ret != null) {
                    it.Value.ret.Cancel();
                }
            }
            LoadList.Clear();
            // A null list also ends the OnLoadTask loop and makes any later Load create a new
            // list.
            LoadList = null;
        }
    }
    /// <summary>
    /// 停止、未ロードタスクを削除する
    /// 作成済み（または破棄前）の Texture2D を削除しない
    /// </summary>
    public static void Clear()
    {
        StopTasks();
        RemoveUnusedRamCacheAll();
    }
    /// <summary>
    /// 停止、未ロードタスクを削除する
    /// 作成済み（または破棄前）の Texture2D を削除する
    /// </summary>
    public static void Terminate()
    {
        StopTasks();
        RemoveRamCacheAll();
    }
    /// <summary>
    /// 保存済みキャッシュを削除
    /// </summary>
    public static bool RemoveFileCache(string cacheFileName)
    {
        // Returns true if either file was deleted. Each file is tried on its own, so a failure on
        // the image does not stop deletion of the ".ver" file.
        if (string.IsNullOrEmpty(cacheFileName)) {
            return false;
        }
        SB_PATH.Length = STR_SAVE_DIR_PATH.Length;
        string path = SB_PATH.Append(cacheFileName).ToString();
        // The same naming scheme Load uses: the cache path plus ".ver".
        string pathVer = SB_PATH.Append(".ver").ToString();
        bool result = false;
        try {
            if (File.Exists(path)) {
                File.Delete(path);
                result = true;
            }
        } catch (Exception e) {
            Debug.LogWarning(e);
        }
        try {
            if (File.Exists(pathVer)) {
                File.Delete(pathVer);
                result = true;
            }
        } catch (Exception e) {
            Debug.LogWarning(e);
        }
        return result;
    }
    /// <summary>
    /// 保存済みキャッシュを削除
    /// 全て
    /// </summary>
    public static void RemoveFileCacheAll()
    {
        try {
            if (Directory.Exists(STR_SAVE_DIR_PATH)) {
                // Deletes the whole cache directory recursively, groups included.
                Directory.Delete(STR_SAVE_DIR_PATH, true);
            }
        } catch (Exception e) {
            Debug.LogWarning(e);
        }
    }
    /// <summary>
    /// 保存済みキャッシュを削除
    /// </summary>
    public static void RemoveFileCacheGroup(string group)
    {
        try {
            SB_PATH.Length = STR_SAVE_DIR_PATH.Length;
            // A group is a subdirectory of the cache directory; cache file names starting with the
            // group name and a slash are stored inside it.
            var dir = SB_PATH.Append(group).ToString();
            if (Directory.Exists(dir)) {
                Directory.Delete(dir, true);
            }
        } catch (Exception e) {
            Debug.LogWarning(e);
        }
    }
    /// <summary>
    /// ディレクトリ作成
    /// </summary>
    public static void CreateFileCacheGroup(string group)
    {
        try {
            SB_PATH.Length = STR_SAVE_DIR_PATH.Length;
            var dir = SB_PATH.Append(group).ToString();
            if (!Directory.Exists(dir)) {
                Directory.CreateDirectory(dir);
            }
        } catch (Exception e) {
            Debug.LogWarning(e);
        }
    }
    /// <summary>
    /// ロード結果の参照
    /// </summary>
    public sealed class Result : PoolDictionaryAutoObj<string, Data>
    {
        public Result()
        {
        }
        /// <summary>
        /// 参照情報の切り替え
        /// Cancel を行う
        /// </summary>
        public static Result Assign(ref Result lhs, Result rhs)
        {
            // Replacing a handle with a different one cancels the old load. Passing the same
            // handle does nothing, and rhs is returned in either case.
            if (lhs != rhs) {
                if (lhs != null) {
                    lhs.Cancel();
                }
                lhs = rhs;
            }
            return rhs;
        }
        /// <summary>
        /// Dictionary からデータを抜く？
        /// </summary>
        public void Cancel()
        {
            // Marks the Data canceled so OnLoad stops, removes the key from the dictionary, and
            // detaches this handle so it is removed only once.
            if (this.Value != null) {
                this.Value.IsCanceled = true;
                if (this.Dictionary != null) {
                    this.Dictionary.Remove(this.Key);
                    this.Dictionary = null;
                }
            }
        }
    }
    /// <summary>
    /// ロードタスク（削除タスク）について
    /// キャンセルまたはギブアップあるとき
    /// </summary>
    private sealed class LoadInfo
    {
        /// <summary>
        /// Handle shared with the caller; Complete fills its Data and passes it to the callbacks.
        /// </summary>
        public Result ret;
        /// <summary>
        /// Empty when no disk cache is used; OnLoad then goes straight to the network.
        /// </summary>
        public string cacheFilePath; // 保存要求
        public string cacheFileLoadUrl;
        public string cacheFileName;
        public string cacheFileVersionPath;
        public int cacheFileVersion;
        public OnResultCallback callback;
        public bool isStreamingAssets;
        public int hurdleByteSize;
        /// <summary>
        /// Stores the texture, sets the weight, then calls the requester's callback and the waiters
        /// from RAM hits, in that order.
        /// </summary>
        public void Complete(Texture2D texture)
        {
            ret.Value.__InternalSet(texture);
            if (texture) {
                // Weight is estimated at 4 bytes per pixel; for example, a 256x256 texture counts
                // as 262144.
                int size = texture.width * texture.height * 4;
                ret.ModifyWeight(size);
            }
            if (callback != null) {
                callback(ret);
            }
            if (ret.Value.OnDone != null) {
                ret.Value.OnDone();
                // The entry stays cached; the waiters' callbacks are not kept with it.
                ret.Value.OnDone = null;
            }
        }
    }
}
