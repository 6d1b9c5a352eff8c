/*
 * Base for UI frames that are shown and hidden by toggling their own GameObject, with a Use flag
 * that decides which frames survive a scene change. BeginSceneChange clears Use, Open sets it
 * again, and EndSceneChange closes any frame still visible whose Use flag was not set back.
 */
using UnityEngine;

public abstract class FrameBase : MonoBehaviour
{
    protected FrameBase()
    {
        this.Use = true;
    }

    public void BeginSceneChange()
    {
        this.Use = false;
    }

    public void EndSceneChange()
    {
        if (this.Use != true && this.IsOpened)
        {
            this.Close();
        }
    }

    public bool IsOpened
    {
        get
        {
            return this.gameObject.activeSelf;
        }
    }

    public void Open()
    {
        this.Use = true;

        // OnOpen runs before activation, so IsOpened inside it still tells whether the frame was
        // already visible.
        this.OnOpen();

        this.gameObject.SetActive(true);
    }

    public void Close()
    {
        this.gameObject.SetActive(false);

        this.OnClose();

        this.Use = false;
    }

    protected bool Use;

    protected abstract void OnOpen();

    protected abstract void OnClose();

}
