using System;
using System.IO;
using UnityEngine;
using TALRARA;

/// <summary>
/// Song select (scene 5): pages of songs, sort, search and random; a song opens the pattern popup,
/// whose start fills TDM.PlayInfo and opens IngameScene.
/// </summary>
public sealed class QuickPlayScene : SceneUnity
{
	public sealed class LoadedData
	{
		public QuickPlaySceneConfig Config;
		public FastValueArray<int> List = new FastValueArray<int>(DiscStock.DISC_MAX_NUM);	// disc ids shown, in page order
		public int CellCount;		// cells per page
		public string SearchText = string.Empty;
	}

	public LoadedData LD = null;

	/// <summary>Kept across opens, so the list comes back in the order last chosen.</summary>
	private static int SortType = GameDefine.ENUM_QP_SORT_TYPE_ID;

	private const string STR_BGM = "bgm/bgm_mainmenu.ogg";

	public QuickPlayScene() : base(GameDefine.ENUM_SCENE_QUICK_PLAY)
	{
	}

	protected override bool OnOpen(object[] param)
	{
		if (!base.OnOpen(param)) return false;

		LD = new LoadedData();
		var conf = LD.Config = GetSceneConfigComponent<QuickPlaySceneConfig>();
		LD.CellCount = conf.Pages[0].MiniEyecatches.Length;

		NGUIScreen.Inst.RepositionAndResize(conf.MainPanel.transform, NGUIScreen.Inst.RootPosition, true, GameDefine.ScreenOption);
		NGUIScreen.Inst.RepositionAndResize(conf.PatternPopup.transform, NGUIScreen.Inst.RootPosition, true, GameDefine.ScreenOption);
		NGUIScreen.Inst.ResetCircularDragPanel(conf.PagePanel, GameDefine.ScreenOption);
		conf.PagePanel.OnEventUpdateData = OnUpdatePage;
		conf.PagePanel.OnEventUpdateNextIndex = OnUpdatePageNavi;
		conf.PageNaviPosTooltip.gameObject.SetActive(false);
		conf.BtnSearchReturn.SetActive(false);
		conf.PatternPopup.gameObject.SetActive(false);

		MainFrame.BeginSceneChange();
		MainFrame.Inst.TopBarFrame.Open();
		MainFrame.Inst.TopBarFrame.ChangeView(SceneId);
		MainFrame.Inst.SubMemuFrame.Open();
		MainFrame.Inst.SubMemuFrame.SetEnableTutorial(TutorialPopup.IMAGE_ID.QuickPlay);
		MainFrame.Inst.QuickMenuFrame.Open();
		MainFrame.Inst.QuickMenuFrame.ChangeView(SceneId);
		MainFrame.Inst.RankingFrame.Open();
		MainFrame.Inst.RankingFrame.SetInfo();
		MainFrame.Inst.BackgroundFrame.Open();
		MainFrame.EndSceneChange();

		// In the order of SceneSfxs.ID (CPat0_Original, CPat1_Premium, CPat2_Signature), played by the pattern popup.
		SceneSfxs.Open(
			"quick_pattern_original",
			"quick_pattern_premium",
			"quick_pattern_signature"
		);
		PlayBgm();
		return true;
	}

	protected override void OnStart(object[] param)
	{
		base.OnStart(param);

		// In-game "select music" comes here under a fade and the loading indicator.
		if (IsFadeOut) CloseFadeOut(true);
		if (LoadingIndicator.IsOpened) LoadingIndicator.Close();

		LoadList();
		// The one bool (back from a play): the list opens on the page of the song just played.
		if (0 < param.Length && (bool)param[0] && -1 != TDM.PlayInfo.DiscId) ShowPage(TDM.PlayInfo.DiscId);
	}

	protected override void OnStop()
	{
		base.OnStop();
		// The pack of the chosen song stays open for IngameScene's key sounds.
		if (GameDefine.ENUM_SCENE_INGAME != SceneManager.NextSceneId) DiscInfo.ClosePackAll();
	}

	protected override void OnClose()
	{
		LD = null;
		base.OnClose();
	}

	public override bool OnBack()
	{
		if (MusicRankingScene.OnBack()) return true;

		QuickPlayPatternPopup popup = LD.Config.PatternPopup;
		if (popup.IsOpened)
		{
			if (QuickPlayPatternPopup.Step.IngameBuffSelect == popup.CurrentStep)
			{
				CommonSfxs.Play(CommonSfxs.ID.Esc);
				popup.ChangeStep(QuickPlayPatternPopup.Step.PatternSelect);
			}
			else
			{
				popup.OnClickBtnClose();
			}
			return true;
		}
		return base.OnBack();
	}

	public override bool OnMessage(int what, object data)
	{
		if (base.OnMessage(what, data)) return true;

		var conf = LD.Config;
		// While the pattern popup is open it takes every message; nothing else registers it.
		if (conf.PatternPopup.IsOpened) return conf.PatternPopup.OnMessage(what, data);

		switch (what)
		{
		case SceneButton.MSG_SCENEBTN_PRESS:
		case SceneButton.MSG_SCENEBTN_RELEASE:
			// The page number tooltip shows while the page navigation is held.
			if (0 > Array.IndexOf(conf.PageNaviPress, (GameObject)data)) break;
			conf.PageNaviPosTooltip.gameObject.SetActive(SceneButton.MSG_SCENEBTN_PRESS == what);
			return true;
		case SceneInput.MSG_SCENEINPUT_SUMMIT:
			SceneInput.InputEvent e = (SceneInput.InputEvent)data;
			if (e.input != conf.SearchKeyboard) break;
			Search(e.text.Trim());
			return true;
		case SceneButton.MSG_SCENEBTN_CLICK:
			GameObject go = (GameObject)data;
			if (go == conf.BtnSortDefault) return SetSort(GameDefine.ENUM_QP_SORT_TYPE_ID);
			if (go == conf.BtnSortDifficulty) return SetSort(GameDefine.ENUM_QP_SORT_TYPE_DIFFICULTY);
			if (go == conf.BtnSortTitle) return SetSort(GameDefine.ENUM_QP_SORT_TYPE_SONG);
			if (go == conf.BtnSortArtist) return SetSort(GameDefine.ENUM_QP_SORT_TYPE_ARTIST);
			if (go == conf.BtnSearch)
			{
				// Opens the keyboard; its submit comes back as SceneInput's message.
				CommonSfxs.Play(CommonSfxs.ID.Ok1);
				conf.SearchKeyboard.selected = true;
				return true;
			}
			if (go == conf.BtnSearchReturn)
			{
				CommonSfxs.Play(CommonSfxs.ID.Esc);
				conf.SearchKeyboard.SetTextForce(string.Empty);
				Search(string.Empty);
				return true;
			}
			if (go == conf.BtnRandom)
			{
				FastValueArray<int> playable = TDM.DiscStock.ExtractList(LD.List, DiscStock.EXTRACT_T.Enabled);
				if (0 < playable.Count)
				{
					int discId = playable[UnityEngine.Random.Range(0, playable.Count)];
					ShowPage(discId);
					OnSelectDisc(discId);
				}
				return true;
			}
			for (int p = 0; p < conf.Pages.Length; ++p)
			{
				QuickPlayPage page = conf.Pages[p];
				for (int i = 0; i < page.MiniEyecatches.Length; ++i)
				{
					if (go != page.MiniEyecatches[i].Button.gameObject) continue;
					OnSelectDisc(page.Locked[i].discId);
					return true;
				}
			}
			break;
		}
		return false;
	}

	/// <summary>Called by the pattern popup's Close: false when a play starts (its pack stays open), true otherwise.</summary>
	public void OnResumeQuickPlayScene(bool isClosePack)
	{
		// Drops the popup's request polling.
		SetState(null);
		if (!isClosePack) return;
		DiscInfo.ClosePackAll();
		PlayBgm();
		LD.Config.PagePanel.Refresh();
	}

	/// <summary>The chart to play: the popup's disc with this pattern.</summary>
	public void SelectPatternType(DiscInfo.PATTERN_TYPE patternType)
	{
		PlayInfo info = TDM.PlayInfo;
		info.Clear();
		info.DiscId = LD.Config.PatternPopup.DiscId;
		info.PatternType = patternType;
		CGameSystem.SelectSong(info.DiscId);
		CGameSystem.SelectPT((int)DiscInfo.ToPatternTypeName(patternType), DiscInfo.ToPatternLine(patternType));
	}

	/// <summary>
	/// Fills the rest of TDM.PlayInfo, sends the play request (IngameScene polls it) and opens
	/// IngameScene once the eyecatch is shown, as ResultScene.Restart does.
	/// </summary>
	public void PlayGameStart(OBRAZODefine.EFFECT_FADE fade, OBRAZODefine.EFFECT_TIMELINE timeline, OBRAZODefine.EFFECT_BLINK blink)
	{
		PlayInfo info = TDM.PlayInfo;
		DiscInfo disc = TDM.DiscStock[info.DiscId];
		info.EffectFade = fade;
		info.EffectTimeline = timeline;
		info.EffectBlink = blink;
		// Only installed songs reach the popup, and the eyecatch file is part of the install.
		info.FullEyecatchPath = disc.FullEyecatchPathFull;
		info.FullEyecatchTexture = new Texture2D(4, 4);
		info.FullEyecatchTexture.LoadImage(File.ReadAllBytes(info.FullEyecatchPath));
		// Empty: IngameScene fetches the chart through the server.
		info.PatternDirectPlayPath = string.Empty;

		LockInput(true);
		CGameSystem.Req_PlayGame();
		LoadingEyecatch eyecatch = LoadingEyecatch.Open(NGUIScreen.Inst.CameraTrans, info.FullEyecatchTexture);
		eyecatch.Show();
		SetState(() =>
		{
			if (eyecatch.Cache.animation.isPlaying) return;
			SetState(null);
			LockInput(false);
			SceneManager.OpenScene(GameDefine.ENUM_SCENE_INGAME, false,
				disc.Name, info.PatternDirectPlayPath, false, 0u, TDM.My.Option.Video, null,
				!TPM.GuestLogin && 5 > TDM.My.TotalPlayCount, TPM.GuestLogin);
		});
	}

	private void PlayBgm()
	{
		if (!BgmPlayer.IsPlaying(STR_BGM)) BgmPlayer.Play(STR_BGM, true, 1.0f);
	}

	private void Search(string text)
	{
		LD.SearchText = text;
		LD.Config.BtnSearchReturn.SetActive(0 < text.Length);
		LoadList();
	}

	private bool SetSort(int sortType)
	{
		CommonSfxs.Play(CommonSfxs.ID.Ok1);
		SortType = sortType;
		LoadList();
		return true;
	}

	/// <summary>The songs of DiscStock in the chosen order, filtered by the search text, as pages.</summary>
	private void LoadList()
	{
		DiscStock stock = TDM.DiscStock;
		stock.UpdateSortAll();
		FixedValueArray<int> sorted =
			(GameDefine.ENUM_QP_SORT_TYPE_DIFFICULTY == SortType) ? stock.SortedList4Difficulty :
			(GameDefine.ENUM_QP_SORT_TYPE_SONG == SortType) ? stock.SortedList4Song :
			(GameDefine.ENUM_QP_SORT_TYPE_ARTIST == SortType) ? stock.SortedList4Artist : stock.SortedList4Id;

		LD.List.Clear();
		for (int i = 0; i < sorted.Count; ++i)
		{
			int discId = sorted[i];
			if (!stock.IsEnableDisc(discId)) continue;
			DiscInfo disc = stock[discId];
			if (0 < LD.SearchText.Length &&
				0 > disc.FullName.IndexOf(LD.SearchText, StringComparison.OrdinalIgnoreCase) &&
				0 > disc.MusicArtist.IndexOf(LD.SearchText, StringComparison.OrdinalIgnoreCase)) continue;
			LD.List.Add(discId);
		}
		LD.Config.PagePanel.SetItemCount((LD.List.Count + LD.CellCount - 1) / LD.CellCount, 0.0f, true);
	}

	private void ShowPage(int discId)
	{
		LD.Config.PagePanel.SetFirstIndex(Math.Max(0, LD.List.IndexOf(discId)) / LD.CellCount, false);
	}

	private void OnUpdatePage(UIDraggableCircularPanel.OnEventUpdateDataParam e)
	{
		QuickPlayPage page = e.dpo.GetComponent<QuickPlayPage>();
		for (int i = 0; i < LD.CellCount; ++i)
		{
			int idx = e.offsetIndex * LD.CellCount + i;
			int discId = (idx < LD.List.Count) ? LD.List[idx] : -1;
			page.Locked[i].discId = discId;
			if (-1 == discId)
			{
				page.MiniEyecatches[i].Disable();
				continue;
			}
			DiscInfo disc = TDM.DiscStock[discId];
			page.MiniEyecatches[i].Enable(disc);
			page.Locked[i].gameObject.SetActive(disc.IsSales || disc.IsLocked);
		}
	}

	private void OnUpdatePageNavi(UIDraggableCircularPanel.OnEventUpdateNextIndexParam e)
	{
		LD.Config.PageNaviPos.Value = (uint)(e.nextIndex + 1);
		LD.Config.PageNaviPosTooltip.Value = (uint)(e.nextIndex + 1);
	}

	/// <summary>
	/// A song on sale goes to the shop, a locked one does nothing, an owned one not yet installed is
	/// downloaded first; then the line scores are fetched and the pattern popup opens.
	/// </summary>
	private void OnSelectDisc(int discId)
	{
		if (-1 == discId) return;
		DiscInfo disc = TDM.DiscStock[discId];
		if (disc.IsLocked) return;
		CommonSfxs.Play(CommonSfxs.ID.Ok2);
		if (disc.IsSales)
		{
			SceneHistory.OpenSceneAndSaveHistory(GameDefine.ENUM_SCENE_SHOP, false, ItemTable.CATEGORY.Music, discId);
			return;
		}
		if (!disc.IsInstalled)
		{
			FastArray<MusicDownloader.DownloadData> lst = new FastArray<MusicDownloader.DownloadData>(4);
			disc.AppendInstall(lst);
			TPM.OpenCustomDownloadProcess(lst, (TPM.STATE state) =>
			{
				if (TPM.STATE.Complete == state) OnSelectDisc(discId);
			});
			return;
		}

		// The popup opens on the line and chart last played, with that line's scores.
		DiscInfo.PATTERN_TYPE last = TDM.PlayInfo.PatternType;
		int line = DiscInfo.ToPatternLine(last);
		LoadingIndicator.Open(true, true);
		CGameSystem.Req_GetLineScore(discId, line);
		SetState(() =>
		{
			int result = CGameSystem.UpdateGS();
			if (0 != result && !CGameSystem.IsError(result)) return;
			SetState(null);
			LoadingIndicator.Close();
			BgmPlayer.Stop(STR_BGM);
			LD.Config.PatternPopup.Open(discId, line, DiscInfo.ToPatternTypeName(last));
		});
	}
}
