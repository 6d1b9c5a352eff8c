/*
 * Shows on NGUI labels a frame count refreshed about once per second, plus the screen size read
 * once in Awake.
 */
using UnityEngine;

public class NGUIFPS : MonoBehaviour
{
    float mFPS = 0f;
    float mFPS1s = 0f;
    int mFrameCount = 0;
    float mFPS1sCheckTime = 0f;
    public UILabel FPSObject;
    public UILabel WHObject;

    void Awake()
    {
        FPSObject.text = "fps ave(1sec) = 0";

        if (WHObject)
        {
            WHObject.text = string.Format("Screen W H = {0} {1}", Screen.width, Screen.height);
        }
    }

    void Update()
    {
        mFPS = 1 / Time.deltaTime;
        ++mFrameCount;
        if (Time.time > mFPS1sCheckTime)
        {
            // mFrameCount holds the frames since the last refresh, so over a one-second window it
            // equals frames per second.
            mFPS1s = mFrameCount / 1.0f;
            mFrameCount = 0;
            mFPS1sCheckTime = Time.time + 1.0f;
            FPSObject.text = string.Format("fps ave(1sec) = {0}", mFPS1s);
        }
    }
}
