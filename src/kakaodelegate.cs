/*
 * A MonoBehaviour whose public string-argument handlers react to login, feed-post and
 * friend-invite outcomes by updating the current scene and showing popups. A successful post sends
 * a feed request and then installs a scene state that polls CGameSystem.UpdateGS. On success the
 * post button is turned off and the first completed quest is offered; on an error the button is
 * turned back on and a retry popup restarts PostOK. Each handler casts the current scene to a
 * fixed type, so it must fire only while that scene is active.
 */
using UnityEngine;
using System;

public class kakaodelegate : MonoBehaviour
{
    private static CommonPopup.OnResultCallback resultCallback;
    /// <summary>
    /// A reused text buffer; each use sets Length to 0 first so earlier text never carries into the
    /// next format.
    /// </summary>
    private System.Text.StringBuilder _SB;
    public kakaodelegate()
    {
        _SB = new System.Text.StringBuilder(256);
    }

    public void LoginOK(string strData)
    {
        // The cast throws InvalidCastException if the current scene is not a LoginScene.
        LoginScene scene = (LoginScene)SceneManager.GetCurrentScene();
        scene.LoginOK();
    }
    public void LoginFailed(string strData)
    {
        LoginScene scene = (LoginScene)SceneManager.GetCurrentScene();
        scene.LoginFailed();
    }
    public void PostOK(string Data)
    {        
        // Opens the indicator only if it is not already open, so a retry from the error popup does
        // not open a second one.
        if (!LoadingIndicator.IsOpened)
        {
            LoadingIndicator.Open(true, true);
        }

        // Clears any state left by an earlier attempt before sending the request, so an older poll
        // is not left installed.
        SceneManager.GetCurrentScene().SetState(null);
        CGameSystem.Req_FeedFriend();

        SceneManager.GetCurrentScene().SetState((Scene.State)(() =>
        {
            int error = CGameSystem.UpdateGS();
            // -1 means still pending; returning without clearing the state leaves this delegate
            // installed so it can poll again.
            if (error == -1)
                return;
            // On 0, OnSetKakaoButtom gets false, then the indicator and state are cleared before
            // the success popup opens.
            if (error == 0)
            {
                ResultScene rs = (ResultScene)SceneManager.GetCurrentScene();
                rs.OnSetKakaoButtom(false);

                if (LoadingIndicator.IsOpened)
                {
                    LoadingIndicator.Close();
                }
                SceneManager.GetCurrentScene().SetState(null);
                CommonPopup.OpenOneBtnAnim(null, StringTable.Inst[StringTable.ID.SPECIAL_MESSAGE_002_POST_SUCCESSED], true, StringTable.Inst[StringTable.ID.COMMON_MB_001_OK],
                    (CommonPopup.PopupData x) =>
                    {
                        if (x.ok)
                        {
                            TDM.My.Quests.LoadCompletes();
                            TDM.My.Quests.UpdateAll();

                            if (MainFrame.Inst)
                                MainFrame.Inst.TopBarFrame.SetPoints(TDM.My.Point, TDM.My.Cash);

                            // With no completed quests there is nothing to show; otherwise only
                            // the first one, Completes[0], is shown.
                            if (TDM.My.Quests.Completes.Count <= 0)
                                return;

                            var q = TDM.My.Quests.Completes[0];
                            _SB.Length = 0;
                            string category = QuestInfo.GetCategoryText(q.Category);
                            string title = _SB.AppendFormat(StringTable.Inst[StringTable.ID.RESULT_POPUP_001_QUEST_TITLE], category).ToString();

                            _SB.Length = 0;
                            string name = q.Name;
                            int rewardSize = q.RewardSize;
                            string reward = 0 < rewardSize ? q.GetRewardDescription(0) : "TEST";
                            string format = _SB.AppendFormat(StringTable.Inst[StringTable.ID.RESULT_POPUP_002_QUEST_REWARD], name, reward).ToString();

                            CommonPopup.OpenOneBtnAnim(title, format, true, StringTable.Inst[StringTable.ID.COMMON_MB_001_OK], delegate (CommonPopup.PopupData x__)
                            {
                            });
                        }
                    });
            }
            else if (CGameSystem.IsError(error))
            {
                // On an error code, the button is restored with true and a two-button popup opens.
                // Retry calls PostOK again with the same Data, and cancel goes to PostFailed. A
                // code that is neither -1, 0 nor an error matches no branch and leaves the state
                // installed.
                ResultScene rs = (ResultScene)SceneManager.GetCurrentScene();
                rs.OnSetKakaoButtom(true);

                if (LoadingIndicator.IsOpened)
                {
                    LoadingIndicator.Close();
                }
                SceneManager.GetCurrentScene().SetState(null);

                CommonPopup.OpenTwoBtnAnim(null, StringTable.Inst[StringTable.ID.NETWORK_FAILED_001], true, StringTable.Inst[StringTable.ID.COMMON_MB_008_RETRY], StringTable.Inst[StringTable.ID.COMMON_MB_002_CANCEL],
                    (CommonPopup.PopupData x) =>
                    {
                        if (x.ok)
                        {
                            PostOK(Data);
                        }
                        else
                        {
                            PostFailed(string.Empty);
                        }
                    });
            }
        }));
    }
    public void PostFailed(string Data)
    {
        // Restores the post button, clears the scene state and closes the indicator before the
        // failure popup; Data is not read.
        ResultScene rs = (ResultScene)SceneManager.GetCurrentScene();
        rs.OnSetKakaoButtom(true);
        SceneManager.GetCurrentScene().SetState(null);
        if (LoadingIndicator.IsOpened)
        {
            LoadingIndicator.Close();
        }

        CommonPopup.OpenOneBtnAnim(null, StringTable.Inst[StringTable.ID.SPECIAL_MESSAGE_003_POST_FAILED], true, StringTable.Inst[StringTable.ID.COMMON_MB_001_OK], delegate (CommonPopup.PopupData x)
        {
        });
    }
    public void RegisterForRemoteNotification(string Data)
    {
    }
    /// <summary>
    /// Invite outcomes are forwarded straight to static InviteFriendsPopup calls.
    /// </summary>
    public void InviteFriendSuccessed(string Data)
    {
        InviteFriendsPopup.SendMessageSuccessed();
    }
    public void InviteFriendFailed(string Data)
    {
        InviteFriendsPopup.SendMessageFailed();
    }
}
