/*
 * Ranking frame that shows the player's total score, total rank with an ordinal suffix, and an up,
 * hold or down trend, plus an enter button leading to the total ranking scene. SetInfo reads these
 * values from CGameSystem and fills the widgets; it is not called on open, so the caller refreshes
 * the contents. Pressing enter sends a ranking request, shows a loading indicator and installs a
 * scene state that opens the ranking scene once the response succeeds.
 */
using UnityEngine;
using EventDelegate = global::EventDelegate;

public class RankingFrame : FrameBase
{
    #region INSPECTOR

    public GameObject BtnEnter;

    public UINumber NumTotalScore;          // トータルスコア
    public GameObject RankInfoBase;         // ランク情報
    public GameObject OutOfRankBase;        // 圏外
    public GameObject RankBase;             // 総合ランク
    public UINumber NumRank;
    public UISprite ImgOrdinalNumber;       // 序数サフィックス文字画像
    /// <summary>
    /// Indexed by TotalRankingScene.CalcOrdinalNumberIdx in SetInfo, so that index must stay within
    /// these four entries.
    /// </summary>
    public string[] StrOrdinalSpriteName = { "st", "nd", "rd", "th" };   // 序数サフィックス文字
    public GameObject StatusUpBase;         // ランク状況
    public UINumber NumStatusUp;
    public GameObject StatusHoldBase;
    public GameObject StatusDownBase;
    public UINumber NumStatusDown;

    #endregion

    #region UNITY

    void Awake()
    {
        NGUIScreen.Inst.RepositionAndResize(this.transform, NGUIScreen.Inst.RootPosition, true, GameDefine.ScreenOption);
    }

    protected override void OnOpen()
    {
        // Opening does no setup; the widgets keep whatever SetInfo last wrote.
        if (this.IsOpened == true)
        {
            return;
        }

    }

    protected override void OnClose()
    {
    }

    #endregion

    #region PUBLIC METHODS

    public bool OnMessage(int what, object data)
    {
        if (this.IsOpened == false)
        {
            return false;
        }

        switch (what)
        {
            case SceneButton.MSG_SCENEBTN_CLICK:
            case SceneButton.MSG_SCENEBTN_PRESS:
            case SceneButton.MSG_SCENEBTN_RELEASE:

                GameObject go = (GameObject)data;
                if(go == BtnEnter)
                {
                    // The sound plays before the TPM.GuestLogin check, and a guest press still
                    // returns true with no request sent.
                    CommonSfxs.Play(CommonSfxs.ID.Ok2);

                    //01120 04000 通報対応開始 ゲストステータス制限作業
                    if (TPM.GuestLogin == true)
                    {
                        return true;
                    }
                    //01120 04000 通報対応終了

                    if (LoadingIndicator.IsOpened)
                    {
                        return true;
                    }
                    // An already open indicator is taken as a request in flight, so that press is
                    // claimed above without sending another one.
                    LoadingIndicator.Open(true, true);

                    // The scene state is cleared, the request is sent, and a state is installed
                    // that reads UpdateGS: success closes the indicator, clears the state and
                    // opens the total ranking scene; an error closes the indicator and clears the
                    // state; any other result changes nothing, leaving the indicator and state in
                    // place.
                    SceneManager.GetCurrentScene().SetState(null);
                    CGameSystem.Req_GetLineTopRank(0, 1, 20);
                    SceneManager.GetCurrentScene().SetState(new Scene.State(() =>
                        {
                            int response = CGameSystem.UpdateGS();
                            if (response == CSNSSystem.SNS_SUCCESS)
                            {
                                LoadingIndicator.Close();
                                SceneManager.GetCurrentScene().SetState(null);

                                SceneHistory.OpenSceneAndSaveHistory(GameDefine.ENUM_SCENE_TOTAL_RANKING, false, false);
                            }
                            else if (CGameSystem.IsError(response))
                            {
                                LoadingIndicator.Close();
                                SceneManager.GetCurrentScene().SetState(null);
                            }
                        }
                    ));
                    return true;
                }
                break;
        }

        return false;
    }

    public void SetInfo()
    {
        bool isEmptyRank = false;
        // A rank of 0, or 10000 and above, counts as out of rank: for example rank 12345 hides the
        // rank info and shows the out-of-rank base, while the total score below is still set.
        if( CGameSystem.GetMyTotalRank() == 0 || CGameSystem.GetMyTotalRank() >= 10000)
        {
            isEmptyRank = true;
        }
        RankInfoBase.SetActive(!isEmptyRank);
        OutOfRankBase.SetActive(isEmptyRank);

        NumTotalScore.Value = (uint)CGameSystem.GetMyTotalScore();

        if (!isEmptyRank)
        {
            NumRank.Value = (uint)CGameSystem.GetMyTotalRank();
            ImgOrdinalNumber.spriteName = StrOrdinalSpriteName[TotalRankingScene.CalcOrdinalNumberIdx((uint)CGameSystem.GetMyTotalRank())];

            // All three trend bases are hidden first so exactly one ends up shown: a status of 5
            // shows up with 5, 0 shows hold, and -3 shows down with 3, because the negative value
            // goes through Mathf.Abs before the uint cast.
            StatusUpBase.SetActive(false);
            StatusHoldBase.SetActive(false);
            StatusDownBase.SetActive(false);
            if ( 0 < CGameSystem.GetMyTotalStatus() ) 
            {
                StatusUpBase.SetActive(true);
                NumStatusUp.Value = (uint)CGameSystem.GetMyTotalStatus();
            }
            else if (CGameSystem.GetMyTotalStatus() == 0)
            {
                StatusHoldBase.SetActive(true);
            }
            else 
            {
                StatusDownBase.SetActive(true);
                NumStatusDown.Value = (uint)Mathf.Abs( CGameSystem.GetMyTotalStatus() );
            }
        }
    }

    #endregion
}
