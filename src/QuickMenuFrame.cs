/*
 * Quick-menu frame: a toggle button expands a popup with shortcuts to the quick play, album and
 * option scenes, plus a back button. Button messages arrive through OnMessage from MainFrame, and
 * each matched button returns true even when nothing else happens. When TPM.GuestLogin is true,
 * the menu buttons play their sound but do nothing more. ChangeView collapses the popup and
 * disables the shortcut that leads to the scene already showing.
 */
using System.Linq;
using UnityEngine;
using EventDelegate = global::EventDelegate;

public class QuickMenuFrame : FrameBase
{
    #region INSPECTOR

    public GameObject BtnQuickMenu;
    public GameObject ImgQuickMenuPopupBase;
    public GameObject BtnGoQuickPlay;
    public GameObject BtnGoAlbum;
    public GameObject BtnGoSetting;
    UIButton BtnGoQuickPlayComponent;
    UIButton BtnGoAlbumComponent;
    UIButton BtnGoSettingComponent;

    public GameObject BtnBack;

    #endregion

    #region UNITY

    /// <summary>
    /// The button components are cached once here so ChangeView can set them without a lookup; the
    /// transform is then fitted to the NGUI root.
    /// </summary>
    void Awake()
    {
        BtnGoQuickPlayComponent = BtnGoQuickPlay.GetComponent<UIButton>();
        BtnGoAlbumComponent     = BtnGoAlbum.GetComponent<UIButton>();
        BtnGoSettingComponent   = BtnGoSetting.GetComponent<UIButton>();
        NGUIScreen.Inst.RepositionAndResize(this.transform, NGUIScreen.Inst.RootPosition, true, GameDefine.ScreenOption);
    }

    protected override void OnOpen()
    {
        // A reopen of a visible frame also collapses an expanded popup, so both branches end in
        // the same state.
        if (this.IsOpened == true)
        {
            BtnQuickMenu.SetActive(true);
            ImgQuickMenuPopupBase.SetActive(false);
            return;
        }

        BtnQuickMenu.SetActive(true);
        ImgQuickMenuPopupBase.SetActive(false);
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

                // data is cast without a check, so for these message kinds it must be the button's
                // GameObject; a button from another frame falls through to false so the next frame
                // can take it.
                GameObject go = (GameObject)data;
                if(go == BtnQuickMenu)
                {
                    // The sound comes before the TPM.GuestLogin check, so guests hear it but the
                    // popup does not toggle; true is still returned so no later frame handles the
                    // button.
                    CommonSfxs.Play(CommonSfxs.ID.Ok1);

                    //01120 04000 通報対応開始 ゲストステータス制限作業
                    if (TPM.GuestLogin == true)
                    {
                        return true;
                    }
                    //01120 04000 通報対応終了

                    ImgQuickMenuPopupBase.SetActive(!ImgQuickMenuPopupBase.activeSelf);

                    return true;
                }
                else if (go == BtnGoQuickPlay)
                {
                    // Each shortcut plays its sound, stops when TPM.GuestLogin is true, and
                    // otherwise opens its scene through SceneHistory with false as the second
                    // argument.
                    CommonSfxs.Play(CommonSfxs.ID.Ok2);

                    //01120 04000 通報対応開始 ゲストステータス制限作業
                    if (TPM.GuestLogin == true)
                    {
                        return true;
                    }
                    //01120 04000 通報対応終了

                    SceneHistory.OpenSceneAndSaveHistory(GameDefine.ENUM_SCENE_QUICK_PLAY, false);
                    return true;
                }
                else if (go == BtnGoAlbum)
                {
                    CommonSfxs.Play(CommonSfxs.ID.Ok2);

                    //01120 04000 通報対応開始 ゲストステータス制限作業
                    if (TPM.GuestLogin == true)
                    {
                        return true;
                    }
                    //01120 04000 通報対応終了

                    SceneHistory.OpenSceneAndSaveHistory(GameDefine.ENUM_SCENE_ALBUM, false);
                    return true;
                }
                else if (go == BtnGoSetting)
                {
                    CommonSfxs.Play(CommonSfxs.ID.Ok2);

                    //01120 04000 通報対応開始 ゲストステータス制限作業
                    if (TPM.GuestLogin == true)
                    {
                        return true;
                    }
                    //01120 04000 通報対応終了

                    SceneHistory.OpenSceneAndSaveHistory(GameDefine.ENUM_SCENE_OPTION, false);
                    return true;
                }
                else if (go == BtnBack)
                {
                    // Back has no sound and no guest check; it is passed to the current scene as
                    // EVENT_BACK.
                    SceneManager.GetCurrentScene().OnEvent(Scene.EVENT_BACK);
                    return true;
                }

                break;
        }

        return false;
    }

    public void ChangeView(int sceneId)
    {        
        ImgQuickMenuPopupBase.SetActive(false);
        // A shortcut is enabled only when its scene differs from the current one; for example, in
        // the option scene quick play and album stay enabled and the setting button is disabled.
        BtnGoQuickPlayComponent.enabledImmediate    = (GameDefine.ENUM_SCENE_QUICK_PLAY != SceneManager.CurrentSceneId);
        BtnGoAlbumComponent.enabledImmediate        = (GameDefine.ENUM_SCENE_ALBUM  != SceneManager.CurrentSceneId);
        BtnGoSettingComponent.enabledImmediate       = (GameDefine.ENUM_SCENE_OPTION != SceneManager.CurrentSceneId);
    }

    /// <summary>
    /// 戻るボタンの有効設定
    /// </summary>
    public void SetEnableBackBtn(bool enable)
    {
        // The back button is hidden through its GameObject rather than disabled through its
        // UIButton.
        BtnBack.SetActive(enable);
    }

    #endregion
}
