// The start's objects, shared by player/Program.cs and the tests: what the game's first Unity scene holds,
// and the prefab layout that a blank placeholder cannot carry (quick play's pages of song cells).
using UnityEngine;

public static class Prototype
{
	/// What the first Unity scene holds: the NGUI screen with its root and camera, the Kakao receiver, and
	/// "Prototype" with Startup (its inspector fields from the arguments) and the updaters.
	public static Startup Build(int scene, GameDefine.BUILD_PLATFORM build, bool test, string chart, int tick)
	{
		JavaStandIns.JavaBridge.Configure();	// the server stand-in's setting (GAME_SERVER_ROOT/SAVE), also for starts past the login
		var screen = new GameObject("NGUIScreen");
		screen.SetActive(false);
		var camera = new GameObject("Camera");
		camera.transform.parent = screen.transform;
		var ngui = screen.AddComponent<NGUIScreen>();
		ngui.Root = screen.AddComponent<UIRoot>();
		ngui.RootObj = screen;
		ngui.RootTrans = screen.transform;
		ngui.Camera = camera.AddComponent<Camera>();
		ngui.CameraUI = camera.AddComponent<UICamera>();
		ngui.CameraTrans = camera.transform;
		screen.SetActive(true);

		new GameObject("kakaodelegate").AddComponent<kakaodelegate>();

		var proto = new GameObject("Prototype");
		proto.SetActive(false);
		var startup = proto.AddComponent<Startup>();
		startup.startScene = scene;
		startup.build = build;
		startup.testMode = test;
		startup.testPatternPath = chart;
		startup.testStartTick = tick;
		proto.AddComponent<BeginUpdater>();
		proto.AddComponent<PostUpdater>();
		proto.AddComponent<PPResDelegate>();
		proto.AddComponent<CoroutineTaskManager>();
		proto.SetActive(true);
		return startup;
	}

	/// The quick play prefab is not written: its page list gets blank rows "0".."n" (the names the list gives them) as
	/// its pages, holding cells as QuickPlayPage reads them (children "1".."n" holding a MiniEyecatch whose texts sit
	/// under its DataRoot, and one child that is not a cell), in place of its blank pages and rows, which have no cells.
	public static void BuildQuickPlayPages(int pageCount = 3, int cellCount = 4)
	{
		var conf = (QuickPlaySceneConfig)Prefab<SceneUnityConfig>("Scenes/QuickPlayScene");
		Transform rows = conf.PagePanel.BasePositionTransfrom;
		foreach (QuickPlayPage blank in conf.Pages)
			Object.DestroyImmediate(blank.gameObject);
		while (rows.childCount > 0)
			Object.DestroyImmediate(rows.GetChild(0).gameObject);
		conf.Pages = new QuickPlayPage[pageCount];
		for (int p = 0; p < pageCount; ++p)
		{
			var page = rows.Find(p.ToString()).gameObject;
			new GameObject("bg").transform.parent = page.transform;
			for (int c = 1; c <= cellCount; ++c)
			{
				var cell = new GameObject(c.ToString());
				var eyecatch = new GameObject("eyecatch") { placeholder = true };
				MiniEyecatch e = eyecatch.AddComponent<MiniEyecatch>();
				e.TitleName.transform.parent = e.ArtistName.transform.parent = e.DataRoot.transform;
				eyecatch.transform.parent = cell.transform;
				cell.transform.parent = page.transform;
			}
			conf.Pages[p] = page.AddComponent<QuickPlayPage>();
		}
	}

	/// The album prefab is not written: its list's rows are the config's cells (AlbumSceneConfig.Cells), their
	/// buttons carry the names AlbumScene matches ("cell", "btn_star"), a cell's texts sit under its enabled or
	/// disabled look, the lyrics under their panel, and the movie page starts hidden.
	public static void BuildAlbum()
	{
		var conf = (AlbumSceneConfig)Prefab<SceneUnityConfig>("Scenes/AlbumScene");
		Transform rows = conf.CellList.BasePositionTransfrom;
		while (rows.childCount > 0)
			Object.DestroyImmediate(rows.GetChild(0).gameObject);
		foreach (AlbumSceneCell cell in conf.Cells)
		{
			cell.transform.parent = rows;
			cell.BtnCell.name = "cell";
			cell.BtnStar.name = "btn_star";
			cell.TextName.transform.parent = cell.TextArtist.transform.parent = cell.EnableObject.transform;
			cell.TextDisableName.transform.parent = cell.TextDisAbleArtist.transform.parent = cell.DisableObject.transform;
		}
		conf.LyricsLabel.transform.parent = conf.LyricsPanel.transform;
		conf.MoviePage.gameObject.SetActive(false);
	}

	/// The option prefab is not written: its switches' check boxes carry SceneCheck, its low-spec popup starts hidden,
	/// its coupon button holds its "btn_cell", and its policy buttons name the texts that the login downloads.
	public static void BuildOptionScene()
	{
		var conf = (OptionSceneConfig)Prefab<SceneUnityConfig>("Scenes/OptionScene");
		foreach (UISwitch s in new[] { conf.SwcVib, conf.SwcSound, conf.SwcVideo, conf.SwcKeySound, conf.SwcKakaoFeed, conf.Swc3Za })
			if (s.Chk.GetComponents<SceneCheck>().Length == 0) s.Chk.gameObject.AddComponent<SceneCheck>();
		conf.LowGamePopup.SetActive(false);
		conf.BtnCoupon.transform.Find("btn_cell");
		string[] texts = { "access_terms_kr", "privacy_policy_view_kr", "operating_policy_view_kr" };
		for (int i = 0; i < texts.Length; ++i)
			conf.DataAccessTerms[i].textPath = "policy/" + texts[i] + ".txt";
	}

	/// The tutorial popup's prefab carries its TutorialPopup (GetSingleton instantiates it without asking for it).
	public static void BuildMainFrame()
	{
		Prefab<TutorialPopup>("CommonWindow/TutorialPopup");
	}

	/// The friends prefabs are not written: their rows' buttons carry the names and depths the code reads:
	/// row/frd1|frd2/panel/chk_fg_select holding check, uncheck, disable; gift row/btn_gift; memo row/base/ok/btn_m_get;
	/// invite row/invite/btn_invite.
	public static void BuildFriendsScene()
	{
		var conf = (FriendsSceneConfig)Prefab<SceneUnityConfig>("Scenes/FriendsScene");
		foreach (Transform row in conf.m_SendGiftPanel.BasePositionTransfrom)
		{
			FriendSlot slot = row.GetComponent<FriendSlot>();
			foreach (FriendSlot.Friend f in new[] { slot.Frd1, slot.Frd2 })
			{
				f.m_MainPanel.transform.parent.name = f == slot.Frd1 ? "frd1" : "frd2";
				f.m_BtnCheckBox.name = "chk_fg_select";
				f.m_BtnCheckBox.transform.parent = f.m_MainPanel.transform;
				f.m_Check.name = "check"; f.m_UnCheck.name = "uncheck"; f.m_Disable.name = "disable";
				f.m_Check.transform.parent = f.m_UnCheck.transform.parent = f.m_Disable.transform.parent = f.m_BtnCheckBox.transform;
			}
		}
		foreach (Transform row in conf.m_RecvGiftPanel.BasePositionTransfrom)
		{
			MemoSlot slot = row.GetComponent<MemoSlot>();
			slot.BtnOk.transform.parent = slot.MemoBase.transform;
			slot.BtnOk.transform.Find("btn_m_get");
		}
		foreach (Transform row in conf.Giftpopup.List.BasePositionTransfrom)
			row.Find("btn_gift");
		var invite = Prefab<InviteFriendsPopup>("CommonWindow/InviteFriendsPopup");
		foreach (Transform row in invite.FriendList.BasePositionTransfrom)
			row.GetComponent<InviteFriendSlot>().BtnInvite.transform.Find("btn_invite");
	}

	/// The my page prefab is not written: its inventory rows hold four cells "0".."3" (MyPageInvenItemSlotRow reads them
	/// at Awake) whose buttons are named "btn_is<n>" (MyPageInventory parses the name and the row's) and buy buttons
	/// "btn_plus"; an equip slot's unuse button sits under its Used object, which an empty slot hides.
	public static void BuildMyPage()
	{
		var conf = (MyPageSceneConfig)Prefab<SceneUnityConfig>("Scenes/MyPageScene");
		foreach (Transform row in conf.Inventory.ListPanel.BasePositionTransfrom)
			for (int i = row.childCount; i < 4; ++i)
			{
				var cell = new GameObject(i.ToString()) { placeholder = true };
				cell.transform.parent = row;
				MyPageInvenItemSlot slot = cell.AddComponent<MyPageInvenItemSlot>();
				slot.Btn.name = "btn_is" + i;
				slot.BtnPlus.name = "btn_plus";
			}
		foreach (MyPageInvenEquipSlot slot in conf.Inventory.ItemEquipSlot)
			slot.BtnUnuse.transform.parent = slot.Used.transform;
	}

	/// The ranking prefabs are not written: each list row holds a RankingSlot as its first child, whose item buttons are
	/// row/slot/SlotItem<n>/itembg_<n> (the scenes parse the row from the great-grandparent).
	public static void BuildRankings()
	{
		var total = (TotalRankingSceneConfig)Prefab<SceneUnityConfig>("Scenes/TotalRankingScene");
		var music = Prefab<MusicRankingScene>("Scenes/MusicRankingScene");
		foreach (UIDraggableCircularPanel list in new[] { total.RankingList, music.RankingList })
			foreach (Transform row in list.BasePositionTransfrom)
			{
				if (row.childCount > 0) continue;
				var cell = new GameObject("slot") { placeholder = true };
				cell.transform.parent = row;
				RankingSlot slot = cell.AddComponent<RankingSlot>();
				slot.BtnSlotItem1.name = "itembg_1";
				slot.BtnSlotItem1.transform.parent = slot.SlotItem1.transform;
				slot.BtnSlotItem2.name = "itembg_2";
				slot.BtnSlotItem2.transform.parent = slot.SlotItem2.transform;
			}
	}

	/// Each UINumber of the prefabs that the scenes set is drawn with digit sprites, children "0".."9" that UINumber
	/// collects at Awake: ten, the digits of the largest value that its setter counts. The rows that the scenes fill
	/// with numbers get their cells first (a scene adds a cell to a blank row only once the row is awake), and a number
	/// that a scene shows and hides with another object sits under it. It runs after the other layouts, whose rows it reaches.
	public static void BuildNumbers()
	{
		var main = Prefab<MainFrame>("CommonWindow/MainFrameWindow");
		var quickPlay = (QuickPlaySceneConfig)Prefab<SceneUnityConfig>("Scenes/QuickPlayScene");
		var result = (ResultSceneConfig)Prefab<SceneUnityConfig>("Scenes/ResultScene");
		var quest = (QuestSceneConfig)Prefab<SceneUnityConfig>("Scenes/QuestScene");
		var myPage = (MyPageSceneConfig)Prefab<SceneUnityConfig>("Scenes/MyPageScene");
		var ingame = (IngameSceneConfig)Prefab<SceneUnityConfig>("Scenes/IngameScene");
		foreach (Transform row in quickPlay.PatternPopup.FriendRankingList.BasePositionTransfrom)
			row.GetComponent<QuickPlayFriendListCell>();
		foreach (Transform row in myPage.Achievement.ListPanel.BasePositionTransfrom)
		{
			MyPageAchiSlot slot = row.GetComponent<MyPageAchiSlot>();
			slot.NumCompleted.transform.parent = slot.BaseCompleted.transform;
			slot.NumNotCompleted.transform.parent = slot.BaseNotCompleted.transform;
		}
		// The quest menu has a slot for each of the three categories, on its page, and the detail's rewards are on the detail page.
		for (int i = 3; i < quest.MenuSlots.Length; ++i)
			Object.DestroyImmediate(quest.MenuSlots[i].gameObject);
		quest.MenuSlots = new[] { quest.MenuSlots[0], quest.MenuSlots[1], quest.MenuSlots[2] };
		foreach (QuestMenuSlot slot in quest.MenuSlots)
		{
			slot.transform.parent = quest.MenuBase.transform;
			slot.NumMaxPoint.transform.parent = slot.ImgMaxPoint.transform;
			slot.NumQPoint.transform.parent = slot.ImgQPoint.transform;
		}
		quest.DetailMaxPointNum.transform.parent = quest.DetailMaxPointImg.transform;
		quest.DetailQPointNum.transform.parent = quest.DetailQPointImg.transform;
		quest.DetailMaxPointImg.transform.parent = quest.DetailQPointImg.transform.parent = quest.DetailBase.transform;
		main.RankingFrame.NumStatusUp.transform.parent = main.RankingFrame.StatusUpBase.transform;
		main.RankingFrame.NumStatusDown.transform.parent = main.RankingFrame.StatusDownBase.transform;
		result.Ranking.NumMyRank.transform.parent = result.Ranking.ImgMyRank.transform;
		ingame.obrazoRenderer.FeverTextBonusNum.transform.parent = ingame.obrazoRenderer.FeverTextBonus_.transform;
		var roots = new Component[] { main, quickPlay, result, quest, myPage, ingame.obrazoRenderer, Prefab<LevelupPopup>("CommonWindow/LevelupPopup"),
			Prefab<SceneUnityConfig>("Scenes/AlbumScene"), Prefab<SceneUnityConfig>("Scenes/TotalRankingScene"), Prefab<MusicRankingScene>("Scenes/MusicRankingScene") };
		foreach (Component root in roots)
			foreach (UINumber number in root.GetComponentsInChildren<UINumber>(true))
				for (int i = number.transform.childCount; i < 10; ++i)
				{
					var digit = new GameObject(i.ToString());
					digit.AddComponent<UISprite>();
					digit.transform.parent = number.transform;
				}
	}

	static T Prefab<T>(string path) where T : Component { return ((GameObject)ResourcesLoader.Load("Prefabs/" + path)).GetComponent<T>(); }

	/// The common popup prefab is not written: each text and button sits under the box or the button row that
	/// CommonPopup shows with it, so that an open popup shows none of the texts of the boxes that it hides; its code
	/// inputs report to the popup.
	public static void BuildCommonPopup()
	{
		var p = Prefab<CommonPopup>("CommonWindow/CommonPopup");
		p.CouponCodeInput.eventReceiver = p.RecommendCodeInput.eventReceiver = p.gameObject;
		foreach (var (box, parts) in new[] {
			(p.DefaultBoxBase, new Component[] { p.DefaultBoxText }), (p.TitleBoxBase, new Component[] { p.TitleBoxTitle, p.TitleBoxText }),
			(p.AchieveBase, new Component[] { p.AchieveText }), (p.CouponBase, new Component[] { p.CouponCodeInput }),
			(p.DownloadBase, new Component[] { p.DownloadText, p.DownloadDetail }), (p.RecommendBase, new Component[] { p.RecommendCount, p.RecommendCodeInput }),
			(p.ScrollBoxBase, new Component[] { p.ScrollBoxTitle, p.ScrollBoxTextList }),
			(p.OneButtonBase, new Component[] { p.OneButtonGray.transform, p.OneButtonGreen.transform, p.OneButtonText }),
			(p.TwoButtonBase, new Component[] { p.TwoButtonGray.transform, p.TwoButtonGreen.transform, p.TwoButtonGrayText, p.TwoButtonGreenText }) })
			foreach (Component part in parts)
				part.transform.parent = box.transform;
	}

	/// The in-game and result prefabs. The in-game buttons, named as IngameSceneConfig.OnButtonMessage reads them, each with the
	/// UIButtonMessage that sends that to the config: pause on the screen; resume, restart and select music
	/// on the pause popup; restart, select music and the item offer on the game-over popup. And the in-game
	/// tutorial (the first plays): its pages turn by a finger drag, which typed input has not, so it has
	/// one page, whose close button shows at once. The result page's life graph line holds two quads for each
	/// of the 600 half-second slots of a play (ResultSceneGraph.MakeLine); the graph's batches draw one sprite of an atlas.
	public static void BuildPlayLayout()
	{
		var conf = (IngameSceneConfig)Prefab<SceneUnityConfig>("Scenes/IngameScene");
		conf.BtnPause.name = IngameSceneConfig.STR_BTN_PAUSE;
		SendsButtonMessage(conf, conf.BtnPause);
		foreach (string name in new[] { IngameSceneConfig.STR_BTN_RESUME, IngameSceneConfig.STR_BTN_RESTART, IngameSceneConfig.STR_BTN_SELECTMUSIC })
			SendsButtonMessage(conf, conf.PopupPause_.transform.Find(name).gameObject);
		foreach (string name in new[] { IngameSceneConfig.STR_BTN_RESTART, IngameSceneConfig.STR_BTN_SELECTMUSIC, IngameSceneConfig.STR_BTN_SHOP })
			SendsButtonMessage(conf, conf.PopupGameOver_.transform.Find(name).gameObject);
		var tutorial = Prefab<IngameTutorialPopup>("CommonWindow/IngameTutorialPopup");
		tutorial.StrTutorialSpriteNames = new[] { tutorial.StrTutorialSpriteNames[0] };
		var result = (ResultSceneConfig)Prefab<SceneUnityConfig>("Scenes/ResultScene");
		result.Result.Graph.GraphLines.QuadCapacity = 2 * 600;
		foreach (UIBatchSprite batch in new UIBatchSprite[] { result.Result.Graph.GraphLines, result.Result.Graph.GraphBG, result.Result.Graph.GraphFever, result.Result.Graph.GraphFeverDot, result.Result.Graph.GraphFeverBG })
		{
			batch.Atlas = batch.GetComponent<UIAtlas>();
			batch.SpriteNames = new[] { batch.name };
		}
		// Its ranking list's rows hold a RankingSlot as their first child (ResultRankingPage reads GetChild(0)).
		foreach (Transform row in result.Ranking.RankingList.BasePositionTransfrom)
			if (row.childCount == 0)
			{
				var cell = new GameObject("slot") { placeholder = true };
				cell.transform.parent = row;
				cell.AddComponent<RankingSlot>();
			}
	}

	static void SendsButtonMessage(IngameSceneConfig conf, GameObject button)
	{
		var message = button.AddComponent<UIButtonMessage>();
		message.target = conf.gameObject;
		message.functionName = "OnButtonMessage";
	}

	/// The shop prefab is not written: its rows' buttons carry the names ShopScene matches ("bp", "mp", "sm";
	/// the item rows' cells "i0".."i3" are made by ShopSmallSlotBase's own FindChild).
	public static void BuildShop()
	{
		var conf = (ShopSceneConfig)Prefab<SceneUnityConfig>("Scenes/ShopScene");
		foreach (Transform row in conf.BundleList.BasePositionTransfrom) row.GetComponent<ShopBundlePackSlot>().Btn.name = "bp";
		foreach (Transform row in conf.MusicPackList.BasePositionTransfrom) row.GetComponent<ShopMusicPackSlot>().Btn.name = "mp";
		foreach (Transform row in conf.MusicList.BasePositionTransfrom) row.GetComponent<ShopMusicSlot>().Btn.name = "sm";
	}
}
