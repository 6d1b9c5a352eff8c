/*
 * Drives the login scene from first display to the title scene: it downloads four policy text
 * files, initialises the SNS layer, logs in through CGameSystem, brings cached resources up to
 * date and then opens the title scene. Most steps are asynchronous and are chained by installing a
 * Scene.State callback that polls CGameSystem.UpdateGS, where 0 means done and IsError means
 * failure. SetState(null) ends each poll before the next step starts. Resource downloads are
 * planned in SetupDownload from a version file kept under the cache folder. They are fired
 * together and recorded line by line as they finish, so an interrupted run can resume. Most
 * network failures offer a retry popup whose other button quits the application.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Text;

using System.Collections;
using System.IO;

public sealed class LoginScene : SceneUnity
{
    /// <summary>
    /// Passed to AccessTermsPopup.Open when LoginFailed finds the sign-out flag set.
    /// </summary>
    private static bool USE_ACCES_TERMS_ANIM = true;

    /// <summary>
    /// Per-visit data created in OnOpen and cleared in OnClose; methods that read LD expect to run
    /// between those two calls.
    /// </summary>
    public LoadedData LD;



    /// <summary>
    /// Stamped each time StartNetworkProcess begins a server login.
    /// </summary>
    public DateTime lastLoginTime = DateTime.Now;

    /// <summary>
    /// CGameSystem is opened as soon as the scene object is built, before OnOpen runs.
    /// </summary>
    public LoginScene() : base(GameDefine.ENUM_SCENE_LOGIN)
    {
        CGameSystem.Open();
    }

    protected override bool OnOpen(object[] param)
    {
        if (!base.OnOpen(param))
            return false;

        NGUIScreen.Inst.CameraUI.allowMultiTouch = false;



        LD = new LoadedData();

        // The config component is stored in LD so that later steps, which run from callbacks,
        // reach the same buttons and status text.
        LoginSceneConfig conf = LD.Config = GetSceneConfigComponent<LoginSceneConfig>();

        NGUIScreen.Inst.RepositionAndResize(conf.MainPanel.transform, NGUIScreen.Inst.RootPosition, true, GameDefine.ScreenOption);

        // Both login buttons start hidden; LoginFailed shows them again when login cannot proceed.
        if (conf.BtnKakaoLogin)
            conf.BtnKakaoLogin.SetActive(false);

        if (conf.BtnGuestLogin)
        {
            conf.BtnGuestLogin.SetActive(false);

            // The guest button's x offset is scaled by the effective aspect ratio over the manual
            // one, and the minimum ratio is used on narrower screens. Example: x 200, current 2.0,
            // minimum 1.5 and manual 1.6 give 200 × 2.0 / 1.6 = 250. With current 1.2, the minimum
            // 1.5 is used instead, giving 187.5.
            Vector3 pos = conf.BtnGuestLogin.transform.localPosition;
            float aspectRatio = Mathf.Max(NGUIScreen.Inst.AspectRatioCurrent, NGUIScreen.Inst.AspectRatioMinimum);
            pos.x *= aspectRatio / NGUIScreen.Inst.AspectRatioManual;
            conf.BtnGuestLogin.transform.localPosition = pos;
        }

        // The Android-side interface is created once per process: kakaoInit is static, so
        // reopening the scene skips this block.
        if (!kakaoInit)
        {
            AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject currentActivity = jc.GetStatic<AndroidJavaObject>("currentActivity");

            AndroidJavaClass kakaoInterface = new AndroidJavaClass("com.kakao.inter.KakaoInterface");
            kakaoInterface.CallStatic("Create", currentActivity);

            kakaoInit = true;
        }


        return true;
    }

    /// <summary>
    /// Static so it survives across LoginScene instances; it is set only after the Java Create call
    /// returns.
    /// </summary>
    private static bool kakaoInit = false;

    protected override void OnStart(object[] param)
    {
        base.OnStart(param);

        LoginSceneConfig conf = LD.Config;

        // Kept on while this scene is active so the player keeps updating when unfocused; OnStop
        // turns it off again.
        Application.runInBackground = true;

        // The login flow starts with the policy files, beginning at the first one.
        DownloadPolicyProcess(0);
    }

    protected override void OnStop()
    {
        base.OnStop();

        LoginSceneConfig conf = LD.Config;

        Application.runInBackground = false;
    }

    protected override void OnClose()
    {
        // Drops the per-visit data; LD is rebuilt on the next OnOpen.
        LD = null;

        base.OnClose();
    }

    public override bool OnMessage(int what, object data)
    {
        // Messages handled by the base scene never reach the login buttons here.
        if (base.OnMessage(what, data))
            return true;

        switch (what)
        {
            // Press, release and click share one branch; the target is compared with the child
            // named "btn" of each login button.
            case SceneButton.MSG_SCENEBTN_PRESS:
            case SceneButton.MSG_SCENEBTN_RELEASE:
            case SceneButton.MSG_SCENEBTN_CLICK:
                {
                    GameObject target = (GameObject)data;

                    if (target == LD.Config.BtnKakaoLogin.transform.Find("btn").gameObject)
                    {
                        // SNS login returns true to mark the message handled, while the guest
                        // branch below falls through to return false.
                        CSNSSystem.SNS_Login();
                        TPM.GuestLogin = false;
                        return true;
                    }
                    else if (target == LD.Config.BtnGuestLogin.transform.Find("btn").gameObject)
                    {
                        // Both buttons are hidden before guest login starts; LoginFailed shows the
                        // SNS button again.
                        LD.Config.BtnKakaoLogin.SetActive(false);
                        LD.Config.BtnGuestLogin.SetActive(false);
                        CSNSSystem.SNS_GuestLogin();
                        TPM.GuestLogin = true;
                    }
                    break;
                }
        }
        return false;
    }

    /// <summary>
    /// Reports whether every policy file was written, and the index where the loop stopped, which
    /// is where a retry resumes.
    /// </summary>
    private delegate void OnDownloadPolicyCallback(bool succeed, int lastIdx);

    /// <summary>
    /// Shows the loading indicator and runs OnDownloadPolicy as a coroutine task from startIdx. On
    /// completion it either initialises the SNS layer or offers retry and quit. Retry resumes at
    /// the failed index, so files already written are not fetched again.
    /// </summary>
    public void DownloadPolicyProcess(int startIdx)
    {
        LoadingIndicator.Open(true, true);

        LoginSceneConfig conf = LD.Config;

        CoroutineTaskManager.AddTask(OnDownloadPolicy(startIdx,
        new OnDownloadPolicyCallback(
            delegate (bool succeed, int lastIdx)
            {
                LoadingIndicator.Close();

                if (!succeed)
                {
                    CommonPopup.OpenTwoBtn
                    (
                        null,
                        StringTable.Inst[StringTable.ID.NETWORK_FAILED_001],
                        true,
                        StringTable.Inst[StringTable.ID.COMMON_MB_008_RETRY],
                        StringTable.Inst[StringTable.ID.COMMON_MB_007_CLOSE],
                        delegate (CommonPopup.PopupData x)
                        {
                            // Example: if the third file fails, lastIdx is 2 and the retry starts
                            // at index 2, leaving files 0 and 1 as already written.
                            if (x.ok)
                                DownloadPolicyProcess(lastIdx);
                            else
                                Application.Quit();
                        }
                    );
                }
                else
                {
                    // Only a complete set of policy files leads on to SNS initialisation.
                    CSNSSystem.SNS_Init();
                }
            }
        )));
    }

    private IEnumerator OnDownloadPolicy(int startIdx, OnDownloadPolicyCallback callback)
    {
        // One reused 0.1 second wait paces the steps between requests and file writes.
        WaitForSeconds wfs_01 = new WaitForSeconds(0.1f);
        int idx;
        for (idx = startIdx; idx < STR_POLICY_URL.Length; idx++)
        {
            string path = STR_POLICY_PATH[idx];
            string url = STR_POLICY_URL[idx];

            WWW www = null;
            try
            {
                www = new WWW(url);
            }
            catch (System.Exception e)
            {
                Debug.LogError("url = " + url + ", path = " + path + ", error www internal = " + e.Message);
                break;
            }

            yield return www;
            yield return wfs_01;

            if (!string.IsNullOrEmpty(www.error))
            {
                Debug.LogError("url = " + url + ", path = " + path+", error network = " + www.error);
                www.Dispose();
                break;
            }
            // The parent folder is created first because File.WriteAllBytes does not create
            // directories.
            int lastDirPos = path.LastIndexOf('/');
            if (lastDirPos != -1)
            {
                string dirPath = path.Substring(0, lastDirPos);
                if (!Directory.Exists(dirPath))
                {
                    Directory.CreateDirectory(dirPath);
                    yield return wfs_01;
                }
            }
            File.WriteAllBytes(path, www.bytes);
            www.Dispose();
            yield return wfs_01;
        }

        // succeed is true only when the loop ran past the last index; a start index at or past the
        // end also reports success with nothing downloaded.
        if (callback != null)
            callback(idx == STR_POLICY_URL.Length, idx);
    }

    /// <summary>
    /// Stops any polling state, swaps the login buttons for the status text and begins the
    /// game-server login.
    /// </summary>
    public void LoginOK()
    {
        SetState(null);

        LD.Config.BtnKakaoLogin.SetActive(false);
        LD.Config.BtnGuestLogin.SetActive(false);
        LD.Config.TextStatus.gameObject.SetActive(true);

        StartNetworkProcess();
    }

    /// <summary>
    /// Resets the guest flag and shows the login buttons again. The guest button is activated and
    /// then deactivated, so it ends hidden and only the SNS button remains.
    /// </summary>
    public void LoginFailed()
    {
        TPM.GuestLogin = false;

        SetState(null);

        LD.Config.TextStatus.gameObject.SetActive(false);

        LD.Config.BtnKakaoLogin.SetActive(true);
        LD.Config.BtnGuestLogin.SetActive(true);
        LD.Config.BtnGuestLogin.SetActive(false);

        // A pending sign-out opens the access-terms popup once, and the flag is cleared so the
        // popup does not reappear on the next failure.
        if (MyInfo.OPTION_INSTANCE.GameSignout)
        {
            AccessTermsPopup.Open(USE_ACCES_TERMS_ANIM, null);

            MyInfo.OPTION_INSTANCE.GameSignout = false;
        }
    }

    /// <summary>
    /// Skips the server login and goes straight to the resource update.
    /// </summary>
    public void NextStep()
    {
        StartDownloadProcess();
    }

    /// <summary>
    /// Asks CGameSystem for a version check and polls for its result: 0 moves on to the resource
    /// download, and an error offers retry or quit.
    /// </summary>
    public void GoGame()
    {
        LoginSceneConfig conf = LD.Config;

        CGameSystem.CheckVer();

        SetState(new Scene.State(() =>
        {
            int cmdRet = CGameSystem.UpdateGS();

            // The status text is set whenever the poll result differs from LD.CurState, which
            // starts at -1.
            if (cmdRet != LD.CurState)
            {
                conf.TextStatus.text = StringTable.Inst[StringTable.ID.PMANGPLUS_LOADING_003];
            }

            if (cmdRet == 0)
            {
                SetState(null);

                StartDownloadProcess();
            }
            else if (CGameSystem.IsError(cmdRet))
            {
                SetState(null);

                Debug.LogWarning("GoGame Failed = " + cmdRet);

                CommonPopup.OpenTwoBtn
                (
                    null,
                    StringTable.Inst[StringTable.ID.NETWORK_FAILED_001],
                    true,
                    StringTable.Inst[StringTable.ID.COMMON_MB_008_RETRY],
                    StringTable.Inst[StringTable.ID.COMMON_MB_007_CLOSE],
                    delegate (CommonPopup.PopupData x)
                    {
                        if (x.ok)
                        {
                            // Retry runs the login path rather than repeating the version check.
                            StartNetworkProcess();
                        }
                        else
                        {
                            Application.Quit();
                        }
                    }
                );
            }
        }));
    }

    /// <summary>
    /// Starts the server login, records its time, and polls UpdateGS on each run of the state until
    /// it returns 0 or an error code.
    /// </summary>
    private void StartNetworkProcess()
    {
        LoginSceneConfig conf = LD.Config;

        lastLoginTime = DateTime.Now;
        Debug.Log("GameSystem.Login() = " + lastLoginTime.ToString());
        CGameSystem.Login();

        SetState(new Scene.State(() =>
        {
            int cmdRet = CGameSystem.UpdateGS();

            if (cmdRet != LD.CurState)
            {
                conf.TextStatus.text = StringTable.Inst[StringTable.ID.PMANGPLUS_LOADING_003];
            }

            if (cmdRet == 0)
            {
                SetState(null);

                StartDownloadProcess();
            }
            else if (CGameSystem.IsError(cmdRet))
            {
                SetState(null);

                Debug.LogWarning("StartNetworkProcess Failed = " + cmdRet);

                // A result of 5 shows the new-version message instead of a retry. OK opens the
                // store, and the application quits with either answer.
                if (cmdRet == 5)
                {
                    CommonPopup.OpenOneBtn
                    (
                        string.Empty,
                        StringTable.Inst[StringTable.ID.PMANGPLUS_LOADING_008_NEWVERSION],
                        true,
                        StringTable.Inst[StringTable.ID.COMMON_MB_001_OK],
                        delegate (CommonPopup.PopupData x)
                        {
                            if (x.ok)
                                CGameSystem.OpenStore();
                            Application.Quit();
                        }
                    );
                }
                else
                {
                    CommonPopup.OpenTwoBtn
                    (
                        null,
                        StringTable.Inst[StringTable.ID.NETWORK_FAILED_001],
                        true,
                        StringTable.Inst[StringTable.ID.COMMON_MB_008_RETRY],
                        StringTable.Inst[StringTable.ID.COMMON_MB_007_CLOSE],
                        delegate (CommonPopup.PopupData x)
                        {
                            if (x.ok)
                            {
                                StartNetworkProcess();
                            }
                            else
                            {
                                Application.Quit();
                            }
                        }
                    );
                }
            }
        }));
    }

    /// <summary>
    /// Local targets for the policy files under the temporary cache; each entry pairs with the URL
    /// at the same index in STR_POLICY_URL.
    /// </summary>
    private static readonly string[] STR_POLICY_PATH = new string[]{
        Application.temporaryCachePath + "/policy/access_terms_kr.txt",
        Application.temporaryCachePath + "/policy/privacy_policy_kr.txt",
        Application.temporaryCachePath + "/policy/privacy_policy_view_kr.txt",
        Application.temporaryCachePath + "/policy/operating_policy_view_kr.txt"
    };
    private static readonly string[] STR_POLICY_URL = new string[]{
        "http://policy.example/viewImg/policy/access_terms_kr.txt",
        "http://policy.example/viewImg/policy/privacy_policy_kr.txt",
        "http://policy.example/viewImg/policy/privacy_policy_view_kr.txt",
        "http://policy.example/viewImg/policy/operating_policy_view_kr.txt"
    };

    /// <summary>
    /// Static counters recomputed by the Calc methods before each plan. DownloadSongFpkCount is the
    /// number of songs checked, numbered from 1.
    /// </summary>
    public static int DownloadPatchCount = 0;
    public static int DownloadSongFpkCount = 7;
    public static int DownloadSongCount = 0;
    public static int DownloadCount = 0;

    public static int CalcDownloadPatchCount()
    {
        DownloadPatchCount = CGameSystem.GetResourceListSize();
        return DownloadPatchCount;
    }

    public static int CalcDownloadSongCount()
    {
        // Each song contributes three items (eyecatch image, package and video), so 7 songs give
        // 21.
        DownloadSongCount = DownloadSongFpkCount * 3;
        return DownloadSongCount;
    }

    public static int CalcDownloadCount()
    {
        // Refreshes all three counters; SetupDownload reads DownloadPatchCount and
        // DownloadSongCount right after calling this.
        DownloadCount = CalcDownloadPatchCount() + CalcDownloadSongCount();
        return DownloadCount;
    }

    /// <summary>
    /// Builds the DownloadInfo for resource n from CGameSystem. Type code "AT" maps to Atlas, "LA"
    /// to LangaugePack and anything else to None. No save path is passed, so the constructor
    /// derives it from the URL.
    /// </summary>
    public static DownloadInfo CreateDownloadPatchInfo(int n)
    {
        string type = CGameSystem.ToStr(CGameSystem.GetResourceType(n));
        D_TYPE dType =
            "AT".CompareTo(type) == 0 ? D_TYPE.Atlas :
            "LA".CompareTo(type) == 0 ? D_TYPE.LangaugePack :
            D_TYPE.None;

        return new DownloadInfo(CGameSystem.ToStr(CGameSystem.GetResourceURL(n)), string.Empty, dType);
    }


    /// <summary>
    /// Maps a flat index to a song and an item kind: song_id is n mod DownloadSongFpkCount plus
    /// one, and the kind is n divided by that count. Example with 7: n = 9 gives song 3 and kind 1,
    /// the package; n = 16 gives song 3 and kind 2, the video. Returns null when that item is
    /// already installed.
    /// </summary>
    public static DownloadInfo CreateDownloadSongInfo(int n)
    {
        int song_id = (n % DownloadSongFpkCount) + 1;
        int type = n / DownloadSongFpkCount;

        DiscInfo di = new DiscInfo();

        // The DiscInfo is opened only to query install state and paths, and it is closed before
        // returning.
        di.Open(CGameSystem.GetSongInfo_Idx(song_id), null, null, null, null, null, null, null, null, 0L, 0L);

        DownloadInfo info = null;

        switch (type)
        {
            case 0:
                if (!di.IsInstalledFullEyecat)
                {
                    info = new DownloadInfo(di.FullEyecatchUrl, di.FullEyecatchPathFull, D_TYPE.SongImg);
                    // The eyecatch URL is already complete, so UrlFull is copied from it instead
                    // of being joined to a server path.
                    info.SetUrlFullFromUrl();
                }
                break;
            case 1:
                // Package and video items carry the song id as their Url. Their UrlFull stays
                // empty, so Load resolves the real address through OneTimeUrlFunc.
                info = di.IsInstalledFpk ? null : new DownloadInfo(song_id.ToString(), di.InstallPathFull, D_TYPE.SongFpk);
                break;
            case 2:
                info = di.IsInstalledBga ? null : new DownloadInfo(song_id.ToString(), di.BgaPathFull, D_TYPE.SongVideo);
                break;
        }

        di.Close();

        return info;
    }

    /// <summary>
    /// Version file of the resource cache; the .bak copy preserves the previous contents while a
    /// new file is being written.
    /// </summary>
    public static readonly string STR_VERFILE_PATH = DownloadInfo.STR_SAVE_PATH + "ver_new2";
    public static readonly string STR_VERFILE_PATH_BACK = STR_VERFILE_PATH + ".bak";

    /// <summary>
    /// Mutable per-visit state; DownloadList and VersionMap are rebuilt by SetupDownload each time
    /// the download process starts.
    /// </summary>
    public sealed class LoadedData
    {
        public LoginSceneConfig Config;
        /// <summary>
        /// Compared with poll results to decide when to update the status text.
        /// </summary>
        public int CurState = -1;

        /// <summary>
        /// Number of loads that reported IsUpdating when FireDownload started them; used as the
        /// total in the progress text.
        /// </summary>
        public int DlcUpdateMaxNum;

        /// <summary>
        /// Patch entries sit at the index stored in their VersionInfo.DownloadListIndex, and song
        /// items are appended after them with no VersionInfo.
        /// </summary>
        public FastArray<DownloadInfo> DownloadList = new FastArray<DownloadInfo>(128);
        public FastArray<DownloadInfo> DownloadWait = new FastArray<DownloadInfo>(128);

        /// <summary>
        /// Keyed by relative path. After SetupDownload it holds the current plan rather than what
        /// was read from disk.
        /// </summary>
        public Dictionary<string, VersionInfo> VersionMap = new Dictionary<string, VersionInfo>(128);
    }

    public enum D_TYPE
    {
        None,
        Atlas,
        LangaugePack,
        SongFpk,
        SongVideo,
        SongImg,
        MaxNum
    }


    /// <summary>
    /// Describes one file to fetch: its Url, the server-joined UrlFull, the save location under the
    /// cache, and the live DlcLoader result while a load is in flight.
    /// </summary>
    public sealed class DownloadInfo
    {
        public static readonly string STR_SAVE_PATH = Application.temporaryCachePath + "/r/";
        /// <summary>
        /// Shared buffer prefilled with STR_SAVE_PATH; the constructor trims it back to that prefix
        /// before appending, so each save path starts from the same folder.
        /// </summary>
        static StringBuilder SBSaveFolder = new StringBuilder(STR_SAVE_PATH, 1024);
        static readonly string[] STR_PLATFORM = new string[]
        {
            "/tablet/",
            "/phone/",
            "/desktop/"
        };
        /// <summary>
        /// Shared buffer for joining the server path and Url; it is cleared before every use.
        /// </summary>
        static StringBuilder SBUrl = new StringBuilder(1024);

        public string Url { get; private set; }
        public D_TYPE Type { get; private set; }

        public string UrlFull { get; private set; }

        public string RelativePath { get; private set; }
        public string SaveFilePath { get; private set; }
        public string SaveFileName { get; private set; }
        public DlcLoader.Result Result { get; private set; }

        /// <summary>
        /// With no path, the save location is taken from the part of the URL after the first "r/".
        /// Example: "x/r/ui/a.png" gives RelativePath "ui/a.png", SaveFilePath STR_SAVE_PATH +
        /// "ui/a.png" and SaveFileName "a". A URL without "r/" leaves all three null, which makes
        /// Load return false.
        /// </summary>
        public DownloadInfo(string url, string path, D_TYPE type)
        {
            Url = url;
            Type = type;

            if (string.IsNullOrEmpty(path))
            {
                int pos = url.IndexOf("r/");
                if (pos != -1)
                {
                    SBSaveFolder.Length = STR_SAVE_PATH.Length;
                    RelativePath = url.Substring(pos + "r/".Length);
                    SaveFilePath = SBSaveFolder.Append(RelativePath).ToString();
                    SaveFileName = System.IO.Path.GetFileNameWithoutExtension(RelativePath);
                }
                else
                {
                    Debug.LogWarning("ERROR!!! = " + url);
                    RelativePath = null;
                    SaveFilePath = null;
                    SaveFileName = null;
                }
            }
            else
            {
                // With a path, RelativePath is whatever follows the temporary cache folder in it,
                // and the path itself becomes the save file.
                RelativePath = path.Substring(path.IndexOf(Application.temporaryCachePath) + Application.temporaryCachePath.Length);
                SaveFilePath = path;
                SaveFileName = System.IO.Path.GetFileNameWithoutExtension(RelativePath);
            }
        }

        /// <summary>
        /// Reads the number in the path segment right after the platform folder, which is chosen by
        /// the integer value of GameDefine.MajorPlatform. Example: with "/phone/" as the folder,
        /// "p/phone/12/ui/a.png" yields 12. Returns 0 when the folder or a following slash is
        /// missing; a non-numeric segment makes int.Parse throw.
        /// </summary>
        public int ExtractVersion()
        {
            int startPos = -1;
            int posTemp = -1;
            string platform = STR_PLATFORM[(int)GameDefine.MajorPlatform];

            posTemp = Url.IndexOf(platform);
            if (posTemp != -1)
            {
                startPos = posTemp + platform.Length;
                posTemp = Url.IndexOf('/', startPos);
                if (posTemp != -1)
                {
                    return int.Parse(Url.Substring(startPos, posTemp - startPos));
                }
            }

            return 0;
        }

        public void SetServer(string serverPath)
        {
            SBUrl.Length = 0;
            UrlFull = SBUrl.Append(serverPath).Append(Url).ToString();
        }

        public void SetUrlFullFromUrl()
        {
            UrlFull = Url;
        }

        /// <summary>
        /// Starts a DlcLoader load and keeps its Result, returning false only when there is no save
        /// path. When UrlFull is empty, the loader is given OneTimeUrlFunc to supply the address.
        /// The request flag is reset first so the song URL is asked for anew on every load.
        /// </summary>
        public bool Load(bool isForceUpdate)
        {
            if (SaveFilePath != null)
            {
                if (!string.IsNullOrEmpty(UrlFull))
                {
                    Result = DlcLoader.Load(UrlFull, SaveFilePath, true, isForceUpdate, false, (DlcLoader.OnResultCallback)null);
                }
                else
                {
                    OneTimeUrlStart = false;
                    Result = DlcLoader.Load(UrlFull, SaveFilePath, true, isForceUpdate, false, (DlcLoader.OnResultCallback)null, OneTimeUrlFunc);
                }
                return true;
            }

            return false;
        }

        /// <summary>
        /// Closing and nulling the result marks the entry as finished for WaitDownload, which
        /// counts null results.
        /// </summary>
        public void Unload()
        {
            if (Result != null)
            {
                Result.Close();
                Result = null;
            }
        }

        public bool IsUpdating
        {
            // False when no load is active.
            get { return Result != null ? Result.IsUpdating : false; }
        }

        /// <summary>
        /// Keeps Req_GetSongUrl from being sent more than once per load.
        /// </summary>
        bool OneTimeUrlStart = false;
        /// <summary>
        /// For package and video items, sends one song-URL request and then polls it. Returns the
        /// URL of item 0 for a package or 1 for a video once UpdateGS gives 0, an empty string on
        /// error, and null while the request is still pending. Other types get an empty string at
        /// once.
        /// </summary>
        public string OneTimeUrlFunc(DlcLoader.Result r)
        {
            if(Type == D_TYPE.SongFpk ||
            Type == D_TYPE.SongVideo)
            {
                if(!OneTimeUrlStart)
                {
                    CGameSystem.Req_GetSongUrl(int.Parse(Url));
                    OneTimeUrlStart = true;
                }

                int cmdRet = CGameSystem.UpdateGS();

                if(cmdRet == 0)
                {
                    string url = CGameSystem.ToStr(CGameSystem.GetSongURL(Type == D_TYPE.SongFpk ? 0 : 1));
                    return url;
                }
                else if(CGameSystem.IsError(cmdRet))
                {
                    return string.Empty;
                }
                return null;
            }

            return string.Empty;
        }
    }

    /// <summary>
    /// Version record for one relative path; DownloadListIndex is -1 until the entry is placed in
    /// LD.DownloadList.
    /// </summary>
    public class VersionInfo
    {
        public VersionInfo(string relativePath, D_TYPE type, int version)
        {
            RelativePath = relativePath;
            Type = type;
            Version = version;
            IsDownloaded = false;
            DownloadListIndex = -1;
        }

        public string RelativePath { get; private set; }
        public D_TYPE Type { get; private set; }
        public int Version { get; set; }
        public bool IsDownloaded { get; set; }
        public int DownloadListIndex { get; set; }
    }

    /// <summary>
    /// Loads LD.VersionMap from the version file, first moving the backup back into place when only
    /// the backup exists. The file starts with a count line, followed by lines of relative path,
    /// type number and version separated by commas. A bad count reads as zero. A bad or duplicate
    /// line stops reading, keeping the entries before it.
    /// </summary>
    void ReadVersionFile()
    {
        LD.VersionMap.Clear();
        if (!File.Exists(STR_VERFILE_PATH) && File.Exists(STR_VERFILE_PATH_BACK))
            File.Move(STR_VERFILE_PATH_BACK, STR_VERFILE_PATH);

        if (File.Exists(STR_VERFILE_PATH))
        {
            using (StreamReader sr = new StreamReader(STR_VERFILE_PATH))
            {
                int verCount = 0;

                try
                {
                    verCount = int.Parse(sr.ReadLine());
                }
                catch (System.Exception e)
                {
                    Debug.LogWarning(e);

                    verCount = 0;
                }

                for (int i = 0; i < verCount; ++i)
                {
                    try
                    {
                        string line = sr.ReadLine();
                        string[] words = line.Split(',');
                        LD.VersionMap.Add(words[0], new VersionInfo(words[0], (D_TYPE)int.Parse(words[1]), int.Parse(words[2])));
                    }
                    catch (System.Exception e)
                    {
                        Debug.LogWarning(e);
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Moves the current file to the backup, replacing any older backup, then writes a fresh file.
    /// The first line is the size of the whole map, followed by only the entries already up to
    /// date. Entries still to fetch are appended by WriteAppendVersionFile as they finish.
    /// </summary>
    void WriteOpenVersionFile()
    {
        if (File.Exists(STR_VERFILE_PATH))
        {
            if (File.Exists(STR_VERFILE_PATH_BACK))
                File.Delete(STR_VERFILE_PATH_BACK);

            File.Move(STR_VERFILE_PATH, STR_VERFILE_PATH_BACK);
        }

        try
        {
            if (!Directory.Exists(DownloadInfo.STR_SAVE_PATH))
                Directory.CreateDirectory(DownloadInfo.STR_SAVE_PATH);
        }
        catch (System.Exception e)
        {
            Debug.LogWarning(e);
        }

        using (StreamWriter sw = new StreamWriter(STR_VERFILE_PATH))
        {
            sw.AutoFlush = true;

            int count = LD.VersionMap.Count;
            sw.WriteLine(count.ToString());

            foreach (VersionInfo vi in LD.VersionMap.Values)
            {
                if (vi.IsDownloaded)
                {
                    SB.Length = 0;
                    string line = SB.Append(vi.RelativePath).Append(',').Append((int)vi.Type).Append(',').Append(vi.Version).ToString();
                    try
                    {
                        sw.WriteLine(line);
                    }
                    catch (System.Exception e)
                    {
                        Debug.LogWarning(e);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Appends the version line for a finished download, looked up by its relative path; song items
    /// have no VersionInfo, so they write nothing.
    /// </summary>
    void WriteAppendVersionFile(DownloadInfo downloadInfo)
    {
        using (StreamWriter sw = new StreamWriter(STR_VERFILE_PATH, true))
        {
            sw.AutoFlush = true;
            sw.BaseStream.Seek(0, SeekOrigin.End);

            VersionInfo vi;
            if (LD.VersionMap.TryGetValue(downloadInfo.RelativePath, out vi))
            {
                SB.Length = 0;
                string line = SB.Append(vi.RelativePath).Append(',').Append((int)vi.Type).Append(',').Append(vi.Version).ToString();
                try
                {
                    sw.WriteLine(line);
                }
                catch (System.Exception e)
                {
                    Debug.LogWarning(e);
                }
            }
        }
    }

    /// <summary>
    /// Runs once every entry has finished, when the backup is no longer needed, so ReadVersionFile
    /// has nothing to restore next time.
    /// </summary>
    void WriteEndVersionFile()
    {
        if (File.Exists(STR_VERFILE_PATH_BACK))
            File.Delete(STR_VERFILE_PATH_BACK);
    }

    /// <summary>
    /// Plans the downloads and goes straight to SetupTDM when there is nothing to fetch. Off a
    /// local-area network, the user must confirm data use first, and cancelling quits.
    /// </summary>
    void StartDownloadProcess()
    {
        SetupDownload();

        if (LD.DownloadList.Count > 0)
        {
            if (Application.internetReachability != NetworkReachability.ReachableViaLocalAreaNetwork)
            {
                CommonPopup.OpenTwoBtn
                (
                    null,
                    StringTable.Inst[StringTable.ID.DATA_MESSAGE_001_DATAALERT],
                    true,
                    StringTable.Inst[StringTable.ID.COMMON_MB_001_OK],
                    StringTable.Inst[StringTable.ID.COMMON_MB_002_CANCEL],
                    delegate (CommonPopup.PopupData x)
                    {
                        if (x.ok)
                        {
                            FireDownload();
                            WaitDownload(0);
                        }
                        else
                        {
                            Application.Quit();
                        }
                    }
                );
            }
            else
            {
                FireDownload();
                WaitDownload(0);
            }
        }
        else
        {
            SetupTDM();
        }
    }

    /// <summary>
    /// Reads the saved versions, then lists every patch file newer than its saved version, followed
    /// by every song item not yet installed. Finally it replaces LD.VersionMap with the new plan
    /// and registers every atlas in it.
    /// </summary>
    void SetupDownload()
    {
        ReadVersionFile();

        CalcDownloadCount();
        Dictionary<string, VersionInfo> versionMap = new Dictionary<string, VersionInfo>(DownloadCount);
        string serverPath = CGameSystem.ToStr(CGameSystem.GetMainUrl());

        LD.DownloadList.Clear();
        for (int i = 0, max = DownloadPatchCount; i < max; ++i)
        {
            DownloadInfo download = CreateDownloadPatchInfo(i);
            int version = download.ExtractVersion();

            //LD.VersionMap는 기존버전,  versionMap은 현재 버전
            VersionInfo oldVi = null;
            // A saved version at least as new means the file is kept: it is marked downloaded and
            // carried into the new map, with DownloadListIndex still -1.
            if (LD.VersionMap.TryGetValue(download.RelativePath, out oldVi) && oldVi.Version >= version)
            {
                oldVi.IsDownloaded = true;

                if (!versionMap.ContainsKey(download.RelativePath))
                    versionMap.Add(download.RelativePath, oldVi);
            }
            else
            {
                download.SetServer(serverPath);

                VersionInfo vi = new VersionInfo(download.RelativePath, download.Type, version);
                vi.IsDownloaded = false;

                VersionInfo savedVi;
                // The same path can appear more than once in the resource list, and only its
                // highest version is kept. Example: versions 3 then 5 put 3 in slot k and then
                // overwrite slot k with 5, while versions 5 then 3 keep 5. If the earlier entry
                // was a kept saved file with index -1, the newer one is appended instead.
                if (versionMap.TryGetValue(download.RelativePath, out savedVi))
                {
                    if (savedVi.Version < vi.Version)
                    {
                        versionMap.Remove(download.RelativePath);
                        versionMap.Add(download.RelativePath, vi);

                        vi.DownloadListIndex = savedVi.DownloadListIndex;
                        if (vi.DownloadListIndex == -1)
                        {
                            vi.DownloadListIndex = LD.DownloadList.Count;
                            LD.DownloadList.Add(download);
                        }
                        else
                        {
                            LD.DownloadList[vi.DownloadListIndex] = download;
                        }
                    }
                }
                else
                {
                    versionMap.Add(download.RelativePath, vi);

                    vi.DownloadListIndex = LD.DownloadList.Count;
                    LD.DownloadList.Add(download);
                }
            }
        }

        // Song items use no version records; CreateDownloadSongInfo has already dropped the
        // installed ones.
        for (int i = 0, max = DownloadSongCount; i < max; ++i)
        {
            DownloadInfo download = CreateDownloadSongInfo(i);
            if (download == null)
                continue;

            LD.DownloadList.Add(download);
        }

        LD.VersionMap.Clear();
        LD.VersionMap = versionMap;

        foreach (VersionInfo vi in LD.VersionMap.Values)
        {
            if (vi.Type == D_TYPE.Atlas)
            {
                string atlasName = System.IO.Path.GetFileNameWithoutExtension(vi.RelativePath);
                UIDlcSprite.MANAGE_TYPE dlcMangedType = UIDlcSprite.MANAGE_TYPE.DynamicManaged;
                // Atlas names starting with "d_nk" or "d_sk" are registered Unmanaged; all others
                // are DynamicManaged.
                if (atlasName.IndexOf("d_nk") == 0 || atlasName.IndexOf("d_sk") == 0)
                {
                    dlcMangedType = UIDlcSprite.MANAGE_TYPE.Unmanaged;
                }

                UIDlcSprite.RegistDlcAtlas(atlasName, 1, "r/" + vi.RelativePath, dlcMangedType, null);
            }
        }
    }

    /// <summary>
    /// Rewrites the version file, then starts every listed entry that has no active load and counts
    /// those whose result reports IsUpdating.
    /// </summary>
    void FireDownload()
    {
        WriteOpenVersionFile();

        LD.DlcUpdateMaxNum = 0;

        for (int i = 0, max = LD.DownloadList.Count; i < max; ++i)
        {
            DownloadInfo download = LD.DownloadList[i];
            if (download.Result == null && download.Load(true))
            {
                if (download.IsUpdating)
                    ++LD.DlcUpdateMaxNum;
            }
        }
    }

    /// <summary>
    /// Shows progress and installs a polling state, and each run counts the entries with no active
    /// result. Successful entries are recorded if they updated and then unloaded, so they count as
    /// finished on the next run. When the count equals the list size, the backup is removed and the
    /// scene moves on. The first failure cancels the rest and offers retry or quit.
    /// </summary>
    void WaitDownload(int updateCount)
    {
        LoginSceneConfig conf = LD.Config;

        if (LD.DlcUpdateMaxNum > 0)
            conf.TextStatus.text = string.Format(StringTable.Inst[StringTable.ID.PMANGPLUS_LOADING_004], updateCount, LD.DlcUpdateMaxNum);

        SetState(new Scene.State(() =>
        {
            int count = 0;

            for (int i = 0, max = LD.DownloadList.Count; i < max; ++i)
            {
                DownloadInfo downloadInfo = LD.DownloadList[i];

                if (downloadInfo.Result == null)
                {
                    ++count;
                }
                else if (downloadInfo.Result.IsDone)
                {
                    if (downloadInfo.Result.IsSucceed)
                    {
                        if (downloadInfo.IsUpdating)
                        {
                            WriteAppendVersionFile(downloadInfo);
                            ++updateCount;
                        }

                        downloadInfo.Unload();
                    }
                    else
                    {
                        SetState(null);

                        // Downloads that did finish are recorded here before the popup opens, so
                        // the progress count passed to RetryDownload stays correct.
                        updateCount = CancelDownload(updateCount);

                        if (LD.DlcUpdateMaxNum > 0)
                            conf.TextStatus.text = string.Format(StringTable.Inst[StringTable.ID.PMANGPLUS_LOADING_004], updateCount, LD.DlcUpdateMaxNum);

                        Debug.LogWarning("WaitDownload Failed (i/o or unity err)");

                        CommonPopup.OpenTwoBtn
                        (
                            null,
                            StringTable.Inst[StringTable.ID.NETWORK_FAILED_001],
                            true,
                            StringTable.Inst[StringTable.ID.COMMON_MB_008_RETRY],
                            StringTable.Inst[StringTable.ID.COMMON_MB_007_CLOSE],
                            delegate (CommonPopup.PopupData x)
                            {
                                if (x.ok)
                                    RetryDownload(updateCount);
                                else
                                    Application.Quit();
                            }
                        );

                        return;
                    }
                }
            }

            if (LD.DlcUpdateMaxNum > 0)
                conf.TextStatus.text = string.Format(StringTable.Inst[StringTable.ID.PMANGPLUS_LOADING_004], updateCount, LD.DlcUpdateMaxNum);

            if (count == LD.DownloadList.Count)
            {
                WriteEndVersionFile();
                SetupTDM();
            }

        }));
    }

    /// <summary>
    /// Records and unloads entries that finished successfully. Every other active result is closed
    /// but not cleared, so RetryDownload can find those entries by their non-null Result. Returns
    /// the updated progress count.
    /// </summary>
    int CancelDownload(int updateCount)
    {
        for (int i = 0, max = LD.DownloadList.Count; i < max; ++i)
        {
            DownloadInfo downloadInfo = LD.DownloadList[i];

            if (downloadInfo.Result == null)
                continue;

            if (downloadInfo.Result.IsDone && downloadInfo.Result.IsSucceed)
            {
                if (downloadInfo.IsUpdating)
                {
                    WriteAppendVersionFile(downloadInfo);
                    ++updateCount;
                }

                downloadInfo.Unload();
            }
            else
            {
                downloadInfo.Result.Close();
            }
        }

        return updateCount;
    }

    /// <summary>
    /// Restarts only the entries that still hold a result (the ones CancelDownload closed), then
    /// resumes waiting from the saved progress count.
    /// </summary>
    void RetryDownload(int updateCount)
    {
        for (int i = 0, max = LD.DownloadList.Count; i < max; ++i)
        {
            DownloadInfo downloadInfo = LD.DownloadList[i];

            if (downloadInfo.Result == null)
                continue;

            downloadInfo.Load(true);
        }

        WaitDownload(updateCount);
    }

    /// <summary>
    /// Closes TDM if it is already open and reopens it; OpenNextScene runs from its completion
    /// callback.
    /// </summary>
    void SetupTDM()
    {
        SetState(null);

        LoginSceneConfig conf = LD.Config;

        conf.TextStatus.text = StringTable.Inst[StringTable.ID.PMANGPLUS_LOADING_005];

        if (TDM.IsOpened)
            TDM.Close();

        TDM.Open(delegate { OpenNextScene(); });
    }

    /// <summary>
    /// Checks songs 1 to 7 and queues installs for owned songs that are not installed. The next
    /// scene opens when the download process ends, whatever its state, or at once when nothing is
    /// queued.
    /// </summary>
    void CheckFreeSongDownload()
    {
        SetState(null);

        FastArray<MusicDownloader.DownloadData> dataList = new FastArray<MusicDownloader.DownloadData>(32);

        for (int i = 1; i < 8; ++i)
        {
            int songIdx = CGameSystem.GetSongInfo_Idx(i);
            if (CGameSystem.IsHaveSong(songIdx))
            {
                DiscInfo track = TDM.DiscStock[songIdx];
                if (track != null && !track.IsInstalled)
                    track.AppendInstall(dataList);
            }
        }

        if (dataList.Count > 0)
        {
            LoginSceneConfig conf = LD.Config;

            conf.TextStatus.text = StringTable.Inst[StringTable.ID.PMANGPLUS_LOADING_006];

            TPM.OpenCustomDownloadProcess(dataList, delegate (TPM.STATE state)
            {
                if (state == TPM.STATE.Complete)
                    OpenNextScene();
                else
                    OpenNextScene();
            });
        }
        else
        {
            OpenNextScene();
        }
    }

    void OpenTitleScene()
    {
        // Stops polling and shows the last status text before the delayed event runs.
        SetState(null);



        LoginSceneConfig conf = LD.Config;

        conf.TextStatus.text = StringTable.Inst[StringTable.ID.PMANGPLUS_LOADING_007];

        // On a tablet the title scene opens under a fade-out, and on the other platforms it
        // opens directly.
        AddDelayEvent(null, 1000, 5, delegate {


            if (GameDefine.MajorPlatform == GameDefine.MAJOR_PLATFORM.Tablet)
            {
                SceneUnity.OpenFadeOut(0.19f, 0.0f, 0.1f, delegate {

                    SceneManager.OpenScene(GameDefine.ENUM_SCENE_TITLE, false);

                    SceneUnity.CloseFadeOut(false);
                }, null);
            }
            else
            {
                SceneManager.OpenScene(GameDefine.ENUM_SCENE_TITLE, false);
            }

        });
    }

    /// <summary>
    /// KakaoMsg is saved as the negation of the block flag, so equal values mean the stored option
    /// is out of step. In that case the server is sent the unblocked state and, on success, both
    /// feed and message options are saved as that negation. Example: blocked true with KakaoMsg
    /// true sends false and stores false. A server error still opens the title scene, without
    /// saving.
    /// </summary>
    public void OpenNextScene()
    {
        if (CSNSSystem.IsBlockMsg(0) == TDM.My.Option.KakaoMsg)
        {
            SetState(null);

            CGameSystem.Req_SetFeedYn(!(CSNSSystem.IsBlockMsg(0)));

            SetState(new Scene.State(() =>
            {
                int cmdRet = CGameSystem.UpdateGS();

                if (cmdRet == 0)
                {
                    SetState(null);

                    TDM.My.Option.KakaoFeed = !CSNSSystem.IsBlockMsg(0);
                    TDM.My.Option.KakaoMsg = !CSNSSystem.IsBlockMsg(0);
                    TDM.My.Option.SaveCache();

                    OpenTitleScene();
                }
                else if (CGameSystem.IsError(cmdRet))
                {
                    LoadingIndicator.Close();

                    OpenTitleScene();
                }
            }));
        }
        else
        {
            OpenTitleScene();
        }
    }
}
