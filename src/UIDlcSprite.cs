/*
 * Tracks sprite atlases packed in separately loaded asset bundles and binds UISprite components to
 * them by name. Each atlas is registered by name in Map as a DlcData, which opens its bundle
 * (given up front or loaded asynchronously through NFL), finds the UIAtlas inside, and counts the
 * sprites that use it. Sprites requested before the bundle arrives are queued in Waits and
 * resolved when Load finishes, while the static SpriteRegister maps each bound sprite's instance
 * id to its atlas. Failures are logged and reported through OnFailed, and the static Update has to
 * run periodically to close data queued by finalizers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

/*
 * 별도의 패키지에 들어있는 sprite atlas 이미지의 사용을 관리한다.
 * 
 */
public sealed class UIDlcSprite
{
    /// <summary>
    /// WARN_WAIT (positive) means the sprite will be set once the bundle loads, ERR_NONE means it
    /// was set now, and each negative value is an error that SetSprite also reports through Error.
    /// </summary>
    public const int WARN_WAIT = 1;
    public const int ERR_NONE = 0;
    public const int ERR_ATLAS_NOT_FOUND = -1;
    public const int ERR_ATLAS_NOT_LOADED = -2;
    public const int ERR_ATLAS_OPEN_BUNDLE_ERROR = -3;
    public const int ERR_ATLAS_OPEN_EXCEPTION = -4;
    public const int ERR_ATLAS_LOAD_FAILED = -5;
    public const int ERR_ATLAS_LOAD_EXCEPTION = -6;
    public const int ERR_ATLAS_LOAD_BUNDLE_NOT_FOUND = -7;
    public const int ERR_ATLAS_IS_UNMANAGED = -8;
    public const int ERR_ATLAS_IS_NOT_UNMANAGED = -9;
    public const int ERR_ATLAS_UNMANAGED_NULL_CALLBACK = -10;
    public const int ERR_ATLAS_ALREADY_OPEN = -11;

    /// <summary>
    /// Sprite-level errors use a -100 range, apart from the atlas errors.
    /// </summary>
    public const int ERR_SPRITE_NOT_FOUND = -101;
    public const int ERR_SPRITE_NAME_IS_INVALID = -102;

    /// <summary>
    /// Action taken by EnableAtlas: open, close, or close only when no sprite is bound (UseCount
    /// 0).
    /// </summary>
    public enum ENABLE_OPTION
    {
        Enable = 0,
        Disable,
        DisableIfUnused,
    }

    /// <summary>
    /// Managed atlases must be opened with EnableAtlas before sprites can bind; DynamicManaged
    /// opens on the first bind and closes when UseCount falls to 0; Unmanaged refuses sprite
    /// binding and is opened and read only through the *UnmanagedDlcAtlas methods.
    /// </summary>
    public enum MANAGE_TYPE
    {
        None,
        Managed,
        DynamicManaged,
        Unmanaged,
    }

    /// <summary>
    /// Per-atlas state: the bundle, the UIAtlas found in it, any pending async load, and the
    /// sprites waiting on it.
    /// </summary>
    public sealed class DlcData
    {
        public string AtlasName;
        public int NativePathType;
        public string SubPath;
        public MANAGE_TYPE ManagedType;

        public UIAtlas Atlas;
        public UnityEngine.Object[] Assets;
        public AssetBundle Bundle;
        /// <summary>
        /// Generation counter raised at each async open and at each Close. A load callback whose
        /// captured value no longer matches is ignored, so a cancelled or superseded load cannot
        /// revive a closed atlas.
        /// </summary>
        private int AsyncStatusNumber = 0;
        private int UseCount_;
        private NFL.Result NativeFileLoaderResult;
        /// <summary>
        /// Sprites bound while IsWait is true; Load resolves and clears them.
        /// </summary>
        public FastValueArray<WaitInfo> Waits = new FastValueArray<WaitInfo>(128);

        public bool IsLoaded
        {
            get
            {
                return null != Atlas;
            }
        }
        /// <summary>
        /// IsOpened means the bundle has arrived, and IsWait means an NFL load is in flight. The
        /// load callback sets IsOpened and clears IsWait together.
        /// </summary>
        public bool IsOpened
        {
            get;
            private set;
        }
        public bool IsSucceed
        {
            get;
            private set;
        }
        public bool IsWait
        {
            get;
            private set;
        }

        /// <summary>
        /// Setting the count to 0 or below closes a DynamicManaged atlas and clamps every other
        /// type to 0. Close writes UseCount_ directly, so this setter is not re-entered.
        /// </summary>
        public int UseCount
        {
            get
            {
                return UseCount_;
            }

            private set
            {
                UseCount_ = value;
                if (0 >= UseCount_)
                {
                    if (ManagedType == MANAGE_TYPE.DynamicManaged)
                    {
                        Close();
                    }
                    else
                    {
                        UseCount_ = 0;
                    }
                }
            }
        }



        /// <summary>
        /// A bundle may be supplied here, in which case Open uses it without loading.
        /// </summary>
        public DlcData(string atlasName, int nativePathType, string subPath, MANAGE_TYPE managedType, AssetBundle bundle)
        {
            AtlasName = atlasName;
            NativePathType = nativePathType;
            SubPath = subPath;
            ManagedType = managedType;
            Bundle = bundle;

            IsOpened = false;
            IsSucceed = false;
            IsWait = false;
        }

        public void Open(OnAtlasLoadCompleteCallback completeCallback)
        {
            // A second Open while opened or loading calls the callback at once with the current
            // Atlas, which is still null during a load; the callback is not kept for later.
            if (IsOpened || IsWait)
            {
                if (completeCallback != null)
                {
                    completeCallback(Atlas);
                }
                return;
            }


            // A preset Bundle is used synchronously. Close unloads it, so any later Open goes
            // through NFL.Load with SubPath.
            if (null != Bundle)
            {
                //already opend
                IsOpened = true;
                IsSucceed = true;
                Load(completeCallback);
                return;
            }
            else
            {
                try
                {
                    ++AsyncStatusNumber;
                    // Captured so the lambda can tell whether Close or another Open ran before it
                    // completed.
                    int currentAsyncNum = AsyncStatusNumber;
                    IsWait = true;

                    NativeFileLoaderResult = NFL.Load(
                        NativePathType,
                        (int)NFLU.RES_T.AssetBundle,
                        SubPath, (NFL.Result ret) =>
                        {
                            NativeFileLoaderResult = null;


                            if (currentAsyncNum != AsyncStatusNumber) //데이터가 바귄 상태?
                            {
                                //타임아웃이나 캔슬등이 발생할 수 있다
                                return;
                            }

                            // Only the first result entry is read, matching the single SubPath
                            // requested.
                            NFL.Result.Data data = ret[0];

                            IsOpened = true;
                            IsWait = false;

                            IsSucceed = data.IsSucceed;
                            
                            if (IsSucceed)
                            {
                                Bundle = data.Bundle();

                                Load(completeCallback);
                            }
                            else
                            {
                                // Closing before reporting resets the flags and drops any sprites
                                // registered against this atlas.
                                Close();
                                Error(ERR_ATLAS_OPEN_BUNDLE_ERROR, AtlasName, string.Empty, SubPath, data.Path);
                            }
                        });
                }
                catch ( Exception e)
                {
                    Close();
                    Debug.LogWarning(e.StackTrace);
                    Error(ERR_ATLAS_OPEN_EXCEPTION, AtlasName, e.Message, SubPath, string.Empty);
                }
            }
        }

        /// <summary>
        /// 모든 리소스를 닫는다.
        /// </summary>
        public void Close()
        {
            // AssetBundle converts to false when null or destroyed. Unload(true) also destroys the
            // objects loaded from it, including the atlas.
            if (Bundle)
            {
                Atlas = null;
                Assets = null;

                Bundle.Unload(true);
                Bundle = null;
            }

            if (NativeFileLoaderResult != null)
            {
                // Cancels an in-flight NFL load; the generation bump at the end also makes its
                // callback return early if it still fires.
                NativeFileLoaderResult.Cancel();
                NativeFileLoaderResult = null;
            }

            // Register entries pointing at this atlas are removed, and without lowering UseCount.
            if (IsWait || 0 < Waits.Count)
            {
                for (int i = 0, cnt = Waits.Count; i < cnt; ++i)
                {
                    WaitInfo wait = Waits[i];


                    SpriteInfo spr;
                    if ( SpriteRegister.TryGetValue(wait.sprId, out spr))
                    {
                        if (spr.dlcData == this)
                        {
                            SpriteRegister.Remove(wait.sprId);
                        }
                    }
                }

                Waits.Clear();
            }

            // The keys are copied first because removing from a Dictionary while enumerating it
            // throws. This sweep also catches entries bound after the atlas opened, which are not
            // in Waits.
            List<int> sprIds = new List<int>(SpriteRegister.Keys);
            foreach (int sprId in sprIds)
            {
                if (SpriteRegister[sprId].dlcData == this)
                {
                    SpriteRegister.Remove(sprId);
                }
            }

            UseCount_ = 0;

            IsOpened = false;
            IsSucceed = false;
            IsWait = false;
            // Invalidates any pending NFL callback captured before this Close.
            ++AsyncStatusNumber;
        }

        private void Load(OnAtlasLoadCompleteCallback completeCallback)
        {
            bool needCallback = true;
            try
            {
                // This early return leaves the method before the callback block at the end.
                if(null != Atlas)
                {
                    return; //이미로드됨
                }

                // LoadAll returns every asset. The first GameObject carrying a UIAtlas becomes
                // Atlas, and if none has one, Atlas stays null.
                Assets = Bundle.LoadAll();

                for (int i = 0, cnt = Assets.Length; i < cnt; ++i)
                {
                    if (Assets[i] is GameObject)
                    {
                        Atlas = (Assets[i] as GameObject).GetComponent<UIAtlas>();
                        if (null != Atlas)
                        {
                            break;
                        }
                    }
                }

                // BindSprite rejects Unmanaged atlases before anything is queued, so only the
                // other types have waits to resolve here.
                if (ManagedType != MANAGE_TYPE.Unmanaged)
                {
                    for (int i = 0, cnt = Waits.Count; i < cnt; ++i)
                    {
                        WaitInfo wait = Waits[i];


                        SpriteInfo spr;
                        // A wait is skipped if its sprite was unbound or rebound to another atlas
                        // meanwhile, or if the UISprite has been destroyed (Unity null).
                        if (SpriteRegister.TryGetValue(wait.sprId, out spr))
                        {
                            if (spr.dlcData == this)
                            {
                                if (null == spr.sprite)
                                {
                                    continue;
                                }

                                UIAtlas.Sprite newSprite = Atlas.GetSprite(spr.spriteName);
                                // A missing sprite name is reported, and that wait's callback is
                                // not called.
                                if (newSprite == null)
                                {
                                    Error(ERR_SPRITE_NOT_FOUND, AtlasName, spr.spriteName, SubPath, string.Empty);
                                }
                                else
                                {
                                    spr.sprite.SetAtlasAndSpriteFast(Atlas, newSprite);

                                    if (wait.callback != null)
                                    {
                                        wait.callback(spr.sprite, wait.tagId);
                                    }
                                }
                            }
                        }
                    }

                    Waits.Clear();
                }
            }
            catch (Exception e)
            {
                // On an exception the atlas is closed and the completion callback is not called.
                Close();

                needCallback = false;
                Error(ERR_ATLAS_LOAD_EXCEPTION, AtlasName, e.Message, SubPath, string.Empty);
            }

            if (needCallback)
            {
                // A bundle with no UIAtlas is reported, but completeCallback still runs, with
                // null.
                if (null == Atlas)
                {
                    Error(ERR_ATLAS_LOAD_BUNDLE_NOT_FOUND, AtlasName, string.Empty, SubPath, string.Empty);
                }

                if (completeCallback != null)
                {
                    completeCallback(Atlas);
                }
            }
        }


        /// <summary>
        /// Returns ERR_NONE when the sprite is set now, WARN_WAIT when it is queued for the load,
        /// or a negative code. A null or empty name unbinds the sprite before the Unmanaged check,
        /// so it succeeds for every type.
        /// </summary>
        public int BindSprite(UISprite sprite, string spriteName, int tagId, OnSetCallback callback)
        {
            if (string.IsNullOrEmpty(spriteName))
            {
                sprite.SetAtlasAndSpriteFast(null, null);
                RemoveSprite(sprite);
                return ERR_NONE;
            }

            if (ManagedType == MANAGE_TYPE.Unmanaged)
            {
                return ERR_ATLAS_IS_UNMANAGED;
            }


            if (!IsOpened)
            {
                // A Managed atlas that is neither open nor loading is an error, while
                // DynamicManaged starts the load itself. Either way a waiting sprite is registered
                // and returns WARN_WAIT without being set yet.
                if (!IsWait)
                {
                    if (ManagedType == MANAGE_TYPE.DynamicManaged)
                    {
                        Open(null);
                    }
                    else
                    {
                        return ERR_ATLAS_NOT_LOADED;
                    }
                }

                RegistSprite(sprite, spriteName, tagId, callback);
                return WARN_WAIT;
            }

            // The atlas is opened, but no UIAtlas was found, so nothing can bind.
            if (null == Atlas)
            {
                return ERR_ATLAS_LOAD_FAILED;
            }

            //이미열림
            UIAtlas.Sprite newSprite = Atlas.GetSprite(spriteName);
            if (newSprite == null)
            {
                return ERR_SPRITE_NOT_FOUND;
            }

            // The callback runs before registration; registering afterwards counts the use and
            // replaces any earlier binding of this sprite.
            sprite.SetAtlasAndSpriteFast(Atlas, newSprite);

            if (callback != null)
            {
                callback(sprite, tagId);
            }

            RegistSprite(sprite, spriteName, tagId, callback);
            return ERR_NONE;
        }

        private void RegistSprite(UISprite sprite, string spriteName, int tagId, OnSetCallback callback)
        {
            // Incremented before RemoveSprite so that rebinding a sprite to the same atlas never
            // passes through 0. With UseCount 1, ++ gives 2 and the removal returns it to 1; the
            // opposite order would reach 0 and close a DynamicManaged atlas.
            ++UseCount;

            RemoveSprite(sprite);
            var instId = sprite.GetInstanceID();

            // Keyed by UISprite instance id, so each sprite is bound to at most one atlas; the
            // RemoveSprite above keeps Add from throwing on a duplicate key.
            SpriteRegister.Add(instId, new SpriteInfo(sprite, spriteName, this, IsWait));

            //등록 중이라면,
            if (IsWait)
            {
                // Deduplicates by instance id, so a sprite rebound during one load is queued once
                // and keeps its first tagId and callback.
                bool isFound = false;
                for (int i = 0, cnt = Waits.Count; i < cnt; ++i)
                {
                    WaitInfo wait = Waits[i];
                    if (instId == wait.sprId)
                    {
                        isFound = true;
                    }
                }

                if (!isFound)
                {
                    //wait 등록
                    WaitInfo wait = new WaitInfo(instId, tagId, callback);
                    Waits.Add(wait);
                }
            }
        }
        /// <summary>
        /// Unbinds by instance id from whichever atlas holds the sprite and lowers that atlas's
        /// UseCount, which can close it if it is DynamicManaged.
        /// </summary>
        private static void RemoveSprite(UISprite sprite)
        {
            var instId = sprite.GetInstanceID();

            SpriteInfo info;
            if (SpriteRegister.TryGetValue(instId, out info))
            {
                info.dlcData.UseCount--;
                SpriteRegister.Remove(instId);
            }
        }


        /// <summary>
        /// Drops register entries whose UISprite has been destroyed (Unity null) and lowers each
        /// owning atlas's UseCount. A copy is enumerated because those decrements can Close an
        /// atlas, which removes entries from SpriteRegister.
        /// </summary>
        public static void Refresh()
        {
            bool isSomeSpriteNull = false;
            var infos = new Dictionary<int, SpriteInfo>(SpriteRegister);

            foreach (KeyValuePair<int, SpriteInfo> pair in infos)
            {
                SpriteInfo info = pair.Value;
                if (null == info.sprite)
                {
                    info.dlcData.UseCount--;
                    isSomeSpriteNull = true;
                }
            }

            if (isSomeSpriteNull)
            {
                // The register is rebuilt from the snapshot with only the living sprites.
                SpriteRegister = new Dictionary<int, SpriteInfo>();
                foreach (KeyValuePair<int, SpriteInfo> pair in infos)
                {
                    SpriteInfo info = pair.Value;
                    if (null != info.sprite)
                    {
                        SpriteRegister.Add(pair.Key, info);
                    }
                }
            }
        }

        public static void Terminate()
        {
            SpriteRegister.Clear();
        }

        public class SpriteInfo
        {
            public UISprite sprite;
            public string spriteName;
            public DlcData dlcData;
            public bool isWait;

            public SpriteInfo(UISprite s, string sn, DlcData d, bool w)
            {
                sprite = s;
                spriteName = sn;
                dlcData = d;
                isWait = w;
            }
        }


        /// <summary>
        /// Shared by all DlcData instances, keyed by UISprite.GetInstanceID().
        /// </summary>
        public static Dictionary<int, SpriteInfo> SpriteRegister = new Dictionary<int, SpriteInfo>();

        /// <summary>
        /// waits
        /// </summary>
        public struct WaitInfo
        {
            public int sprId;
            public int tagId;
            public OnSetCallback callback;

            public WaitInfo(int sprId, int tagId, OnSetCallback callback)
            {
                this.sprId = sprId;
                this.tagId = tagId;
                this.callback = callback;
            }
        }
    }

    public delegate void OnAtlasLoadCompleteCallback(UIAtlas atlas);
    public delegate void OnSetCallback(UISprite sprite, int tag);
    public delegate void OnFailedCallback(int errCode, string atlasName, string spriteName);
    /// <summary>
    /// Optional global hook that Error calls for every reported failure, passing the code, atlas
    /// name and sprite name.
    /// </summary>
    public static OnFailedCallback OnFailed = null;


    #region Garbage Collect

    /// <summary>
    /// Wraps a DlcData in Map. When a wrapper becomes unreachable, its finalizer queues the DlcData
    /// for Close; that runs on the GC finalizer thread, hence the lock, and Update performs the
    /// Close later.
    /// </summary>
    private sealed class DlcRefObj
    {
        public DlcData dlcData;

        public DlcRefObj(DlcData data)
        {
            dlcData = data;
        }

        ~DlcRefObj()
        {
            lock (__Deletes)
            {
                __Deletes.Enqueue(dlcData);
                __DeletesSwitch = true;
            }
            dlcData = null;
        }
    }
    /// <summary>
    /// Finalizers set this under the lock; Update reads it without the lock as a cheap check before
    /// locking.
    /// </summary>
    public static bool __DeletesSwitch = false;
    public static Queue<DlcData> __Deletes = new Queue<DlcData>(128);
    #endregion


    /// <summary>
    /// Atlases registered by name. Removing an entry lets its DlcRefObj be finalized, which queues
    /// another Close of that DlcData.
    /// </summary>
    private static Dictionary<string, DlcRefObj> Map = new Dictionary<string, DlcRefObj>(32);
    public static string AtlasPrefix = "d_";

    /// <summary>
    /// Shared builders reused across calls by SpriteNameToAtlasName and EnableAtlasLoop.
    /// </summary>
    static StringBuilder SB = new StringBuilder(128);
    static StringBuilder SBLoop = new StringBuilder(256);

    /// <summary>
    /// GC가 한번씩 파괴가능 객체를 플로우에서 여기로 담아두므로 자주 호출 해주어야 한다.
    /// </summary>
    public static void Update()
    {
        #region GARBAGE
        // Closing here keeps AssetBundle.Unload and register changes on the thread that calls
        // Update rather than on the finalizer thread.
        if (__DeletesSwitch)
        {
            lock (__Deletes)
            {
                while(0 < __Deletes.Count)
                {
                    DlcData data = __Deletes.Dequeue();
                    if (data != null)
                    {
                        data.Close();
                    }
                }

                __DeletesSwitch = false;
            }
        }
        #endregion
    }




    /// <summary>
    /// Logs the code with whichever names are non-empty, notifies OnFailed, and returns errCode so
    /// callers can write return Error(...).
    /// </summary>
    private static int Error(int errCode, string atlasName, string spriteName, string subPath, string fullPath)
    {
        string logs = ("errcode = " + errCode + ", atlasName = " + atlasName);
        if (string.IsNullOrEmpty(spriteName) == false)
        {
            logs += ", sprName = " + spriteName;
        }
        if (string.IsNullOrEmpty(subPath) == false)
        {
            logs += ", subPath = " + subPath;
        }
        if (string.IsNullOrEmpty(fullPath) == false)
        {
            logs += ", fullPath = " + fullPath;
        }

        Debug.LogWarning(logs);
        if (OnFailed != null)
        {
            OnFailed(errCode, atlasName, spriteName);
        }

        return errCode;
    }

    /// <summary>
    /// Atlas 이미지의 이름이 {@AtlasPrefix} + name 의 형태일때 정확하게 {@name}의 부분만 넣어주자.
    /// </summary>
    /// <param name="spriteName"></param>
    /// <param name="sprite"></param>
    public static int SetSprite(string atlasName, string spriteName, UISprite sprite, int tagId, OnSetCallback callback)
    {
        DlcRefObj obj = null;
        if( false == Map.TryGetValue(atlasName, out obj))
        {
            return Error(ERR_ATLAS_NOT_FOUND, atlasName, spriteName, string.Empty, string.Empty);
        }

        // Non-negative codes (ERR_NONE, WARN_WAIT) pass through unreported.
        int errCode = obj.dlcData.BindSprite(sprite, spriteName, tagId, callback);
        if ( 0 > errCode)
        {
            return Error(errCode, atlasName, spriteName, obj.dlcData.SubPath, string.Empty);
        }

        return errCode;
    }

    public static int SetSprite(string spriteName, UISprite sprite, int tagId, OnSetCallback callback)
    {
        // For example, "icon_star" with AtlasPrefix "d_" maps to atlas "d_icon"; a name without
        // '_' yields null and ERR_SPRITE_NAME_IS_INVALID.
        string atlasName = SpriteNameToAtlasName(spriteName);
        if (null == atlasName)
        {
            return Error(UIDlcSprite.ERR_SPRITE_NAME_IS_INVALID, null, spriteName, string.Empty, string.Empty);
        }

        return SetSprite(atlasName, spriteName, sprite, tagId, callback);
    }

    public static string SpriteNameToAtlasName(string spriteName)
    {
        // Only the text before the first '_' is used, so "a_b_c" maps to prefix + "a"; a leading
        // '_' gives an empty base and just the prefix.
        int endIdx = spriteName.IndexOf('_');
        if (-1 == endIdx)
            return null;

        string atlasName = spriteName.Substring(0, endIdx);
        if (false == string.IsNullOrEmpty(AtlasPrefix))
        {
            SB.Length = 0;
            return SB.Append(AtlasPrefix).Append(atlasName).ToString();
        }

        return atlasName;
    }



   


    /// <summary>
    /// path가 포함된 file name을 이용해서 dlc 리스트에 atlas를 등록한다.
    /// </summary>
    /// <param name="atlasName"></param>
    /// <param name="path"></param>
    /// <returns></returns>
    public static bool RegistDlcAtlasByFullPath(string atlasName, int nativePathType, string path, MANAGE_TYPE managedType, AssetBundle bundle)
    {
        string subPath = NFL.ExtractSubPath(nativePathType, path);
        return RegistDlcAtlas(atlasName, nativePathType, subPath, managedType, bundle);
    }

    /// <summary>
    /// Overload for a uint path type, with no preset bundle.
    /// </summary>
    public static bool RegistDlcAtlas(string atlasName, uint nativePathType, string subPath, MANAGE_TYPE managedType) { return RegistDlcAtlas(atlasName, (int)nativePathType, subPath, managedType, null); }
    public static bool RegistDlcAtlas( string atlasName, int nativePathType, string subPath, MANAGE_TYPE managedType, AssetBundle bundle)
    {
        // A duplicate name is rejected, and the existing registration keeps its state.
        if (Map.ContainsKey(atlasName))
        {
            return false;
        }

        var data = new DlcData(atlasName, nativePathType, subPath, managedType, bundle);
        Map[atlasName] = new DlcRefObj(data);
        return true;
    }



    /// <summary>
    /// 등록을 제거하되, texture는 게임내에서 자유를 줌으로서 memory leak 방지도 가능함
    /// </summary>
    /// <param name="atlasName"></param>
    /// <returns></returns>
    public static bool UnregistDlcAtlas(string atlasName)
    {
        DlcRefObj value;
        if (Map.TryGetValue(atlasName, out value))
        {
            // Unloads the bundle and unbinds its sprites before the name is freed for
            // re-registration.
            value.dlcData.Close();
            Map.Remove(atlasName);
            return true;
        }

        return false;
    }

    /// <summary>
    /// 사용가능한 상태로 로딩
    /// </summary>
    /// <param name="atlasName"></param>
    /// <returns></returns>
    public static bool EnableAtlas(string atlasName, ENABLE_OPTION option, OnAtlasLoadCompleteCallback completeCallback = null)
    {
        DlcRefObj value;
        if (Map.TryGetValue(atlasName, out value))
        {
            if (value.dlcData.ManagedType == MANAGE_TYPE.Unmanaged)
            {
                Debug.LogWarning(atlasName + " is a unmanaged-atlas. try OpenUnmanagedDlcAtlas()");
                Error(ERR_ATLAS_IS_UNMANAGED, atlasName, string.Empty, value.dlcData.SubPath, string.Empty);
                return false;
            }

            // Returns true for any registered managed atlas, even when DisableIfUnused leaves it
            // open because UseCount is not 0; load results arrive only through completeCallback.
            if (option == ENABLE_OPTION.Enable)
            {
                value.dlcData.Open(completeCallback);
            }
            else if (option == ENABLE_OPTION.Disable || (option == ENABLE_OPTION.DisableIfUnused && value.dlcData.UseCount == 0))
            {
                value.dlcData.Close();
            }

            return true;
        }

        Error(ERR_ATLAS_NOT_FOUND, atlasName, string.Empty, string.Empty, string.Empty);
        return false;
    }

    /// <summary>
    /// atlasPrefixName + digit 범위의 숫자를 증가시켜가면서 atlas를 찾아서 EnableAtlas()를 수행한다.
    /// 실패할때까지 증감하므로 이미지의 갯수가 불확실할때에도 사용할 수 있다.
    /// 
    /// atlasPrefixName = "label_en_u"
    /// digit = 2
    /// label_en_u00, label_en_u01, label_en_u02 ... > EnableAtlas
    /// </summary>
    /// <param name="atlasPrefixName"></param>
    /// <param name="digit"></param>
    /// <param name="option"></param>
    /// <param name="completeCallback"></param>
    /// <returns>실패했을때의 숫자 값이 리턴된다</returns>
    public static int EnableAtlasLoop( string atlasPrefixName, uint digit, ENABLE_OPTION option, OnAtlasLoadCompleteCallback completeCallback)
    {
        SBLoop.Length = 0;
        SBLoop.Append(atlasPrefixName);

        // pivot marks where the number starts, so each pass truncates back to the bare prefix.
        int pivot = atlasPrefixName.Length;

        int num = 0;
        uint currentDigit = 1;

        for (; ; ++num)
        {
            SBLoop.Length = pivot;
            
            //digit 처리
            currentDigit = UINumber.CalcDigitCount(num);
            // Pads with zeros up to digit characters based on UINumber.CalcDigitCount. If it
            // reports 1 for num and digit is 2, one '0' goes before num; a number already as wide
            // as digit gets no padding.
            if ( digit > currentDigit)
            {
                for (uint i = currentDigit; i < digit; ++i)
                {
                    SBLoop.Append('0');
                }
            }

            // Stops at the first name that is unregistered or Unmanaged, and that failing lookup
            // is also logged and sent to OnFailed. The returned num is the count of consecutive
            // names processed from 0.
            if (false == EnableAtlas(SBLoop.Append(num).ToString(), option, completeCallback))
            {
                break;
            }
        }

        return num;
    }

    /// <summary>
    /// True only once a UIAtlas was found in the bundle, not merely when it is opened.
    /// </summary>
    public static bool IsEnabled(string atlasName)
    {
        DlcRefObj value;
        if (Map.TryGetValue(atlasName, out value))
        {
            return value.dlcData.IsLoaded;
        }

        return false;
    }


    public static void Refresh()
    {
        DlcData.Refresh();
    }


    /// <summary>
    /// UIDlcSprite에서 리소스로더의 리소스 컨트롤을 직접 하지 않는 비관리 형태로 Atlas를 접근할 수 있도록 한다.
    /// RegistDlcAtlas() 에서 비관리 형태로 등록되어 있어야만 정상 동작된다.
    /// </summary>
    /// <param name="atlasName"></param>
    /// <returns></returns>
    public static bool OpenUnmanagedDlcAtlas(string atlasName, OnAtlasLoadCompleteCallback completeCallback)
    {
        DlcRefObj value;
        if (Map.TryGetValue(atlasName, out value))
        {
            // Requires an Unmanaged registration, a callback to receive the atlas, and an atlas
            // that is neither open nor loading.
            if ( value.dlcData.ManagedType != MANAGE_TYPE.Unmanaged)
            {
                Error(ERR_ATLAS_IS_NOT_UNMANAGED, atlasName, string.Empty, value.dlcData.SubPath, string.Empty);
                return false;
            }

            if( completeCallback == null)
            {
                Error(ERR_ATLAS_UNMANAGED_NULL_CALLBACK, atlasName, string.Empty, value.dlcData.SubPath, string.Empty);
                return false;
            }

             //사용중이라면
            if (value.dlcData.IsOpened || value.dlcData.IsWait)
            {
                Error(ERR_ATLAS_ALREADY_OPEN, atlasName, string.Empty, value.dlcData.SubPath, string.Empty);
                return false;
            }
            else
            {
                value.dlcData.Open(completeCallback);
                return true;
            }
        }

        Error(ERR_ATLAS_NOT_FOUND, atlasName, string.Empty, string.Empty, string.Empty);
        return false;
    }

    public static void CloseUnmanagedDlcAtlas(string atlasName)
    {
        DlcRefObj value;
        if (Map.TryGetValue(atlasName, out value))
        {
            if (value.dlcData.ManagedType != MANAGE_TYPE.Unmanaged)
            {
                Error(ERR_ATLAS_IS_NOT_UNMANAGED, atlasName, string.Empty, value.dlcData.SubPath, string.Empty);
                return;
            }
            // Unloads the bundle and cancels any pending load. Unmanaged atlases have no bound
            // sprites, so the register sweep in Close finds nothing.
            value.dlcData.Close();
        }
        else
        {
            Error(ERR_ATLAS_NOT_FOUND, atlasName, string.Empty, string.Empty, string.Empty);
        }
    }

    public static UIAtlas GetUnmanagedDlcAtlas(string atlasName)
    {
        DlcRefObj value;
        if (Map.TryGetValue(atlasName, out value))
        {
            if (value.dlcData.ManagedType != MANAGE_TYPE.Unmanaged)
            {
                Error(ERR_ATLAS_IS_NOT_UNMANAGED, atlasName, string.Empty, value.dlcData.SubPath, string.Empty);
                return null;
            }

            // Returns null while loading or before opening; after a load that found no UIAtlas it
            // also returns null, without an error.
            if (!value.dlcData.IsOpened || value.dlcData.IsWait)
            {
                Error(ERR_ATLAS_NOT_LOADED, atlasName, string.Empty, value.dlcData.SubPath, string.Empty);
                return null;
            }
            else
            {
                return value.dlcData.Atlas;
            }
        }

        Error(ERR_ATLAS_NOT_FOUND, atlasName, string.Empty, string.Empty, string.Empty);
        return null;
    }



    public static bool RemoveSprite(UISprite sprite)
    {
        if( null == sprite)
        {
            return false;
        }

        // The atlas is derived from the sprite's current spriteName, so the sprite must still show
        // a name whose prefix maps to a registered atlas.
        string spriteName = sprite.spriteName;
        if (string.IsNullOrEmpty(spriteName))
        {
            return false;
        }

        string atlasName = SpriteNameToAtlasName(spriteName);
        if (string.IsNullOrEmpty(atlasName))
        {
            return false;
        }

        //Atlas가 등록상태
        DlcRefObj obj = null;
        if (Map.TryGetValue(atlasName, out obj) == false)
        {
            return false;
        }

        // A null name makes BindSprite clear the sprite and drop its register entry, which lowers
        // the owning atlas's UseCount.
        int errCode = obj.dlcData.BindSprite(sprite, null, 0, null);
        if (0 > errCode)
        {
            return false;
        }

        return true;
    }

    public static void Terminate()
    {
        // Closes every atlas, clears Map and then the register. The dropped DlcRefObj wrappers may
        // later be finalized and queue those DlcData for one more Close through Update.
        foreach (var pair in Map.Values)
        {
            pair.dlcData.Close();
        }
        Map.Clear();

        DlcData.Terminate();
    }
}
