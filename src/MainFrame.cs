/*
 * Keeps one shared window, loaded from a prefab and parented under the NGUI camera, that holds
 * five frames reached through Inst. Open creates it and starts every frame closed; Close closes
 * the frames, detaches the root and destroys it, then clears Inst. Around a scene change,
 * BeginSceneChange marks each frame unused, the new scene opens the frames it wants, and
 * EndSceneChange closes the rest. OnMessage offers a message to the frames in a fixed order, and
 * the first frame that claims it stops the chain.
 */
using System;
using UnityEngine;

public sealed class MainFrame : MonoBehaviour
{
    public static MainFrame Inst { get; private set; }
    public Transform CachedTrans { get; private set; }
    public UIPanel Panel { get; private set; }
    public Transform PanelTrans { get; private set; }
    public Transform HudTrans { get; private set; }

    public TopBarFrame TopBarFrame;
    public SubMemuFrame SubMemuFrame;
    public QuickMenuFrame QuickMenuFrame;
    public RankingFrame RankingFrame;
    public BackgroundFrame BackgroundFrame;

    public static bool IsOpen
    {
        get
        {
            return null != Inst;
        }
    }

    public static bool IsClose
    {
        get
        {
            return IsOpen == false;
        }
    }

    public static void Open()
    {
        // Calling Open again is harmless: an existing instance is kept with its frames' state.
        if (IsOpen)
        {
            return;
        }

        var prefab = ResourcesLoader.Load("Prefabs/CommonWindow/MainFrameWindow") as GameObject;
        // Inst is set before the children are looked up, so IsOpen is true from here on; the
        // prefab root must carry a MainFrame component.
        Inst = (Instantiate(prefab, Vector3.zero, Quaternion.identity) as GameObject).GetComponent<MainFrame>();

        // リパレント
        Inst.CachedTrans = Inst.transform;
        // Resetting local position and scale after reparenting puts the root at the camera's
        // origin at unit scale, whatever transform the new copy started with.
        Inst.CachedTrans.transform.parent = NGUIScreen.Inst.CameraTrans;
        Inst.CachedTrans.transform.localPosition = Vector3.zero;
        Inst.CachedTrans.transform.localScale = Vector3.one;

        // ストレージ初期化
        Inst.PanelTrans = Inst.CachedTrans.FindChild("MainFramePanel");
        Inst.Panel = Inst.PanelTrans.GetComponent<UIPanel>();
        Inst.HudTrans = Inst.PanelTrans.FindChild("Hud");

        // 配置調整
        Inst.TopBarFrame.Close();
        // With the TopBarFrame call above, every frame starts hidden with Use cleared, and each
        // scene opens only the frames it needs.
        Inst.SubMemuFrame.Close();
        Inst.QuickMenuFrame.Close();
        Inst.RankingFrame.Close();
        Inst.BackgroundFrame.Close();

    }

    public static void Close()
    {
        if (IsClose)
        {
            return;
        }

        Inst.TopBarFrame.Close();
        Inst.SubMemuFrame.Close();
        Inst.QuickMenuFrame.Close();
        Inst.RankingFrame.Close();
        Inst.BackgroundFrame.Close();

        // Detaching and deactivating first takes the root off screen at once, since Destroy only
        // takes effect at the end of the frame.
        Inst.transform.parent = null;
        Inst.gameObject.SetActive(false);

        try
        {
            Destroy(Inst.gameObject);
        }
        catch (Exception e)
        {
            Debug.LogWarning(e);
        }

        // With Inst cleared IsOpen turns false, so the next Open loads a fresh copy.
        Inst = null;
    }

    public static void BeginSceneChange()
    {
        // Frames stay visible here; only their Use flag is cleared. When MainFrame is absent it is
        // opened instead, and because Open already starts every frame closed there is nothing left
        // to mark.
        if (IsOpen)
        {
            Inst.TopBarFrame.BeginSceneChange();
            Inst.SubMemuFrame.BeginSceneChange();
            Inst.QuickMenuFrame.BeginSceneChange();
            Inst.RankingFrame.BeginSceneChange();
            Inst.BackgroundFrame.BeginSceneChange();
        }
        else
        {
            MainFrame.Open();
        }
    }

    public static void EndSceneChange()
    {
        if (IsOpen)
        {
            Inst.TopBarFrame.EndSceneChange();
            Inst.SubMemuFrame.EndSceneChange();
            Inst.QuickMenuFrame.EndSceneChange();
            Inst.RankingFrame.EndSceneChange();
            Inst.BackgroundFrame.EndSceneChange();
        }
    }

    public static bool OnEvent(int what)
    {
        if (IsOpen == false)
        {
            return false;
        }

        MainFrame main = MainFrame.Inst;
        switch (what)
        {
            // Only the back event is handled: while a tutorial popup is showing, back starts
            // closing it unless it is already closing, and true is returned so the back event is
            // claimed here.
            case Scene.EVENT_BACK:
                if (TutorialPopup.IsOpened)
                {
                    if (!TutorialPopup.GetSingleton().IsClosing)
                    {
                        TutorialPopup.GetSingleton().StartClose();
                    }
                    return true;
                }
                break;
        }

        return false;
    }

    public static bool OnMessage(int what, object data)
    {
        if (IsOpen == false)
        {
            return false;
        }

        MainFrame main = MainFrame.Inst;

        // QuickMenuFrame and RankingFrame return false while closed, so they never claim a message
        // while hidden.
        if (main.TopBarFrame.OnMessage(what, data))
        {
            return true;
        }

        if (main.SubMemuFrame.OnMessage(what, data))
        {
            return true;
        }

        if (main.QuickMenuFrame.OnMessage(what, data))
        {
            return true;
        }

        if (main.RankingFrame.OnMessage(what, data))
        {
            return true;
        }

        if (main.BackgroundFrame.OnMessage(what, data))
        {
            return true;
        }

        return false;
    }

    public void SetVisible(bool visible)
    {
        // Toggles the whole root through Inst, leaving each frame's own active state and Use flag
        // as they were.
        Inst.gameObject.SetActive(visible);
    }

    public bool GetVisible()
    {
        return Inst.gameObject.activeSelf;
    }
}
