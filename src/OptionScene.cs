/*
 * Runs the settings screen: OnOpen builds the per-open LoadedData, opens the frames, wires the
 * calibration slider and lays out the panels, OnStart shows the option page, and OnClose drops
 * that data. OnMessage routes check-switch and button messages from the scene's widgets into
 * stored options, popups, page changes and server requests. OnBack unwinds the credit page and
 * open popups before the base handler gets the press. Server requests share one pattern: clear the
 * scene state, show the loading indicator, send the request, then install a state delegate that
 * checks CGameSystem.UpdateGS for 0 or an error. Option changes go through TDM.My.Option and are
 * written with SaveCache.
 */
using System.Text;
using static TDM;
using UnityEngine;

///
/// OptionScene
///
public sealed class OptionScene : SceneUnity
{
	/// <summary>
	/// N_CALIBRATION_MIN
	/// </summary>
	const int N_CALIBRATION_MIN = -100;
	/// <summary>
	/// N_CALIBRATION_MAX
	/// </summary>
	const int N_CALIBRATION_MAX = 100;
	/// <summary>
	/// N_CALIBRATION_RANGE
	/// </summary>
	const int N_CALIBRATION_RANGE = N_CALIBRATION_MAX - N_CALIBRATION_MIN;
	/// <summary>
	/// F_CALIBRATION_RANGE_CORRECTION
	/// </summary>
	const float F_CALIBRATION_RANGE_CORRECTION = 1.0f / N_CALIBRATION_RANGE;
	/// <summary>
	/// LoadedData
	/// </summary>
	public LoadedData LD = null;

	///
	/// OptionScene
	///
	public OptionScene() : base(GameDefine.ENUM_SCENE_OPTION)
	{
	}

	///
	/// OnOpen
	///
	protected override bool OnOpen(object[] param)
	{
		// A false from the base open returns before any LoadedData exists, so LD is still null
		// afterwards.
		if (false == base.OnOpen(param))
			return false;

		// LD holds everything this open needs and is replaced on each open; OnClose sets it back
		// to null.
		LD = new LoadedData();
		var conf = LD.Config = GetSceneConfigComponent<OptionSceneConfig>();
		// The option drag panel stays disabled while the scene opens and is enabled only in
		// OnStart.
		conf.OptionDragPanel.enabled = false;

		/// Sound
		if (false == BgmPlayer.IsPlaying("bgm/bgm_mainmenu.ogg"))
		{
			// The menu music starts only when that track is not already playing, so coming back
			// with the same track does not restart it.
			BgmPlayer.Play("bgm/bgm_mainmenu.ogg", true, 1.0f);
		}
		
		// The frame opens and view changes are bracketed by BeginSceneChange and EndSceneChange.
		MainFrame.BeginSceneChange();
		MainFrame.Inst.TopBarFrame.Open();
		MainFrame.Inst.TopBarFrame.ChangeView(SceneId);
		MainFrame.Inst.SubMemuFrame.Open();
		MainFrame.Inst.QuickMenuFrame.Open();
		MainFrame.Inst.QuickMenuFrame.ChangeView(SceneId);
		MainFrame.EndSceneChange();

		// On iPhone builds the three frames opened above are closed again and only the background
		// frame is shown.
		if (GameDefine.BuildPlatform == GameDefine.BUILD_PLATFORM.iPhone)
		{
			MainFrame.Inst.BackgroundFrame.Open();
			MainFrame.Inst.QuickMenuFrame.Close();
			MainFrame.Inst.TopBarFrame.Close();
			MainFrame.Inst.SubMemuFrame.Close();
		}

		if (null != conf.SliderCalibration)
		{
			// A stored calibration outside -100..100 is clamped, and the cache is rewritten only
			// when clamping changed it: a stored 150 becomes 100 and is saved, while 40 is left
			// alone and nothing is written.
			int option_calibration = TDM.My.Option.Calibration;
			TDM.My.Option.Calibration = Mathf.Clamp(option_calibration, N_CALIBRATION_MIN, N_CALIBRATION_MAX);
			if (TDM.My.Option.Calibration != option_calibration)
			{
				TDM.My.Option.SaveCache();
			}

			// Maps the calibration onto the slider's 0..1 range as (value + 100) / 200, so -100
			// gives 0, 0 gives 0.5 and 40 gives 0.7.
			conf.SliderCalibration.sliderValue = ((TDM.My.Option.Calibration - N_CALIBRATION_MIN) / (float)N_CALIBRATION_RANGE);
			conf.SliderCalibration.onValueChange = delegate(float v)
			{
				var option = TDM.My.Option;
				// Inverse of the slider mapping: the 0..1 fraction is spread back over -100..100.
				float f = Mathf.Lerp(N_CALIBRATION_MIN, N_CALIBRATION_MAX, v);
				// Adds 1/200 away from zero before the cast truncates toward zero, so a float
				// landing just short of a whole number still reaches it: v = 0.7 can give f =
				// 39.99999, and 39.99999 + 0.005 truncates to 40; for v = 0.3, f near -40 becomes
				// -40.005 and truncates to -40.
				int n = (int)((0.0f > f) ? f - F_CALIBRATION_RANGE_CORRECTION : f + F_CALIBRATION_RANGE_CORRECTION);
				if (null != conf.TextCalibration)
				{
					conf.TextCalibration.text = n.ToString();
				}

				// The cache is saved only when the whole-number value changes, not on every slider
				// movement within the same step.
				if (option.Calibration != n)
				{
					option.Calibration = n;
					option.SaveCache();
				}
			};
		}

		// The option panel and low game popup are laid out with the game's screen option, the
		// credit panel with the default option.
		NGUIScreen.Inst.RepositionAndResize(conf.OptionPanel.transform, NGUIScreen.Inst.RootPosition, true, GameDefine.ScreenOption);
		NGUIScreen.Inst.RepositionAndResize(conf.LowGamePopup.transform, NGUIScreen.Inst.RootPosition, true, GameDefine.ScreenOption);
		NGUIScreen.Inst.RepositionAndResize(conf.CreditPanel.transform, NGUIScreen.Inst.RootPosition, true, NGUIScreen.OPTION.Default);
		NGUIScreen.Inst.ResetDragPanel(conf.OptionDragPanel, GameDefine.ScreenOption);
		NGUIScreen.Inst.ResetDragPanel(conf.CreditDragPanel, GameDefine.ScreenOption);
		// The clip ranges are captured after ResetDragPanel, so each later page switch can restore
		// them.
		LD.OptionDragPanelSize = conf.OptionDragPanel.panel.clipRange;
		LD.CreditDragPanelSize = conf.CreditDragPanel.panel.clipRange;

		// Fills in the SNS user ID and, after a fixed label, the player's own recommendation code.
		conf.KakaoUserID.text = CGameSystem.ToStr(CSNSSystem.GetUserID(CSNSSystem.DEFINE.SNS.KAKAO));
		conf.RecomendCode.text = "내 코드 : " + PPResDelegate.MyRecom_code;
		return true;
	}

	///
	/// OnStart
	///
	protected override void OnStart(object[] param)
	{
		// OnStart relies on the LD that OnOpen built.
		base.OnStart(param);

		OptionSceneConfig conf = LD.Config;
		// Enables the drag panel that OnOpen left disabled, then shows the option page, which also
		// restores the panel's clip range and position.
		conf.OptionDragPanel.enabled = true;

		SetPage(PAGE.Option);
	}

	///
	/// OnClose
	///
	protected override void OnClose()
	{
		// Drops the per-open data before the base close runs.
		LD = null;

		base.OnClose();
	}

	///
	/// OnBack
	///
	public override bool OnBack()
	{
		var conf = LD.Config;
		if (null != LD)
		{
			// A back press on the credit page fades out, switches to the option page inside the
			// fade callback and then closes the fade, instead of leaving the scene.
			if (PAGE.Credit == LD.CurrentPage)
			{
				// Sound
				CommonSfxs.Play(CommonSfxs.ID.Esc);
                SceneUnity.OpenFadeOut(0.19f, 0.0f, 0.2f, delegate(object x)
                {
                    SetPage(PAGE.Option);
                    SceneUnity.CloseFadeOut(false);
                }, null);
				return true;
			}
			else if (PAGE.Option == LD.CurrentPage)
			{
				// On the option page, popups are dismissed one per back press, the tutorial popup
				// before the low game popup; with neither open the press falls through to
				// base.OnBack.
				if (null != LD.IngameTutorialPopup)
				{
					// Closing the tutorial popup consumes the back press, so base.OnBack does not
					// also run.
					LD.IngameTutorialPopup.CloseByAnimate();
					// Cleared right after CloseByAnimate, so the next back press goes on to the
					// low game popup or the base handler.
					LD.IngameTutorialPopup = null;
					return true;
				}
				else if (conf.LowGamePopup.activeSelf)
				{
					// Sound
					CommonSfxs.Play(CommonSfxs.ID.Esc);
					conf.LowGamePopup.SetActive(false);
					return true;
				}
			}
		}

		// Reached when no page-specific case handled the press, including while the page is still
		// None.
		return base.OnBack();
	}

	///
	/// OnMessage
	///
	public override bool OnMessage(int what, object data)
	{
		// The base handler gets first claim on every message, then an open tutorial popup; only
		// messages both decline reach the switch.
		if (base.OnMessage(what, data))
		{
			return true;
		}

		if (null != LD.IngameTutorialPopup && LD.IngameTutorialPopup.OnMessage(what, data))
		{
			return true;
		}

		OptionSceneConfig conf = LD.Config;
		var option = TDM.My.Option;
		switch (what)
		{
		case SceneCheck.MSG_SCENECHK_CHECKED:
		case SceneCheck.MSG_SCENECHK_UNCHECKED:
		case SceneCheck.MSG_SCENECHK_AUTO_CHECKED:
		case SceneCheck.MSG_SCENECHK_AUTO_UNCHECKED:
			{
				// data carries the check widget's GameObject, which is matched against each
				// switch's Chk below.
				GameObject go = (GameObject)data;
				// The four messages encode two flags: the checked ones mean checked, and the auto ones
				// are not user pushes, so no click sound plays for them.
				bool chked = SceneCheck.MSG_SCENECHK_CHECKED == what || SceneCheck.MSG_SCENECHK_AUTO_CHECKED == what;
				// For example, MSG_SCENECHK_AUTO_CHECKED gives chked true and push false.
				bool push = SceneCheck.MSG_SCENECHK_AUTO_CHECKED != what && SceneCheck.MSG_SCENECHK_AUTO_UNCHECKED != what;

				// Sound
				if (push)
				{
					CommonSfxs.Play(CommonSfxs.ID.Ok1);
				}

				// Only the first switch whose check object matches is updated; an unmatched object
				// changes nothing and the message still ends in a false return after the break.
				if (null != conf.SwcVib && go == conf.SwcVib.Chk.gameObject)
				{
					option.Vibration = chked;
					// The stored vibration flag is forced false on devices without vibration,
					// matching OnSetPageOption, which disables that switch there.
					if (!SystemInfo.supportsVibration)
					{
						option.Vibration = false;
					}
					option.SaveCache();
				}
				else if (null != conf.SwcSound && go == conf.SwcSound.Chk.gameObject)
				{
					option.Speaker = chked;
					option.SaveCache();
				}
				else if (null != conf.SwcVideo && go == conf.SwcVideo.Chk.gameObject)
				{
					option.Video = chked;
					option.SaveCache();
				}
				else if (null != conf.SwcKeySound && go == conf.SwcKeySound.Chk.gameObject)
				{
					option.KeySound = chked;
					option.SaveCache();
				}
				else if (null != conf.SwcKakaoFeed && go == conf.SwcKakaoFeed.Chk.gameObject)
				{
					// When the stored feed flag already equals the new state, no request is sent;
					// otherwise the stored flag changes only after the server confirms it.
					if (option.KakaoFeed == chked)
						break;
					// 푸시 설정이 거부라면
					// 피드 수신 거부만 메시지 출력
					if (chked && !option.KakaoMsg)
                    {
                        // With the message option off, turning the feed on first shows a
                        // one-button popup and sends the request only when it is confirmed; on any
                        // other answer nothing is sent and the stored flag is unchanged.
                        CommonPopup.OpenOneBtnAnim(null, StringTable.Inst[StringTable.ID.KAKAO_MESSAGE_008_GIFTALERT], true, StringTable.Inst[StringTable.ID.COMMON_MB_001_OK], delegate(CommonPopup.PopupData x)
						{
							// ok가 되면 푸시 설정 변경
							if (x.ok) {
								// 로딩 인디케이터 출력
								if (!LoadingIndicator.IsOpened) LoadingIndicator.Open(true, true);
								
								// 응답 대기전 지연 시간
								SetState(null);

								CGameSystem.Req_SetFeedYn(chked);
								SetState(new Scene.State(delegate()
								{
									// Same check as in the branch below: 0 stores the flag, an
									// error only closes the indicator, and any other result leaves
									// this state installed.
									int res = CGameSystem.UpdateGS();
									if (0 == res)
									{
										// 응답을 확인 했으므로 로딩 인디케이터 종료
										SetState(null);
										LoadingIndicator.Close();

										option.KakaoFeed = chked;
										option.SaveCache();
										return;
									}
									else if(CGameSystem.IsError(res))
									{
										SetState(null);
										LoadingIndicator.Close();
										return;
									}
								}));
							}
						});
					}
					else
					{
						// 로딩 인디케이터 출력
						if (!LoadingIndicator.IsOpened) LoadingIndicator.Open(true, true);
						
						// 응답 대기전 지연 시간
						SetState(null);

						// Req
						CGameSystem.Req_SetFeedYn(chked);

						// The installed state checks UpdateGS: on 0 it clears itself, closes the
						// indicator and stores and saves the new feed flag; on an error it clears
						// itself and closes the indicator without storing; any other result
						// changes nothing.
						SetState(new Scene.State(delegate()
						{
							int net_result = CGameSystem.UpdateGS();
							if ( 0 == net_result )
							{
								// 응답을 확인 했으므로 로딩 인디케이터 종료
								SetState(null);
								LoadingIndicator.Close();

								option.KakaoFeed = chked;
								option.SaveCache();
								return;
							}
							else if(CGameSystem.IsError(net_result))
							{
								SetState(null);
								LoadingIndicator.Close();
								return;
							}
						}));
					}
				}
				else if (null != conf.Swc3Za && go == conf.Swc3Za.Chk.gameObject)
				{
					option.Kakao3za = chked;
					option.SaveCache();
				}
			}
			break;

		case SceneButton.MSG_SCENEBTN_PRESS:
		case SceneButton.MSG_SCENEBTN_RELEASE:
		case SceneButton.MSG_SCENEBTN_CLICK:
			{
				// Press, release and click share this branch, so each button below reacts to all
				// three messages.
				GameObject go = (GameObject)data;
				if (null != conf.BtnTutorial && go == conf.BtnTutorial)
				{
					// A press while the tutorial popup is open does nothing; the popup's close
					// callback clears LD.IngameTutorialPopup and unloads unused assets.
					if (null == LD.IngameTutorialPopup)
					{
						LD.IngameTutorialPopup = IngameTutorialPopup.Load();
						LD.IngameTutorialPopup.Open(delegate()
						{
							LD.IngameTutorialPopup = null;
							Resources.UnloadUnusedAssets();
						});
					}
				}
				else if (null != conf.BtnLowGame && go == conf.BtnLowGame)
				{
					// Sound
					CommonSfxs.Play(CommonSfxs.ID.Ok2);
					conf.LowGamePopup.SetActive(true);
					return true;
				}
				else if (null != conf.BtnLowGamePopupExit && go == conf.BtnLowGamePopupExit)
				{
					// Sound
					CommonSfxs.Play(CommonSfxs.ID.Esc);
					conf.LowGamePopup.SetActive(false);
					return true;
				}

				// While the low game popup is shown, every button message not returned above is
				// swallowed here.
				if (conf.LowGamePopup.activeSelf)
				{
					return true;
				}

				// These two buttons only play a sound and report the message as handled.
				if (null != conf.BtnPmng && go == conf.BtnPmng.gameObject)
				{
					// Sound
					CommonSfxs.Play(CommonSfxs.ID.Ok2);
					return true;
				}

				if (null != conf.BtnFb && go == conf.BtnFb.gameObject)
				{
					// Sound
					CommonSfxs.Play(CommonSfxs.ID.Ok2);
					return true;
				}

				if (go == conf.BtnCredit.gameObject)
				{
					// Sound
					CommonSfxs.Play(CommonSfxs.ID.Ok2);
                    // The credit page is switched on inside the fade-out callback, so the page
                    // change happens under the fade.
                    SceneUnity.OpenFadeOut(0.19f, 0.0f, 0.2f, delegate(object x)
                    {
                        SetPage(PAGE.Credit);
                        SceneUnity.CloseFadeOut(false);
                    }, null);
					return true;
				}

				if (null != conf.BtnKakaoLogout && go == conf.BtnKakaoLogout)
				{
					// Sound
					CommonSfxs.Play(CommonSfxs.ID.Ok2);
					// Logout runs only on Yes: music stops, the screen fades, the SNS logout
					// starts, and a state then waits for IsLogoutOK before marking the game signed
					// out and restarting.
					CommonPopup.OpenTwoBtnEx(0, null, null, StringTable.Inst[StringTable.ID.KAKAO_MESSAGE_005_LOGOUT], true, true, true, true, false, true, true, StringTable.Inst[StringTable.ID.COMMON_MB_003_YES], StringTable.Inst[StringTable.ID.COMMON_MB_004_NO], delegate(CommonPopup.PopupData x)
					{
						if (x.ok)
						{
							BgmPlayer.StopAll();
                            SceneUnity.OpenFadeOut(0.19f, 0.0f, 0.2f, delegate(object y)
							{
								CSNSSystem.SNS_Logout();
								SetState(new Scene.State(delegate()
								{
									if (CSNSSystem.IsLogoutOK())
									{
										TDM.My.Option.GameSignout = true;
										Startup.Restart();
									}
								}));
							}, null);
						}
					});
					return true;
				}

				if (null != conf.BtnKakaoUnregi && go == conf.BtnKakaoUnregi)
				{
					// Sound
					CommonSfxs.Play(CommonSfxs.ID.Ok2);
					// Withdrawal first asks the game server to sign out; only after UpdateGS
					// returns 0 does it fade out, start the SNS unregistration and wait for
					// IsUnregiOK before marking the signout and restarting, while an error result
					// just closes the loading indicator.
					CommonPopup.OpenTwoBtnEx(0, null, null, StringTable.Inst[StringTable.ID.KAKAO_MESSAGE_004_QUIT], true, true, true, true, false, true, true, StringTable.Inst[StringTable.ID.COMMON_MB_003_YES], StringTable.Inst[StringTable.ID.COMMON_MB_004_NO], delegate(CommonPopup.PopupData x)
					{
						if (x.ok)
						{
							BgmPlayer.StopAll();

							// 응답 대기전 지연 시간
							SetState(null);

							// 로딩 시작
							if (!LoadingIndicator.IsOpened) LoadingIndicator.Open(true, true);

							CGameSystem.Req_Signout();

							SetState(new Scene.State(delegate()
							{
								int nRet = CGameSystem.UpdateGS();
								if (0 == nRet)
								{
									// 응답을 확인 했으므로 로딩 인디케이터 종료
									SetState(null);
									LoadingIndicator.Close();

                                    SceneUnity.OpenFadeOut(0.19f, 0.0f, 0.2f, delegate(object y)
									{
										CSNSSystem.SNS_Unregister();
										SetState(new Scene.State(delegate()
										{
											if (CSNSSystem.IsUnregiOK())
											{
												TDM.My.Option.GameSignout = true;
												Startup.Restart();
											}
										}));
									}, null);
								}
								else if(CGameSystem.IsError(nRet))
								{
									SetState(null);
									LoadingIndicator.Close();
								}
							}));
						}
					});

					return true;
				}

				// The credit close and back buttons go through OnBack, so they follow the same
				// page and popup order as a hardware back press.
				if (go == conf.BtnCreditClose || go == conf.BtnBack.gameObject)
				{
					return OnBack();
				}
				
				// action
				else if (null != conf.BtnAccessTerms && go == conf.BtnAccessTerms ||
						null != conf.BtnPrivacyPolicy && go == conf.BtnPrivacyPolicy ||
						null != conf.BtnOperatingPolicy && go == conf.BtnOperatingPolicy)
				{
					// Index into DataAccessTerms: 0 for access terms, 1 for privacy policy, 2 for
					// operating policy, the last reached by elimination.
					int idx = 0;
					if (go == conf.BtnAccessTerms)
					{
						idx = 0;
					}
					else if (go == conf.BtnPrivacyPolicy)
					{
						idx = 1;
					}
					else
					{
						idx = 2;
					}
					
					// Sound
					CommonSfxs.Play(CommonSfxs.ID.Ok1);
					// The button shows its selected look while the text loads and the scroll box
					// is open; the popup's close callback restores the deselected look.
					conf.DataAccessTerms[idx].select.SetActive(true);
					conf.DataAccessTerms[idx].deselect.SetActive(false);
					NFL.Load(1, 0, conf.DataAccessTerms[idx].textPath, delegate(NFL.Result r)
					{
						// The first loaded result, read as UTF-8 without a byte-order mark, fills
						// a scroll box titled with the button's own label.
						string text = r[0].Utf8WithoutBom;
						// Popup
						CommonPopup.OpenScrollBox(0, conf.DataAccessTerms[idx].btnTitle.text, text, "\n@BLOCK@\n", true, false, true, false, StringTable.Inst[StringTable.ID.COMMON_MB_001_OK], null, delegate(CommonPopup.PopupData x)
						{
							conf.DataAccessTerms[idx].select.SetActive(false);
							conf.DataAccessTerms[idx].deselect.SetActive(true);
						});
					});
				}

				// 이벤트 추천인 등록
				else if (null != conf.BtnRecommend && go == conf.BtnRecommend)
				{
					// Sound
					CommonSfxs.Play(CommonSfxs.ID.Ok1);

					string strSubBtnText = string.Empty;
										
					// When IsRecommend is false a fixed notice text is passed for the sub button;
					// res itself goes to the popup together with the current and maximum counts.
					bool res = CGameSystem.IsRecommend();
					if (!res)
					{
						strSubBtnText = "이미 추천을 완료 했습니다.";
					}

					// PopUp
					CommonPopup.OpenRecommend(0, CGameSystem.GetCurrentRecommendCount(), CGameSystem.GetMaxRecommendCount(), strSubBtnText, res, false, true, false, true, false, StringTable.Inst[StringTable.ID.COMMON_MB_001_OK], StringTable.Inst[StringTable.ID.COMMON_MB_002_CANCEL], delegate(CommonPopup.PopupData r)
					{
						if (r.ok)
						{
							// Checked again at confirmation time; when it is false the handler
							// returns without sending a request.
							if (!CGameSystem.IsRecommend())
							{
								return;
							}

							// 응답 대기전 지연 시간
							SetState(null);
							
							// 로딩 시작
							if (!LoadingIndicator.IsOpened) LoadingIndicator.Open(true, true);
														
							// The popup's tag holds the entered code, which is sent as a string.
							CGameSystem.Req_InsertRecomCode(r.tag.ToString());

							SetState(new Scene.State(delegate()
							{
								int net_result = CGameSystem.UpdateGS();
								if ( 0 == net_result )
								{
									// 응답을 확인 했으므로 로딩 인디케이터 종료
									LoadingIndicator.Close();
									SetState(null);

									// A response with IsInsert false shows the error popup instead
									// of granting a reward.
									if (CGameSystem.IsInsert())
									{
										int itemIdx = 0;
										// Looks for the unexposed entry whose product index equals
										// the reward product; itemIdx stays 0 when none matches,
										// for example when the list is empty.
										int size = CGameSystem.GetUnexposedItemSize();
									
										for ( int i = 0 ; i < size ; ++i )
										{
											int productIdx = CGameSystem.GetUnexposedProductIdx( i );
										
											if ( productIdx == CGameSystem.RewardProductID() )
											{
												itemIdx = CGameSystem.GetUnexposedItemIdx( i );
												break;
											}
										}

										// A nonzero itemIdx is used directly; 0 falls back to the
										// product map, and if the reward product is not there no
										// success popup is shown.
										if (0 != itemIdx)
										{
											if (MainFrame.Inst)
											{
												MainFrame.Inst.TopBarFrame.SetPoints(TDM.My.Point, TDM.My.Cash);
											}
										
											// Items of type MaxPoint skip the collection reload
											// and new mark; the top bar points are refreshed
											// either way.
											if (TDM.ItemTable.Items[itemIdx].Type != ItemInfo.TYPE.MaxPoint)
											{
												TDM.My.ItemCollection.LoadAll();
												TDM.My.ItemCollection.SetNewMark(itemIdx);
											}

                                            // SceneUnity.SB is a shared builder, so its length is
                                            // reset before the success message is formatted with
                                            // the item name.
                                            SceneUnity.SB.Length = 0;
                                            string overMsg = SceneUnity.SB.AppendFormat(StringTable.Inst[StringTable.ID.SETTINGS_RECOMMEND_003_SUCCESS], TDM.ItemTable.Items[itemIdx].Name).ToString();

											CommonPopup.OpenOneBtnAnim(null, overMsg, true, StringTable.Inst[StringTable.ID.COMMON_MB_001_OK], delegate(CommonPopup.PopupData x)
											{
											});
										}
										else
										{
											if (MainFrame.Inst)
											{
												MainFrame.Inst.TopBarFrame.SetPoints(TDM.My.Point, TDM.My.Cash);
											}
										
											ProductInfo product = default(ProductInfo);
											if (TDM.ItemTable.ProductMap.TryGetValue(CGameSystem.RewardProductID(), out product))
											{
												TDM.My.ItemCollection.LoadAll();
												TDM.My.ItemCollection.SetNewMark(product.Item.Id);

                                            SceneUnity.SB.Length = 0;
                                            string overMsg = SceneUnity.SB.AppendFormat(StringTable.Inst[StringTable.ID.SETTINGS_RECOMMEND_003_SUCCESS], product.Item.Name).ToString();

												CommonPopup.OpenOneBtnAnim(null, overMsg, true, StringTable.Inst[StringTable.ID.COMMON_MB_001_OK], delegate(CommonPopup.PopupData x)
												{
												});
											}
										}
                                    }
                                    else
                                    {
                                        CommonPopup.OpenOneBtnAnim(null, StringTable.Inst[StringTable.ID.SETTINGS_RECOMMEND_004_ERROR1], true, StringTable.Inst[StringTable.ID.COMMON_MB_001_OK], delegate(CommonPopup.PopupData x)
										{
										});
									}

									return;
								}
								else if(CGameSystem.IsError(net_result))
								{
									LoadingIndicator.Close();
									SetState(null);
								
									// A failed request shows the same error text as a code the
									// server did not insert.
									CommonPopup.OpenOneBtnAnim(null, StringTable.Inst[StringTable.ID.SETTINGS_RECOMMEND_004_ERROR1], true, StringTable.Inst[StringTable.ID.COMMON_MB_001_OK], delegate(CommonPopup.PopupData x)
									{
									});
									return;
								}
							}));
						}
					});
				}
				else if (null != conf.BtnMail && go == conf.BtnMail)
				{
					// Sound
					CommonSfxs.Play(CommonSfxs.ID.Ok1);

					string[] szParam = {
					"http://www.inquiry.example/mobile/inquire",
						"?class_type=64" +
						"&type=" + "TQ" +
						"&",
						"version=" + WWW.EscapeURL(SystemInfo.operatingSystem),
						"&break=N",
						"&device_nm=" + WWW.EscapeURL(SystemInfo.deviceModel),
						"&game_version=" + "1.0.0" +
						"&game_id=" + WWW.EscapeURL(CGameSystem.ToStr(CSNSSystem.GetUserID(CSNSSystem.DEFINE.SNS.KAKAO))),
						"&pp_usn=" + WWW.EscapeURL(CGameSystem.member_id),
                    "&phoneNum=0&cash=" + My.Cash
					};

					string email_url = string.Empty;
					StringBuilder sb = new StringBuilder(1024);
					for (int i = 0; i < szParam.Length; ++i)
					{
						sb.Append(szParam[i]);
					}

					sb = sb.Replace(" ", "%20");
					sb = sb.Replace("+", "%20");
					email_url = sb.ToString();

					Application.OpenURL(email_url);

					return true;
				}
				else if (go == conf.BtnCoupon.transform.FindChild("btn_cell").gameObject)
				{
					// Sound
					CommonSfxs.Play(CommonSfxs.ID.Ok1);

					// PopUp
					CommonPopup.OpenCoupon(0, string.Empty, true, false, true, false, true, false, StringTable.Inst[StringTable.ID.SETTINGS_COUPON_004_BUTTON], StringTable.Inst[StringTable.ID.COMMON_MB_002_CANCEL], delegate(CommonPopup.PopupData r)
					{
						// The coupon button is matched through its child named btn_cell; on OK the
						// code in the popup's tag is sent with Req_UseCoupon and polled like the
						// other requests.
						if (r.ok)
						{
							// 응답 대기전 지연 시간
							SetState(null);

							// 로딩 시작
							if (!LoadingIndicator.IsOpened) LoadingIndicator.Open(true, true);

							CGameSystem.Req_UseCoupon(r.tag.ToString());

							SetState(new Scene.State(delegate()
							{
								int nRet = CGameSystem.UpdateGS();

								if ( 0 == nRet )
								{
									// 응답을 확인 했으므로 로딩 인디케이터 종료
									LoadingIndicator.Close();
									SetState(null);

									string product_name = string.Empty;
									// Reward type 1 is a point reward named from its value, so a
									// value of 500 gives "500 Q POINT"; any other type is an item
									// looked up in the unexposed list, then in the product map.
									if (CGameSystem.GetCouponRewardType() == 1)	// Point
									{
										product_name = CGameSystem.GetCouponRewardValue() + " Q POINT";
									}
									else										// Item
									{
										int itemIdx = 0;
										int size = CGameSystem.GetUnexposedItemSize();

										for ( int i = 0 ; i < size ; ++i )
										{
											int productIdx = CGameSystem.GetUnexposedProductIdx( i );
									
											if ( productIdx == CGameSystem.GetCouponRewardValue() )
											{
												itemIdx = CGameSystem.GetUnexposedItemIdx( i );
												break;
											}
										}

										// If neither lookup finds the item, product_name stays
										// empty and the success message is formatted with an empty
										// name.
										if (0 != itemIdx)
										{
											product_name = TDM.ItemTable.Items[itemIdx].Name;
											
											// 상품
											if (MainFrame.Inst)
											{
												MainFrame.Inst.TopBarFrame.SetPoints(TDM.My.Point, TDM.My.Cash);
											}
										
											if (TDM.ItemTable.Items[itemIdx].Type != ItemInfo.TYPE.MaxPoint)
											{
												TDM.My.ItemCollection.LoadAll();
												TDM.My.ItemCollection.SetNewMark(itemIdx);
											}
										}
										else
										{
											// 상품
											if (MainFrame.Inst)
											{
												MainFrame.Inst.TopBarFrame.SetPoints(TDM.My.Point, TDM.My.Cash);
											}
										
											ProductInfo product;
											if (TDM.ItemTable.ProductMap.TryGetValue(CGameSystem.GetCouponRewardValue(), out product))
											{
												TDM.My.ItemCollection.LoadAll();
												TDM.My.ItemCollection.SetNewMark(product.Item.Id);

												product_name = product.Item.Name;
											}
										}
                                    }

                                    SceneUnity.SB.Length = 0;
                                    string overMsg = SceneUnity.SB.AppendFormat(StringTable.Inst[StringTable.ID.SETTINGS_COUPON_005_SUCCESS], product_name).ToString();

									CommonPopup.OpenOneBtnAnim(null, overMsg, true, StringTable.Inst[StringTable.ID.COMMON_MB_001_OK], delegate(CommonPopup.PopupData x)
									{
									});
									return;
								}
								else if(CGameSystem.IsError(nRet))
								{
									LoadingIndicator.Close();
									SetState(null);

									// An error result shows the coupon error popup after the
									// indicator closes.
									CommonPopup.OpenOneBtnAnim(null, StringTable.Inst[StringTable.ID.SETTINGS_COUPON_006_ERROR1], true, StringTable.Inst[StringTable.ID.COMMON_MB_001_OK], delegate(CommonPopup.PopupData x)
									{
									});
									return;
								}
							}));
						}
					});

					return true;
				}
			}
			break;
		}

		return false;
	}

	///
	/// SetPage
	///
	void SetPage(PAGE page)
	{
		OptionSceneConfig conf = LD.Config;

		// All four panels are hidden first, then the page handler turns on its own pair; a page
		// other than Option or Credit leaves everything hidden.
		LD.CurrentPage = page;
		conf.OptionPanel.gameObject.SetActive(false);
		conf.OptionDragPanel.gameObject.SetActive(false);
		conf.CreditPanel.gameObject.SetActive(false);
		conf.CreditDragPanel.gameObject.SetActive(false);

		switch (page)
		{
			case PAGE.Option: OnSetPageOption(); break;
			case PAGE.Credit: OnSetPageCredit(); break;
		}
	}

	/// <summary>
	/// OnSetPageOption
	/// </summary>
	void OnSetPageOption()
	{
		// Frame
		MainFrame.Inst.SetVisible(true);
		OptionSceneConfig conf = LD.Config;
		conf.OptionPanel.gameObject.SetActive(true);
		conf.OptionDragPanel.gameObject.SetActive(true);
		// Restores the clip range captured in OnOpen and moves the drag panel back to its starting
		// offset each time the page is shown.
		conf.OptionDragPanel.panel.clipRange = LD.OptionDragPanelSize;
		conf.OptionDragPanel.transform.localPosition = new Vector3(0, -1, -1);
		conf.OptionDragPanel.ResetPosition();

		var option = TDM.My.Option;
		if (null != conf.SwcVib)
		{
			// Without device vibration support the switch is disabled and shown unchecked whatever
			// the stored flag says.
			if (!SystemInfo.supportsVibration)
			{
				conf.SwcVib.IsEnabled = false;
				conf.SwcVib.Chk.isChecked = false;
			}
			else
			{
				conf.SwcVib.IsEnabled = true;
				conf.SwcVib.Chk.isChecked = option.Vibration;
			}
			conf.SwcVib.UpdateImmediate();
		}

		if (null != conf.SwcSound)
		{
			// The remaining switches mirror their stored options directly, and each is skipped
			// when its config entry is null.
			conf.SwcSound.Chk.isChecked = option.Speaker;
			conf.SwcSound.UpdateImmediate();
		}

		if (null != conf.SwcVideo)
		{
			conf.SwcVideo.Chk.isChecked = option.Video;
			conf.SwcVideo.UpdateImmediate();
		}

		if (null != conf.SwcKeySound)
		{
			conf.SwcKeySound.Chk.isChecked = option.KeySound;
			conf.SwcKeySound.UpdateImmediate();
		}

		if (null != conf.SwcKakaoFeed)
		{
			conf.SwcKakaoFeed.Chk.isChecked = option.KakaoFeed;
			conf.SwcKakaoFeed.UpdateImmediate();
		}

		if (null != conf.Swc3Za)
		{
			conf.Swc3Za.Chk.isChecked = option.Kakao3za;
			conf.Swc3Za.UpdateImmediate();
		}

		if (null != conf.TextPmng)
		{
			conf.TextPmng.text = option.Pmng;
		}
	}

	///
	/// OnSetPageCredit
	///
	void OnSetPageCredit()
	{
		// Frame
		MainFrame.Inst.SetVisible(false);
		// The main frame is hidden for the credits and shown again by OnSetPageOption; the credit
		// drag panel gets its saved clip range and the origin, and the fade is closed here as
		// well.
		OptionSceneConfig conf = LD.Config;
		conf.CreditPanel.gameObject.SetActive(true);
		conf.CreditDragPanel.gameObject.SetActive(true);
		conf.CreditDragPanel.panel.clipRange = LD.CreditDragPanelSize;
		conf.CreditDragPanel.transform.localPosition = new Vector3(0, 0, 0);
		conf.CreditDragPanel.ResetPosition();

        SceneUnity.CloseFadeOut(false);
	}

	///
	/// PAGE
	///
	public enum PAGE
	{
		/// <summary>
		/// None marks that no page has been set yet; LoadedData starts with it until OnStart sets
		/// Option.
		/// </summary>
		None = -1,
		Option = 0,
		Credit,
	
		/// <summary>
		/// MaxNum equals the number of real pages.
		/// </summary>
		MaxNum
	}

	///
	/// LoadedData
	///
	public sealed class LoadedData
	{
		/// <summary>
		/// Per-open state: the scene config, the drag panel clip ranges captured in OnOpen, the
		/// current page read by OnBack, and the open tutorial popup, if any.
		/// </summary>
		public OptionSceneConfig Config = null;
		public Vector4 OptionDragPanelSize = new Vector4();
		public Vector4 CreditDragPanelSize = new Vector4();
		public PAGE CurrentPage = PAGE.None;
		public IngameTutorialPopup IngameTutorialPopup = null;
	}
}
