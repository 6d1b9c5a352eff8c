/*
 * Main landing page of the my-page scene. When opened, it shows the inventory badge count. While
 * it is active, clicks on its two buttons become page switches through the current MyPageScene.
 * MyPageScene reaches it through MyPageSceneConfig.Pages, calling Open and Close from SetPage and
 * forwarding OnMessage and OnBack to it.
 */
using UnityEngine;

public class MyPageMainIntro : MonoBehaviour, ISceneMessage, MyPageScene.IPageInterface
{
    public GameObject BtnInventory;
    public GameObject BtnAchievement;
    public UIBadge BadgeInventory;

    // ================================================================================
    public bool IsOpened
    {
        get { return gameObject.activeSelf; }
    }

    // ---------------------------------------------------------------- 
    public void Open()
    {
        gameObject.SetActive(true);
        // Records this page in the shared scene parameter slot, the same write that
        // MyPageScene.SetPage makes.
        SceneManager.SceneParam[0] = MyPageScene.PAGE.MainIntro;

        // The badge is optional; without it the page opens with no count shown.
        if (null != BadgeInventory)
        {
            uint badgeCount = TDM.My.ItemCollection.BadgeCount;
            BadgeInventory.NumberValue = badgeCount;
        }
    }

    // ---------------------------------------------------------------- 
    public void Close()
    {
        gameObject.SetActive(false);
    }

    // ---------------------------------------------------------------- 
    public bool OnBack()
    {
        // Never consumes back, so MyPageScene.OnBack falls through to its own handling, which on
        // this page reaches the base scene.
        return false;
    }

    // ---------------------------------------------------------------- 
    public bool OnMessage(int what, object data)
    {
        // A hidden page claims no messages, so the caller's own handling proceeds.
        if (IsOpened == false)
            return false;

        switch (what)
        {
            case SceneButton.MSG_SCENEBTN_CLICK:
            case SceneButton.MSG_SCENEBTN_PRESS:
            case SceneButton.MSG_SCENEBTN_RELEASE:
                GameObject go = (GameObject)data;
                if (go == BtnInventory)
                {
                    CommonSfxs.Play(CommonSfxs.ID.Ok2);
                    ((MyPageScene)SceneManager.GetCurrentScene()).SetPage(MyPageScene.PAGE.Inventory);
                    return true;
                }
                else if (go == BtnAchievement)
                {
                    CommonSfxs.Play(CommonSfxs.ID.Ok2);
                    ((MyPageScene)SceneManager.GetCurrentScene()).SetPage(MyPageScene.PAGE.Achievement);
                    return true;
                }
                break;
        }

        return false;
    }
}
