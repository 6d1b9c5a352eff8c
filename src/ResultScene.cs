/*
 * Runs the result screen shown after a play. OnOpen takes the PlayData from the first parameter,
 * fills the mini eyecatch and its star icons, and loads the result sound effects. OnStart sends
 * the play result and then checks CGameSystem.UpdateGS on every frame through SetState: a return
 * of 0 moves on, and an error offers a retry or a return to the quick-play scene. On success,
 * LoadDatasStep2 updates records, achievements and rank. When quests were completed, the scene
 * also waits for an account-list request. OnRequestCompleted then sets LD.IsRequested and opens
 * the Result page. SetPage always closes every page first, and back and message handling go to the
 * current page.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using Procurios.Public;

public sealed class ResultScene : SceneUnity
{
	/// <summary>
	/// Index in the OnOpen parameter array where the PlayData object is expected.
	/// </summary>
	private const int N_IDX_PLAYDATA = 0;

	/// <summary>
	/// Values 0 to 7 follow the same order as the names passed to SceneSfxs.Open in LoadDatasStep1,
	/// so a value can index the loaded sound slot.
	/// </summary>
	public enum SFX
	{
		None = -1,

		Clear,
		Graph,
		Score,
		Class,

		NewRecord,
		AllCombo,
		Perfect,

		Page,

		/// <summary>
		/// Count of real slots (8), not a playable sound.
		/// </summary>
		MaxNum,
		HighScore = NewRecord, TimeTrial = Graph, RecordRoll = Page, ScoreRoll = Score, GradeRoll = Class, // ResultPage's names for the slots above
	}

	/// <summary>
	/// Pages SetPage can show; None means no page is open.
	/// </summary>
	public enum PAGE
	{
		None = -1,

		Result,
		RankingSwitch,
		Ranking,

		MaxNum
	}

	/// <summary>
	/// Holds the state for one opening of the scene. OnOpen creates it and OnClose sets it to null,
	/// so members that read LD must not run after close.
	/// </summary>
	public sealed class LoadedData
	{
		public ResultSceneConfig		Config;

		public ResultScene.PAGE			CurrentPage = ResultScene.PAGE.None;
		public ResultScene.IPageInterface	CurrentPageInstance = null;

		public PlayData				PlayData = null;
		public ResultData			ResultData = null;

		/// <summary>
		/// Stays uint.MaxValue until LoadDatasStep2 runs. That step stores 0 when the player is not
		/// found in the line score list.
		/// </summary>
		public uint					MyRank = uint.MaxValue;

		public int					pageIndexOld = 0;

		/// <summary>
		/// Set only by OnRequestCompleted. OpenPage does nothing until it is true.
		/// </summary>
		public bool					IsRequested = false;
	}

	public LoadedData LD;
	/// <summary>
	/// Computed in LoadDatasStep2 and passed to the Result page when it opens.
	/// </summary>
	public bool IsRankUp { get; private set; }
	public ResultScene(): base(GameDefine.ENUM_SCENE_RESULT)
	{
	}

	/// <summary>
	/// Pages get scene messages through OnMessage and can consume a back press with OnBack.
	/// </summary>
	public interface IPageInterface : ISceneMessage
	{
		bool OnBack();
	}

	/// <summary>
	/// Order matters: LD and its Config must exist before LoadDatasStep1 reads them. PlayData is
	/// cast from param[0], so a missing or wrongly typed argument throws here.
	/// </summary>
	protected override bool OnOpen(object[] param)
	{
		if (! base.OnOpen(param))
		{
			return false;
		}

		LD = new LoadedData();

		ResultSceneConfig config = LD.Config = GetSceneConfigComponent<ResultSceneConfig>();

		NGUIScreen.Inst.RepositionAndResize(config.MainPanel.transform, NGUIScreen.Inst.RootPosition, true, GameDefine.ScreenOption);

		LD.PlayData = (PlayData)param[N_IDX_PLAYDATA];

		LoadDatasStep1();

		// The item popup is optional. When present it is fitted to the screen and then closed, so
		// the screen starts without it.
		if (null != config.Ranking.ItemPopup)
		{
			NGUIScreen.Inst.RepositionAndResize(config.Ranking.ItemPopup.transform, NGUIScreen.Inst.RootPosition, true, GameDefine.ScreenOption);
			config.Ranking.ItemPopup.Close();
		}

		// KakaoStory 공유 전 텍스쳐 파일 삭제
		if (File.Exists(ResultPage.STR_KAKAOSTORY_SCREENSHOT_READ))
		{
			File.Delete(ResultPage.STR_KAKAOSTORY_SCREENSHOT_READ);
		}

		return true;
	}

	/// <summary>
	/// The server request starts only here, after OnOpen has set up the parts that need no server
	/// data.
	/// </summary>
	protected override void OnStart(object[] param) {
		base.OnStart(param);

		ResultSceneConfig config = LD.Config;

		StartRequestResult();
	}

	protected override void OnStop()
	{
		base.OnStop();

		ResultSceneConfig config = LD.Config;

		// Stops the result music before the scene switches.
		BgmPlayer.Stop("bgm/bgm_result.ogg");

		// When the next scene is in-game and a disc is selected, that disc's pack is passed to
		// ClosePackAnotherAll. Every other path calls ClosePackAll.
		if (SceneManager.NextSceneId == GameDefine.ENUM_SCENE_INGAME && TDM.PlayInfo.DiscId != -1)
		{
			DiscInfo pack = TDM.DiscStock[TDM.PlayInfo.DiscId];

			DiscInfo.ClosePackAnotherAll(pack);
		}
		else
		{
			DiscInfo.ClosePackAll();
		}
		// KakaoStory 공유 전 텍스쳐 파일 삭제
		if (File.Exists(ResultPage.STR_KAKAOSTORY_SCREENSHOT_READ))
		{
			File.Delete(ResultPage.STR_KAKAOSTORY_SCREENSHOT_READ);
		}
	}

	protected override void OnClose()
	{
		// Pages are closed before LD is cleared, because CloseAllPage reads LD.Config.
		CloseAllPage();

		LD = null;

		base.OnClose();
	}

	/// <summary>
	/// The current page gets the first chance to handle back. Both paths return true, so the press
	/// is always reported as handled.
	/// </summary>
	public override bool OnBack()
	{
		if (LD.CurrentPageInstance != null && LD.CurrentPageInstance.OnBack())
		{
			return true;
		}

		return true;	// 되돌아갈 case가 없음
	}

	/// <summary>
	/// The base scene gets the message first, then the current page. The result is false only when
	/// neither handles it.
	/// </summary>
	public override bool OnMessage(int what, object data)
	{
		// Scene's own message int order: 0
		if (base.OnMessage(what, data))
		{
			return true;
		}

		// Page's own message: 1 ~
		if (LD.CurrentPageInstance != null && LD.CurrentPageInstance.OnMessage(what, data))
		{
			return true;
		}

		return false;
	}

	public void OnLeave()
	{
		// Clearing history first stops back navigation from returning to this screen.
		SceneHistory.ClearHistory();
		SceneManager.OpenScene(GameDefine.ENUM_SCENE_QUICK_PLAY, false, true);
	}

	/// <summary>
	/// Shows one star icon per difficulty level and hides the rest. For example, difficulty 3 with
	/// 5 icons shows icons 0 to 2 and hides 3 and 4. A difficulty above the icon count throws on
	/// the array index.
	/// </summary>
	void LoadDatasStep1()
	{
		ResultSceneConfig config = LD.Config;

		config.ImgMiniEyecatch.SetDlcSpriteName(TDM.DiscStock[TDM.PlayInfo.DiscId].ResourceName);
		config.ImgMiniEyecatch.gameObject.SetActive(true);

		int n_level = TDM.DiscStock[TDM.PlayInfo.DiscId].GetDifficulty(TDM.PlayInfo.PatternType);

		for (int n = 0; n < n_level; n++)
			config.IconMiniEyecatchStarGrades[n].gameObject.SetActive(true);
		for (int n = n_level; n < config.IconMiniEyecatchStarGrades.Length; n++)
			config.IconMiniEyecatchStarGrades[n].gameObject.SetActive(false);

		// The name order must match the SFX values, Clear = 0 through Page = 7.
		SceneSfxs.Open(
			"result_clear",
			"result_graph",
			"result_score",
			"result_class",
			"result_newrecord",
			"result_allcombo",
			"result_perfect",
			"result_page"
		);
	}

	/// <summary>
	/// Runs only after UpdateGS has returned 0, since it reads the achievement and line-score
	/// results of that request.
	/// </summary>
	void LoadDatasStep2()
	{
		ResultSceneConfig config = LD.Config;

		LD.ResultData = TDM.My.RecordCollection.UpdateResult(TDM.PlayInfo, LD.PlayData);

		config.DJView.Setup(TDM.My.DJ.ProfilePhotoUrl, TDM.My.DJ.Name, TDM.My.DJ.Level, TDM.My.ExpRatio);

		TDM.My.Quests.LoadCompletes();

		config.Result.AchievementCount = CGameSystem.GetAchievementSize_Result();
		// Capacity equals the reported count. With a count of 0 the list stays empty and no
		// achievement is flagged new.
		config.Result.AchievementList = new List<int>(config.Result.AchievementCount);

		if (0 < config.Result.AchievementCount)
		{
			TDM.AchieveTable.SetNew(true);
			for (int i = 0; i < config.Result.AchievementCount; i++)
			{
				int achievementId = CGameSystem.GetAchievementIdx(i);
				config.Result.AchievementList.Add(achievementId);

				// A lookup that throws for one id is logged and the loop continues, so the
				// remaining achievements are still checked.
				try
				{
					TDM.AchieveTable[achievementId].CheckCompleted();
				}
				catch (Exception e)
				{
					Debug.LogWarning("NOT FOUND ACHIEVE ID = " + achievementId);
					Debug.LogError(e);
				}
			}
		}

		// My Music Rank Load/Update
		int myRank = 0;
		// Rank is the 1-based position of the player's entry: an entry at index 2 gives rank 3.
		// The rank stays 0 when no entry is marked as the player's.
		for (int i = 0; i < CGameSystem.GetLineScoreSize(); i++)
		{
			if (true == CGameSystem.GetLineScore_IsMe(i))
			{
				myRank = i + 1;
				break;
			}
		}
		LD.MyRank = (uint)myRank;
		// 랭킹 오름
		IsRankUp = false;
		// A smaller number is a better rank. For example, previous rank 5 and new rank 3 set
		// IsRankUp.
		if (myRank != 0 && TDM.My.BefMusicRank > (uint)myRank) 
			IsRankUp = true;

		// A stored previous rank of 0 is replaced by the list size and always counts as a rank-up.
		if (TDM.My.BefMusicRank == 0)
		{
			TDM.My.BefMusicRank = (uint)CGameSystem.GetLineScoreSize();
			IsRankUp = true;
		}

		// Being last in the list overrides both cases above. This also holds for an empty list,
		// where myRank and the size are both 0.
		if (myRank == CGameSystem.GetLineScoreSize())
		{
			//같은 곡 유저가 나밖에 없을 때 
			IsRankUp = false;
		}
	}

	/// <summary>
	/// Also the retry entry point from the error popup. The loading indicator stays open until
	/// OpenPage or the error branch closes it.
	/// </summary>
	void StartRequestResult()
	{
		LoadingIndicator.Open(true, true);
		// A separate cross-promotion request is sent only when that key is present and the mission
		// count check returns 0 or less. It does not affect the result flow.
		if (PPResDelegate.CrossPromotions != null && PPResDelegate.CrossPromotions.ContainsKey("DMQ_xpromo") && CGameSystem.HiddenSongMissionOwnCount(2) <= 0) {
			Hashtable crosspromo = new Hashtable();

			crosspromo.Add("app_id", "YOUR_APP_ID");
			crosspromo.Add("app_key", "YOUR_APP_KEY");
			crosspromo.Add("app_secret", "YOUR_APP_SECRET");

			PPPlugController.requestAPI ("/cross_promotion/1/" + PPResDelegate.CrossPromotions["DMQ_xpromo"] + "/mark/target/YOUR_APP_ID", "GET", true, Procurios.Public.JSON.JsonEncode (crosspromo));
		}

		PlayData data = LD.PlayData;
		// Sends the 13 judgement counts (indices 0 to 12) plus other play statistics, so
		// JudgementCnt must have at least 13 entries.
		CGameSystem.Req_GetSavePlayResult((int)data.JudgementCnt[0], (int)data.JudgementCnt[1], 
							(int)data.JudgementCnt[2], (int)data.JudgementCnt[3], (int)data.JudgementCnt[4], 
							(int)data.JudgementCnt[5], (int)data.JudgementCnt[6], (int)data.JudgementCnt[7], 
							(int)data.JudgementCnt[8], (int)data.JudgementCnt[9], (int)data.JudgementCnt[10], 
							(int)data.JudgementCnt[11], (int)data.JudgementCnt[12], (int)data.LuckyCnt, 
							(int)TDM.PlayInfo.EffectFade, (int)TDM.PlayInfo.EffectTimeline, (int)TDM.PlayInfo.EffectBlink,
							(int)data.MaxCombo, (int)data.FeverCnt, (int)data.GaugeRefillCnt, (int)data.BreakShieldCnt);
	

		SetState
		(
			delegate ()
			{
				int nReturn;
				// Polled once per frame with the same values. A return of 0 means success, an
				// error value shows the popup, and any other value keeps polling next frame.
				if ((nReturn = CGameSystem.UpdateGS((int)LD.PlayData.JudgementCnt[0], (int)LD.PlayData.JudgementCnt[1], 
						(int)LD.PlayData.JudgementCnt[2], (int)LD.PlayData.JudgementCnt[3], (int)LD.PlayData.JudgementCnt[4], 
						(int)LD.PlayData.JudgementCnt[5], (int)LD.PlayData.JudgementCnt[6], (int)LD.PlayData.JudgementCnt[7], 
						(int)LD.PlayData.JudgementCnt[8], (int)LD.PlayData.JudgementCnt[9], (int)LD.PlayData.JudgementCnt[10], 
						(int)LD.PlayData.JudgementCnt[11], (int)LD.PlayData.JudgementCnt[12], (int)LD.PlayData.LuckyCnt,
						(int)TDM.PlayInfo.EffectFade, (int)TDM.PlayInfo.EffectTimeline, (int)TDM.PlayInfo.EffectBlink,
						(int)LD.PlayData.MaxCombo, (int)LD.PlayData.FeverCnt, (int)LD.PlayData.GaugeRefillCnt, (int)LD.PlayData.BreakShieldCnt))
					== 0)
				{
					// Polling is cleared first, so the following steps can install their own
					// state.
					SetState(null);

					LoadDatasStep2();
					StartRequestListAccount();
				}
				else if (CGameSystem.IsError(nReturn))
				{
					Debug.Log (nReturn);
					SetState(null);
					LoadingIndicator.Close();

					// 알림 팝업
					CommonPopup.OpenTwoBtn(null, StringTable.Inst[StringTable.ID.NETWORK_FAILED_002_CRITICAL], 
						true,StringTable.Inst[StringTable.ID.COMMON_MB_008_RETRY],StringTable.Inst[StringTable.ID.COMMON_MB_007_CLOSE], 
						x =>
					{
						// Retry runs the whole request again, including Req_GetSavePlayResult.
						if (x.ok)
						{
							StartRequestResult();
						}
						else
						{
							SceneHistory.ClearHistory();
							SceneManager.OpenScene(GameDefine.ENUM_SCENE_QUICK_PLAY, true, true);		// 메뉴씬

						}
					}
					);
				}
			}
		);
	}

	/// <summary>
	/// With completed quests, requests the account list and polls UpdateGS until it stops returning
	/// -1. Any other value, including an error, continues to OnRequestCompleted. Without completed
	/// quests it continues at once.
	/// </summary>
	void StartRequestListAccount()
	{
		if (0 < TDM.My.Quests.Completes.Count) {
			PPPlugController.listAccounts ();

			SetState
				(
					delegate ()
					{
						int nReturn = CGameSystem.UpdateGS();
						if (-1 == nReturn)
						{
							// Still Updating...
                        }
                        else
                        {
                            OnRequestCompleted();
                        }
                    }
                );
            } else {
                OnRequestCompleted();
            }
	}

    /// <summary>
    /// Clears polling, loads equipped items and marks the request as done before the first page
    /// opens.
    /// </summary>
    void OnRequestCompleted()
    {
        SetState(null);

        TDM.My.ItemCollection.LoadEquipItem();

        LD.IsRequested = true;

        OpenPage();
    }

	/// <summary>
	/// Public, but it only acts after the requests have finished, because of LD.IsRequested.
	/// </summary>
	public void OpenPage()
	{
		if (LD.IsRequested)
		{
			if (LoadingIndicator.IsOpened)
			{
				LoadingIndicator.Close();
			}

			SetPage(PAGE.Result);
		}
	}

	/// <summary>
	/// Also clears the scene's update state, so any per-frame polling installed through SetState
	/// stops.
	/// </summary>
	public void CloseAllPage()
	{
        ResultSceneConfig config = LD.Config;
		LD.CurrentPage = PAGE.None;
		LD.CurrentPageInstance = null;
		config.Result.Close();
		config.RankingSwitch.Close();
		config.Ranking.Close();
		config.DJView.Close();
		config.EyecatchSlot.SetActive(false);

		SetState(null);
	}

	/// <summary>
	/// Values without a case, such as None or MaxNum, leave every page closed and
	/// CurrentPageInstance null.
	/// </summary>
	public void SetPage(PAGE page)
	{
		CloseAllPage();

		ResultSceneConfig config = LD.Config;
		LD.CurrentPage = page;

		switch (page)
		{
		case PAGE.Result:
			LD.CurrentPageInstance = config.Result;
			OnSetResultPage();
			break;
		case PAGE.RankingSwitch:
			LD.CurrentPageInstance = config.RankingSwitch;
			OnSetRankingSwitchPage();
			break;
		case PAGE.Ranking:
			LD.CurrentPageInstance = config.Ranking;
			OnSetRankingPage();
			break;
		}
	}

	void OnSetResultPage()
	{
		ResultSceneConfig config = LD.Config;

		config.DJView.Open();
		config.EyecatchSlot.SetActive(true);
		// Passes CGameSystem.IsLvUp and the IsRankUp value from LoadDatasStep2.
		config.Result.Open(this, config.EyecatchSlot.transform, TDM.PlayInfo, LD.PlayData, LD.ResultData, CGameSystem.IsLvUp(), IsRankUp);
		CloseFadeOut(false);
	}

	void OnSetRankingSwitchPage()
	{
		ResultSceneConfig config = LD.Config;
		config.RankingSwitch.Open(this, LD.MyRank, TDM.My.BefMusicRank);
	}

	void OnSetRankingPage()
	{
		ResultSceneConfig config = LD.Config;
		config.DJView.Open();
		config.EyecatchSlot.SetActive(true);
		// A rank of 0 (player not found) is passed as uint.MaxValue, and the last argument is then
		// true.
		config.Ranking.Open(this, config.EyecatchSlot.transform, TDM.PlayInfo, LD.MyRank == 0 ? uint.MaxValue : LD.MyRank, MusicRankingScene.GetUpdateString(), 0 == LD.MyRank);
	}

	public void OnSetKakaoButtom(bool IsShow)
	{
		LD.Config.Result.BtnKakaostory.SetActive(IsShow);
	}

	/// <summary>
	/// Locks input and requests a new play, then chains delayed steps. After 100 ms and 5 frames
	/// the loading eyecatch opens. Three frames later it is shown, and its animation is polled each
	/// frame. Once the animation stops, 4 more frames pass before scene 6 opens.
	/// </summary>
	public void Restart()
	{
		LockInput(true);
		BgmPlayer.Stop("bgm/bgm_result.ogg");
		CommonSfxs.Play(CommonSfxs.ID.AllRight);
		CGameSystem.Req_PlayGame();

		AddDelayEvent
		(
			null,
			100,
			5,
			delegate (object x)
			{
				LoadingEyecatch eyecatch = LoadingEyecatch.Open(NGUIScreen.Inst.CameraTrans, TDM.PlayInfo.FullEyecatchTexture);

				AddDelayEvent
				(
					null,
					0,
					3,
					delegate (object x2)
					{
						eyecatch.Show();

						SetState
						(
							delegate ()
							{
								// Runs every frame until the animation stops. SetState(null) below
								// ends the polling, so the final delay event is queued only once.
								if (!eyecatch.Cache.animation.isPlaying)
								{
									AddDelayEvent
									(
										null,
										0,
										4,
										delegate (object x3)
										{
											DiscInfo pack = TDM.DiscStock[TDM.PlayInfo.DiscId];

											OBRAZOUnityScore.BGM_SOLUTION_STREAMING = true;

											LockInput(false);
											SceneHistory.ClearHistory();
											// The second-to-last argument is true only for
											// non-guest accounts with fewer than five total plays.
											SceneManager.OpenScene
											(
												6, false, pack.Name, string.Empty, false, 0, TDM.My.Option.Video, null, !TPM.GuestLogin && 5 > TDM.My.TotalPlayCount, TPM.GuestLogin
											);

										}
									);

									SetState(null);
								}
							}
						);
					}
				);
			}
		);
	}
}
