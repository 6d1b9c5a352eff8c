/*
 * Runs the album music-player screen. It builds sorted disc lists, registers each enabled disc's
 * audio file with the native DMAudioPlayer through numeric command codes, and shows the discs in a
 * circular scrolling list with All and Favorite tabs. Button messages drive play, pause, next,
 * previous, repeat, shuffle, seeking, favorites and a movie page, and the selected disc's cover
 * image and lyrics are loaded for display. Two static global tasks tick the player each frame,
 * keep the selection in step with the playing track, and drain native state messages into the
 * scene's update state. While the scene is suspended, a background thread keeps ticking the player
 * instead. OnOpen builds the lists, OnStart selects a tab and registers the tasks, and OnStop
 * removes the tasks, frees native memory and clears the player list.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using UnityEngine;


public sealed class AlbumScene : SceneUnity {
	/// <summary>
	/// Per-open state, created in OnOpen and set to null in OnClose. SelectedId -1 means no disc is
	/// selected. Category is the tab being shown, and CategoryPlay is the tab whose list was last
	/// sent to the player.
	/// </summary>
	public sealed class LoadedData {
		public AlbumSceneConfig Config = null;
		/// <summary>
		/// Ids of enabled discs in song sort order. It is copied before the extraction result is
		/// extended, so it never holds the extra entries that SortList gets.
		/// </summary>
		public FastValueArray<int> EnabledList = null;
		/// <summary>
		/// Enabled discs first, then purchased but not installed, then disabled. This is the list
		/// the All tab displays.
		/// </summary>
		public FastValueArray<int> SortList = null;
		public CATEGORY_TYPE Category = CATEGORY_TYPE.None;
		public CATEGORY_TYPE CategoryPlay = CATEGORY_TYPE.None;
		public int SelectedId = -1;
	}

	public LoadedData LD = null;

	public static string STR_ALBUM_EYECAT_URL = "http://images.example/dmq/viewImg/alb/";
	/// <summary>
	/// Indexed by the new mode value (0 or 1) in OnToggleRepeat; the shuffle array is used the same
	/// way in OnToggleShuffle.
	/// </summary>
	private static readonly string[] STR_BTNIMG_REPEAT = new string[2] { "btn_playrepeat_out", "btn_playrepeat_press" };
	private static readonly string[] STR_BTNIMG_SHUFFLE = new string[2] { "btn_playshuffle_out", "btn_playshuffle_press" };

	/// <summary>
	/// True only while this scene opened the loading indicator for the cover image, so only those
	/// openings are closed here.
	/// </summary>
	public bool IsOpenedEyecatchIndicator = false;
	/// <summary>
	/// A 12-byte unmanaged buffer shared by every OnPopState call. It is allocated lazily on first
	/// use, reused every frame, and freed in OnStop.
	/// </summary>
	private static IntPtr OnPopStateData = IntPtr.Zero;

	public AlbumScene() : base(SCENE.ID) {
		DMAudioPlayer.log_on = false;
	}

	protected override bool OnOpen(object[] param) {
		if(!base.OnOpen(param)) return false;

		LD = new LoadedData();
		var ac = LD.Config = this.GetSceneConfigComponent<AlbumSceneConfig>();

		// The slider callback also fires when code sets sliderValue, so OnAudioSeek filters on
		// user presses.
		ac.SlideTimeControl.onValueChange = OnAudioSeek;
		// The circular list asks for the content of each visible cell by data index as it scrolls.
		ac.CellList.OnEventUpdateData = (e) => {
			OnUpdateCell(e.dpo.GetComponent<AlbumSceneCell>(), e.index);
		};

		NGUIScreen.Inst.RepositionAndResize(ac.MainPanel.transform, NGUIScreen.Inst.RootPosition, true, GameDefine.ScreenOption);
		NGUIScreen.Inst.RepositionAndResize(ac.MoviePage.transform, NGUIScreen.Inst.RootPosition, true, NGUIScreen.OPTION.Default);
		NGUIScreen.Inst.ResetCircularDragPanel(ac.CellList, GameDefine.ScreenOption);
		NGUIScreen.Inst.ResetDragPanel(ac.LyricsPanel, GameDefine.ScreenOption);

		// 내 dj 정보 창 오픈
		if(null != ac.DJView) {
			if(!MainFrame.IsOpen)
				ac.DJView.Setup(TDM.My.DJ.ProfilePhotoUrl, TDM.My.DJ.Name, TDM.My.DJ.Level, TDM.My.ExpRatio);
			ac.DJView.Open();
		}

		// Frame changes are bracketed between BeginSceneChange and EndSceneChange; on iPhone
		// builds the sub menu is closed again right after this.
		MainFrame.BeginSceneChange(); {
			MainFrame.Inst.SubMemuFrame.Open();	// 서브 메뉴
			MainFrame.Inst.SubMemuFrame.SetEnableTutorial(TutorialPopup.IMAGE_ID.None);
			MainFrame.Inst.SubMemuFrame.SetVisibleBanner(true);	// 배너
			MainFrame.Inst.BackgroundFrame.Open();	// 배경 화면
		} MainFrame.EndSceneChange();

		if(GameDefine.BuildPlatform == GameDefine.BUILD_PLATFORM.iPhone)
			MainFrame.Inst.SubMemuFrame.Close();

		// init audio
		DMAudioPlayer.cs_dmaudioplay(SCENE.PLAY_MODE, 0, true);
		DMAudioPlayer.cs_dmaudioplay_arr(SCENE.SHUFFLE, new IntPtr[] { IntPtr.Zero, IntPtr.Zero }, true);
		DMAudioPlayer.cs_dmaudioplay(SCENE.INIT_ORDER, -1, true);
		LoadList();
		return true;
	}

	protected override void OnStart(object[] param) {
		base.OnStart(param);
		var ac = LD.Config;
		BgmPlayer.StopAll();

		// InitCategory sets both Category and CategoryPlay and fills the cell list.
		// ResetDiscId(-1) then hides name, artist and cover and shows the CD image.
		InitCategory(CATEGORY_TYPE.All);
		ResetDiscId(-1);

		SceneManager.AddGlobalTask(OnUpdateCellMoving);
		SceneManager.AddGlobalTask(OnUpdateDMAudio);

		// Lets Unity keep running frames, and so the audio tasks, when the app loses focus.
		// OnStop, OpenMoviePage and OpenAlbumPage switch it back.
		Application.runInBackground = true;
	}

	/// <summary>
	/// Global tasks run whatever scene is current, so this returns unless the album scene is
	/// current and not suspended. ResetDiscId locks the list while it centers a cell; this releases
	/// the lock once the move ends.
	/// </summary>
	private static void OnUpdateCellMoving() {
		var current = SceneManager.GetCurrentScene();
		if(null == current || SCENE.ID != current.SceneId || current.IsSuspended) return;

		var scene = (AlbumScene)current;
		var ac = scene.LD.Config;

		if(ac.CellList.IsLock) {
			if(!ac.CellList.IsMoving)
				ac.CellList.IsLock = false;
		}
	}

	/// <summary>
	/// Ticks the player with the frame time, then compares its current play index with SelectedId.
	/// When the player has moved to another track, for example after NEXT, ResetDiscId updates the
	/// screen. Play and pause buttons are swapped only when they disagree with the state.
	/// </summary>
	private static void OnUpdateDMAudio() {
		var current = SceneManager.GetCurrentScene();
		if(null == current || SCENE.ID != current.SceneId || current.IsSuspended) return;

		var scene = (AlbumScene)current;
		var ac = scene.LD.Config;

		DMAudioPlayer.cs_dmaudioplay_f(SCENE.UPDATE_DT, Time.deltaTime, false);
		int didx = DMAudioPlayer.cs_dmaudioplay(SCENE.CURPLAY_IDX, 0, false);
		if(scene.LD.SelectedId != didx) scene.ResetDiscId(didx);

		bool isPlaying = (1 == DMAudioPlayer.cs_dmaudioplay(SCENE.IS_PLAYING, 0, false));
		if(isPlaying && ac.BtnPlay.activeSelf) {
			ac.BtnPlay.SetActive(false);
			ac.BtnPause.SetActive(true);
		} else if(!isPlaying && ac.BtnPause.activeSelf) {
			ac.BtnPlay.SetActive(true);
			ac.BtnPause.SetActive(false);
		}

		OnPopState(scene);
	}

	/// <summary>
	/// Drains every queued native message. Each non-zero POP_PROC return means the buffer now holds
	/// one StateData. RUNNING installs OnUpdateAudioControl as the per-frame state, FINISHED or
	/// NOT_PROCESS clears it, and any other code is skipped.
	/// </summary>
	public static void OnPopState(AlbumScene thiz) {
		if(IntPtr.Zero == OnPopStateData) OnPopStateData = Marshal.AllocHGlobal(12);
			
		while(IntPtr.Zero != DMAudioPlayer.cs_dmaudioplay_p(SCENE.POP_PROC, OnPopStateData, false)) {
			var data = (DMAudioPlayer.StateData)Marshal.PtrToStructure(OnPopStateData, typeof(DMAudioPlayer.StateData));
			switch(data.state) {
			case SCENE.STATE_RUNNING:
				thiz.SetState(thiz.OnUpdateAudioControl);
				break;
			case SCENE.STATE_FINISHED:
			case SCENE.MSGCODE_NOT_PROCESS:
				thiz.SetState(null);
				break;
			}
		}
	}

	/// <summary>
	/// Teardown order: the background thread is stopped and the tasks removed before the shared
	/// buffer is freed and the native list cleared.
	/// </summary>
	protected override void OnStop() {
		base.OnStop();
		var ac = LD.Config;

		if(LoadingIndicator.IsOpened) {
			var pos = (Vector2)ac.ImgEyecat.transform.localPosition;
			// An indicator sitting at the cover image position is closed even when the flag is
			// false.
			if(IsOpenedEyecatchIndicator || pos == LoadingIndicator.CurPos) LoadingIndicator.Close();
			IsOpenedEyecatchIndicator = false;
		}

		CloseAudioThread();
		SceneManager.RemoveGlobalTask(OnUpdateCellMoving);
		SceneManager.RemoveGlobalTask(OnUpdateDMAudio);
		if(IntPtr.Zero != OnPopStateData) {
			Marshal.FreeHGlobal(OnPopStateData);
			OnPopStateData = IntPtr.Zero;
		}

		DMAudioPlayer.cs_dmaudioplay(SCENE.LIST_CLR, 0, true);
		// The texture is detached before Destroy. A failing Destroy only logs a warning, so the
		// rest of the teardown still runs.
		if(null != ac.ImgEyecat.mainTexture) {
			var oldTexture = ac.ImgEyecat.mainTexture;
			ac.ImgEyecat.mainTexture = null;
			try { UnityEngine.Object.Destroy(oldTexture); } catch(Exception e) {
				Debug.LogWarning(e);
			}
		}

		DiscInfo.ClosePackAll();
		Application.runInBackground = false;
	}

	protected override void OnClose() {
		// LD is cleared before the base close, so nothing after this point may use LoadedData.
		// Assets freed here become unused and are unloaded.
		LD = null;
		base.OnClose();
		Resources.UnloadUnusedAssets();
	}

	/// <summary>
	/// While the movie page is open, Back returns to the album page and consumes the event.
	/// Otherwise the base handling decides.
	/// </summary>
	public override bool OnBack() {
		var ac = LD.Config;
		if(ac.MoviePage.IsOpen) {
			CommonSfxs.Play(CommonSfxs.ID.Esc);
			OpenAlbumPage();
			return true;
		}

		return base.OnBack();
	}

	public override bool OnMessage(int what, object data) {
		if(base.OnMessage(what, data)) return true;

		var ac = LD.Config;
		// While the movie page is open, it receives every message the base did not take.
		if(ac.MoviePage.IsOpen) return ac.MoviePage.OnMessage(what, data);

		switch(what) {
		// Press, release and click all run the same dispatch below.
		case SceneButton.MSG_SCENEBTN_PRESS:
		case SceneButton.MSG_SCENEBTN_RELEASE:
		case SceneButton.MSG_SCENEBTN_CLICK: {
				GameObject o = (GameObject)data;
				if(o == ac.BtnBack)
					return OnBack();
				else if(o == ac.BtnPlay) {
					// SelectedId of -1 means nothing has played yet, and a missing audio task means
					// playback was stopped, so the press builds the play list and starts at the
					// first track instead of resuming.
					if(LD.SelectedId != -1 && SceneManager.IsAddedGlobalTask(OnUpdateDMAudio))
						ResumeAudio();
					else
						FirstPlayAudio();
					return true;
				} else if(o == ac.BtnPause) {
					PauseAudio();
					return true;
				} else if(o == ac.BtnPrev) {
					PrevAudio();
					return true;
				} else if(o == ac.BtnNext) {
					NextAudio();
					return true;
				} else if(o == ac.BtnLoop) {
					OnToggleRepeat();
					return true;
				} else if(o == ac.BtnShuffle) {
					OnToggleShuffle();
					return true;
				} else if(o == ac.BtnTabAllList) {
					SetCategory(CATEGORY_TYPE.All);
					return true;
				} else if(o == ac.BtnTabFavList) {
					SetCategory(CATEGORY_TYPE.Favorite);
					return true;
				} else if(o == ac.SlideTimeControlThumb) {
					return true;
				} else if(o == ac.BtnEyecat || o == ac.LyricsDragDummy) {
					// Ignored while the list is scrolling, so a drag that ends on the cover does
					// not toggle lyrics.
					if(!ac.CellList.IsMoving) OnToggleEyecat();
					return true;
				} else if(o == ac.BtnEyecatShop) {
					CommonSfxs.Play(CommonSfxs.ID.Ok2);

					// The shop opens on the Music category with the selected disc id, and history
					// is saved so it can return here.
					var paramData = new object[2] { ItemTable.CATEGORY.Music, LD.SelectedId };
					SceneHistory.OpenSceneAndSaveHistory(SCENE.ITEM_SHOP_ID, false, paramData);
					return true;

				} else if(o == ac.BtnMovie) {
					CommonSfxs.Play(CommonSfxs.ID.Ok2);
					OpenMoviePage(LD.SelectedId);
					return true;
				} else if((o).name.CompareTo("cell") == 0) {
					int cellIdx = -1;
					for(int i = 0, len = ac.Cells.Length; i < len; ++i) {
						if(o != ac.Cells[i].BtnCell) continue;
						cellIdx = i;
						break;
					}
					if(cellIdx != -1) OnSelectCell(cellIdx);
					return true;
				} else if((o).name.CompareTo("btn_star") == 0) {
					int cellIdx = -1;
					for(int i = 0, len = ac.Cells.Length; i < len; ++i) {
						if(o != ac.Cells[i].BtnStar) continue;
						cellIdx = i;
						break;
					}
					if(cellIdx != -1) OnToggleCellFavorite(cellIdx);
					return true;
				}
				break;
			}
		}
		return false;
	}


	/// <summary>
	/// Per-frame state while the player reports RUNNING. It returns while suspended and only reads
	/// the player when it is playing or paused.
	/// </summary>
	public void OnUpdateAudioControl() {
		var ac = LD.Config;

		if(IsSuspended) return;
		bool isPlaying = (1 == DMAudioPlayer.cs_dmaudioplay(SCENE.IS_PLAYING, 0, false));
		bool isPause = (1 == DMAudioPlayer.cs_dmaudioplay(SCENE.IS_PAUSE, 0, false));
		if(isPlaying || isPause) {
			if(!ac.SlideTimeControl.isPress) {
				// Seconds split into minutes and seconds, e.g. 125.7 gives tmin 2 and tsec 5.
				float soundTime = DMAudioPlayer.cs_dmaudioplay_f(SCENE.GET_PROGRESS, 0, false);	// 초단위
				int tmin = (int)(soundTime / 60);
				int tsec = (int)(soundTime - (tmin * 60));
				ac.NumTimeControlMin.Value = (uint)tmin;
				ac.NumTimeControlSec.Value = (uint)tsec;

				// Skipped while the slider is held or was held on the last update, so playback
				// progress does not overwrite a user drag.
				if(!ac.SlideTimeControl.isPressLastUpdate) {
					ac.SlideTimeControl.sliderValue = DMAudioPlayer.cs_dmaudioplay_f(SCENE.GET_PROGRESS_RATIO, 0, false);
				}
			}
		}

		// The gauge follows the thumb's x position over the slider width, e.g. 150 / 300 gives
		// 0.5. This runs even when nothing is playing.
		float fillAmount = (ac.SlideTimeControlThumb.transform.localPosition.x / ac.SlideTimeControl.fullSize.x);
		if(fillAmount != ac.SlideTimeControlGauge.fillAmount) {
			ac.SlideTimeControlGauge.fillAmount = fillAmount;
		}
	}

	// 셀 선택 시 정책
	private void OnSelectCell(int cellIdx) {
		// Only disc ids above 0 are handled. A purchased but uninstalled disc asks to download
		// first. Otherwise the current tab's enabled list is sent to the player and the disc plays
		// if it is in that list. An unpurchased disc is shown as selected with audio stopped and
		// the audio task removed.
		var ac = LD.Config;
		AlbumSceneCell cell = ac.Cells[cellIdx];
		int discId = cell.DiscId;
		DiscInfo disc = TDM.DiscStock[discId];

		if(0 < discId) {
			if(disc.IsPurchased && !disc.IsInstalled) {
				CommonPopup.OpenTwoBtnAnim(null,
					StringTable.Inst[StringTable.ID.ITEMSHOP_POPUP_016_DOWNLOAD_QUESTION],
					true,
					StringTable.Inst[StringTable.ID.COMMON_MB_001_OK],
					StringTable.Inst[StringTable.ID.COMMON_MB_002_CANCEL],
					x => {
						if(x.ok) {
							// Clears the control update state for the duration of the download.
							SetState(null);

							FastArray<MusicDownloader.DownloadData> lst = new FastArray<MusicDownloader.DownloadData>(32);
							disc.AppendInstall(lst);

							TPM.OpenCustomDownloadProcess(lst, (TPM.STATE state) => {
								// The collection is reloaded whatever state the download ends in;
								// the list is rebuilt and the disc played only on Complete.
								TDM.My.DiscCollection.LoadAll();

								if(state == TPM.STATE.Complete) {
									StopAudio();
									LoadList();

									LD.CategoryPlay = LD.Category;
									ReloadPlayback(discId, GetCategoryList(LD.Category, true));
									// After LoadList re-registers the installed disc, its order is
									// looked up and playback restarts from it.
									int order = DMAudioPlayer.cs_dmaudioplay(SCENE.GET_ORDER_OF_IDX, discId, true);
									if(order != -1) {
										StopAudio();

										DMAudioPlayer.cs_dmaudioplay(SCENE.INIT_ORDER, order, true);
										PlayAudio();
									}
								}
							});
						}
					});
			} else {
				LD.CategoryPlay = LD.Category;
				ReloadPlayback(discId, GetCategoryList(LD.Category, true));
				int order = DMAudioPlayer.cs_dmaudioplay(SCENE.GET_ORDER_OF_IDX, discId, true);
				if(order != -1) {
					StopAudio();

					DMAudioPlayer.cs_dmaudioplay(SCENE.INIT_ORDER, order, true);
					PlayAudio();
				} else if(!disc.IsPurchased) {
					// Removing the task stops OnUpdateDMAudio from resetting the selection back to
					// the playing index.
					if(SceneManager.IsAddedGlobalTask(OnUpdateDMAudio)) SceneManager.RemoveGlobalTask(OnUpdateDMAudio);
					ResetDiscId(disc.Id);
					StopAudio();
				} else {
					Debug.LogWarning("Exception. order is -1");
				}
			}
		}
	}

	/// <summary>
	/// Selecting -1 hides the controls and shows the CD image. A sales disc enables name and artist
	/// but hides the cover button and disables the movie button.
	/// </summary>
	private void ResetDiscId(int discId) {
		LD.SelectedId = discId;
		var ac = LD.Config;

		bool enableControler = (-1 != discId);
		bool showDiscImage = (!enableControler);
		bool containSalesList = (enableControler && TDM.DiscStock[discId].IsSales);
		// e.g. a sales disc: enableControler true, showDiscImage false, containSalesList true,
		// showEyeCatch false.
		bool showEyeCatch = (enableControler && !containSalesList);

		ac.TextName.gameObject.SetActive(enableControler);
		ac.TextArtist.gameObject.SetActive(enableControler);
		ac.ImgEyecatCd.gameObject.SetActive(showDiscImage);
		ac.BtnEyecat.gameObject.SetActive(showEyeCatch);
		ac.BtnMovieComponent.enabledImmediate = showEyeCatch;
		// Cover and shop colliders stay off until ResetAlbumEyecatchTexture turns them on.
		ac.BtnEyecat.collider.enabled = false;
		ac.BtnEyecatShop.collider.enabled = false;

		// A cell found in the current tab is centered and the list locked until the move ends.
		// Otherwise every selection highlight is cleared.
		int idx = FindCellIdx(discId, LD.Category);
		if(idx != -1) {
			ac.CellList.SetCenterIndex(idx, true);
			ac.CellList.IsLock = true;
		} else {
			for(int i = 0, len = ac.Cells.Length; i < len; ++i) {
				if(ac.Cells[i].IsSelect) {
					ac.Cells[i].UpdateSelect(false);
				}
			}
		}

		ResetAlbumEyecatch();
		ResetAudioControl();
	}

	/// <summary>
	/// For a selected disc, sets name and artist, starts the cover image load and loads lyrics only
	/// for purchased, installed discs. With no selection, clears both.
	/// </summary>
	private void ResetAlbumEyecatch() {
		if(LD.SelectedId != -1) {
			var disc = TDM.DiscStock[LD.SelectedId];
			var ac = LD.Config;

			ac.TextName.text = disc.FullName;
			ac.TextArtist.text = disc.MusicArtist;
			var curScId = SceneManager.CurrentSceneId;

			// SB is a shared builder, so it is reset to length 0 before every string is built.
			SB.Length = 0;
			string sdPath = SB.Append("alb/")
				.Append(disc.Name).Append(".png").ToString();
			SB.Length = 0;
			string url = SB.Append(STR_ALBUM_EYECAT_URL)
				.Append(disc.Name).Append(".png").ToString();

			if(!LoadingIndicator.IsOpened) {
				LoadingIndicator.OpenEx(false, false, ac.ImgEyecat.transform.localPosition);
				IsOpenedEyecatchIndicator = true;
			}
			// The id is captured so a callback for an earlier selection can be discarded by
			// ResetAlbumEyecatchTexture.
			int discId = LD.SelectedId;
			WWWImage.LoadFrom_FILE_or_WWW_Solo(url, sdPath, 0, 2048, false, (WWWImage.Result ret) => {
				OnSetAlbumEyecatchTexture(ret, discId);
			});

			if(disc.IsPurchased && disc.IsInstalled) {
				int sndIdx = DMAudioPlayer.cs_dmaudioplay(SCENE.GET_GLOBAL_SNDPATH, 0, true);
				if(sndIdx != -1) {
					SB.Length = 0;
					// e.g. sndIdx 3 and disc name "abc" give "3:/abc.txt".
					string uri = SB.Append(sndIdx).Append(':').Append('/').Append(disc.Name).Append(".txt").ToString();
					try {
						NFL.Load(SCENE.LYRICS_REQID, 0, uri, (NFL.Result ret) => {
							if(ret[0].IsSucceed)
								ResetAlbumLyrics(ret[0].Utf8WithoutBom);
							else
								ResetAlbumLyrics(string.Empty);
						});
					} catch(Exception e) {
						Debug.LogWarning(e.StackTrace);
					}
				} else {
					ResetAlbumLyrics(string.Empty);
				}
			} else {
				ResetAlbumLyrics(string.Empty);
			}
		} else {
			ResetAlbumEyecatchTexture(null, LD.SelectedId);
			ResetAlbumLyrics(string.Empty);
		}
	}

	/// <summary>
	/// When the scene is no longer current, only the indicator is closed and the texture is not
	/// applied.
	/// </summary>
	private void OnSetAlbumEyecatchTexture(WWWImage.Result ret, int discId) {
		if(SceneManager.CurrentSceneId == SCENE.ID) {
			ResetAlbumEyecatchTexture(ret.Value.Texture, discId);
		} else if(IsOpenedEyecatchIndicator) {
			LoadingIndicator.Close();
			IsOpenedEyecatchIndicator = false;
		}
	}

	/// <summary>
	/// The indicator is closed even for a stale result. The texture is applied only when discId
	/// still matches the selection, and the old texture is destroyed first.
	/// </summary>
	private void ResetAlbumEyecatchTexture(Texture texture, int discId) {
		var ac = LD.Config;

		if(IsOpenedEyecatchIndicator) {
			LoadingIndicator.Close();
			IsOpenedEyecatchIndicator = false;
		}

		if(LD.SelectedId != discId) return;

		if(ac.ImgEyecat.mainTexture) {
			Texture temp = ac.ImgEyecat.mainTexture;

			try { UnityEngine.Object.Destroy(temp); } catch(Exception e) {
				Debug.LogWarning(e);
			}
		}

		bool isSales = (LD.SelectedId != -1) && TDM.DiscStock[LD.SelectedId].IsSales;

		ac.ImgEyecat.mainTexture = texture;
		ac.ImgEyecat.enabled = (null != texture);
		ac.ImgEyecat.gameObject.SetActive(null != texture);

		// Lyrics are hidden on every cover change; sales discs show the dark overlay and the shop
		// button instead.
		ac.LyricsPanel.gameObject.SetActive(false);
		ac.ImgEyecatBlack.gameObject.SetActive(isSales);
		ac.BtnEyecatShop.gameObject.SetActive(isSales);
		ac.BaseEyecatShop.SetActive(isSales);
		ac.BtnEyecat.collider.enabled = true;
		ac.BtnEyecatShop.collider.enabled = true;
		ac.BtnEyecatShop.GetComponent<UIButton>().UpdateColor(true, true);

		// The CD image fills in whenever no texture is shown, including a null or failed load.
		ac.ImgEyecatCd.gameObject.SetActive(null == texture);
	}

	/// <summary>
	/// Scrolls the lyrics to the top, sets the text, then sizes the invisible drag target to the
	/// label's local size. The clip softness is added in y so the soft edge can also be dragged.
	/// </summary>
	private void ResetAlbumLyrics(string text) {
		var ac = LD.Config;
		ac.LyricsPanel.ResetFirstPosition();
		ac.LyricsLabel.text = text;

		Vector3 scale = NGUIPosition.ConvertNGUIWorldPosToLocalPos(
				ac.LyricsLabel.cachedTransform.localToWorldMatrix * ac.LyricsLabel.relativeSize);

		scale.y += ac.LyricsPanel.panel.clipSoftness.y;
		scale.z = 1.0f;
		ac.LyricsDragDummy.transform.localScale = scale;
	}

	/// <summary>
	/// Zeroes the time display and gauge. Slider, thumb and the play/pause choice follow whether
	/// the player has a global sound node.
	/// </summary>
	private void ResetAudioControl() {
		var ac = LD.Config;

		ac.NumTimeControlMin.Value = 0;
		ac.NumTimeControlSec.Value = 0;

		ac.SlideTimeControl.sliderValue = 0;
		ac.SlideTimeControlGauge.fillAmount = 0;

		bool isPlaying = 1 == DMAudioPlayer.cs_dmaudioplay(SCENE.HAS_GLOBAL_SNDNODE, 0, true);

		ac.SlideTimeControl.enabled = isPlaying;
		ac.SlideTimeControlThumb.SetActive(isPlaying);

		ac.BtnPlay.SetActive(!isPlaying);
		ac.BtnPause.SetActive(isPlaying);
	}

	private void OnAudioSeek(float value) {
		var ac = LD.Config;
		// Only user drags seek, since a value set by code does not set isPressLastUpdate. The
		// value is a 0 to 1 ratio, and the display is refreshed at once.
		if(ac.SlideTimeControl.isPressLastUpdate) {
			DMAudioPlayer.cs_dmaudioplay_f(SCENE.SET_PROGRESS_RATIO, value, true);
			OnUpdateAudioControl();
		}
	}

	public void OnUpdateMovie() {
		var ac = LD.Config;
		ac.MoviePage.UpdateMovie();
	}

	/// <summary>
	/// Writes ASCII bytes plus a terminating zero, so characters outside ASCII become '?' under
	/// .NET's ASCII encoding. The string must be shorter than nativeAnsiSize - 1 bytes: with 512, a
	/// 510-character string fits, while 511 characters returns false and leaves the buffer
	/// untouched.
	/// </summary>
	public static bool StringToNativeAnsi(string src, IntPtr dest, int nativeAnsiSize) {
		byte[] bytes = System.Text.Encoding.ASCII.GetBytes(src);
		// Because of null termination.
		if(bytes.Length + 1 < nativeAnsiSize) {
			Marshal.Copy(bytes, 0, dest, bytes.Length);
			var nullPoint = new IntPtr(dest.ToInt64() + bytes.Length);
			Marshal.WriteByte(nullPoint, 0);
			return true;
		}
		return false;
	}

	/// <summary>
	/// Rebuilds EnabledList and SortList, then clears the native list and registers one node per
	/// enabled disc.
	/// </summary>
	private void LoadList() {
		TDM.DiscStock.UpdateSortAll();
		TDM.My.DiscCollection.LoadAll();
		var lst_all = TDM.DiscStock.SortedList4Song;

		FastValueArray<int> sub_enabled = TDM.DiscStock.ExtractList(lst_all, DiscStock.EXTRACT_T.Enabled);
		LD.EnabledList = FastValueArray<int>.Copy(sub_enabled);

		FastValueArray<int> sub_not_ins = TDM.DiscStock.ExtractList(lst_all, DiscStock.EXTRACT_T.PurchasedAndNotInstalled);
		FastValueArray<int> sub_disabled = TDM.DiscStock.ExtractList(lst_all, DiscStock.EXTRACT_T.Disabled);

		sub_enabled.AddRange(sub_not_ins.ToArray(), 0, sub_not_ins.Count);
		sub_enabled.AddRange(sub_disabled.ToArray(), 0, sub_disabled.Count);
		LD.SortList = sub_enabled;

		DMAudioPlayer.cs_dmaudioplay(SCENE.LIST_CLR, 0, true);			// 재생 순서 초기화
		IntPtr[] pars = new IntPtr[5];
		if(0 < LD.EnabledList.Count) {
			// Both 512-byte buffers are reused for every disc because each ADD_NODE call is made
			// before the next fill. They are freed after the loop; with no enabled discs nothing
			// is allocated.
			pars[1] = Marshal.AllocHGlobal(512);		// BUFFER TEMP
			pars[2] = Marshal.AllocHGlobal(512);		// BUFFER TEMP2

			for(int i = 0; i < LD.EnabledList.Count; ++i) {
				int did = LD.EnabledList[i];

				var di = TDM.DiscStock[did];
				SB.Length = 0;
				// Each node gets the disc id, "<name>.a.ogg", the install directory, a zero slot
				// and 1 in the last slot.
				string sndpath = SB.Append(di.Name).Append(".a.ogg").ToString();
				string aud_root_dir = di.InstallPathFull;
				pars[0] = new IntPtr(did);
				StringToNativeAnsi(sndpath, pars[1], 512);
				StringToNativeAnsi(aud_root_dir, pars[2], 512);
				pars[3] = IntPtr.Zero;
				pars[4] = new IntPtr(1);	// isFirst
				DMAudioPlayer.cs_dmaudioplay_arr(SCENE.ADD_NODE, pars, true);
			}
			Marshal.FreeHGlobal(pars[1]);
			Marshal.FreeHGlobal(pars[2]);
		}
	}

	private void InitCategory(CATEGORY_TYPE category) {
		// Only InitCategory sets CategoryPlay; a tab change through SetCategory keeps the played
		// list.
		LD.CategoryPlay = category;
		this.SetCategory(category);
	}

	// SetCategory 후 UpdateCategoryList 호출
	private void SetCategory(CATEGORY_TYPE category) {
		LD.Category = category;
		var ac = LD.Config;
		// The active tab's button is hidden and its selected image shown in its place.
		ac.BtnTabAllList.gameObject.SetActive(CATEGORY_TYPE.All != category);
		ac.BtnTabFavList.gameObject.SetActive(CATEGORY_TYPE.Favorite != category);
		ac.ImgTabAllListSelect.gameObject.SetActive(!ac.BtnTabAllList.activeSelf);
		ac.ImgTabFavListSelect.gameObject.SetActive(!ac.BtnTabFavList.activeSelf);
		UpdateCategoryList();
	}

	/// <summary>
	/// The item count comes from the full category list. When a disc is selected and
	/// IS_EXIST_NODE_PLAYING is 1, the list scrolls to that disc's cell; otherwise it starts at 0.
	/// </summary>
	private void UpdateCategoryList() {
		var ac = LD.Config;
		FastValueArray<int> lst = GetCategoryList(LD.Category, false);
		UIDraggableCircularPanel cp = ac.CellList;

		float newCenterMove = 0.0f;
		int isplaying_all = DMAudioPlayer.cs_dmaudioplay(SCENE.IS_EXIST_NODE_PLAYING, 0, true);
		if(LD.SelectedId != -1 && isplaying_all == 1) {
			int idx = FindCellIdx(LD.SelectedId, LD.Category);
			if(idx != -1)
				newCenterMove = cp.CalcCenterScrollPos(idx);
			else
				Debug.Log("FindCellIdx = -1");
		}

		cp.SetItemCount(lst.Count, newCenterMove, true);
	}

	/// <summary>
	/// All returns the enabled-only or full list. Favorite returns the same list whatever
	/// enableOnly says. None returns null.
	/// </summary>
	private FastValueArray<int> GetCategoryList(CATEGORY_TYPE category, bool enableOnly) {
		switch(category) {
		case CATEGORY_TYPE.All:
			return enableOnly ? LD.EnabledList : LD.SortList;
		case CATEGORY_TYPE.Favorite:
			return TDM.My.DiscCollection.AlbumFavoriteList;
		}
		return null;
	}

	/// <summary>
	/// Replaces the player's global list with the given ids in order, then rebuilds the shuffle
	/// array for that list. When the selected disc is in the list, it becomes the current order.
	/// </summary>
	private void ReloadPlayback(int selectedDiscId, FastValueArray<int> list) {
		// 플레이 리스트 초기화
		DMAudioPlayer.cs_dmaudioplay(SCENE.INIT_GLOBAL_SNDLIST, 0, true);

		// 플레이 리스트 등록
		for(int i = 0; i < list.Count; ++i) {
			int id = list[i];
			DMAudioPlayer.cs_dmaudioplay(SCENE.ADD_NODE_OF_IDX, id, true);
		}

		// 전체 리스트 기준으로 셔플 상태 갱신
		DMAudioPlayer.cs_dmaudioplay(SCENE.RESET_SHUFFLE_ARR, 0, true);
		if(selectedDiscId != -1) {
			int order = DMAudioPlayer.cs_dmaudioplay(SCENE.GET_ORDER_OF_IDX, selectedDiscId, true);
			if(order != -1) {
				DMAudioPlayer.cs_dmaudioplay(SCENE.INIT_ORDER, order, true);
			}
		}
	}

	/// <summary>
	/// Searches the full category list, the same one OnUpdateCell indexes, so the result is a cell
	/// data index. It returns -1 for no selection or no match.
	/// </summary>
	private int FindCellIdx(int discId, CATEGORY_TYPE category) {
		if(discId != -1) {
			FastValueArray<int> lst = GetCategoryList(category, false);
			for(int i = 0, cnt = lst.Count; i < cnt; ++i) {
				if(discId == lst[i])
					return i;
			}
		}
		return -1;
	}

	private void OnUpdateCell(AlbumSceneCell cell, int dataIdx) {
		FastValueArray<int> lst = GetCategoryList(LD.Category, false);
		if(dataIdx < lst.Count) {
			int discId = lst[dataIdx];
			// The last argument is true when the disc is not owned or is locked.
			cell.OpenAndUpdate(discId, LD.SelectedId, (!TDM.DiscStock[discId].IsHaved || TDM.DiscStock[discId].IsLocked) ? true : false);
		} else
			cell.Close();
	}

	/// <summary>
	/// Saves favorites at once. On the All tab only the star changes. On the Favorite tab the list
	/// itself changes, so a playing disc being removed is stopped, the player list is rebuilt from
	/// favorites and the cell count refreshed.
	/// </summary>
	private void OnToggleCellFavorite(int cellIdx) {
		var ac = LD.Config;
		var cell = ac.Cells[cellIdx];
		int discId = cell.DiscId;
		bool isFav = !cell.IsFavorite;
		TDM.My.DiscCollection.SetFavorite(discId, isFav);
		TDM.My.DiscCollection.SaveFavoriteList();

		switch(LD.Category) {
		case CATEGORY_TYPE.All:
			cell.UpdateFavorite(isFav);
			break;

		case CATEGORY_TYPE.Favorite:
			if(discId == LD.SelectedId) {
				StopAudio();
			}
			ReloadPlayback(LD.SelectedId, GetCategoryList(CATEGORY_TYPE.Favorite, true));
			this.UpdateCategoryList();
			break;
		}
	}

	/// <summary>
	/// Does nothing while the shop button is shown. Otherwise the dark overlay and the lyrics panel
	/// toggle together.
	/// </summary>
	private void OnToggleEyecat() {
		var ac = LD.Config;
		if(ac.BtnEyecatShop.activeSelf) return;

		bool isEnableLyric = !ac.ImgEyecatBlack.gameObject.activeSelf;
		ac.ImgEyecatBlack.gameObject.SetActive(isEnableLyric);
		ac.LyricsPanel.gameObject.SetActive(isEnableLyric);
	}

	private void PlayAudio() {
		int res = DMAudioPlayer.cs_dmaudioplay(SCENE.PLAY, 0, true);
		// A non-zero PLAY result is followed by RESUME.
		if(res != 0) {
			int res2 = DMAudioPlayer.cs_dmaudioplay(SCENE.RESUME, 0, true);
		}

		// The audio task is added again if OnSelectCell removed it.
		if(!SceneManager.IsAddedGlobalTask(OnUpdateDMAudio)) SceneManager.AddGlobalTask(OnUpdateDMAudio);
	}

	private void StopAudio() {
		DMAudioPlayer.cs_dmaudioplay(SCENE.STOP, 0, true);
	}

	private void PauseAudio() {
		// PAUSE with 1 pauses and with 0 resumes (ResumeAudio).
		DMAudioPlayer.cs_dmaudioplay(SCENE.PAUSE, 1, true);
	}

	private void ResumeAudio() {
		DMAudioPlayer.cs_dmaudioplay(SCENE.PAUSE, 0, true);
	}

	/// <summary>
	/// When IS_EXIST_NODE_PLAYING is not 1, the current tab's enabled list is first loaded without
	/// a selection. NEXT then uses the current play mode, and -1 ends in a stop.
	/// </summary>
	private void NextAudio() {
		bool isAllCategory = (1 == DMAudioPlayer.cs_dmaudioplay(SCENE.IS_EXIST_NODE_PLAYING, 0, true));
		if(!isAllCategory) {
			ReloadPlayback(-1, GetCategoryList(LD.Category, true));
		}

		StopAudio();

		int idx = DMAudioPlayer.cs_dmaudioplay(SCENE.NEXT, DMAudioPlayer.cs_dmaudioplay(SCENE.GET_PLAYMODE, 0, true), true);
		if(idx != -1)
			PlayAudio();
		else
			StopAudio();
	}

	private void PrevAudio() {
		bool isAllCategory = (1 == DMAudioPlayer.cs_dmaudioplay(SCENE.IS_EXIST_NODE_PLAYING, 0, true));
		if(!isAllCategory) {
			ReloadPlayback(-1, GetCategoryList(LD.Category, true));
		}

		StopAudio();

		int idx = DMAudioPlayer.cs_dmaudioplay(SCENE.PREV, DMAudioPlayer.cs_dmaudioplay(SCENE.GET_PLAYMODE, 0, true), true);
		if(idx != -1)
			PlayAudio();
		else
			StopAudio();
	}

	private void FirstPlayAudio() {
		// Loads a fresh list with no selected order and lets NEXT pick the track.
		ReloadPlayback(-1, GetCategoryList(LD.Category, true));
		this.NextAudio();
	}

	private void OnToggleRepeat() {
		int curr = DMAudioPlayer.cs_dmaudioplay(SCENE.GET_PLAYMODE, 0, true);
		// Any value other than 0 becomes 0, so the mode is only ever set to 0 or 1.
		int next = (curr == 0 ? 1 : 0);

		var ac = LD.Config;
		ac.BtnLoopSpr.spriteName = STR_BTNIMG_REPEAT[next];
		DMAudioPlayer.cs_dmaudioplay(SCENE.PLAY_MODE, next, true);
	}

	private void OnToggleShuffle() {
		int curr = DMAudioPlayer.cs_dmaudioplay(SCENE.GET_SHUFFLE, 0, true);
		int next = (curr == 0 ? 1 : 0);

		var ac = LD.Config;
		ac.BtnShuffleSpr.spriteName = STR_BTNIMG_SHUFFLE[next];
		// The new shuffle value goes first with 1 second; OnOpen sends 0 and 0.
		IntPtr[] pars = new IntPtr[2] { new IntPtr(next), new IntPtr(1) };
		DMAudioPlayer.cs_dmaudioplay_arr(SCENE.SHUFFLE, pars, true);
	}

	/// <summary>
	/// Negative ids are ignored. Audio is paused and the control update cleared before the fade,
	/// and the album UI is hidden only in the fade callback.
	/// </summary>
	public void OpenMoviePage(int discId) {
		if(-1 >= discId) return;

		PauseAudio();
		this.SetState(null);

		Application.runInBackground = false;
		if(IsOpenedEyecatchIndicator) {
			LoadingIndicator.Close();
			IsOpenedEyecatchIndicator = false;
		}

		SceneUnity.OpenFadeOut(0.19f, 0.0f, 0.2f,
			(x) => {
				var ac = LD.Config;
				ac.MoviePage.Open(discId);
				ac.AlbumPage.SetActive(false);
				ac.CellList.gameObject.SetActive(false);
				ac.LyricsPanel.gameObject.SetActive(false);
				MainFrame.Inst.SetVisible(false);
				ac.TopBar.SetActive(false);
				SetState(this.OnUpdateMovie);
				SceneUnity.CloseFadeOut(false);
			}, null);
	}

	/// <summary>
	/// Reverses OpenMoviePage inside the fade callback. Lyrics reopen only if they were showing
	/// (dark overlay on, no shop button). Audio stays paused.
	/// </summary>
	public void OpenAlbumPage() {
		SetState(null);

		SceneUnity.OpenFadeOut(0.4f, 0.0f, 0.2f,
			(x) => {
				var ac = LD.Config;
				ac.MoviePage.Close();
				ac.AlbumPage.SetActive(true);
				ac.CellList.gameObject.SetActive(true);
				ac.LyricsPanel.gameObject.SetActive(!ac.BtnEyecatShop.activeSelf && ac.ImgEyecatBlack.gameObject.activeSelf);
				MainFrame.Inst.SetVisible(true);
				ac.TopBar.SetActive(true);
				SceneUnity.CloseFadeOut(false);
				Application.runInBackground = true;
			}, null);
	}

	/// <summary>
	/// The global tasks return early while suspended, so the album page starts the background
	/// thread to keep the player ticking. The movie page is paused instead.
	/// </summary>
	protected override void OnSuspend() {
		var ac = LD.Config;
		if(ac.MoviePage.IsOpen)
			ac.MoviePage.Pause(true);
		else {
			OpenAudioThread();
		}
		SceneUnity.StartSuspendedTimer();
	}

	/// <summary>
	/// Only the movie path checks the suspended timeout after ending the timer.
	/// </summary>
	protected override void OnResume() {
		var ac = LD.Config;
		if(ac.MoviePage.IsOpen) {
			ac.MoviePage.Pause(false);
			SceneUnity.EndSuspendedTimer();
			SceneUnity.CheckSuspendedTimeout();
		} else {
			CloseAudioThread();
			SceneUnity.EndSuspendedTimer();
		}
	}

	/// <summary>
	/// At most one thread exists; OpenAudioThread returns if one is set. The plain static flag is
	/// the only stop signal the loop reads.
	/// </summary>
	private static Thread AudioThread = null;
	private static bool AudioThreadStopSignal = true;
	public static void OpenAudioThread() {
		if(AudioThread != null) return;

		AudioThreadStopSignal = false;
		AudioThread = new Thread(() => {
			long nowTick = TORVOTEC.ScoreTimer.GetMsTime();
			float deltaTime;
			long oldTick = nowTick;

			// Ticks at most about 30 times a second. e.g. 20 ms elapsed sleeps (0.0333 - 0.020) *
			// 1000, truncated to 13 ms. Above 33.3 ms, the full elapsed time is sent and oldTick
			// advanced.
			const float recommandFPS = 1.0f / 30.0f;

			while(!AudioThreadStopSignal) {
				nowTick = TORVOTEC.ScoreTimer.GetMsTime();
				deltaTime = TORVOTEC.ScoreTimer.GetTimeIntervalue(nowTick, oldTick) * 0.001f;
				if(deltaTime > recommandFPS) {
					oldTick = nowTick;
					DMAudioPlayer.cs_dmaudioplay_f(SCENE.UPDATE_DT, deltaTime, false);
				} else {
					int mSec = (int)((recommandFPS - deltaTime) * 1000);
					Thread.Sleep(mSec);
				}
			}
		});
		AudioThread.Start();
	}

	public static void CloseAudioThread() {
		if(AudioThread == null) return;

		// Join blocks the caller until the loop sees the flag, which takes up to one sleep plus
		// one tick.
		AudioThreadStopSignal = true;
		AudioThread.Join();
		AudioThread = null;
	}

	/// <summary>
	/// Scene ids plus the command and state codes passed to and read from DMAudioPlayer. Each
	/// value's meaning here is only what its name and its uses in this class show.
	/// </summary>
	private static class SCENE {
		public const int ID = GameDefine.ENUM_SCENE_ALBUM;
		public const int ITEM_SHOP_ID = GameDefine.ENUM_SCENE_SHOP;
		public const int LYRICS_REQID = 2;

		public const int GET_ORDER_OF_IDX = 6;
		public const int CURPLAY_IDX = 9;
		public const int IS_EXIST_NODE_PLAYING = 103;
		public const int NEXT = 106;
		public const int PREV = 107;
		public const int INIT_ORDER = 108;
		public const int LIST_CLR = 201;
		public const int ADD_NODE = 202;
		public const int INIT_GLOBAL_SNDLIST = 204;
		public const int ADD_NODE_OF_IDX = 205;
		public const int RESET_SHUFFLE_ARR = 206;
		public const int PLAY_MODE = 301;
		public const int GET_PLAYMODE = 302;
		public const int SHUFFLE = 303;
		public const int GET_SHUFFLE = 304;
		public const int PLAY = 401;
		public const int RESUME = 402;
		public const int STOP = 403;
		public const int PAUSE = 404;
		public const int IS_PLAYING = 406;
		public const int IS_PAUSE = 407;
		public const int HAS_GLOBAL_SNDNODE = 409;
		public const int GET_PROGRESS = 504;
		public const int SET_PROGRESS_RATIO = 506;
		public const int GET_PROGRESS_RATIO = 507;
		public const int UPDATE_DT = 601;
		public const int POP_PROC = 703;
		public const int GET_GLOBAL_SNDPATH = 801;

		/// <summary>
		/// Compared with StateData.state in OnPopState; any other value is skipped there.
		/// </summary>
		public const int STATE_RUNNING = 101;
		public const int STATE_FINISHED = 103;
		public const int MSGCODE_NOT_PROCESS = -1;
	}

	public enum CATEGORY_TYPE {
		/// <summary>
		/// Only the initial value, replaced by InitCategory in OnStart.
		/// </summary>
		None,
		All,
		Favorite,
	}
}
