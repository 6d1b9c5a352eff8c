/*
 * Shows an on-screen label with two frame rates and the screen size: one from the last frame's
 * duration, and one that counts the frames in each window of about one second.
 */
using UnityEngine;

public class fps : MonoBehaviour {

	// FPS計測表示用サンプル

	float mFPS = 0.0f;
	float mFPS1s = 0.0f;
    int mFrameCount=0;
    float mFPS1sCheckTime = 0.0f;

	Rect mFPSArea = new Rect(0,0,400,20);
	
	void Update () {
		mFPS = 1.0f/Time.deltaTime;
        mFrameCount++;
        if( Time.time > mFPS1sCheckTime )
        {
		    mFPS1s = mFrameCount/1.0f;
            mFrameCount = 0;
            mFPS1sCheckTime = Time.time + 1.0f;
        }

    }
    
    void OnGUI()
    {

        GUI.Label(mFPSArea, string.Format("fps = {0}, fps ave(1sec) = {1}, Screen W H = {2} {3}", mFPS, mFPS1s, Screen.width, Screen.height));
	}
}
