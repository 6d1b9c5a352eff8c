/*
 * Draws an approach animation on a note during the last Beat beats before its tick. BeginRender
 * converts Beat into ticks using the score's TPB and opens the batch, note renderers call Render
 * with the size and depth, and EndRender closes the batch.
 */
using UnityEngine;

using TALRARA;

public class OBRAZOUnityNoteTimingEffect : MonoBehaviour
{
    public UIBatchSprite NoteTimingEffectBatchSprite;

    public int Beat;
    protected int TimingEffectTick;

    public void SetNoteSkinAtlas(UIAtlas atlas)
    {
        NoteTimingEffectBatchSprite.ChangeAtlas(atlas);
    }

    public void BeginRender(OBRAZOScorePlayer scorePlayer, OBRAZOUnityRenderer renderMgr)
    {
        TimingEffectTick = (int)scorePlayer.Score.TPB * Beat;
        NoteTimingEffectBatchSprite.BeginUpdate();
    }

    public void EndRender(OBRAZOScorePlayer scorePlayer, OBRAZOUnityRenderer renderMgr)
    {
        NoteTimingEffectBatchSprite.EndUpdate(renderMgr.RenderNotesSorter.UpdateRenderingOrder());
    }

    public void Render(OBRAZOScorePlayer scorePlayer, OBRAZOUnityRenderer renderMgr, OBRAZOScoreEvent noteEvent, float w, float h, int depth)
    {
        if (scorePlayer.CurTick > noteEvent.Tick)
            return;

        // Cannot wrap, because ticks already past were returned above.
        uint diffTick = noteEvent.Tick - scorePlayer.CurTick;
        if (diffTick > TimingEffectTick)
            return;

        Vector2 notePosition = noteEvent.RealPosition.ToVector2();

        // Example: TPB 480 and Beat 2 give 960 ticks; a diffTick of 240 gives ratio 0.75, which
        // picks frame 5 of 8 sprites.
        float animationRatio = 1.0f - (float)diffTick / TimingEffectTick;
        int sprIdx = (int)((NoteTimingEffectBatchSprite.SpriteNames.Length - 1) * animationRatio);
        UIBatchSprite.DefaultSpriteCache sprite
                    = NoteTimingEffectBatchSprite.RenderSprite(depth)
                      as UIBatchSprite.DefaultSpriteCache;
        sprite.UpdatePositionAndRotation(
            NGUIPosition.PixelPosToNGUILocalPos(notePosition)
            , w, h
            , NoteTimingEffectBatchSprite.SpriteDefaultPivot
            , Quaternion.Euler(0, noteEvent.IsRight ? 0 : 180, 0));        
        sprite.UpdateUV(NoteTimingEffectBatchSprite, sprIdx);
        sprite.UpdateColor(renderMgr.CalcNoteColor(scorePlayer, noteEvent.Tick));
    }

    public void SetResolutionScale(OBRAZOScorePlayer scorePlayer)
    {
        // nothing.
    }
}
