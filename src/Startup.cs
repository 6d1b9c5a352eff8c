using System;
using System.IO;
using UnityEngine;
using TALRARA;
using TORVOTEC;

public class Startup : MonoBehaviour
{
    public GameObject channelBase;

    public int startScene; // 開始シーン

    public GameDefine.BUILD_PLATFORM build;
    public bool testMode;
    public string testPatternPath;
    public int testStartTick;

    #region build


    void Awake()
    {
        GameDefine.BuildPlatform = build;

        GetComponent<BeginUpdater>().enabled = false;
        GetComponent<PostUpdater>().enabled = false;
    }


    // デジQ動作用
    void AddShortcut_DMQ()
    {
        AndroidJavaClass cls_UnityPlayer  = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = cls_UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaClass cls_DMQEnv       = new AndroidJavaClass("com.dmq.DMQEnv");
        cls_DMQEnv.CallStatic("addShortcutByIconName", currentActivity, "app_icon", "drawable", "TECHNIKA Q", false);
    }

    #endregion


    #region initialize


    void Start()
    {
        Initialize();
    }

    
    public void Initialize()
    {
#if UNITY_EDITOR
        // 60FPS
        Application.targetFrameRate = 59;
#else
        // 60FPS
        Application.targetFrameRate = 60;
#endif

        // NFL
        NFL.Open(typeof(NFLU));
        NFL.Load(0, 0, "loc/kr/table/strings_kr.csv", ret => {
            StringTable.Open(ret[0].Bytes);
            InitializeStep2();
        });
        MyInfo.SetupOption();
    }


    void InitializeStep2()
    {
        LLAudio.StartUp(false,
            new LLAudio.LogFunction(Debug.Log),
            new LLAudio.LogFunction(Debug.LogWarning),
            new LLAudio.LogFunction(Debug.LogError)
            );
        LLAudioPlayer.Open();

        WWWImage.RemoveFileCacheGroup("user/");
        WWWImage.CreateFileCacheGroup("user/");

        FPackForCS.fpack_initialize(4);
        GPUVForCS.Open(1);

        // BGMPlayerの作成
        BgmPlayer.Create(NFL.MakePath(0, string.Empty));
        // CommonSFX
        CommonSfxs.Setup(NFL.MakePath(0, "sfx/"));
        CommonSfxs.Restore();

        
        if (testMode) {
            // dummy dlc register
            UIDlcSprite.RegistDlcAtlas("d_nk00", (uint)DISC_ID_DEF.DISC_ID_DJMAX, "r/d_nk00.unity3d", UIDlcSprite.MANAGE_TYPE.Unmanaged);

            // parameter test
            TDM.Open(delegate() {
                string[] args = System.Environment.GetCommandLineArgs();
                for (int i = 0; i < args.Length; ++i)
                    Debug.Log(i + " = " + args[i]);
                bool has_param = 2 < args.Length;
                if (has_param && args[1][0] == '-')
                    has_param = false;
                uint start_tick = has_param ? uint.Parse(args[1]) : (uint)testStartTick;
                string png_path = has_param ? args[2] : testPatternPath;
                string music_name = Path.GetFileNameWithoutExtension(png_path);
                string dir_name   = Path.GetDirectoryName(png_path).Replace('\\', '/');
                if (dir_name.Length == 0 || dir_name[dir_name.Length-1] != '/')
                    dir_name += '/';
                string bytes_file = dir_name + music_name + ".bytes";
                if (!File.Exists(bytes_file)) {
                    Debug.LogError(bytes_file + " is not found");
                    return;
                }
                // effect
                TDM.PlayInfo.Clear();
                TDM.PlayInfo.EffectFade = OBRAZODefine.EFFECT_FADE.None;
                TDM.PlayInfo.EffectTimeline = OBRAZODefine.EFFECT_TIMELINE.RL;
                TDM.PlayInfo.EffectBlink = OBRAZODefine.EFFECT_BLINK.None;
                // effect open
                LoadingEyecatch.Open(NGUIScreen.Inst.CameraTrans);
                // Scene
                SceneManager.Open(new Scene[]{
                    new EmptyScene(),null,null,null,null,null,
                    new IngameScene(),null,new MyPageScene(),null,null,null,
                    null,null,null,null,null,null,null,null,null,null
                }, GameDefine.ENUM_SCENE_INGAME, music_name, bytes_file, true, start_tick, false, null, false, false);
                InitializeStep3();
            });

        } else {
            // シーンを用意
            SceneManager.Open(new Scene[] {
                new EmptyScene(),
                new EntryScene(),
                new LoginScene(),
                new TitleScene(),
                new MainMenuScene(),
                new QuickPlayScene(),
                new IngameScene(),
                new ResultScene(),
                new MyPageScene(),
                new AlbumScene(),
                new ShopScene(),
                new FriendsScene(),
                new OptionScene(),
                new QuestScene(),
                new TotalRankingScene(),
                null,
                null,
                null,
                null,
                null,
                null,
                null
            }, startScene);
            InitializeStep3();
        }
    }

    void InitializeStep3()
    {
        // 更新Updaterの有効化
        GetComponent<BeginUpdater>().enabled = true;
        GetComponent<PostUpdater>().enabled = true;
    }
    #endregion


    #region terminate


    public void Terminate()
    {
        LoadingIndicator.Destroy();

        try {
            CommonPopup.Destroy();
        }
        catch (Exception e) { Debug.LogWarning(e); }

        try {
            MainFrame.Close();
        }
        catch (Exception e) { Debug.LogWarning(e); }
        try {
            SceneHistory.ClearHistory();
        }
        catch (Exception e) { Debug.LogWarning(e); }
        try {
            SceneUnity.CleanUp();
        }
        catch (Exception e) { Debug.LogWarning(e); }
        try {
            SceneManager.Close();
        }
        catch (Exception e) { Debug.LogWarning(e); }


        TDM.Close();
        TPM.Terminate();
        DiscInfo.ClosePackAll();
        ResourcesLoader.Close();
        WWWImage.Terminate();
        UIDlcSprite.Terminate();

        // BGMPlayerの削除
        BgmPlayer.Destroy();
        //SceneSFX
        SceneSfxs.Close();
        //CommonSFX
        CommonSfxs.Close();
            
        // LLAudio
        LLAudioPlayer.CleanUp();
        LLAudio.CleanUp();

        // FPack
        StringTable.Close();

        CGameSystem.OnDestory();
        MyInfo.ShutdownOption();

        NFL.Close();
    
        GPUVForCS.Close();
        FPackForCS.fpack_terminate();

        CoroutineTaskManager.ClearTasks();

        // load_obj解放
        Resources.UnloadUnusedAssets();
        
        // メモリの解放.
        GC.Collect();
        
        if (IsRestart) {
            IsRestart = false;
            Application.LoadLevel(0);
        }
    }

    void OnApplicationQuit()
    {
        Terminate();
    }

    void OnDestroy()
    {
        Terminate();
    }

    #endregion

    static bool IsRestart = false;
    /** アプリケーションを再起動させる
     */
    public static void Restart()
    {
        IsRestart = true;
        var go = GameObject.Find("Prototype");
        go.transform.parent = null;
        DestroyImmediate(go);
    }

    
    #region pause
    
    
    void OnApplicationFocus(bool focus)
    {
        SetPause(!focus);
    }

    void OnApplicationPause(bool pause)
    {
        SetPause(pause);
    }
    
    public void SetPause(bool pause)
    {
        if (pause) {
            SceneManager.Suspend();
        }
        else {
            SceneManager.Resume();
        }
    }

    #endregion
}
