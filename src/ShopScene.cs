/*
 * Runs the shop screen. It preloads three DLC sprite atlases, opens the top bar, menus and
 * background, and then shows one product category at a time in a circular scrolling list, with a
 * detail pane and a buy, sale or download button. OnMessage receives button messages and uses them
 * to switch category, move the selection or open the purchase flow. UpdateGS then polls the game
 * system, reloads points and owned items, and offers any queued downloads. All per-visit state
 * lives in LD, which OnOpen creates and OnClose drops, so every other instance method needs OnOpen
 * to have run first.
 */
using System;
using UnityEngine;

public sealed class ShopScene : SceneUnity
{
    /// <summary>
    /// One flag per preloaded atlas, in the same order as the three EnableAtlas calls in OnPreload.
    /// Each slot is set either by its load callback or by the fallback after a refused request, and
    /// the preload reports ready only through CheckPreloaded over these three flags.
    /// </summary>
    private bool[] PreloadCheckArr = new bool[3]; //0:icon 1:mask 2:bg

    /// <summary>
    /// 読み込みデータ.
    /// </summary>
    public sealed class LoadedData
    {
        /// <summary>コンフィグ</summary>
        public ShopSceneConfig Config;

        // 現在のカテゴリー.
        public ItemTable.CATEGORY CurrentCategory = ItemTable.CATEGORY.None;

        // 選択しているインデックス.
        public int SelectedIndex = -1;

        // 購入するボタン.
        public string PURCHASE_BTN_TEXT = StringTable.Inst[StringTable.ID.ITEMSHOP_004_PURCHASE_BUTTON];

        // キャンセルボタン.
        public string CANCEL_BTN_TEXT = StringTable.Inst[StringTable.ID.COMMON_MB_002_CANCEL];

        // アイテムを購入する.
        public string BUY_ITEM_TEXT = StringTable.Inst[StringTable.ID.ITEMSHOP_POPUP_001_BUYITEM];

        /// <summary>
        /// Queue of downloads that UpdateGS passes to TPM.OpenCustomDownloadProcess after the
        /// purchase popup is confirmed. The download callback clears it, whatever state it ends in.
        /// </summary>
        public FastArray<MusicDownloader.DownloadData> downloadList;
    }

    /// <summary>
    /// 読み込みデータ.
    /// </summary>
    public LoadedData LD;

    /// <summary>
    /// Registers the scene under the shop scene id. All setup is done later, in OnPreload and
    /// OnOpen.
    /// </summary>
    public ShopScene()
        : base(GameDefine.ENUM_SCENE_SHOP)
    { }

    /// <summary>
    /// プリロード.
    /// </summary>
    /// <param name="isChange"></param>
    /// <param name="frameCount"></param>
    /// <param name="param"></param>
    /// <returns></returns>
    protected override bool OnPreload(bool isChange, int frameCount, object[] param)
    {
        // A preload without a scene change loads no atlases and reports ready at once.
        if (!isChange)
        {
            return true;
        }

        // The atlas requests are made only on frame 0. Later frames only check the flags, until
        // every slot is set.
        if (0 == frameCount)
        {
            LoadingIndicator.Open(LoadingIndicator.OverWrite.KeepOther, LoadingIndicator.BackGround.UseAlpha);

            // Prepares the flags before any request is issued, so the wait below starts from this
            // visit's state.
            InitPreloaded(PreloadCheckArr);

            // 先読みアトラス.
            if (!UIDlcSprite.EnableAtlas("d_i0", UIDlcSprite.ENABLE_OPTION.Enable, delegate(UIAtlas atlas)
                    { PreloadCheckArr[0] = true; }))
            {
                // When EnableAtlas returns false, the callback is not relied on and the slot is
                // marked done here. A refused request therefore cannot hold the preload open.
                PreloadCheckArr[0] = true;
            }
            if (!UIDlcSprite.EnableAtlas("d_m0", UIDlcSprite.ENABLE_OPTION.Enable, delegate(UIAtlas atlas) 
                    { PreloadCheckArr[1] = true; }))
            {
                PreloadCheckArr[1] = true;
            }
            if (!UIDlcSprite.EnableAtlas("d_b0", UIDlcSprite.ENABLE_OPTION.Enable, delegate(UIAtlas atlas) 
                    { PreloadCheckArr[2] = true; }))
            {
                PreloadCheckArr[2] = true;
            }
        }

        // This frame's result is false while any of the three flags is still unset.
        return CheckPreloaded(PreloadCheckArr);
    }

    /// <summary>
    /// 開く.
    /// </summary>
    /// <param name="param"></param>
    /// <returns></returns>
    protected override bool OnOpen(object[] param)
    {
        // If the base scene refuses to open, nothing is built and the method reports failure.
        if (!base.OnOpen(param))
        {
            return false;
        }

        // Fresh state for each visit: category None and selection -1 until OnStart picks a
        // category.
        LD = new LoadedData();

        // The config component holds every widget reference used by this scene. It is kept in LD
        // so that later handlers reach it through LD.Config.
        ShopSceneConfig conf = LD.Config = GetSceneConfigComponent<ShopSceneConfig>();

        // The menu track starts only if it is not already playing, so arriving from a scene that
        // plays it does not restart it.
        if (!BgmPlayer.IsPlaying("bgm/bgm_mainmenu.ogg"))
        {
            BgmPlayer.Play("bgm/bgm_mainmenu.ogg", loop:true);
        }

        // The frame opens and view changes sit between BeginSceneChange and EndSceneChange. The
        // top bar and quick menu views are keyed to this scene's id.
        MainFrame.BeginSceneChange();

        MainFrame.Inst.TopBarFrame.Open();
        MainFrame.Inst.TopBarFrame.ChangeView(this.SceneId);

        MainFrame.Inst.SubMemuFrame.Open();
        MainFrame.Inst.SubMemuFrame.SetEnableTutorial(TutorialPopup.IMAGE_ID.Shop1);

        MainFrame.Inst.QuickMenuFrame.Open();
        MainFrame.Inst.QuickMenuFrame.ChangeView(this.SceneId);

        MainFrame.Inst.BackgroundFrame.Open();

        MainFrame.EndSceneChange();

        // Created empty, with an initial capacity of 32.
        LD.downloadList = new FastArray<MusicDownloader.DownloadData>(32);

        // The main panel is fitted to the screen root, then each of the four circular lists is
        // reset with the same screen option.
        NGUIScreen.Inst.RepositionAndResize(conf.MainPanel.transform, NGUIScreen.Inst.RootPosition, true, GameDefine.ScreenOption);

        NGUIScreen.Inst.ResetCircularDragPanel(conf.BundleList, GameDefine.ScreenOption);
        NGUIScreen.Inst.ResetCircularDragPanel(conf.MusicPackList, GameDefine.ScreenOption);
        NGUIScreen.Inst.ResetCircularDragPanel(conf.ItemList, GameDefine.ScreenOption);
        NGUIScreen.Inst.ResetCircularDragPanel(conf.MusicList, GameDefine.ScreenOption);

        return true;
    }

    /// <summary>
    /// 開始.
    /// </summary>
    /// <param name="param"></param>
    protected override void OnStart(object[] param)
    {
        base.OnStart(param);

        ShopSceneConfig conf = LD.Config;

        // Default view is the bundle tab at its first displayable entry.
        ItemTable.CATEGORY category = ItemTable.CATEGORY.BundlePack;
        int idx = 0;

        // Both param values are needed, so a single-element param falls back to the default. The
        // second value goes to SetCategory. The music-pack and music tabs read it as an item id,
        // and the other tabs ignore it.
        if (1 < param.Length)
        {
            category = (ItemTable.CATEGORY)param[0];
            idx = (int)param[1];
        }
        
        SetCategory(category, idx);

        // ローディング終了.
        if (LoadingIndicator.IsOpened)
        {
            // Closes the loading indicator that OnPreload opened on a scene change, now that the
            // first category is shown.
            LoadingIndicator.Close();
        }

        CloseFadeOut();
    }

    /// <summary>
    /// 停止.
    /// </summary>
    protected override void OnStop()
    {
        base.OnStop();

        ShopSceneConfig conf = LD.Config;
    }

    /// <summary>
    /// 閉じる.
    /// </summary>
    protected override void OnClose()
    {
        // Per-visit state is dropped first. The three atlases enabled in OnPreload are then
        // released, each only if nothing else still uses it.
        LD = null;
        UIDlcSprite.EnableAtlas("d_i0", UIDlcSprite.ENABLE_OPTION.DisableIfUnused);
        UIDlcSprite.EnableAtlas("d_m0", UIDlcSprite.ENABLE_OPTION.DisableIfUnused);
        UIDlcSprite.EnableAtlas("d_b0", UIDlcSprite.ENABLE_OPTION.DisableIfUnused);

        base.OnClose();
    }

    /// <summary>
    /// メッセージ.
    /// </summary>
    /// <param name="what"></param>
    /// <param name="data"></param>
    /// <returns></returns>
    public override bool OnMessage(int what, object data)
    {
        // The base scene handles the message first. Only messages it leaves unhandled reach the
        // shop buttons.
        if (base.OnMessage(what, data))
        {
            return true;
        }

        ShopSceneConfig conf = LD.Config;

        switch (what)
        {
            // Click, press and release share one handler. The data is the GameObject of the
            // button.
            case SceneButton.MSG_SCENEBTN_CLICK:
            case SceneButton.MSG_SCENEBTN_PRESS:
            case SceneButton.MSG_SCENEBTN_RELEASE:
                {
                    GameObject obj = (GameObject)data;

                    var BtnTab = conf.Tabs;
                    // Tabs are matched by position: tab i selects the category whose enum value is
                    // i. The order of conf.Tabs must therefore follow ItemTable.CATEGORY, the same
                    // mapping SetCategory uses for the radio.
                    for (int i = 0, iMax = BtnTab.Length; i < iMax; ++i)
                    {
                        var btn = BtnTab[i];
                        if (obj == btn.BtnTab)
                        {
                            CommonSfxs.Play(CommonSfxs.ID.Ok1);
                            SetCategory((ItemTable.CATEGORY)i);
                            return true;
                        }
                    }
                    if (obj == conf.BtnBuy || obj == conf.BtnBuySale || obj == conf.BtnDownload)
                    {
                        CommonSfxs.Play(CommonSfxs.ID.Ok1);

                        // Finds the id of the selected product the same way the lists map rows to
                        // ids. Music rows are mirrored: with 10 ids and SelectedIndex 2, the id
                        // comes from ids[7]. Every other tab indexes ids directly.
                        int itemId = 0;
                        var ids = TDM.ItemTable.GetItemListByCategoryType(LD.CurrentCategory);
                        if (LD.CurrentCategory == ItemTable.CATEGORY.Music)
                        {
                            int idIdx = ((int)ids.Count - 1) - LD.SelectedIndex;
                            itemId = ids[idIdx];
                        }
                        else
                        {
                            itemId = ids[LD.SelectedIndex];
                        }
                        ProductInfo pi = TDM.ItemTable.GetSimpleProductByItemId(itemId);

                        // A disabled product still plays the sound and consumes the message, but
                        // opens nothing.
                        if (pi.IsEnabled)
                        {
                            // TPM runs the purchase UI. On GoToCash its callback switches to the
                            // Point tab. On any other state it refreshes the current list and
                            // reselects the same index, so ownership and the button are redrawn.
                            TPM.Open(pi, null, delegate(TPM.STATE state)
                            {
                                switch (state)
                                {
                                    case TPM.STATE.GoToCash:
                                        SetCategory(ItemTable.CATEGORY.Point);
                                        break;

                                    default:
                                        switch (LD.CurrentCategory)
                                        {
                                            case ItemTable.CATEGORY.BundlePack:
                                                conf.BundleList.Refresh();
                                                // The index is unchanged, so the Select call fills
                                                // the detail pane again without calling
                                                // SetCenterIndex, and the list keeps its scroll
                                                // position.
                                                SelectBundlePack(LD.SelectedIndex, false);
                                                break;
                                            case ItemTable.CATEGORY.MusicPack:
                                                conf.MusicPackList.Refresh();
                                                SelectMusicPack(LD.SelectedIndex, false);
                                                break;
                                            case ItemTable.CATEGORY.Music:
                                                conf.MusicList.Refresh();
                                                SelectMusic(LD.SelectedIndex, false);
                                                break;

                                            default:
                                                conf.ItemList.Refresh();
                                                SelectItem(LD.SelectedIndex, false);
                                                break;
                                        }
                                        break;
                                }
                            });
                        }
                        return true;
                    }
                    // Grid cells are named 'i' plus a column digit and sit under a row object
                    // named by its row number. With four cells per row, cell 'i2' under row '3'
                    // gives index 3*4+2 = 14.
                    if (obj.name[0] == 'i')
                    {
                        CommonSfxs.Play(CommonSfxs.ID.Ok1);
                        // Only the second character is read as the column. The parent's name must
                        // parse as an integer, or int.Parse throws.
                        int i       = obj.name[1]-'0';
                        int dataIdx = int.Parse(obj.transform.parent.name);

                        int idx = dataIdx*4 + i;

                        SelectItem(idx, true);
                        return true;
                    }
                    // Bundle, pack and single-music rows are named by kind, and their parent's
                    // name is the row index in the list.
                    if ("bp".CompareTo(obj.name) == 0)
                    {
                        CommonSfxs.Play(CommonSfxs.ID.Ok1);
                        int idx = int.Parse(obj.transform.parent.name);
                        SelectBundlePack(idx, true);
                        return true;
                    }
                    if ("mp".CompareTo(obj.name) == 0)
                    {
                        CommonSfxs.Play(CommonSfxs.ID.Ok1);
                        int idx = int.Parse(obj.transform.parent.name);
                        SelectMusicPack(idx, true);
                        return true;
                    }
                    if ("sm".CompareTo(obj.name) == 0)
                    {
                        CommonSfxs.Play(CommonSfxs.ID.Ok1);
                        int idx = int.Parse(obj.transform.parent.name);
                        // For music this is the list position, which SelectMusic mirrors to find
                        // the id.
                        SelectMusic(idx, true);
                        return true;
                    }
                }
                break;
        }

        // Reports the message as not handled.
        return false;
    }

    /// <summary>
    /// ゲームシステム更新.
    /// </summary>
    public void UpdateGS()
    {
        // Clearing the state and then setting a new one replaces any poll that is still running
        // with this one.
        SetState(null);
        SetState(new State(
            delegate
            {
                // A result of -1 returns at once and leaves the state in place, so the poll
                // continues without closing the indicator.
                int ret = CGameSystem.UpdateGS();
                if (ret == -1)
                {
                    return;
                }

	            // 0 is success. Points and owned items are reloaded before the popup, so the shop
	            // reads fresh values.
	            if (ret == 0)
	            {
	                MainFrame.Inst.TopBarFrame.SetPoints(
                        TDM.My.Point, TDM.My.Cash);

	                TDM.My.ItemCollection.LoadAll();

	                // Reads the product for the current category and selection, which stay set
	                // while the purchase runs.
	                var ids = TDM.ItemTable.GetItemListByCategoryType(LD.CurrentCategory);
	                int id = ids[LD.SelectedIndex];
	                ProductInfo pi = TDM.ItemTable.GetSimpleProductByItemId(id);

	                CommonPopup.OpenOneBtn(null, StringTable.Inst[StringTable.ID.ITEMSHOP_POPUP_002_PURCHASE], true, StringTable.Inst[StringTable.ID.COMMON_MB_001_OK],
	                      delegate(CommonPopup.PopupData arg)
	                      {
	                          if (arg.ok)
	                          {
	                              if (LoadingIndicator.IsOpened)
	                              {
	                                  LoadingIndicator.Close();
	                              }

	                              // Confirming the popup starts the download process only when
	                              // downloads are queued. That process reloads the disc collection
	                              // and empties the queue, whatever state it ends in.
	                              if (0 < LD.downloadList.Count)
	                              {
	                                  TPM.OpenCustomDownloadProcess(LD.downloadList,
	                                                         delegate(TPM.STATE state)
	                                                         {
	                                                             TDM.My.DiscCollection.LoadAll();
	                                                             LD.downloadList.Clear();
	                                                             switch (state)
	                                                             {
	                                                                 case TPM.STATE.Complete:
	                                                                     break;

	                                                                 default:
	                                                                     break;
	                                                             }
	                                                         });
	                              }
	                          }
	                      });

                    // Products priced in QPoint or real money get no new mark. Any other price
                    // type marks the bought item id as new.
                    if (pi.Price.Type != Price.TYPE.QPoint &&
                        pi.Price.Type != Price.TYPE.RealMoney)
                    {
                        TDM.My.ItemCollection.SetNewMark(id);
                    }
	            }
                else if (CGameSystem.IsError(ret))
                {}

                // Every result other than -1 closes the indicator and clears the state, so the
                // poll ends after one outcome.
                if (LoadingIndicator.IsOpened)
                {
                    LoadingIndicator.Close();
                }

                SetState(null);
            }));
    }

    /// <summary>
    /// カテゴリーをセット.
    /// </summary>
    /// <param name="category"></param>
    /// <param name="idx"></param>
    private void SetCategory(ItemTable.CATEGORY category, int idx=0)
    {
        // Shows the panels of one category and hides the others, then runs that category's setup,
        // which rebuilds the list and picks an initial selection.
        ShopSceneConfig conf = LD.Config;

        // カテゴリーの更新.
        LD.CurrentCategory = category;

        // タブ.
        int tabIdx = (int)category;
        // The tab index equals the enum value, the same mapping OnMessage uses for the tab
        // buttons.
        conf.TabCategoryRadio.Select(tabIdx);

        bool bundlePack = (ItemTable.CATEGORY.BundlePack == category);
        bool musicPack = (ItemTable.CATEGORY.MusicPack == category);
        bool music = (ItemTable.CATEGORY.Music == category);

        bool point = (ItemTable.CATEGORY.Point == category);
        // Any category that is not bundle, music pack, music or point counts as an item category,
        // for example Partner or NoteAndSkin.
        bool item = !bundlePack && !musicPack && !music && !point;

		conf.BundleCategoryBase.SetActive(bundlePack);
        conf.BundleList.gameObject.SetActive(bundlePack);

		conf.MusicPackCategoryBase.SetActive(musicPack);
		conf.MusicPackList.gameObject.SetActive(musicPack);

        conf.MusicCategoryBase.SetActive(music);
        conf.MusicList.gameObject.SetActive(music);

		conf.ItemCategoryBase.SetActive(item);
		// Item and point categories share the same four-wide ItemList. Only their detail panes
		// differ.
		conf.ItemList.gameObject.SetActive(item || point);

        conf.PointCategoryBase.SetActive(point);

        // A category without a case here gets the panel switch above but no list setup.
        switch (category)
        {
            case ItemTable.CATEGORY.BundlePack:
                OnSetCategoryBundle(idx);
                break;

            case ItemTable.CATEGORY.MusicPack:
                OnSetCategoryMusicPack(idx);
                break;

            case ItemTable.CATEGORY.Music:
                OnSetCategorySingleMusic(idx);
                break;

            case ItemTable.CATEGORY.Partner:
                OnSetCategoryPartner(idx);
                break;

            case ItemTable.CATEGORY.NoteAndSkin:
                OnSetCategorySkin(idx);
                break;

            case ItemTable.CATEGORY.Point:
                OnSetCategoryPoint(idx);
                break;
        }
    }

    /// <summary>
    /// カテゴリーをセットバンドル.
    /// </summary>
    /// <param name="viewIdx"></param>
    private void OnSetCategoryBundle(int viewIdx)
    {
        // viewIdx is not read. The starting row is the first id that is nonzero, present in the
        // item table and marked for display, or row 0 when none is.
        ShopSceneConfig conf = LD.Config;
        UIDraggableCircularPanel list = conf.BundleList;

        MainFrame.Inst.SubMemuFrame.SetEnableTutorial(TutorialPopup.IMAGE_ID.Shop1);

        FastValueArray<int> ids = TDM.ItemTable.GetItemListByCategoryType(LD.CurrentCategory);

        //　表示するインデックス.
        int index = 0;

        // 表示するIDを探す.
        for (int i = 0; i < ids.Count; ++i)
        {
            int id = ids[i];
            if (id != 0 &&
                TDM.ItemTable.Items.ContainsKey(id))
            {
                ProductInfo pi = TDM.ItemTable.GetSimpleProductByItemId(id);
                if (pi.IsDisplayorder)
                {
                    index = i;
                    break;
                }
            }
        }

        // 引数の計算に使用する値をキャッシュしておく.
        list.OnEventUpdateData = delegate(UIDraggableCircularPanel.OnEventUpdateDataParam param)
		{
			// プレビュー.
			GameObject dpo = param.dpo;
			// Called for each row the list draws, with that row's index and GameObject. The
			// delegate captures this call's ids, so rows read this category's list until the next
			// setup replaces the delegate.
			ShopBundlePackSlot slot = dpo.GetComponent<ShopBundlePackSlot>();

			int id = ids[param.index];

            // An id that is 0 or missing from the table draws an empty slot built from the None
            // values, with no table lookup.
            if (id != 0 &&
                TDM.ItemTable.Items.ContainsKey(id))
            {
                ProductInfo pi = TDM.ItemTable.GetSimpleProductByItemId(id);
                BundlePackInfo bundleInfo = TDM.ItemTable.Bundles[id];
                // The highlight is recomputed on each redraw from LD.SelectedIndex, so refreshing
                // the list after a selection moves the highlight.
                slot.UpdateSlot(bundleInfo, pi, (param.index == LD.SelectedIndex));
            }
            else
            {
                slot.UpdateSlot(BundlePackInfo.None, ProductInfo.None, (param.index == LD.SelectedIndex));
            }
		};
		// One list row per bundle id.
		list.SetItemCount(ids.Count, resetAnchor:true);
        // SelectBundlePack centers the list only if index differs from the SelectedIndex left by
        // the previous tab. When the two are equal, the list stays where SetItemCount left it.
        SelectBundlePack(index, false);

		conf.MainPanel.Refresh();
		list.Panel.Refresh();
    }

    /// <summary>
    /// カテゴリーをセット曲パック.
    /// </summary>
    /// <param name="musicPackId"></param>
    private void OnSetCategoryMusicPack(int musicPackId)
    {
        // musicPackId is an item id, not a row. A nonzero value selects the row whose id matches
        // it, and 0 picks the first displayable product. When neither is found, row 0 is used.
        ShopSceneConfig conf = LD.Config;
        UIDraggableCircularPanel list = conf.MusicPackList;

        // Clears the previous detail image before the new selection sets one.
        conf.MusicPackDetailImage.RemoveDlcSprite();

        MainFrame.Inst.SubMemuFrame.SetEnableTutorial(TutorialPopup.IMAGE_ID.Shop1);

        FastValueArray<int> ids = TDM.ItemTable.GetItemListByCategoryType(LD.CurrentCategory);

        //　表示するインデックス.
        int index = 0;

        // 表示するIDを探す.
        for (int i = 0; i < ids.Count; ++i)
        {
            int id = ids[i];
            if (id != 0 &&
                TDM.ItemTable.Items.ContainsKey(id))
            {
                if (musicPackId != 0)
                {
                    if (id == musicPackId)
                    {
                        index = i;
                        break;
                    }
                }
                else
                {
                    ProductInfo pi = TDM.ItemTable.GetSimpleProductByItemId(id);
                    if (pi.IsDisplayorder)
                    {
                        index = i;
                        break;
                    }
                }
            }
        }

        // 引数の計算に使用する値をキャッシュしておく.
        list.OnEventUpdateData = delegate(UIDraggableCircularPanel.OnEventUpdateDataParam param)
		{
			// プレビュー.
			GameObject dpo = param.dpo;
			ShopMusicPackSlot slot = dpo.GetComponent<ShopMusicPackSlot>();

			int id = ids[param.index];

            if (id != 0 &&
                TDM.ItemTable.Items.ContainsKey(id))
            {
                ProductInfo pi = TDM.ItemTable.GetSimpleProductByItemId(id);
                MusicPackInfo musicPackInfo = TDM.ItemTable.MusicPacks[id];
                slot.UpdateSlot(musicPackInfo, pi, (param.index == LD.SelectedIndex));
            }
            else
            {
                slot.UpdateSlot(MusicPackInfo.None, ProductInfo.None, (param.index == LD.SelectedIndex));
            }
		};
		list.SetItemCount(ids.Count, resetAnchor:true);
        SelectMusicPack(index, false);

		conf.MainPanel.Refresh();
		list.Panel.Refresh();
    }

    /// <summary>
    /// カテゴリーをセット単曲.
    /// </summary>
    /// <param name="selectDiscId"></param>
    private void OnSetCategorySingleMusic(int selectDiscId)
    {
        // Music rows show ids in reverse: row r shows ids[Count-1-r]. With 5 ids, row 0 shows
        // ids[4], and a match at ids[1] becomes row 3.
        ShopSceneConfig conf = LD.Config;
        UIDraggableCircularPanel list = conf.MusicList;

        MainFrame.Inst.SubMemuFrame.SetEnableTutorial(TutorialPopup.IMAGE_ID.Shop4);

        conf.MusicDetailImage.RemoveDlcSprite();

        FastValueArray<int> ids = TDM.ItemTable.GetItemListByCategoryType(LD.CurrentCategory);

        //　表示するインデックス.
        int index = 0;

        // 表示するIDを探す.
        for (int i = 0; i < ids.Count; ++i)
        {
            int id = ids[i];
            if (id != 0 &&
                TDM.ItemTable.Items.ContainsKey(id))
            {
                // A nonzero disc id from the caller selects that song. The loop index is stored
                // mirrored, as the list shows ids in reverse.
                if (selectDiscId != 0)
                {
                    if (id == selectDiscId)
                    {
                        index = (int)ids.Count - 1 - i;
                        break;
                    }
                }
                else
                {
                    ProductInfo pi = TDM.ItemTable.GetSimpleProductByItemId(id);
                    if (pi.IsDisplayorder)
                    {
                        index = (int)ids.Count - 1 - i;
                        break;
                    }
                }
            }
        }

        // 引数の計算に使用する値をキャッシュしておく.
        list.OnEventUpdateData = delegate(UIDraggableCircularPanel.OnEventUpdateDataParam param)
		{
			// プレビュー.
			GameObject dpo = param.dpo;
			ShopMusicSlot slot = dpo.GetComponent<ShopMusicSlot>();

			// Same mirroring as the search above: with 5 ids, row 0 draws ids[4] and row 4 draws
			// ids[0].
			int idx = (int)ids.Count - 1 - param.index;
			int id = ids[idx];
			ProductInfo pi = TDM.ItemTable.GetSimpleProductByItemId(id);
            slot.UpdateSlot(pi, (param.index == LD.SelectedIndex));
		};
		list.SetItemCount(ids.Count, resetAnchor:true);
        SelectMusic(index, false);

		conf.MainPanel.Refresh();
		list.Panel.Refresh();
    }

    /// <summary>
    /// カテゴリーをセット相棒.
    /// </summary>
    /// <param name="viewIdx"></param>
    private void OnSetCategoryPartner(int viewIdx)
    {
        // Items are laid out four to a row. The starting index and LD.SelectedIndex count single
        // cells, not rows.
        ShopSceneConfig conf = LD.Config;
        UIDraggableCircularPanel list = conf.ItemList;

        conf.ItemDetailImage.RemoveDlcSprite();

        MainFrame.Inst.SubMemuFrame.SetEnableTutorial(TutorialPopup.IMAGE_ID.Shop2);

        FastValueArray<int> ids = TDM.ItemTable.GetItemListByCategoryType(LD.CurrentCategory);

        //　表示するインデックス.
        int index = 0;

        // 表示するIDを探す.
        for (int i = 0; i < ids.Count; ++i)
        {
            int id = ids[i];
            if (id != 0 &&
                TDM.ItemTable.Items.ContainsKey(id))
            {
                ProductInfo pi = TDM.ItemTable.GetSimpleProductByItemId(id);
                if (pi.IsDisplayorder)
                {
                    index = i;
                    break;
                }
            }
        }

        // 引数の計算に使用する値をキャッシュしておく.
        list.OnEventUpdateData = delegate(UIDraggableCircularPanel.OnEventUpdateDataParam param)
		{
			// プレビュー.
			GameObject dpo = param.dpo;
			ShopSmallSlotBase slotBase = dpo.GetComponent<ShopSmallSlotBase>();

			// ４つ横に並べる.
			for (int i = 0, imax = slotBase.Slots.Length; i < imax; ++i)
			{
				ShopSmallSlot slot = slotBase.Slots[i];

				// Cell i of row r shows ids[r*4+i], so row 2, cell 3 is ids[11].
				int idx = param.index * 4 + i;
                int id = ids[idx];
                ProductInfo pi = TDM.ItemTable.GetSimpleProductByItemId(id);
				slot.UpdateSlot(pi, (idx == LD.SelectedIndex));
			}

		};
		// The row count is Count/4 rounded up: 10 ids give 2 + 1 = 3 rows, with the last row
		// holding 2 items.
		int count = ids.Count / 4 + ((0 < ids.Count % 4) ? 1 : 0);
		list.SetItemCount(count, resetAnchor:true);
        // SelectItem centers on idx/4, the row that holds the starting cell.
        SelectItem(index, false);

		conf.MainPanel.Refresh();
		list.Panel.Refresh();
    }

    /// <summary>
    /// カテゴリーをセットスキン.
    /// </summary>
    /// <param name="viewIdx"></param>
    private void OnSetCategorySkin(int viewIdx)
    {
        // Uses the same four-wide grid, start search and row count as the partner tab, over the
        // NoteAndSkin id list.
        ShopSceneConfig conf = LD.Config;
        UIDraggableCircularPanel list = conf.ItemList;

        conf.ItemDetailImage.RemoveDlcSprite();

        MainFrame.Inst.SubMemuFrame.SetEnableTutorial(TutorialPopup.IMAGE_ID.Shop2);

        FastValueArray<int> ids = TDM.ItemTable.GetItemListByCategoryType(LD.CurrentCategory);

        //　表示するインデックス.
        int index = 0;

        // 表示するIDを探す.
        for (int i = 0; i < ids.Count; ++i)
        {
            int id = ids[i];
            if (id != 0 &&
                TDM.ItemTable.Items.ContainsKey(id))
            {
                ProductInfo pi = TDM.ItemTable.GetSimpleProductByItemId(id);
                if (pi.IsDisplayorder)
                {
                    index = i;
                    break;
                }
            }
        }

        // 引数の計算に使用する値をキャッシュしておく.
        list.OnEventUpdateData = delegate(UIDraggableCircularPanel.OnEventUpdateDataParam param)
		{
			// プレビュー.
			GameObject dpo = param.dpo;
			ShopSmallSlotBase slotBase = dpo.GetComponent<ShopSmallSlotBase>();

			// ４つ横に並べる.
			for (int i = 0, imax = slotBase.Slots.Length; i < imax; ++i)
			{
				ShopSmallSlot slot = slotBase.Slots[i];

				int idx = param.index * 4 + i;
                int id = ids[idx];
                ProductInfo pi = TDM.ItemTable.GetSimpleProductByItemId(id);
                slot.UpdateSlot(pi, (idx == LD.SelectedIndex));
			}

		};
		int count = ids.Count / 4 + ((0 < ids.Count % 4) ? 1 : 0);
		list.SetItemCount(count, resetAnchor:true);
        SelectItem(index, false);

		conf.MainPanel.Refresh();
		list.Panel.Refresh();
    }

    /// <summary>
    /// カテゴリーをセットPOINT.
    /// </summary>
    /// <param name="viewIdx"></param>
    private void OnSetCategoryPoint(int viewIdx)
    {
        // Point products also use the four-wide ItemList grid. By this point CurrentCategory is
        // Point, so SelectItem forwards to SelectPoint.
        ShopSceneConfig conf = LD.Config;
        UIDraggableCircularPanel list = conf.ItemList;

        conf.PointDetailImage.RemoveDlcSprite();

        MainFrame.Inst.SubMemuFrame.SetEnableTutorial(TutorialPopup.IMAGE_ID.Shop3);

        FastValueArray<int> ids = TDM.ItemTable.GetItemListByCategoryType(LD.CurrentCategory);

        //　表示するインデックス.
        int index = 0;

        // 表示するIDを探す.
        for (int i = 0; i < ids.Count; ++i)
        {
            int id = ids[i];
            if (id != 0 &&
                TDM.ItemTable.Items.ContainsKey(id))
            {
                ProductInfo pi = TDM.ItemTable.GetSimpleProductByItemId(id);
                if (pi.IsDisplayorder)
                {
                    index = i;
                    break;
                }
            }
        }

        // 引数の計算に使用する値をキャッシュしておく.
        list.OnEventUpdateData = delegate(UIDraggableCircularPanel.OnEventUpdateDataParam param)
		{
			// プレビュー.
			GameObject dpo = param.dpo;
			ShopSmallSlotBase slotBase = dpo.GetComponent<ShopSmallSlotBase>();

			// ４つ横に並べる.
			for (int i = 0, imax = slotBase.Slots.Length; i < imax; ++i)
			{
				ShopSmallSlot slot = slotBase.Slots[i];

				int idx = param.index * 4 + i;
                int id = ids[idx];
                ProductInfo pi = TDM.ItemTable.GetSimpleProductByItemId(id);
                slot.UpdateSlot(pi, (idx == LD.SelectedIndex));
			}

		};
		int count = ids.Count / 4 + ((0 < ids.Count % 4) ? 1 : 0);
		list.SetItemCount(count, resetAnchor:true);
        SelectItem(index, false);

		conf.MainPanel.Refresh();
		list.Panel.Refresh();
    }

    /// <summary>
    /// セレクト.
    /// </summary>
    /// <param name="idx"></param>
    /// <param name="anim"></param>
    public void SelectBundlePack(int idx, bool anim)
    {
        // Stores idx as the selection, fills the detail pane for its id and recenters the list.
        // isSelected is true when idx differs from the previous selection, and only then is
        // SetCenterIndex called.
        ShopSceneConfig conf = LD.Config;
        UIDraggableCircularPanel list = conf.BundleList;

        var isSelected = LD.SelectedIndex != idx;
        LD.SelectedIndex = idx;

        //　表示するIDを探す.
        FastValueArray<int> ids = TDM.ItemTable.GetItemListByCategoryType(LD.CurrentCategory);

        // No details are shown for a cleared selection (-1) or an empty category, and the detail
        // base stays hidden.
        bool isUpdate = (LD.SelectedIndex != -1) && (0 < ids.Count);
        conf.BundleCategoryBase.SetActive(isUpdate);
        if (isUpdate)
        {
            int id = ids[LD.SelectedIndex];
            ItemInfo ii;
            ProductInfo pi = TDM.ItemTable.GetSimpleProductByItemId(id, out ii);

            conf.BundleCategoryBase.SetActive(true);

            BundlePackInfo bundleInfo = TDM.ItemTable.Bundles[id];

            conf.TextTitle.text = ii.Name;

            conf.BundleDetailImage.SetDlcSpriteNameAndAutoVisible(ii.ImageSelectedName);
            conf.BundleDetailText.text = bundleInfo.Description;
            conf.BundleDetailWarning.text = bundleInfo.Warning;

            conf.BundleDetailDate.gameObject.SetActive(false);

            // A bundle already bought shows the download button instead of a price.
            ShowBuyButton(pi, bundleInfo.CheckPurchased());
        }

        if (isSelected)
        {
        	list.SetCenterIndex(idx, anim);
        }
    }

    /// <summary>
    /// セレクト.
    /// </summary>
    /// <param name="idx"></param>
    /// <param name="anim"></param>
    public void SelectMusicPack(int idx, bool anim)
    {
        // Works like SelectBundlePack over the music-pack list and pane.
        ShopSceneConfig conf = LD.Config;
        UIDraggableCircularPanel list = conf.MusicPackList;

        var isSelected = LD.SelectedIndex != idx;
        LD.SelectedIndex = idx;

        //　表示するIDを探す.
        FastValueArray<int> ids = TDM.ItemTable.GetItemListByCategoryType(LD.CurrentCategory);

        bool isUpdate = (LD.SelectedIndex != -1) && (0 < ids.Count);
        conf.MusicPackCategoryBase.SetActive(isUpdate);
        if (isUpdate)
        {
            int id = ids[LD.SelectedIndex];
            ItemInfo ii;
            ProductInfo pi = TDM.ItemTable.GetSimpleProductByItemId(id, out ii);

            MusicPackInfo musicPackInfo = TDM.ItemTable.MusicPacks[id];

            conf.TextTitle.text = ii.Name;

            conf.MusicPackDetailImage.SetDlcSpriteNameAndAutoVisible(ii.ImageSelectedName);
            conf.MusicPackDetailText.text = musicPackInfo.Description;
            conf.MusicPackDetailWarning.text = musicPackInfo.Warning;

            ShowBuyButton(pi, musicPackInfo.CheckPurchased());
        }
        else
        {
            // When there is nothing to show, the pack image is removed as well as hidden.
            conf.MusicPackDetailImage.RemoveDlcSprite();
        }

        if (isSelected)
        {
            list.SetCenterIndex(idx, anim);
        }
    }

    /// <summary>
    /// セレクト.
    /// </summary>
    /// <param name="idx"></param>
    /// <param name="anim"></param>
    public void SelectMusic(int idx, bool anim)
    {
        ShopSceneConfig conf = LD.Config;
        UIDraggableCircularPanel list = conf.MusicList;

        var isSelected = LD.SelectedIndex != idx;
        LD.SelectedIndex = idx;

        //　表示するIDを探す.
        FastValueArray<int> ids = TDM.ItemTable.GetItemListByCategoryType(LD.CurrentCategory);

        bool isUpdate = (LD.SelectedIndex != -1) && (0 < ids.Count);
        conf.MusicCategoryBase.SetActive(isUpdate);
        if (isUpdate)
        {
            // Mirrors the row index back to the id position, matching the list delegate: with 8
            // ids, row 0 is ids[7].
            var idIdx = ids.Count - 1 - LD.SelectedIndex;
            int id = ids[idIdx];
            ItemInfo ii;
            ProductInfo pi = TDM.ItemTable.GetSimpleProductByItemId(id, out ii);

            conf.TextTitle.text = ii.Name;

            conf.MusicDetailImage.SetDlcSpriteNameAndAutoVisible(ii.ImageSelectedName);
            conf.MusicDetailText.text = ii.Description;

            //無くなったので空にしときます
            conf.MusicDetailWarning.text = string.Empty;
            
            // Ownership comes from the disc stock entry for this item id. A song already owned
            // gets the download button.
            ShowBuyButton(pi, TDM.DiscStock[ii.Id].IsHaved);
        }
        else
        {
            conf.MusicDetailImage.RemoveDlcSprite();
        }

        if (isSelected)
        {
            list.SetCenterIndex(idx, anim);
        }
    }

    /// <summary>
    /// セレクト.
    /// </summary>
    /// <param name="idx"></param>
    /// <param name="anim"></param>
    public void SelectItem(int idx, bool anim)
    {
        // Point products share ItemList but have their own detail pane, so SelectPoint handles
        // them.
        if (LD.CurrentCategory == ItemTable.CATEGORY.Point)
        {
            SelectPoint(idx, anim);
            return;
        }

        ShopSceneConfig conf = LD.Config;
        UIDraggableCircularPanel list = conf.ItemList;

        var isSelected = LD.SelectedIndex != idx;
        LD.SelectedIndex = idx;

        //　表示するIDを探す.
        FastValueArray<int> ids = TDM.ItemTable.GetItemListByCategoryType(LD.CurrentCategory);

        bool isUpdate = (LD.SelectedIndex != -1) && (0 < ids.Count);
        conf.ItemCategoryBase.SetActive(isUpdate);
        if (isUpdate)
        {
            int id = ids[LD.SelectedIndex];
            ItemInfo ii;
            ProductInfo pi = TDM.ItemTable.GetSimpleProductByItemId(id, out ii);

            conf.TextTitle.text = conf.ItemDetailName.text = ii.Name;

            conf.ItemDetailImage.SetDlcSpriteNameAndAutoVisible(ii.ImageSelectedName);

            // The level line appears only when the item requires a level above 1.
            if (1 < pi.Item.Level)
            {
                conf.ItemDetailLevelBase.SetActive(true);
                conf.ItemDetailLevel.text = StringTable.Inst[StringTable.ID.ITEMSHOP_003_LEVELLOCK] + ii.Level;
            }
            else
            {
                conf.ItemDetailLevelBase.SetActive(false);
            }

            // The stamina text is empty for status bar skins and both point types. Every other
            // type prints its maximum stamina.
            if (ii.Type != ItemInfo.TYPE.StatusBarSkin &&
                ii.Type != ItemInfo.TYPE.MaxPoint && 
                ii.Type != ItemInfo.TYPE.QPoint)
            {
                conf.ItemDetailStamina.text = string.Format(StringTable.Inst[StringTable.ID.ITEMSHOP_002_ITEMSTAMINA], ii.StaminaMax);
            }
            else
            {
                conf.ItemDetailStamina.text = string.Empty;
            }

            conf.ItemDetailAdvantage.text = ii.Buff.ToString();
            conf.ItemDetailText.text = ii.Description;
            
            // Items never take the download path, so either the sale button or the price button is
            // shown.
            ShowBuyButton(pi, false);
        }

        if (isSelected)
        {
            // List rows hold four cells, so cell 14 centers row 3.
            list.SetCenterIndex(idx/4, anim);
        }
    }

     /// <summary>
    /// セレクト.
    /// </summary>
    /// <param name="idx"></param>
    /// <param name="anim"></param>
    public void SelectPoint(int idx, bool anim)
    {
        // Works like SelectItem over the point pane, with a coloured price line instead of level,
        // stamina and buff.
        ShopSceneConfig conf = LD.Config;
        UIDraggableCircularPanel list = conf.ItemList;

        var isSelected = LD.SelectedIndex != idx;
        LD.SelectedIndex = idx;

        //　表示するIDを探す.
        FastValueArray<int> ids = TDM.ItemTable.GetItemListByCategoryType(LD.CurrentCategory);

        bool isUpdate = (LD.SelectedIndex != -1) && (0 < ids.Count);
        conf.PointCategoryBase.SetActive(isUpdate);
        if (isUpdate)
        {
            int id = ids[LD.SelectedIndex];
            ItemInfo ii;
            ProductInfo pi = TDM.ItemTable.GetSimpleProductByItemId(id, out ii);

            conf.TextTitle.text = conf.ItemDetailName.text = ii.Name;

            conf.PointDetailImage.SetDlcSpriteNameAndAutoVisible(ii.ImageSelectedName);
            conf.PointDetailText.text = ii.Description;

            // The price label is optional in the config. When set, the price gets one of three
            // colour tags: one for real money, one for QPoint and one for any other type.
            if (conf.PointDetailPrice)
            {
                if (pi.Price.Type == Price.TYPE.RealMoney)
                {
                    conf.PointDetailPrice.text = "[ff6600]" + pi.Price.ToString();
                }
                else if (pi.Price.Type == Price.TYPE.QPoint)
                {
                    conf.PointDetailPrice.text = "[f4ec0b]" + pi.Price.ToString();
                }
                else
                {
                    conf.PointDetailPrice.text = "[3AFF85]" + pi.Price.ToString();
                }
            }


            ShowBuyButton(pi, false);
        }

        if (isSelected)
        {
            // Rows hold four cells here too, so cell 5 centers row 1.
            list.SetCenterIndex(idx/4, anim);
        }
    }

    /// <summary>
    /// 購入ボタン表示.
    /// </summary>
    /// <param name="pi"></param>
    /// <param name="isDownload"></param>
    public void ShowBuyButton(ProductInfo pi, bool isDownload)
    {
        // All three button bases are hidden first, so exactly one is visible afterwards: download
        // when isDownload is true, otherwise sale or normal price.
        ShopSceneConfig conf = LD.Config;

        conf.BtnBuyBase      .SetActive(false);
        conf.BtnBuySaleBase  .SetActive(false);
        conf.BtnDownloadBase .SetActive(false);

        if (isDownload)
        {
            conf.BtnDownloadBase.SetActive(true);
        }
        else
        {
            if (pi.IsSale)
            {
                conf.BtnBuySaleBase.SetActive(true);
                // A sale shows both the original value and the sale value, and stretches a stroke
                // texture across the original price.
                conf.TextBuySaleOriginPrice.text = pi.Price.ToValueString(pi.Price.Value);
                conf.TextBuySalePrice      .text = pi.Price.ToValueString(pi.Price.ValueSale);

                UILabel priceLabel = conf.TextBuySaleOriginPrice;
                Transform priceTransform = priceLabel.transform;
                // The label's world width is converted to NGUI local units and divided by the main
                // panel's x scale, and the stroke's x scale is set to that plus 3. A local width
                // of 120 at panel scale 2 gives 60 + 3 = 63.
                float labelWidth = NGUIPosition.ConvertNGUIWorldPosToLocalPos(priceTransform.localToWorldMatrix * priceLabel.relativeSize).x;
                float scaleWidth = labelWidth / conf.MainPanel.transform.localScale.x;

                Vector3 scale = conf.TextureBuySaleStroke.transform.localScale;
                scale.x = scaleWidth + 3.0f;
                conf.TextureBuySaleStroke.transform.localScale = scale;
            }
            else
            {
                conf.BtnBuyBase.SetActive(true);
                conf.TextBuyPrice.text = pi.Price.ToValueString();
            }
        }
    }

    /// <summary>
    /// Counts products flagged new across every shop category, from BundlePack up to but not
    /// including ShopCategoryMaxNum. It is static and reads only TDM, so it needs no open scene. ++
    /// on the enum steps through every integer in that range, so categories must be numbered
    /// consecutively. An id listed in two categories is counted once per listing.
    /// </summary>
    public static uint CalcProductNewCount()
    {
        uint count = 0;

        for (var i = ItemTable.CATEGORY.BundlePack; i < ItemTable.CATEGORY.ShopCategoryMaxNum; ++i)
        {
            FastValueArray<int> ids = TDM.ItemTable.GetItemListByCategoryType(i);
            for (int n = 0, nMax = ids.Count; n < nMax; ++n)
            {
                int id = ids[n];

                ItemInfo ii;
                var pi = TDM.ItemTable.GetSimpleProductByItemId(id, out ii);
                if (pi.IsNew)
                {
                    ++count;
                }
            }
        }

        return count;
    }
}
