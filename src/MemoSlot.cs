/*
 * Shows a memo slot's photo, loaded by URL, and a loading state. SlotUpdate clears the current
 * image, records the URL, and requests the picture; its callback applies the result only while the
 * scene and the requested URL are unchanged. Awake builds the LoadingBase wrapper that SetLoading
 * uses.
 */
using System;
using UnityEngine;

public class MemoSlot : MonoBehaviour
{
    public GameObject MemoBase                  = null;
    public GameObject BtnOk                     = null;
    public UILabel TextBtnOk                    = null;
    public GameObject BtnClose                  = null;
    public UITexture ImageTarget                = null;
    public UILabel TextContents                 = null;
    public GameObject LoadingBase_              = null;
    public CachedGameObjectForNGUI LoadingBase;
    public UILabel TextNowLoading               = null;

    protected string PhotoUrl                   = null;
    private WWWImage.Result ImgRamCache         = null;

    private void Awake()
    {
        LoadingBase = new CachedGameObjectForNGUI(LoadingBase_);
    }

    public void SetLoading()
    {
        MemoBase.SetActive(false);
        LoadingBase.AnimationPlayAndShow(true);
    }

    public void SlotUpdate(string specialName, bool isMe, string photoUrl)
    {
        // Drops any result still held from an earlier photo before a new request starts.
        WWWImage.Result.Assign(ref ImgRamCache, null);

        ImageTarget.gameObject.SetActive(false);
        ImageTarget.mainTexture = null;

        PhotoUrl                = photoUrl;

        if(string.IsNullOrEmpty(photoUrl) == false)
        {
            // The scene is captured now so a callback arriving after a scene change is ignored.
            int sceneId         = SceneManager.CurrentSceneId;

            WWWImage.LoadFrom_RAM_or_WWW(photoUrl, 0, isMe, delegate (WWWImage.Result ret) {
                // If SlotUpdate ran again with another URL, PhotoUrl no longer matches and this
                // stale result is discarded.
                if(sceneId == SceneManager.CurrentSceneId && ret.Key.CompareTo(PhotoUrl) == 0)
                {
                    ImageTarget.gameObject.SetActive(ret.Value.IsSucceed);
                    ImageTarget.mainTexture = ret.Value.Texture;
                    // Only a successful result is kept; a failure stores null.
                    WWWImage.Result.Assign(ref ImgRamCache, (ret.Value.IsSucceed == true) ? ret : null);
                }
            });
        }
    }
}
