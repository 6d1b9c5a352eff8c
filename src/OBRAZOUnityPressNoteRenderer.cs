/*
 * Draws press notes and, for each note with a NextNote, a line from it to that next note. It uses
 * three batch sprites: start notes (Param 0), following notes, and lines. Each frame runs
 * BeginRender, then Render per note, then EndRender; SetResolutionScale must run first so the
 * scaled sizes are set. Render slots come from the chain's first note UniqueId minus Param, offset
 * by -2 for the line and by +1 and +2 for the start note's timing and fever effects.
 */
using UnityEngine;
using TALRARA;

public class OBRAZOUnityPressNoteRenderer : MonoBehaviour
{
    /// <summary>
    /// Base sizes in pixels, multiplied by ResolutionLineScaleH in SetResolutionScale.
    /// </summary>
    public float PressNoteStartWidth = 64;
    public float PressNoteStartHeight = 64;
    public float PressNoteWidth = 64;
    public float PressNoteHeight = 64;
    public float PressLineHeight = 64;

    public UIBatchSprite PressNoteStartBatchSprite;
    public UIBatchSprite PressNoteBatchSprite;
    public UIBatchSprite PressLineBatchSprite;

    /// <summary>
    /// Scaled sizes used for drawing; they stay zero until SetResolutionScale runs.
    /// </summary>
    protected float PressNoteStartWidthScale;
    protected float PressNoteStartHeightScale;
    protected float PressNoteWidthScale;
    protected float PressNoteHeightScale;
    protected float PressLineHeightScale;

    public void SetNoteSkinAtlas(UIAtlas atlas)
    {
        PressNoteStartBatchSprite.ChangeAtlas(atlas);
        PressNoteBatchSprite.ChangeAtlas(atlas);
        PressLineBatchSprite.ChangeAtlas(atlas);
    }

    public void BeginRender(OBRAZOScorePlayer scorePlayer, OBRAZOUnityRenderer renderMgr)
    {
        PressNoteStartBatchSprite.BeginUpdate();
        PressNoteBatchSprite.BeginUpdate();
        PressLineBatchSprite.BeginUpdate();
    }

    public void EndRender(OBRAZOScorePlayer scorePlayer, OBRAZOUnityRenderer renderMgr)
    {
        PressNoteStartBatchSprite.EndUpdate(renderMgr.RenderNotesSorter.UpdateRenderingOrder());
        PressNoteBatchSprite.EndUpdate(renderMgr.RenderNotesSorter.UpdateRenderingOrder());
        PressLineBatchSprite.EndUpdate(renderMgr.RenderNotesSorter.UpdateRenderingOrder());
    }

    protected float Degree(float x, float y)
    {
        // Equals atan2(y, x) in degrees; Render negates it, so a next note directly below in pixel
        // space (dy > 0) gives -90 and one directly right gives 0.
        return -Mathf.Atan2(-y, x) * Mathf.Rad2Deg;
    }

    public void Render(OBRAZOScorePlayer scorePlayer, OBRAZOUnityRenderer renderMgr, OBRAZOScoreEvent noteEvent)
    {
        // render
        Vector2 pos = noteEvent.RealPosition.ToVector2();
        Color colorOrigin = renderMgr.CalcNoteColor(scorePlayer, noteEvent.Tick);
        Color color = colorOrigin;
        // Only the connecting line is dimmed; the note itself is drawn with colorOrigin.
        if (renderMgr.IsInvalid(scorePlayer, noteEvent.Tick) == true)
        {
            color.a *= 0.5f;
        }

        // A note with no NextNote draws no line and stays unrotated.
        float degree = 0;
        if (noteEvent.NextNote != null)
        {
            Vector2 next_pos = noteEvent.NextNote.RealPosition.ToVector2();

            degree = -Degree(next_pos.x - pos.x, next_pos.y - pos.y);

            RenderLine(scorePlayer, renderMgr, noteEvent,
                        pos, next_pos, degree, color);
        }

        RenderNote(scorePlayer, renderMgr, noteEvent,
                    pos, degree, colorOrigin);
    }

    protected void RenderNote(
        OBRAZOScorePlayer scorePlayer, OBRAZOUnityRenderer renderMgr, OBRAZOScoreEvent noteEvent,
        Vector2 pos, float degree, Color colorOrigin
        )
    {
        // choose batchsprite
        UIBatchSprite batchSprite = (noteEvent.Param == 0) ? PressNoteStartBatchSprite : PressNoteBatchSprite;
        // Param 0 selects the start sprite and its sizes; any other Param selects the regular note
        // sprite.
        float scale_width = (noteEvent.Param == 0) ? PressNoteStartWidthScale : PressNoteWidthScale;
        float scale_height = (noteEvent.Param == 0) ? PressNoteStartHeightScale : PressNoteHeightScale;

        // sprIdx picks the UV frame within the atlas, while spriteIdx below picks the render slot.
        int sprIdx = renderMgr.CalcNoteSprIdx(scorePlayer, batchSprite.SpriteNames.Length);

        // select spriteIdx
        int spriteIdx = noteEvent.FirstNote.UniqueId - (int)noteEvent.Param;

        // Position & Degree
        UIBatchSprite.DefaultSpriteCache spriteCache = (UIBatchSprite.DefaultSpriteCache)batchSprite.RenderSprite(spriteIdx);
        spriteCache.UpdatePositionAndRotation(
            NGUIPosition.PixelPosToNGUILocalPos(pos),
            scale_width,
            scale_height,
            batchSprite.SpriteDefaultPivot,
            Quaternion.Euler(0, 0, degree));

        // UV
        spriteCache.UpdateUV(batchSprite, sprIdx);

        // Color
        spriteCache.UpdateColor(colorOrigin);

        // Only start notes draw the timing and fever effects, in the slots just above the note's
        // own.
        if (noteEvent.Param == 0)
        {
            renderMgr.RendererNoteTimingEffect.Render(
                scorePlayer, renderMgr, noteEvent,
                PressNoteStartWidthScale, PressNoteStartHeightScale, spriteIdx + 1
                );

            renderMgr.RendererFeverCoolbombEffect.Render(scorePlayer, renderMgr, noteEvent, spriteIdx + 2);
        }
    }

    protected void RenderLine(
        OBRAZOScorePlayer scorePlayer, OBRAZOUnityRenderer renderMgr, OBRAZOScoreEvent noteEvent,
                                Vector2 start, Vector2 end, float degree, Color color
                                )
    {
        // The line is centred between the two notes, stretched to their distance and rotated to
        // face the next one. For example, (0,0) to (60,80) gives centre (30,40) and length 100.
        Vector2 pos = new Vector2((end.x - start.x) * 0.5f + start.x, (end.y - start.y) * 0.5f + start.y);
        float len_pixel = Vector2.Distance(start, end);

        // choose SpriteIdx
        int sprIdx = renderMgr.CalcNoteSprIdx(scorePlayer, PressLineBatchSprite.SpriteNames.Length);

        // select spriteIdx
        int spriteIdx = noteEvent.FirstNote.UniqueId - (int)noteEvent.Param - 2;

        // Position
        UIBatchSprite.DefaultSpriteCache spriteCache = (UIBatchSprite.DefaultSpriteCache)PressLineBatchSprite.RenderSprite(spriteIdx);
        spriteCache.UpdatePositionAndRotation(
            NGUIPosition.PixelPosToNGUILocalPos(pos),
            len_pixel,
            PressLineHeightScale,
            PressLineBatchSprite.SpriteDefaultPivot,
            Quaternion.Euler(0, 0, degree));

        // UV
        spriteCache.UpdateUV(PressLineBatchSprite, sprIdx, 1, -1, 0, 0);

        // Color
        spriteCache.UpdateColor(color);
    }

    /// <summary>
    /// Only the horizontal line scale is applied, to both widths and heights, so sprites keep their
    /// aspect ratio.
    /// </summary>
    public void SetResolutionScale(OBRAZOScorePlayer scorePlayer)
    {
        float res_h = scorePlayer.ResolutionLineScaleH;
        PressNoteStartWidthScale = PressNoteStartWidth * res_h;
        PressNoteStartHeightScale = PressNoteStartHeight * res_h;
        PressNoteWidthScale = PressNoteWidth * res_h;
        PressNoteHeightScale = PressNoteHeight * res_h;
        PressLineHeightScale = PressLineHeight * res_h;
    }
}
