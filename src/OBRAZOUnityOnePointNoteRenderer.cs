/*
 * Draws one-point notes, which are chains of events linked through FirstNote and NextNote, using
 * five layers: the chain head, the following notes, a connecting line, long bars and long-bar
 * ends. Render skips the head event itself. Each following event draws its own long bar and note,
 * and the last event of the chain also draws the head, the head's long bar and the line from the
 * head to the last point. BeginRender and EndRender bracket each frame, and SetResolutionScale
 * must fill the scaled sizes first.
 */
using UnityEngine;

using TALRARA;

public class OBRAZOUnityOnePointNoteRenderer : MonoBehaviour
{
    public UIBatchSprite OnePointNoteStartBatchSprite;
    public UIBatchSprite OnePointNoteBatchSprite;
    public UIBatchSprite OnePointLineBatchSprite;
    public UIBatchSprite OnePointLongBatchSprite;
    public UIBatchSprite OnePointLongEndBatchSprite;

    /// <summary>
    /// Unscaled base sizes. OnePointLongEndWidth is also used unscaled to offset the line and
    /// long-bar ends.
    /// </summary>
    public float OnePointNoteStartWidth = 64.0f;
    public float OnePointNoteStartHeight = 64.0f;
    public float OnePointNoteWidth = 64.0f;
    public float OnePointNoteHeight = 64.0f;
    public float OnePointLineHeight = 64.0f;
    public float OnePointLongHeight = 64.0f;
    public float OnePointLongEndWidth = 64.0f;
    public float OnePointLongEndHeight = 64.0f;

    /// <summary>
    /// Scaled sizes used for drawing; they stay 0 until SetResolutionScale has run.
    /// </summary>
    protected float OnePointNoteStartWidthScale;
    protected float OnePointNoteStartHeightScale;
    protected float OnePointNoteWidthScale;
    protected float OnePointNoteHeightScale;
    protected float OnePointLineHeightScale;
    protected float OnePointLongHeightScale;
    protected float OnePointLongEndWidthScale;
    protected float OnePointLongEndHeightScale;

    public void SetNoteSkinAtlas(UIAtlas atlas)
    {
        OnePointNoteStartBatchSprite.ChangeAtlas(atlas);
        OnePointNoteBatchSprite.ChangeAtlas(atlas);
        OnePointLineBatchSprite.ChangeAtlas(atlas);
        OnePointLongBatchSprite.ChangeAtlas(atlas);
        OnePointLongEndBatchSprite.ChangeAtlas(atlas);
    }

    public void BeginRender(OBRAZOScorePlayer scorePlayer,
        OBRAZOUnityRenderer renderMgr)
    {
        OnePointNoteStartBatchSprite.BeginUpdate();
        OnePointNoteBatchSprite.BeginUpdate();
        OnePointLineBatchSprite.BeginUpdate();
        OnePointLongBatchSprite.BeginUpdate();
        OnePointLongEndBatchSprite.BeginUpdate();
    }

    public void EndRender(OBRAZOScorePlayer scorePlayer,
        OBRAZOUnityRenderer renderMgr)
    {
        OnePointNoteStartBatchSprite
            .EndUpdate(renderMgr.RenderNotesSorter.UpdateRenderingOrder());
        OnePointNoteBatchSprite
            .EndUpdate(renderMgr.RenderNotesSorter.UpdateRenderingOrder());
        OnePointLineBatchSprite
            .EndUpdate(renderMgr.RenderNotesSorter.UpdateRenderingOrder());
        OnePointLongBatchSprite
            .EndUpdate(renderMgr.RenderNotesSorter.UpdateRenderingOrder());
        OnePointLongEndBatchSprite
            .EndUpdate(renderMgr.RenderNotesSorter.UpdateRenderingOrder());
    }

    public void Render(OBRAZOScorePlayer scorePlayer,
        OBRAZOUnityRenderer renderMgr, OBRAZOScoreEvent noteEvent)
    {
        // The head is drawn by the chain's last event, so it is skipped when passed in directly.
        if (System.Object.ReferenceEquals(noteEvent, noteEvent.FirstNote))
            return;

        Color noteColor = renderMgr.CalcNoteColor(scorePlayer, noteEvent.Tick);
        Color tinted = noteColor;

        if (renderMgr.IsInvalid(scorePlayer, noteEvent.Tick))
        {
            tinted.a *= 0.5f;
        }

        int depth = noteEvent.FirstNote.UniqueId;
        int depthOffset = 10000;
        // Example: head UniqueId 200 and an event three steps after it give 200 + 10000 - 30 =
        // 10170. The 10-step gap keeps each event's offsets (-2, -3, -4) apart.
        depth += depthOffset - (int)(noteEvent.EventIdx - noteEvent.FirstNote.EventIdx) * 10;

        bool isRight = noteEvent.IsRight;

        RenderLong(scorePlayer, renderMgr, noteEvent, depth, isRight, tinted);

        // For a long note, the point sprite disappears once its start tick passes, leaving only
        // the bar.
        if (!noteEvent.IsLongNote || scorePlayer.CurTick <= noteEvent.Tick)
            RenderNote(scorePlayer, renderMgr, noteEvent, depth, System.Object.ReferenceEquals(noteEvent, noteEvent.FirstNote), tinted);

        // The last event of the chain also draws the head and the connecting line.
        if (noteEvent.NextNote == null)
        {
            Color firstNoteColor = renderMgr.CalcNoteColor(scorePlayer, noteEvent.FirstNote.Tick);
            Color firstTinted = firstNoteColor;
            bool isInvalid = renderMgr.IsInvalid(scorePlayer, noteEvent.FirstNote.Tick);
            if (isInvalid)
            {                
                firstTinted.a *= 0.5f;
            }
            int firstDepth = noteEvent.FirstNote.UniqueId;

            RenderLong(scorePlayer, renderMgr, noteEvent.FirstNote, firstDepth, isRight, firstTinted);

            // The head uses the untinted color and isFirst true, so its timing and fever effects
            // are drawn too.
            RenderNote(scorePlayer, renderMgr, noteEvent.FirstNote, firstDepth, true, firstNoteColor);

            // The line's alpha is halved only when the head's tick is invalid.
            Color nextLineColor
                = renderMgr.CalcLineColor(scorePlayer, 
                    noteEvent.FirstNote.Tick, noteEvent.Tick);             
            
            if (isInvalid)
            {
                nextLineColor.a *= 0.5f;
            }

            // RenderLine

            Vector2 startPos = noteEvent.FirstNote.RealPosition.ToVector2();
            Vector2 endPos;

            if (noteEvent.IsLongNote == true)
            {
                endPos = renderMgr.CalcTickPosition(scorePlayer, 
                    noteEvent.TrackIdx, noteEvent.EndTick);
                // Pulls the end back by a quarter of the unscaled end width; for example, 64 gives
                // 16 px, subtracted when isRight and added otherwise.
                endPos.x += isRight ? -OnePointLongEndWidth * 0.25f : OnePointLongEndWidth * 0.25f;
            }
            else
            {
                // A non-long last point ends the line one tick before its own tick.
                endPos = renderMgr.CalcTickPosition(scorePlayer, 
                    noteEvent.TrackIdx, noteEvent.Tick - 1);
            }

            // RenderLine draws at firstDepth - 4, below the head's bar at -3 and end cap at -2.
            RenderLine(scorePlayer, renderMgr, noteEvent, startPos, endPos, firstDepth, nextLineColor);            
        }
    }

    protected void RenderNote
    (OBRAZOScorePlayer scorePlayer,
        OBRAZOUnityRenderer renderMgr, OBRAZOScoreEvent noteEvent,
        int depth, bool isFirst, Color color)
    {
        UIBatchSprite batchSprite = isFirst ?
            OnePointNoteStartBatchSprite : OnePointNoteBatchSprite;
        float width = isFirst ?
            OnePointNoteStartWidthScale : OnePointNoteWidthScale;
        float height = isFirst ?
            OnePointNoteStartHeightScale : OnePointNoteHeightScale;

        Vector2 notePosition = noteEvent.RealPosition.ToVector2();

        int sprIdx = renderMgr.CalcNoteSprIdx(scorePlayer, 
            batchSprite.SpriteNames.Length);

        UIBatchSprite.DefaultSpriteCache sprite
                = batchSprite.RenderSprite(depth) 
                  as UIBatchSprite.DefaultSpriteCache;        
        sprite.UpdatePositionAndRotation(
            NGUIPosition.PixelPosToNGUILocalPos(notePosition)
            , width, height
            , batchSprite.SpriteDefaultPivot
            , Quaternion.Euler(0, noteEvent.IsRight ? 180 : 0, 0));
        sprite.UpdateUV(batchSprite, sprIdx);
        sprite.UpdateColor(color);
        if (isFirst)
        {
            renderMgr.RendererNoteTimingEffect
                .Render(scorePlayer, renderMgr, noteEvent, width, height, depth + 1);

            renderMgr.RendererFeverCoolbombEffect
                .Render(scorePlayer, renderMgr, noteEvent, depth + 2);
        }
    }

    protected void RenderLong(OBRAZOScorePlayer scorePlayer,
        OBRAZOUnityRenderer renderMgr, OBRAZOScoreEvent noteEvent,
        int depth, bool isRight, Color color)
    {
        // Only long notes that have not yet ended are drawn. Once started, the bar begins at the
        // current tick's position instead of the note's.
        if (noteEvent.IsLongNote && noteEvent.EndTick > scorePlayer.CurTick)
        {
            uint startTick;
            Vector2 startPos;

            if (scorePlayer.CurTick < noteEvent.Tick)
            {
                startTick = noteEvent.Tick;
                startPos = noteEvent.RealPosition.ToVector2();
            }
            else
            {
                startTick = scorePlayer.CurTick;
                startPos = renderMgr.CalcLongLinePosition(scorePlayer, 
                    noteEvent.TrackIdx, startTick);
            }

            // 롱노트는 끝에 꼬리 분을 제거하기 위해 반틱만큼 더 긴 길이를 그려줌.
            Vector2 endPos
                = renderMgr.CalcTickPosition(scorePlayer, noteEvent.TrackIdx, noteEvent.EndTick, noteEvent.IsRightEnd);
            // Shifts the end by half the unscaled end width (32 px for 64), subtracted when
            // isRight and added otherwise.
            endPos.x += isRight ? -OnePointLongEndWidth * 0.5f : OnePointLongEndWidth * 0.5f;

            // Rounds x to the nearest pixel for non-negative values (12.4 → 12, 12.6 → 13); the
            // cast truncates toward zero.
            startPos.x = (int)(startPos.x + .5f);
            endPos.x = (int)(endPos.x + .5f);

            RenderLong(scorePlayer, renderMgr, noteEvent, startPos, endPos, depth, color);
            RenderLongEnd(scorePlayer, renderMgr, noteEvent, endPos, depth, isRight, color);
        }
    }

    /// <summary>
    /// Stretches the bar sprite between the two points, at their midpoint with their distance as
    /// its width, at depth - 3.
    /// </summary>
    protected void RenderLong(OBRAZOScorePlayer scorePlayer,
        OBRAZOUnityRenderer renderMgr, OBRAZOScoreEvent noteEvent,
        Vector2 startPos, Vector2 endPos, int depth, Color color)
    {        
        Vector2 center = new Vector2((endPos.x - startPos.x) * 0.5f + startPos.x, (endPos.y - startPos.y) * 0.5f + startPos.y);
        float width
            = Vector2.Distance(startPos, endPos);

        int sprIdx = renderMgr.CalcNoteSprIdx(scorePlayer, 
            OnePointLongBatchSprite.SpriteNames.Length);

        UIBatchSprite.DefaultSpriteCache sprite
                = OnePointLongBatchSprite.RenderSprite(depth - 3) 
                  as UIBatchSprite.DefaultSpriteCache;        
        sprite.UpdatePosition(NGUIPosition.PixelPosToNGUILocalPos(center), width, OnePointLongHeightScale, OnePointLongBatchSprite.SpriteDefaultPivot);
        sprite.UpdateColor(color);
        sprite.UpdateUV(OnePointLongBatchSprite, sprIdx, 1, -1, 0, 0);
    }

    /// <summary>
    /// Draws the end cap at depth - 2. Its rotation comes from noteEvent.IsRight rather than the
    /// isRight argument.
    /// </summary>
    protected void RenderLongEnd(OBRAZOScorePlayer scorePlayer,
        OBRAZOUnityRenderer renderMgr, OBRAZOScoreEvent noteEvent,
        Vector2 pos, int depth, bool isRight, Color color)
    {
        int sprIdx = renderMgr.CalcNoteSprIdx(scorePlayer, 
            OnePointLongEndBatchSprite.SpriteNames.Length);

        UIBatchSprite.DefaultSpriteCache sprite
                = OnePointLongEndBatchSprite.RenderSprite(depth - 2) 
                  as UIBatchSprite.DefaultSpriteCache;
        sprite.UpdatePositionAndRotation(
            NGUIPosition.PixelPosToNGUILocalPos(pos), OnePointLongEndWidthScale, OnePointLongEndHeightScale, OnePointLongEndBatchSprite.SpriteDefaultPivot, Quaternion.Euler(0, noteEvent.IsRight ? 0 : 180, 0));
        sprite.UpdateUV(OnePointLongEndBatchSprite, sprIdx, 1, 0, 0, 0);
        sprite.UpdateColor(color);
    }

    /// <summary>
    /// Draws the head-to-last-point line at depth - 4, sized from the distance between the points.
    /// </summary>
    protected void RenderLine(OBRAZOScorePlayer scorePlayer,
        OBRAZOUnityRenderer renderMgr, OBRAZOScoreEvent noteEvent,
        Vector2 startPos, Vector2 endPos, int depth, Color color)
    {
        Vector2 center = new Vector2((endPos.x - startPos.x) * 0.5f + startPos.x, (endPos.y - startPos.y) * 0.5f + startPos.y);
        float width
            = Vector2.Distance(startPos, endPos);

        int sprIdx = renderMgr.CalcNoteSprIdx(scorePlayer, 
            OnePointLineBatchSprite.SpriteNames.Length);

        UIBatchSprite.DefaultSpriteCache sprite
            = OnePointLineBatchSprite.RenderSprite(depth - 4)
              as UIBatchSprite.DefaultSpriteCache;
        sprite.UpdateColor(color);
        sprite.UpdatePosition(NGUIPosition.PixelPosToNGUILocalPos(center), width, OnePointLineHeightScale, OnePointLineBatchSprite.SpriteDefaultPivot);
        sprite.UpdateUV(OnePointLineBatchSprite, sprIdx, 1, -1, 0, 0);
    }

    /// <summary>
    /// Each base size is multiplied by ResolutionLineScaleH, e.g. 64 × 0.5 = 32.
    /// </summary>
    public void SetResolutionScale(OBRAZOScorePlayer scorePlayer)
    {
        float resRatio = scorePlayer.ResolutionLineScaleH;
        OnePointNoteStartWidthScale = OnePointNoteStartWidth * resRatio;
        OnePointNoteStartHeightScale = OnePointNoteStartHeight * resRatio;
        OnePointNoteWidthScale = OnePointNoteWidth * resRatio;
        OnePointNoteHeightScale = OnePointNoteHeight * resRatio;
        OnePointLineHeightScale = OnePointLineHeight * resRatio;
        OnePointLongHeightScale = OnePointLongHeight * resRatio;
        OnePointLongEndWidthScale = OnePointLongEndWidth * resRatio;
        OnePointLongEndHeightScale = OnePointLongEndHeight * resRatio;
    }
}
