/*
 * Describes which disc and pattern to play, the effect settings and an optional loaded eyecatch
 * texture; Clear restores the defaults and uses -1 as the no-disc id.
 */
using UnityEngine;
using TALRARA;

public sealed class PlayInfo
{
    public int DiscId;
    public DiscInfo.PATTERN_TYPE PatternType;
    public OBRAZODefine.EFFECT_FADE EffectFade;
    public OBRAZODefine.EFFECT_TIMELINE EffectTimeline;
    public OBRAZODefine.EFFECT_BLINK EffectBlink;
    public string FullEyecatchPath;
    public Texture2D FullEyecatchTexture;
    public string PatternDirectPlayPath;

    public void Clear()
    {
        DiscId = -1;
        PatternType = DiscInfo.PATTERN_TYPE._3_1;
        EffectFade = OBRAZODefine.EFFECT_FADE.None;
        EffectTimeline = OBRAZODefine.EFFECT_TIMELINE.RL;
        EffectBlink = OBRAZODefine.EFFECT_BLINK.None;

        FullEyecatchPath = string.Empty;
        // Unity's bool test is false for a null or destroyed texture; the reference is nulled even
        // if Destroy throws.
        if (FullEyecatchTexture)
        {
            try { Object.Destroy(FullEyecatchTexture); }
            catch (System.Exception exp)
            {
                Debug.LogWarning(exp);
            }
            FullEyecatchTexture = null;
        }

        PatternDirectPlayPath = string.Empty;
    }
}
