/*
 * Scene that hosts the my-page screens and switches between a main intro, an inventory and an
 * achievement page. Loading runs in order: OnPreload waits for a sprite atlas, OnOpen builds LD
 * from the scene config and sets up frames, panels and items, and OnStart opens the page passed in
 * param[0]. Back presses and UI messages go first to the page for LD.CurrentPage, then to the
 * scene's own fallback. OnClose drops LD and releases the atlas.
 */
using UnityEngine;

public sealed class MyPageScene : SceneUnity
{
    /// <summary>
    /// Values 0 to 3 double as indices into MyPageSceneConfig.Pages, where InventoryDirect maps to
    /// the same Inventory page; None (-1) is only the state before the first SetPage.
    /// </summary>
    public enum PAGE
    {
        None = -1,
        MainIntro,
        Inventory,
        Achievement,
        InventoryDirect,
        MaxNum,
    }

    public interface IPageInterface : ISceneMessage
    {
        bool OnBack();
    }

    public sealed class LoadedData
    {
        public MyPageSceneConfig Config = null;
        /// <summary>
        /// Starting at None lets the first SetPage call pass its same-page check.
        /// </summary>
        public PAGE CurrentPage = PAGE.None;
    }

    public const int MSG_UPDATE_INVENTORY_LIST_DATA = 101;
    public const int MSG_UPDATE_INVENTORY_LIST_SCROLL = 102;

    public LoadedData LD = null;
    /// <summary>
    /// One flag per preload task; only the atlas load uses it.
    /// </summary>
    bool[] PreloadCheckArr = new bool[1];

    public MyPageScene()
        : base(GameDefine.ENUM_SCENE_MYPAGE)
    {
    }

    // ================================================================================ 
    protected override bool OnPreload(bool isChange, int frameCount, params object[] param)
    {
        // Without a scene change nothing is loaded and preload finishes at once.
        if (isChange == false)
            return true;

        if (frameCount == 0)
        {
            LoadingIndicator.Open(true, true);
            InitPreloaded(PreloadCheckArr);

            // The flag is set by the atlas callback, or right away when EnableAtlas returns false.
            if (UIDlcSprite.EnableAtlas("d_a0", UIDlcSprite.ENABLE_OPTION.Enable,
                (UIAtlas atlas) =>
                {
                    PreloadCheckArr[0] = true;
                }) == false)
            {
                PreloadCheckArr[0] = true;
            }
        }

        // Called each frame until all flags are true; only frame 0 starts the work.
        return CheckPreloaded(PreloadCheckArr);
    }

    // ---------------------------------------------------------------- 
    protected override bool OnOpen(params object[] param)
    {
        // A failed base open stops here, before LD exists.
        if (base.OnOpen(param) == false)
            return false;

        // 데이터 로딩
        LD = new LoadedData();

        // 컨피그
        var config = LD.Config = GetSceneConfigComponent<MyPageSceneConfig>();

        // BGM
        if (BgmPlayer.IsPlaying("bgm/bgm_mainmenu.ogg") == false)
            BgmPlayer.Play("bgm/bgm_mainmenu.ogg", true, 1f);

        // 씬 시작
        MainFrame.BeginSceneChange();
        {
            var mainFrame = MainFrame.Inst;
            mainFrame.TopBarFrame.Open();
            mainFrame.TopBarFrame.ChangeView(this.SceneId);
            mainFrame.SubMemuFrame.Open();
            mainFrame.QuickMenuFrame.Open();
            mainFrame.QuickMenuFrame.ChangeView(this.SceneId);
            mainFrame.BackgroundFrame.Close();
        }
        MainFrame.EndSceneChange();

        // 스크린 보정
        NGUIScreen.Inst.RepositionAndResize(config.MainPanel.transform, NGUIScreen.Inst.RootPosition, true, GameDefine.ScreenOption);
        NGUIScreen.Inst.ResetDragPanel(config.Inventory.EquipPanel, GameDefine.ScreenOption);
        NGUIScreen.Inst.ResetCircularDragPanel(config.Inventory.ListPanel, GameDefine.ScreenOption);
        NGUIScreen.Inst.ResetCircularDragPanel(config.Achievement.ListPanel, GameDefine.ScreenOption);
        NGUIScreen.Inst.RepositionAndResize(config.Inventory.ItemPopup.transform, NGUIScreen.Inst.RootPosition, true, GameDefine.ScreenOption);

        // 아이템 로딩
        TDM.My.ItemCollection.LoadAll();

        return true;
    }

    // ---------------------------------------------------------------- 
    protected override void OnStart(params object[] param)
    {
        base.OnStart(param);
        var config = LD.Config;

        if (LoadingIndicator.IsOpened)
            LoadingIndicator.Close();

        // param[0] must hold the starting page; because LD.CurrentPage is still None, SetPage
        // always opens it.
        PAGE page = (PAGE)(int)param[0];
        SetPage(page);
    }

    // ---------------------------------------------------------------- 
    protected override void OnStop()
    {
        base.OnStop();
        var config = LD.Config;
    }

    // ---------------------------------------------------------------- 
    protected override void OnClose()
    {
        // OnBack, OnMessage and SetPage all read LD, so they rely on a later OnOpen to create it
        // again.
        LD = null;
        UIDlcSprite.EnableAtlas("d_a0", UIDlcSprite.ENABLE_OPTION.DisableIfUnused, null);
        base.OnClose();
    }

    // ---------------------------------------------------------------- 
    public override bool OnBack()
    {
        var config = LD.Config;

        // The current page gets the first chance to consume back; e.g. on Achievement (2) the
        // Achievement page is asked, and if it declines the scene plays Esc and returns to
        // MainIntro.
        if (config.Pages[(int)LD.CurrentPage].OnBack())
            return true;

        if (LD.CurrentPage != PAGE.MainIntro)
        {
            CommonSfxs.Play(CommonSfxs.ID.Esc);
            SetPage(PAGE.MainIntro);
            return true;
        }

        // Only MainIntro passes back on to the base scene.
        return base.OnBack();
    }

    // ---------------------------------------------------------------- 
    public override bool OnMessage(int what, object data)
    {
        // Base handling wins, then the current page, then the tab buttons below.
        if (base.OnMessage(what, data))
            return true;

        var config = LD.Config;

        if (config.Pages[(int)LD.CurrentPage].OnMessage(what, data))
            return true ;

        switch (what)
        {
            case SceneButton.MSG_SCENEBTN_CLICK:
            case SceneButton.MSG_SCENEBTN_PRESS:
            case SceneButton.MSG_SCENEBTN_RELEASE:
                GameObject go = (GameObject)data;
                // Tab 0 opens Inventory and tab 1 Achievement, matching the radio indices SetPage
                // selects.
                if (go == config.Tabs[0].BtnTab)
                {
                    CommonSfxs.Play(CommonSfxs.ID.Ok1);
                    SetPage(PAGE.Inventory);
                    return true;
                }
                else if (go == config.Tabs[1].BtnTab)
                {
                    CommonSfxs.Play(CommonSfxs.ID.Ok1);
                    SetPage(PAGE.Achievement);
                    return true;
                }
                break;
        }

        return false;
    }

    // ---------------------------------------------------------------- 
    public void SetPage(PAGE newPage)
    {
        // Repeating the current page does nothing, so tab and page state are not reset.
        if (newPage == LD.CurrentPage)
            return;

        LD.CurrentPage = newPage;
        var config = LD.Config;

        // Closing every page first leaves at most one open afterwards; a value with no case below,
        // such as None, leaves all closed.
        config.MainIntro.Close();
        config.Inventory.Close();
        config.Achievement.Close();

        SceneManager.SceneParam[0] = newPage;

        switch (newPage)
        {
            case PAGE.MainIntro:
                config.TabBox.SetActive(false);
                config.MainIntro.Open();
                MainFrame.Inst.SubMemuFrame.SetEnableTutorial(TutorialPopup.IMAGE_ID.MyPage);
                break;

            case PAGE.Inventory:
            // InventoryDirect shows the same Inventory page and tab as Inventory.
            case PAGE.InventoryDirect:
                config.TabBox.SetActive(true);
                // The radio group's targets are MyPageSceneConfig.OnTabSelect and OnTabDeselect,
                // which restyle the tabs.
                config.TabCategoryRadio.Select(0);
                config.Inventory.Open();
                MainFrame.Inst.SubMemuFrame.SetEnableTutorial(TutorialPopup.IMAGE_ID.None);
                break;

            case PAGE.Achievement:
                config.TabBox.SetActive(true);
                config.TabCategoryRadio.Select(1);
                config.Achievement.Open();
                MainFrame.Inst.SubMemuFrame.SetEnableTutorial(TutorialPopup.IMAGE_ID.None);
                break;
        }
    }
}
