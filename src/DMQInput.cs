/*
 * Feeds Unity touch input into the score player's press handling for a single touch type. Each
 * frame it converts active touches to top-left-origin screen coordinates and reports them by
 * finger id, up to that type's press limit. The lifecycle and pause hooks do nothing.
 */
using UnityEngine;
using TALRARA;

public sealed class DMQInput : OBRAZOInputBase
{
    /// <summary>
    /// One touch type (index 0); pressMax gives one limit per touch type.
    /// </summary>
    public DMQInput() :
        base(touchTypeMax: 1,
             pressMax: new int[] { 6 })
    {
    }

    protected override void OnOpen(OBRAZOScorePlayer scorePlayer)
    {
        // do nothing
    }

    protected override void OnReset(OBRAZOScorePlayer scorePlayer)
    {
        // do nothing
    }

    protected override void OnClose(OBRAZOScorePlayer scorePlayer)
    {
        // do nothing
    }

    //----------------------------------------------------------------------
    // UNITY
    //----------------------------------------------------------------------
    protected override void OnUpdate(OBRAZOScorePlayer scorePlayer)
    {
        // Touch
        OBRAZOPoint dmtp;
        Vector2 v2;
        Touch touch;
        int loop_cnt = 0;
        int max_cnt = TouchMaxCount(0);
        for (int i = 0, i_max = Input.touchCount; i < i_max; i++)
        {
            touch = Input.GetTouch(i);
            // Lifted or cancelled fingers are skipped, so only touches still on screen count as
            // presses.
            if (touch.phase == TouchPhase.Canceled || touch.phase == TouchPhase.Ended) continue;

            v2 = touch.position;
            // Unity's touch origin is bottom-left; flipping y makes it top-left, e.g. y 100 on a
            // 1080-high screen becomes 980.
            v2.y = Screen.height - v2.y;
            dmtp.x = v2.x;
            dmtp.y = v2.y;

            SetPress(scorePlayer, 0, touch.fingerId, dmtp);

            // Only reported touches count toward max_cnt, so skipped touches don't use up the
            // limit.
            loop_cnt++;
            if (loop_cnt >= max_cnt) break;
        }
    }

    public override void Pause(OBRAZOScorePlayer scorePlayer)
    {
        // do nothing
    }

    public override void Resume(OBRAZOScorePlayer scorePlayer)
    {
        // do nothing 
    }

    public override void Stop(OBRAZOScorePlayer scorePlayer)
    {
        // do nothing
    }

}
