/*
 * Footer menu frame with buttons for my page, quest, shop, friends, option, invite and tutorial,
 * selected-state overlays, notification badges and a banner. OnOpen marks the current scene's
 * button, disables the tutorial and shows the banner, and only a first open from hidden also
 * refreshes the badges. OnMessage first lets an open TutorialPopup take the message, then routes
 * this frame's buttons to their handlers. Most handlers play a sound, stop when TPM.GuestLogin is
 * true, and open a scene through SceneHistory; friends and invite also stop when the SNS check
 * reports a sign-out and send a request behind a loading indicator first. Scenes enable the
 * tutorial buttons through SetEnableTutorial, which also sets the image they open.
 */
using System.Text;
using UnityEngine;
using EventDelegate = global::EventDelegate;

public class SubMemuFrame : FrameBase
{
    #region INSPECTOR

    public GameObject BtnTutorial;
    public GameObject BtnTutorialSpecial;
    public GameObject BtnProfile;
    public GameObject BtnSelectedProfile;
    public GameObject BtnQuest;
    public GameObject BtnSelectedQuest;
    public GameObject BtnShop;
    public GameObject BtnSelectedShop;
    public GameObject BtnFriends;
    public GameObject BtnSelectedFriends;
    public GameObject BtnOption;
    public GameObject BtnSelectedOption;
    public GameObject BtnInvite;
    public GameObject Event;
    public GameObject AdViewWindow;
    public GameObject Common_foot_bg;

    public UIBadge BadgeMyPage;
    public UIBadge BadgeQuest;
    public UIBadge BadgeShop;
    public UIBadge BadgeFriends;

    /// <summary>
    /// The image the tutorial buttons open; None keeps them disabled and makes OnClickBtnTutorial
    /// ignore presses. It is written only by SetEnableTutorial.
    /// </summary>
    protected TutorialPopup.IMAGE_ID TutorialId = TutorialPopup.IMAGE_ID.None;
    protected static StringBuilder SB = new StringBuilder(1024);

    #endregion

    #region PROPERTY

    /// <summary>
    /// ボタンコンポーネント：チュートリアル
    /// </summary>
    public UIButton BtnTutorialBtnComponent { get; protected set; }
    /// <summary>
    /// ボタンコンポーネント：チュートリアル（スペシャル版）
    /// </summary>
    public UIButton BtnTutorialSpecialBtnComponent { get; protected set; }
    /// <summary>
    /// ボタンコンポーネント：マイページ
    /// </summary>
    public UIButton BtnProfileBtnComponent { get; protected set; }
    /// <summary>
    /// ボタンコンポーネント：クエスト
    /// </summary>
    public UIButton BtnQuestBtnComponent { get; protected set; }
    /// <summary>
    /// ボタンコンポーネント：ショップ
    /// </summary>
    public UIButton BtnShopBtnComponent { get; protected set; }
    /// <summary>
    /// ボタンコンポーネント：フレンド
    /// </summary>
    public UIButton BtnFriendsBtnComponent { get; protected set; }

    #endregion PROPERTY

    #region UNITY

    /// <summary>
    /// SetEnableTutorial uses the tutorial button components cached here, so it needs Awake to have
    /// run first.
    /// </summary>
    void Awake()
    {
        BtnTutorialBtnComponent         = BtnTutorial.GetComponent<UIButton>();
        BtnTutorialSpecialBtnComponent  = BtnTutorialSpecial.GetComponent<UIButton>();
        BtnProfileBtnComponent          = BtnProfile.GetComponent<UIButton>();
        BtnQuestBtnComponent            = BtnQuest.GetComponent<UIButton>();
        BtnShopBtnComponent             = BtnShop.GetComponent<UIButton>();
        BtnFriendsBtnComponent          = BtnFriends.GetComponent<UIButton>();
        NGUIScreen.Inst.RepositionAndResize(this.transform, NGUIScreen.Inst.RootPosition, true, GameDefine.ScreenOption);
    }

    protected override void OnOpen()
    {
        // Exactly the current scene's overlay is active, so in the shop scene only BtnSelectedShop
        // shows; this runs on every Open, reopens during a scene change included.
        BtnSelectedFriends.SetActive(  SceneManager.CurrentSceneId == GameDefine.ENUM_SCENE_FRIEND );
        BtnSelectedProfile.SetActive(  SceneManager.CurrentSceneId == GameDefine.ENUM_SCENE_MYPAGE );
        BtnSelectedOption.SetActive(   SceneManager.CurrentSceneId == GameDefine.ENUM_SCENE_OPTION );
        BtnSelectedQuest.SetActive(    SceneManager.CurrentSceneId == GameDefine.ENUM_SCENE_QUEST );
        BtnSelectedShop.SetActive(     SceneManager.CurrentSceneId == GameDefine.ENUM_SCENE_SHOP );

        // A reopen of a visible frame leaves the badges as they are; only an open from hidden
        // reaches ResetBadges.
        if (this.IsOpened == true)
        {
            SetEnableTutorial(TutorialPopup.IMAGE_ID.None);
            ShowTutorialSpecialButton(false);
            SetVisibleBanner(true);

            return;
        }
        
        SetEnableTutorial(TutorialPopup.IMAGE_ID.None);
        ShowTutorialSpecialButton(false);
        SetVisibleBanner(true);

        //菱形の通知バッジのリフレッシュ
        ResetBadges();

    }

    protected override void OnClose()
    {
    }

    #endregion

    #region PUBLIC METHODS

    public bool OnMessage(int what, object data)
    {
        //チュートリアル画像のメッセージは普遍的なのでこの画面に必要な処理だけ抜き出して共通処理を使う
        if (TutorialPopup.IsOpened && 
            TutorialPopup.GetSingleton().OnMessage(what, data))
        {
            return true;
        }

        // The tutorial popup is asked before this frame's IsOpened check, so it can claim messages
        // even while the frame is closed, and since MainFrame asks this frame second, before the
        // other frames that follow.
        if (this.IsOpened == false)
        {
            return false;
        }

        switch (what)
        {
            case SceneButton.MSG_SCENEBTN_CLICK:
            case SceneButton.MSG_SCENEBTN_PRESS:
            case SceneButton.MSG_SCENEBTN_RELEASE:

                // data must be the pressed button's GameObject; a button from another frame falls
                // through to false, and both tutorial buttons share one handler.
                GameObject go = (GameObject)data;
                if (go == BtnProfile)
                {
                    this.OnClickBtnMypage();
                    return true;
                }
                else if (go == BtnQuest)
                {
                    this.OnClickBtnQuest();
                    return true;
                }
                else if (go == BtnShop)
                {
                    this.OnClickBtnShop();
                    return true;
                }
                else if (go == BtnFriends)
                {
                    this.OnClickBtnFriends();
                    return true;
                }
                else if (go == BtnTutorial || go == BtnTutorialSpecial)
                {
                    this.OnClickBtnTutorial();
                    return true;
                }
                else if (go == BtnOption)
                {
                    this.OnClickBtnOption();
                    return true;
                }
                else if (go == BtnInvite)
                {
                    this.OnClickBtnInvite();
                    return true;
                }

                break;
        }

        return false;
    }

    /// <summary>
    /// マイページボタンのハンドラです
    /// </summary>
    public void OnClickBtnMypage()
    {
        // The sound comes before the TPM.GuestLogin check, so a guest hears it but stays on the
        // current scene; otherwise my page opens with MyPageScene.PAGE.MainIntro passed in the
        // argument array.
        CommonSfxs.Play(CommonSfxs.ID.Ok2);

        //01120 04000 通報対応開始 ゲストステータス制限作業
        if (TPM.GuestLogin == true)
        {
            return;
        }
        //01120 04000 通報対応終了

        SceneHistory.OpenSceneAndSaveHistory(GameDefine.ENUM_SCENE_MYPAGE, false, new object[] { MyPageScene.PAGE.MainIntro });
    }

    /// <summary>
    /// クエストボタンのハンドラです
    /// </summary>
    public void OnClickBtnQuest()
    {
        // Same sound and TPM.GuestLogin gate as the my page handler, then the quest scene opens
        // through SceneHistory.
        CommonSfxs.Play(CommonSfxs.ID.Ok2);

        //01120 04000 通報対応開始 ゲストステータス制限作業
        if (TPM.GuestLogin == true)
        {
            return;
        }
        //01120 04000 通報対応終了

        SceneHistory.OpenSceneAndSaveHistory(GameDefine.ENUM_SCENE_QUEST);
    }

    /// <summary>
    /// ショップボタンのハンドラです
    /// </summary>
    public void OnClickBtnShop()
    {
        // Same sound and TPM.GuestLogin gate, then the shop scene opens through SceneHistory.
        CommonSfxs.Play(CommonSfxs.ID.Ok2);

        //01120 04000 通報対応開始 ゲストステータス制限作業
        if (TPM.GuestLogin == true)
        {
            return;
        }
        //01120 04000 通報対応終了

        SceneHistory.OpenSceneAndSaveHistory(GameDefine.ENUM_SCENE_SHOP);
    }

    /// <summary>
    /// フレンドボタンのハンドラです
    /// </summary>
    public void OnClickBtnFriends()
    {
        // After the guest check, a signed-out state from CSNSSystem.IsSignOut shows an error popup
        // with one OK button and sends no request.
        CommonSfxs.Play(CommonSfxs.ID.Ok2);

        //01120 04000 通報対応開始 ゲストステータス制限作業
        if (TPM.GuestLogin == true)
        {
            return;
        }
        //01120 04000 通報対応終了

        //KAKAO処理用　ダウンチェック
        if (CSNSSystem.IsSignOut(CSNSSystem.SYSTEM_KAKAO))
        {
            //必要データの取得が出来なかったのでエラー通知のポップアップ
            CommonPopup.OpenOneBtnNegative(
                null,
                StringTable.Inst[StringTable.ID.KAKAO_MESSAGE_011_ERROR1],
                true,
                StringTable.Inst[StringTable.ID.COMMON_MB_001_OK],
                null);

            return;
        }

        // An already open indicator does not stop the request here; the check only avoids opening
        // it twice.
        if (!LoadingIndicator.IsOpened)
        {
            LoadingIndicator.Open(true, true);
        }

        // The scene state is cleared, the sent gift status is requested, and a state is installed
        // that reads UpdateGS: success clears the state, closes the indicator and opens the friend
        // scene; an error clears the state and closes the indicator; any other result leaves both
        // in place.
        SceneManager.GetCurrentScene().SetState(null);
        CGameSystem.Req_GetSendGiftStatus();            //送りギフトの受信
        SceneManager.GetCurrentScene().SetState(new Scene.State(() =>
            {
                int response = CGameSystem.UpdateGS();
                if (response == CSNSSystem.SNS_SUCCESS)
                {
                    SceneManager.GetCurrentScene().SetState(null);
                    LoadingIndicator.Close();

                    //シーン遷移のシーケンスに遷移
                    SceneHistory.OpenSceneAndSaveHistory(GameDefine.ENUM_SCENE_FRIEND );
                }
                else if (CGameSystem.IsError(response))
                {
                    SceneManager.GetCurrentScene().SetState(null);
                    LoadingIndicator.Close();
                }
            }
        ));
    }

    /// <summary>
    /// チュートリアルボタンのハンドラです
    /// </summary>
    public void OnClickBtnTutorial()
    {
        // There is no guest check here; with TutorialId at None the press is ignored without a
        // sound.
        if( TutorialId != TutorialPopup.IMAGE_ID.None)
        {
            CommonSfxs.Play(CommonSfxs.ID.Ok1);
            TutorialPopup.GetSingleton().Open( TutorialId );
        }
    }

    /// <summary>
    /// オプションボタンのハンドラです
    /// </summary>
    public void OnClickBtnOption()
    {
        CommonSfxs.Play(CommonSfxs.ID.Ok2);

        //01120 04000 通報対応開始 ゲストステータス制限作業
        if (TPM.GuestLogin == true)
        {
            return;
        }
        //01120 04000 通報対応終了

        SceneHistory.OpenSceneAndSaveHistory(GameDefine.ENUM_SCENE_OPTION);
    }

    /// <summary>
    /// 友達招待ボタンのハンドラです
    /// </summary>
    public void OnClickBtnInvite()
    {
        // Same sound, TPM.GuestLogin gate and SNS sign-out popup as the friends handler.
        CommonSfxs.Play(CommonSfxs.ID.Ok2);

        //01120 04000 通報対応開始 ゲストステータス制限作業
        if (TPM.GuestLogin == true)
        {
            return;
        }
        //01120 04000 通報対応終了

        //KAKAO処理用　ダウンチェック
        if (CSNSSystem.IsSignOut(CSNSSystem.SYSTEM_KAKAO))
        {
            //必要データの取得が出来なかったのでエラー通知のポップアップ
            CommonPopup.OpenOneBtnNegative(
                null,
                StringTable.Inst[StringTable.ID.KAKAO_MESSAGE_011_ERROR1],
                true,
                StringTable.Inst[StringTable.ID.COMMON_MB_001_OK],
                null);

            return;
        }

        // With at least one friend the invite list is requested and the popup opens once the
        // response succeeds; with zero friends the popup opens at once with no request.
        if (CGameSystem.GetFriendsSize() > 0)
        {
            SceneManager.GetCurrentScene().SetState(null);
            if (!LoadingIndicator.IsOpened)
            {
                LoadingIndicator.Open(true, true);
            }
            CGameSystem.Req_GetInviteList();
            SceneManager.GetCurrentScene().SetState(new Scene.State(() =>
            {
                int response = CGameSystem.UpdateGS();
                if (response == CSNSSystem.SNS_SUCCESS)
                {
                    SceneManager.GetCurrentScene().SetState(null);
                    LoadingIndicator.Close();

                    // 友達一覧取得
                    InviteFriendsPopup.Open();
                }
                else if (CGameSystem.IsError(response))
                {
                    SceneManager.GetCurrentScene().SetState(null);
                    LoadingIndicator.Close();
                }
            }
            ));
        }
        else
        {
            InviteFriendsPopup.Open();
        }
    }

    public void SetVisibleBanner( bool visible )
    {
        // AdViewWindow is optional; an unassigned reference skips the call.
        if (AdViewWindow)
        {
            AdViewWindow.SetActive(visible);
        }
    }

    public void SetEnableTutorial( TutorialPopup.IMAGE_ID id )
    {        
        // Both tutorial buttons are enabled or disabled together: SetEnableTutorial(None), as
        // OnOpen calls it, disables both and clears TutorialId, while any other id enables both
        // and is opened on the next press.
        bool enable = (TutorialPopup.IMAGE_ID.None != id);
        BtnTutorialBtnComponent.isEnabled = enable;
        BtnTutorialSpecialBtnComponent.isEnabled = enable;
        TutorialId = id;
    }

    public void ShowTutorialSpecialButton( bool on )
    {
        // Only the special button's visibility changes; whether it is enabled still follows
        // SetEnableTutorial.
        BtnTutorialSpecial.SetActive(on);
    }

    public void ShowTutorialButton( bool on )
    {
        // The footer background is optional and is shown or hidden together with the tutorial
        // button.
        if( Common_foot_bg )
        {
            Common_foot_bg.SetActive( on );
        }
        BtnTutorial.SetActive( on );
    }

    /// <summary>
    /// フッターにある通知バッジをリフレッシュ。
    /// </summary>
    public void ResetBadges()
    {
        // Every badge is optional and skipped when unassigned. My page shows the item collection's
        // badge count, and friends shows the memo list size cast to uint.
        if (null != BadgeMyPage)
        {
            //マイページの数字を更新
            uint badgeCount = TDM.My.ItemCollection.BadgeCount;
            BadgeMyPage.NumberValue = badgeCount;
        }

        if(null != BadgeFriends)
        {
            int friendsSize = CGameSystem.GetMemolistSize();
            //文通済みフレンド数を更新
            BadgeFriends.NumberValue = (uint)friendsSize;
        }

        // Quest shows the text NEW when TDM.My.Quests.IsNew is true and an empty string otherwise,
        // while shop shows the count from ShopScene.CalcProductNewCount.
        if (null != BadgeQuest)
        {
            //クエストへの挑戦がある場合バッジ表示
            BadgeQuest.TextValue = TDM.My.Quests.IsNew ? "NEW" : string.Empty;
        }

        if (null != BadgeShop)
        {
            var count = ShopScene.CalcProductNewCount();
            BadgeShop.NumberValue = count;
        }
    }

    #endregion
}
