/*
 * Shows the ranking screen with three categories: total, 3-line and 4-line. It fills a header with
 * the player's own rank, a slot for first place, and a circular scrolling list for ranks 2 onward.
 * All rank data is held by CGameSystem; this class only requests it, waits for it and draws it.
 * SetCategory first sends a request and polls CGameSystem.UpdateGS each frame through a State,
 * then calls itself again without the network step to redraw. List row callbacks request further
 * pages when the user scrolls past the loaded ranks, and LD.IsUpdating allows only one such
 * request at a time. LD is created in OnOpen and set to null in OnClose, so every other method
 * expects the scene to be open.
 */
using UnityEngine;

public sealed class TotalRankingScene : SceneUnity
{
    /// <summary>
    /// Values 0 to 2 double as indexes into config.Tabs and the radio group, and OnMessage casts a
    /// tab index straight to this enum, so the tab order must match. MaxNum (3) is the count used
    /// to size LD.RankData.
    /// </summary>
    public enum CATEGORY
    {
        None = -1,
        Total = 0,
        _3Line,
        _4Line,
        MaxNum,
    }

    /// <summary>
    /// Numbering starts at 1, so CalcOrdinalNumberIdx subtracts 1 to get an index from 0 to 3.
    /// </summary>
    public enum ORDINAL_NUMBER
    {
        St = 1,
        Nd,
        Rd,
        Th,
    }

    /// <summary>
    /// Per-open scene state, created in OnOpen and dropped in OnClose.
    /// </summary>
    public sealed class LoadedData
    {
        public TotalRankingSceneConfig Config = null;
        public CATEGORY CurrentCategory = CATEGORY.None;
        public RankData[] RankData = null;
        /// <summary>
        /// Takes a snapshot of CGameSystem.GetRankListSize() in OnStart and whenever a category is
        /// drawn, and is reset to 0 in OnStop.
        /// </summary>
        public int SaveCurrentSize = 0;
        public bool IsEnd = false;
        /// <summary>
        /// Set while a paging request from a list callback is pending. It stops further row updates
        /// from starting a second request for the same range.
        /// </summary>
        public bool IsUpdating = false;
    }
    /// <summary>
    /// One summary per category, filled by LoadRankDatas at indexes matching CATEGORY.
    /// </summary>
    public class RankData
    {
        public uint rank;
        public int status;
        public string date;
        public bool isOutOfRank;
    }
    public LoadedData LD = null;

    //=========================================================================
    // セットアップ
    //=========================================================================
    public TotalRankingScene() : base(GameDefine.ENUM_SCENE_TOTAL_RANKING)
    {}

    //=========================================================================
    // Sceneオーバーライド
    //=========================================================================

    protected override bool OnOpen(object[] param)
    {
        {
            // If the base scene refuses to open, LD stays unset and the open is aborted.
            if (!base.OnOpen(param))
                return false;

            LD = new LoadedData();

            // The config component is looked up once and cached in LD.Config, which every later
            // method reads.
            TotalRankingSceneConfig config = LD.Config = GetSceneConfigComponent<TotalRankingSceneConfig>();
        }

        //=================
        // メインメニューBGM再生
        // 重複再生はチェックを入れています
        //=================
        if (!BgmPlayer.IsPlaying("bgm/bgm_mainmenu.ogg"))
        {
            BgmPlayer.Play("bgm/bgm_mainmenu.ogg", true, 1f);
        }

        //=================
        // フレームを開く
        //=================
        MainFrame.BeginSceneChange();
        // The top bar, sub menu, quick menu and background frames are opened between
        // BeginSceneChange and EndSceneChange. The top bar and quick menu also get this scene's id
        // so they show the matching view.
        MainFrame.Inst.TopBarFrame.Open();
        MainFrame.Inst.TopBarFrame.ChangeView(SceneId);
        MainFrame.Inst.SubMemuFrame.Open();
		// Enables the sub menu's tutorial entry with the ranking tutorial image.
		MainFrame.Inst.SubMemuFrame.SetEnableTutorial(TutorialPopup.IMAGE_ID.TotalRanking);
        MainFrame.Inst.QuickMenuFrame.Open();
        MainFrame.Inst.QuickMenuFrame.ChangeView(SceneId);
        MainFrame.Inst.BackgroundFrame.Open();
        MainFrame.EndSceneChange();

        //=================
        // UIの設定
        //=================
        {
            TotalRankingSceneConfig config = LD.Config;

            // Fits the main panel to the screen root using the game's screen option.
            NGUIScreen.Inst.RepositionAndResize(config.MainPanel.transform, NGUIScreen.Inst.RootPosition, true, GameDefine.ScreenOption);

            NGUIScreen.Inst.ResetCircularDragPanel(config.RankingList, GameDefine.ScreenOption);

            // The item popup is optional. When present, it is fitted to the screen and closed, so
            // it stays hidden until a slot item is tapped.
            if( null != config.ItemPopup )
            {
                NGUIScreen.Inst.RepositionAndResize(config.ItemPopup.transform, NGUIScreen.Inst.RootPosition, true, GameDefine.ScreenOption);
                config.ItemPopup.Close();
            }

            // The list is emptied and the first-place slot hidden until rank data is drawn by
            // SetCategory.
            config.RankingList.SetItemCount(0, 0f, true);

            config.Rank1st.gameObject.SetActive(false);

            // Builds LD.RankData before OnStart selects a category.
            LoadRankDatas();
        }

        return true;
    }

    protected override void OnStart(object[] param)
    {
        base.OnStart(param);

        TotalRankingSceneConfig config = LD.Config;

        bool isNewChallenge = false;
        // When a parameter is given, param[0] must be a bool, or the cast throws. True makes
        // OnStart fetch fresh data. The shared SceneManager.SceneParam[0] is then set to true.
        if ((param != null) && (0 < param.Length))
        {
            isNewChallenge = (bool)param[0];
            SceneManager.SceneParam[0] = true;
        }

        // With no parameter, networkProcess is false, so the Total view is drawn from whatever
        // CGameSystem already holds, without a request.
        SetCategory(CATEGORY.Total, isNewChallenge);
        LD.SaveCurrentSize = CGameSystem.GetRankListSize();
        LD.IsEnd = false;
        LD.IsUpdating = false;
    }

    protected override void OnStop()
    {
        base.OnStop();

        TotalRankingSceneConfig config = LD.Config;

        // Closes an indicator left open by a request still pending when the scene stops.
        if (LoadingIndicator.IsOpened)
            LoadingIndicator.Close();

        LD.SaveCurrentSize = 0;
        LD.IsEnd = false;
        LD.IsUpdating = false;
    }

    protected override void OnClose()
    {
        // LD is cleared before the base close runs. Afterwards, CGameSystem.RankClear discards the
        // rank data this scene loaded.
        LD = null;
        base.OnClose();
        CGameSystem.RankClear();
    }

    private void OnCategory(CATEGORY category)
    {
    }

    public override bool OnBack()
    {
        // A back press while the item popup is open only closes the popup and is reported as
        // handled, so the scene stays open.
        TotalRankingSceneConfig config = LD.Config;

        if ((null != config.ItemPopup) && config.ItemPopup.IsOpened)
        {
            CommonSfxs.Play(CommonSfxs.ID.Esc);
            config.ItemPopup.Close();
            return true;
        }

        return base.OnBack();
    }

    public override bool OnMessage(int what, object data)
    {
        // Messages go first to the base scene, then to the item popup, and only then to the button
        // handling below.
        if (base.OnMessage(what, data))
            return true;

        TotalRankingSceneConfig config = LD.Config;

        // config.ItemPopup is checked for null here, as in OnOpen and OnBack.
        if( (null != config.ItemPopup) && config.ItemPopup.OnMessage( what, data ) ) {
            return true;
        }

        switch (what)
        {
            // Press, release and click messages share one handler, so each of them runs the
            // matching button action.
            case SceneButton.MSG_SCENEBTN_PRESS:
            case SceneButton.MSG_SCENEBTN_RELEASE:
            case SceneButton.MSG_SCENEBTN_CLICK:
                {
                    GameObject button = (GameObject)data;

                    // A tab's position in config.Tabs is its category. Tapping a tab always
                    // re-requests that category from the network.
                    for (int i = 0, count = config.Tabs.Length; i < count; i++)
                    {
                        TotalRankingSceneConfig.Tab tab = config.Tabs[i];
                        if (button == tab.BtnTab)
                        {
                            CommonSfxs.Play(CommonSfxs.ID.Ok1);
                            SetCategory((CATEGORY)i, true);
                            return true;
                        }
                    }

                    // The first-place slot's item buttons always refer to rank 1. The popup opens
                    // only when GetItemType does not return -1 for that item.
                    if( button == config.Rank1st.BtnSlotItem1 )
                    {
                        CommonSfxs.Play( CommonSfxs.ID.Ok1 );
                        if( CGameSystem.GetItemType( CGameSystem.GetRankSlotItem1( 1 ) ) != -1 ) {
                            ProductInfo product = ItemTable.GetSimpleProductByItemId( CGameSystem.GetRankSlotItem1( 1 ) );
                            ItemPopupDmqExtend.OpenFromRankingPage( config.ItemPopup, product );
                        }
                        return true;
                    }
                    if( button == config.Rank1st.BtnSlotItem2 )
                    {
                        CommonSfxs.Play(CommonSfxs.ID.Ok1);
                        if( CGameSystem.GetItemType( CGameSystem.GetRankSlotItem2( 1 ) ) != -1 ) {
                            ProductInfo product = ItemTable.GetSimpleProductByItemId( CGameSystem.GetRankSlotItem2( 1 ) );
                            ItemPopupDmqExtend.OpenFromRankingPage( config.ItemPopup, product );
                        }
                        return true;
                    }
                    // List rows are recognised by button name prefix. The row's index comes from
                    // the numeric name of the button's great-grandparent, shifted by 2 and by the
                    // list's ItemOffsetCount. For example, name "3" with offset 0 gives rank 5.
                    // int.Parse throws if that name is not a number.
                    if (button.name.IndexOf("itembg_1") == 0)
                    {
                        CommonSfxs.Play(CommonSfxs.ID.Ok1);
                        int idx = int.Parse( button.transform.parent.parent.parent.name ) + 2 - config.RankingList.ItemOffsetCount;
                        // Ranks below 2 are skipped here because rank 1 is shown and handled
                        // through config.Rank1st.
                        if( 2 <= idx && CGameSystem.GetItemType( CGameSystem.GetRankSlotItem1(idx) ) != -1 )
                        {
                            ProductInfo product = ItemTable.GetSimpleProductByItemId( CGameSystem.GetRankSlotItem1(idx) );
                            ItemPopupDmqExtend.OpenFromRankingPage( config.ItemPopup, product );
                        }
                        return true;
                    }
                    if (button.name.IndexOf("itembg_2") == 0)
                    {
                        CommonSfxs.Play(CommonSfxs.ID.Ok1);
                        int idx = int.Parse( button.transform.parent.parent.parent.name ) + 2 - config.RankingList.ItemOffsetCount;
                        if( 2 <= idx && CGameSystem.GetItemType( CGameSystem.GetRankSlotItem2(idx) ) != -1 )
                        {
                            ProductInfo product = ItemTable.GetSimpleProductByItemId( CGameSystem.GetRankSlotItem2(idx) );
                            ItemPopupDmqExtend.OpenFromRankingPage( config.ItemPopup, product );
                        }
                        return true;
                    }
                }
                break;
            default:
                break;
        }

        // Messages not handled above are reported as unhandled.
        return false;
    }

    //=========================================================================
    // ランキング処理
    //=========================================================================
    
    private void LoadRankDatas()
    {
        // Creates MaxNum (3) entries, one per category, each filled with fixed values. Entry 2 is
        // marked out of rank with rank uint.MaxValue.
        LD.RankData = new RankData[(int)CATEGORY.MaxNum];
        for (int i = 0, count = LD.RankData.Length; i < count; i++)
        {
            LD.RankData[i] = new RankData();
        }

        LD.RankData[0].rank = 11;
        LD.RankData[0].status = 4;
        LD.RankData[0].date = "2099.01.01";
        LD.RankData[0].isOutOfRank = false;

        LD.RankData[1].rank = 3;
        LD.RankData[1].status = -2;
        LD.RankData[1].date = "2099.01.01";
        LD.RankData[1].isOutOfRank = false;

        LD.RankData[2].rank = uint.MaxValue;
        LD.RankData[2].status = 0;
        LD.RankData[2].date = "2099.01.01";
        LD.RankData[2].isOutOfRank = true;
    }

    /// <summary>
    /// Works in two phases. With networkProcess true, it clears the held ranks, sends a request and
    /// polls until it ends. Then it calls itself with false, which stores the category, selects the
    /// tab and draws the view.
    /// </summary>
    private void SetCategory(CATEGORY category, bool networkProcess)
    {
        TotalRankingSceneConfig config = LD.Config;

        if (networkProcess)
        {
            CGameSystem.RankClear();
            LoadingIndicator.Open(true, true);
            // Maps the category to the line value sent in the request: Total gives 0, _3Line gives
            // 3 and _4Line gives 4.
            int line = 0;
            if (category == CATEGORY._3Line)
            {
                line = 3;
            }
            else if (category == CATEGORY._4Line)
            {
                line = 4;
            }

            // Requests the first page starting at rank 1. The paging callbacks use the same call
            // with (rank, rank + 20).
            CGameSystem.Req_GetLineTopRank(line, 1, 20);

            // The State body runs repeatedly. UpdateGS returning 0 means the request finished, and
            // IsError means it failed. Any other value keeps polling. Both endings clear the
            // state, close the indicator and redraw from held data, so after a failure the view
            // shows whatever remains after RankClear.
            SetState(new State(() =>
            {
                int ret = CGameSystem.UpdateGS();

                if (ret == 0)
                {
                    SetState(null);
                    LoadingIndicator.Close();
                    SetCategory(category, false);
                    return;
                }
                else if (CGameSystem.IsError(ret))
                {
                    SetState(null);
                    LoadingIndicator.Close();
                    SetCategory(category, false);
                    return;
                }
            }));
        }
        else
        {
            // Selecting the radio index runs the config's OnTabSelect and OnTabDeselect to swap
            // tab visuals. A category without a case below (None or MaxNum) only updates these
            // fields.
            LD.IsEnd = false;
            LD.CurrentCategory = category;
            LD.SaveCurrentSize = CGameSystem.GetRankListSize();
            int idx = (int)category;
            config.TabCategoryRadio.Select(idx);
            switch(category)
            {
                case CATEGORY.Total:
                    OnSetCategoryTotal();
                    break;
                case CATEGORY._3Line:
                    OnSetCategory3Line();
                    break;
                case CATEGORY._4Line:
                    OnSetCategory4Line();
                    break;
            }
        }
    }

    private void OnSetCategoryTotal()
    {
        TotalRankingSceneConfig config = LD.Config;

        RankData rd = LD.RankData[0];

        bool b = false;
        // The player counts as out of rank when GetMyRank() is 0 or not below EVENT_BACK.
        if (CGameSystem.GetMyRank() == 0 || CGameSystem.GetMyRank() >= EVENT_BACK)
        {
            b = true;
        }

        // Inserts a dot after the 4th and 6th characters of the top-rank date string. For example,
        // "12345678" becomes "1234.56.78"; shorter strings get only the dots their length reaches.
        string d = CGameSystem.ToStr(CGameSystem.GetTopRankDate());

        string date = string.Empty;
        char[] c = d.ToCharArray();
        for (int i = 0; i < c.Length; i++)
        {
            date += c[i];
            if (i == 3 || i == 5)
            {
                date += ".";
            }
        }

        SetRankingStatus((uint)CGameSystem.GetMyRank(), CGameSystem.GetMyRankStatus(), date, b);

        UIDraggableCircularPanel scrollList = config.RankingList;

        // Setting the count to 0 first clears the old rows before the row callbacks are switched
        // to this category.
        scrollList.SetItemCount(0, 0f, true);

        scrollList.OnEventUpdateData = this.OnListingUpdateCategoryTotal;
        scrollList.OnEventReleaseData = this.OnListingRelease;

        // The list holds one row fewer than the loaded size because rank 1 goes in config.Rank1st.
        // A size of 20 gives 19 rows for ranks 2 to 20.
        scrollList.SetItemCount(CGameSystem.GetRankListSize() - 1, 0, true);


        // Rank 1 is drawn only when data is loaded. Its highlight flag is set when GetRank(1)
        // equals the player's rank.
        if (CGameSystem.GetRankListSize() > 0)
        {
            config.Rank1st.gameObject.SetActive(true);
            config.Rank1st.UpdateSlot(
                (uint)CGameSystem.GetRank(1),
                (uint)CGameSystem.GetRankScore(1),
                CGameSystem.ToStr(CGameSystem.GetRankNickName(1)),
                null,
                (CGameSystem.GetRank(1) == CGameSystem.GetMyRank()),
                CGameSystem.ToStr(CGameSystem.GetRankImgURL(1)),
                CGameSystem.GetRankSlotItem1(1),
                CGameSystem.GetRankSlotItem2(1));
        }
        else
        {
            config.Rank1st.gameObject.SetActive(false);
        }
    }

    private void OnSetCategory3Line()
    {
        TotalRankingSceneConfig config = LD.Config;

        RankData rd = LD.RankData[1];

        bool b = false;
        if (CGameSystem.GetMyRank() == 0 || CGameSystem.GetMyRank() >= EVENT_BACK)
        {
            b = true;
        }

        string d = CGameSystem.ToStr(CGameSystem.GetTopRankDate());

        string date = string.Empty;
        char[] c = d.ToCharArray();
        for (int i = 0; i < c.Length; i++)
        {
            date += c[i];
            if (i == 3 || i == 5)
            {
                date += ".";
            }
        }

        SetRankingStatus((uint)CGameSystem.GetMyRank(), CGameSystem.GetMyRankStatus(), date, b);

        UIDraggableCircularPanel scrollList = config.RankingList;

        scrollList.SetItemCount(0, 0f, true);

        scrollList.OnEventUpdateData = this.OnListingUpdateCategory3Line;
        scrollList.OnEventReleaseData = this.OnListingRelease;

        scrollList.SetItemCount(CGameSystem.GetRankListSize() - 1, 0, true);

        if (CGameSystem.GetRankListSize() > 0)
        {
            config.Rank1st.gameObject.SetActive(true);
            config.Rank1st.UpdateSlot(
                (uint)CGameSystem.GetRank(1),
                (uint)CGameSystem.GetRankScore(1),
                CGameSystem.ToStr(CGameSystem.GetRankNickName(1)),
                null,
                (CGameSystem.GetRank(1) == CGameSystem.GetMyRank()),
                CGameSystem.ToStr(CGameSystem.GetRankImgURL(1)),
                CGameSystem.GetRankSlotItem1(1),
                CGameSystem.GetRankSlotItem2(1));
        }
        else
        {
            config.Rank1st.gameObject.SetActive(false);
        }
    }

    private void OnSetCategory4Line()
    {
        TotalRankingSceneConfig config = LD.Config;

        RankData rd = LD.RankData[2];

        bool b = false;
        if (CGameSystem.GetMyRank() == 0 || CGameSystem.GetMyRank() >= EVENT_BACK)
        {
            b = true;
        }

        string d = CGameSystem.ToStr(CGameSystem.GetTopRankDate());

        string date = string.Empty;
        char[] c = d.ToCharArray();
        for (int i = 0; i < c.Length; i++)
        {
            date += c[i];
            if (i == 3 || i == 5)
            {
                date += ".";
            }
        }

        SetRankingStatus((uint)CGameSystem.GetMyRank(), CGameSystem.GetMyRankStatus(), date, b);

        UIDraggableCircularPanel scrollList = config.RankingList;

        scrollList.SetItemCount(0, 0f, true);

        scrollList.OnEventUpdateData = this.OnListingUpdateCategory4Line;
        scrollList.OnEventReleaseData = this.OnListingRelease;

        scrollList.SetItemCount(CGameSystem.GetRankListSize() - 1, 0, true);

        if (CGameSystem.GetRankListSize() > 0)
        {
            config.Rank1st.gameObject.SetActive(true);
            config.Rank1st.UpdateSlot(
                    (uint)CGameSystem.GetRank(1),
                    (uint)CGameSystem.GetRankScore(1),
                    CGameSystem.ToStr(CGameSystem.GetRankNickName(1)),
                    null,
                    (CGameSystem.GetRank(1) == CGameSystem.GetMyRank()),
                    CGameSystem.ToStr(CGameSystem.GetRankImgURL(1)),
                    CGameSystem.GetRankSlotItem1(1),
                    CGameSystem.GetRankSlotItem2(1));
        }
        else
        {
            config.Rank1st.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Called by the circular list for each row that needs data. Rows that are not active are
    /// released instead of filled.
    /// </summary>
    private void OnListingUpdateCategoryTotal(UIDraggableCircularPanel.OnEventUpdateDataParam e)
    {
        if (!e.dpo.activeSelf)
        {
            OnListingRelease(e);
            return;
        }

        RankingSlot rankingSlot = e.dpo.transform.GetChild(0).GetComponent<RankingSlot>();

        int offset = e.offsetIndex;

        // Row offset 0 shows rank 2, since rank 1 lives in the separate first-place slot.
        uint rank = (uint)(offset + 2);

        rankingSlot.UpdateSlot(
                (uint)CGameSystem.GetRank((int)rank),
                (uint)CGameSystem.GetRankScore((int)rank),
                CGameSystem.ToStr(CGameSystem.GetRankNickName((int)rank)),
                null,
                (CGameSystem.GetMyRank() == CGameSystem.GetRank((int)rank)),
                CGameSystem.ToStr(CGameSystem.GetRankImgURL((int)rank)),
                CGameSystem.GetRankSlotItem1((int)rank),
                CGameSystem.GetRankSlotItem2((int)rank));

        UIDraggableCircularPanel cp = LD.Config.RankingList;

        // Paging starts when a row asks for a rank at or past the loaded size but still below the
        // total ranking size. For example, with 20 loaded, offset 18 asks for rank 20, which
        // requests from 20 to 40. The IsUpdating flag keeps later rows from starting another
        // request.
        if (!LD.IsUpdating && rank >= CGameSystem.GetRankListSize() && rank < CGameSystem.GetTotalRankSize())
        {
            LD.IsUpdating = true;
            Debug.Log("Rank: " + rank);
            LoadingIndicator.Open(true, true);
            CGameSystem.Req_GetLineTopRank(0, (int)rank, (int)(rank + 20));
            SetState(new State(() =>
            {
                int ret = CGameSystem.UpdateGS();

                if (ret == 0)
                {
                    SetState(null);
                    LoadingIndicator.Close();

                    LD.IsUpdating = false;

                    Debug.Log(CGameSystem.GetRankListSize());

                    // After a successful page, the row count grows to the new size minus one while
                    // keeping the current scroll position.
                    cp.SetItemCount(CGameSystem.GetRankListSize() - 1, cp.CurrentScrollPosition, false);
                }
                else if (CGameSystem.IsError(ret))
                {
                    SetState(null);
                    LoadingIndicator.Close();
                    // On failure, only the flag and indicator are reset and the row count stays
                    // the same. The next row update at the boundary will start the request again.
                    LD.IsUpdating = false;
                }
            }));
        }
    }

    private void OnListingUpdateCategory3Line(UIDraggableCircularPanel.OnEventUpdateDataParam e)
    {
        if (!e.dpo.activeSelf)
        {
            OnListingRelease(e);
            return;
        }

        RankingSlot rankingSlot = e.dpo.transform.GetChild(0).GetComponent<RankingSlot>();

        int offset = e.offsetIndex;

        uint rank = (uint)(offset + 2);

        rankingSlot.UpdateSlot(
                (uint)CGameSystem.GetRank((int)rank),
                (uint)CGameSystem.GetRankScore((int)rank),
                CGameSystem.ToStr(CGameSystem.GetRankNickName((int)rank)),
                null,
                (CGameSystem.GetMyRank() == CGameSystem.GetRank((int)rank)),
                CGameSystem.ToStr(CGameSystem.GetRankImgURL((int)rank)),
                CGameSystem.GetRankSlotItem1((int)rank),
                CGameSystem.GetRankSlotItem2((int)rank));

        UIDraggableCircularPanel cp = LD.Config.RankingList;

        if (!LD.IsUpdating && rank >= CGameSystem.GetRankListSize() && rank < CGameSystem.Get3LineRankSize())
        {
            LD.IsUpdating = true;
            LoadingIndicator.Open(true, true);
            CGameSystem.Req_GetLineTopRank(3, (int)rank, (int)(rank + 20));
            SetState(new State(() =>
            {
                int ret = CGameSystem.UpdateGS();

                if (ret == 0)
                {
                    SetState(null);
                    LoadingIndicator.Close();

                    LD.IsUpdating = false;

                    cp.SetItemCount(CGameSystem.GetRankListSize() - 1, cp.CurrentScrollPosition, false);
                }
                else if (CGameSystem.IsError(ret))
                {
                    SetState(null);
                    LoadingIndicator.Close();
                    LD.IsUpdating = false;
                }
            }));
        }
    }

    private void OnListingUpdateCategory4Line(UIDraggableCircularPanel.OnEventUpdateDataParam e)
    {
        if (!e.dpo.activeSelf)
        {
            OnListingRelease(e);
            return;
        }

        RankingSlot rankingSlot = e.dpo.transform.GetChild(0).GetComponent<RankingSlot>();

        int offset = e.offsetIndex;

        uint rank = (uint)(offset + 2);

        rankingSlot.UpdateSlot(
                (uint)CGameSystem.GetRank((int)rank),
                (uint)CGameSystem.GetRankScore((int)rank),
                CGameSystem.ToStr(CGameSystem.GetRankNickName((int)rank)),
                null,
                (CGameSystem.GetMyRank() == CGameSystem.GetRank((int)rank)),
                CGameSystem.ToStr(CGameSystem.GetRankImgURL((int)rank)),
                CGameSystem.GetRankSlotItem1((int)rank),
                CGameSystem.GetRankSlotItem2((int)rank));

        UIDraggableCircularPanel cp = LD.Config.RankingList;

        if (!LD.IsUpdating && rank >= CGameSystem.GetRankListSize() && rank < CGameSystem.Get4LineRankSize())
        {
            LD.IsUpdating = true;
            LoadingIndicator.Open(true, true);
            CGameSystem.Req_GetLineTopRank(4, (int)rank, (int)(rank + 20));
            SetState(new State(() =>
            {
                int ret = CGameSystem.UpdateGS();

                if (ret == 0)
                {
                    SetState(null);
                    LoadingIndicator.Close();

                    LD.IsUpdating = false;

                    cp.SetItemCount(CGameSystem.GetRankListSize() - 1, cp.CurrentScrollPosition, false);
                }
                else if (CGameSystem.IsError(ret))
                {
                    SetState(null);
                    LoadingIndicator.Close();
                    LD.IsUpdating = false;
                }
            }));
        }
    }

    /// <summary>
    /// Clears the RankingSlot on the row's first child when the row is released or inactive.
    /// </summary>
    private void OnListingRelease(UIDraggableCircularPanel.OnEventUpdateDataParam e)
    {
        RankingSlot rankingSlot = e.dpo.transform.GetChild(0).GetComponent<RankingSlot>();
        rankingSlot.ReleaseSlot();
    }

    //=========================================================================
    // ランキング表示情報を更新
    //=========================================================================
    public void SetRankingStatus(uint rank, int statusValue, string date, bool isOutOfRank)
    {
        // Fills the player's header. The rank image and the out-of-rank image are mutually
        // exclusive.
        TotalRankingSceneConfig config = LD.Config;

        {
            config.ImgMyRank.SetActive(!isOutOfRank);
            config.ImgOutOfRank.SetActive(isOutOfRank);

            // Rank number, suffix and movement are updated only when in rank. Otherwise their
            // previous values are left as they were.
            if( false == isOutOfRank )
            {
                config.NumMyRanking.Value = rank;
                config.TextMyRankOrdinal.text = CalcOrdinalNumberStr(rank);

                config.MyRankStatusUp.SetActive(false);
                config.MyRankStatusHold.SetActive(false);
                config.MyRankStatusDown.SetActive(false);
                // A positive status shows the up marker with its value, zero shows hold, and a
                // negative status shows down with its absolute value, so -2 displays "2".
                if (0 < statusValue)
                {
                    config.MyRankStatusUp.SetActive(true);
                    config.TextMyRankStatusUp.text = statusValue.ToString();
                }
                else if (0 == statusValue)
                {
                    config.MyRankStatusHold.SetActive(true);
                }
                else
                {
                    config.MyRankStatusDown.SetActive(true);
                    config.TextMyRankStatusDown.text = Mathf.Abs(statusValue).ToString();
                }
            }
            // The update time label is always set, with a fixed " 11:00" appended to the given
            // date text.
            config.TextRankingUpdateTime.text = (date + " 11:00");
        }
    }

    public static ORDINAL_NUMBER CalcOrdinalNumber(uint rank)
    {
        // 下2桁
        uint last2 = rank % 100;
        // The last two digits from 11 to 19 always take "th", so 11, 12, 13 and 112 give Th.
        if (10 < last2 && last2 < 20)
            return ORDINAL_NUMBER.Th;
        // 1桁
        uint last1 = last2 % 10;
        // Otherwise the last digit decides: 21 gives St, 102 gives Nd, 53 gives Rd, and 0 or 40
        // gives Th.
        switch (last1)
        {
            case 1: return ORDINAL_NUMBER.St;
            case 2: return ORDINAL_NUMBER.Nd;
            case 3: return ORDINAL_NUMBER.Rd;
            default: return ORDINAL_NUMBER.Th;
        }
    }

    /// <summary>
    /// Turns the ordinal from CalcOrdinalNumber into its English suffix, such as "st" for 1 and
    /// "th" for 13.
    /// </summary>
    public static string CalcOrdinalNumberStr(uint rank)
    {
        ORDINAL_NUMBER ordinalNumber = CalcOrdinalNumber(rank);
        switch (ordinalNumber)
        {
            case ORDINAL_NUMBER.St:
                return "st";
            case ORDINAL_NUMBER.Nd:
                return "nd";
            case ORDINAL_NUMBER.Rd:
                return "rd";
            default:
                return "th";
        }
    }

    /// <summary>
    /// Gives 0 for St up to 3 for Th, for use as an array index.
    /// </summary>
    public static int CalcOrdinalNumberIdx(uint rank)
    {
        return (int)CalcOrdinalNumber(rank) - 1;
    }
}
