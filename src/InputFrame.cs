/*
 * Adds a text line for each touch that begins this frame and draws the lines with IMGUI; a touch
 * starting in a 100×50 pixel corner rectangle clears the list instead.
 */
using UnityEngine;
using System.Collections.Generic;

public class InputFrame : MonoBehaviour
{

    //label의 값, 리스트로 처리해도 상관없음.
    List<string> mList = new List<string>();



	// Use this for initialization
	void Awake ()
    {

	}
	
	// Update is called once per frame
	void Update ()
    {
        if ( 0 < Input.touchCount)
        {
            for( int i = 0, max = Input.touchCount; i < max; ++i)
            {
                Touch t = Input.touches[i];

                //액션 시작
                if( t.phase == TouchPhase.Began)
                {
                    // Touch positions have their origin at the bottom-left, so this is the
                    // bottom-left corner; break also skips the remaining touches of this frame.
                    if( new Rect( 0, 0, 100, 50).Contains(t.position))
                    {
                        mList.Clear();
                        break;
                    }

                    mList.Add("touch pos = " + t.position + ", phase = " + t.phase + ", delta time = " + t.deltaTime + ", tap count = " + t.tapCount + ", finger id = " + t.fingerId);
                }
            }
        }
        
	}

    void OnGUI()
    {
        if( 0 < mList.Count)
        {
            
            // IMGUI's origin is top-left: lines start 100 pixels down and are 20 pixels apart.
            Rect rect = new Rect(0, 100, 900, 20);

            for (int i = 0, max = mList.Count; i < max; ++i )
            {
                GUI.Label(rect, mList[i]);
                rect.y += 20;
            }
        }
    }
}
