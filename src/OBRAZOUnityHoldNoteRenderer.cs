/*
 * Draws hold notes using five batched sprite layers: the start note, the missed line, the
 * succeeded line, the missed tail and the succeeded tail. Each frame, BeginRender opens all five
 * batches and clears the per-track coolbomb state, Render is then called once per hold event, and
 * EndRender closes each batch with an order taken from the renderer's sorter. While a hold is
 * being succeeded, Render splits its line at the current tick into a missed part and a succeeded
 * part. Each part is walked play line by play line, and the coolbomb position and flags for that
 * track are recorded in the public arrays. SetResolutionScale must run before rendering, because
 * every drawn size comes from the scaled fields it fills.
 */
using UnityEngine;

using TALRARA;

public class OBRAZOUnityHoldNoteRenderer : MonoBehaviour
{
    public UIBatchSprite HoldNoteBatchSprite;
    public UIBatchSprite HoldLineBatchSprite;
    public UIBatchSprite HoldSuccessLineBatchSprite;
    public UIBatchSprite HoldTailBatchSprite;
    public UIBatchSprite HoldSuccessTailBatchSprite;

    /// <summary>
    /// Base sizes in pixels before resolution scaling. SetResolutionScale multiplies each one by
    /// the player's ResolutionLineScaleH and stores the result in the matching *Scale field.
    /// </summary>
    public float HoldNoteWidth = 64.0f;
    public float HoldNoteHeight = 64.0f;
    public float HoldLineHeight = 64.0f;
    public float HoldTailWidth = 64.0f;
    public float HoldTailHeight = 64.0f;

    /// <summary>
    /// Scaled sizes used for all drawing and for the tail-width check in Render; they stay 0 until
    /// SetResolutionScale has run.
    /// </summary>
    protected float HoldNoteWidthScale;
    protected float HoldNoteHeightScale;
    protected float HoldLineHeightScale;
    protected float HoldTailWidthScale;
    protected float HoldTailHeightScale;

    [HideInInspector]
    public readonly static Vector2 NullVector = new Vector2(float.MinValue, float.MinValue);
    [HideInInspector]    
    public Vector2[] AddedCoolbombPos = new Vector2[4] { NullVector, NullVector, NullVector, NullVector };    
    [HideInInspector]
    public bool[] IsRightPlusLine = new bool[4];
    [HideInInspector]
    public bool[] IsLineCoolbombAlived = new bool[4];
    [HideInInspector]
    public bool[] IsAddedLineCoolbombAlived = new bool[4];
    

    /// <summary>
    /// Swaps the atlas of all five layers, so a skin change reaches the start, line and tail
    /// sprites together.
    /// </summary>
    public void SetNoteSkinAtlas(UIAtlas atlas)
    {
        HoldNoteBatchSprite.ChangeAtlas(atlas);
        HoldLineBatchSprite.ChangeAtlas(atlas);
        HoldSuccessLineBatchSprite.ChangeAtlas(atlas);
        HoldTailBatchSprite.ChangeAtlas(atlas);
        HoldSuccessTailBatchSprite.ChangeAtlas(atlas);
    }

    /// <summary>
    /// Must run once per frame before any Render call, because the RenderSprite calls fill the
    /// batches opened here.
    /// </summary>
    public void BeginRender(OBRAZOScorePlayer scorePlayer,
        OBRAZOUnityRenderer renderMgr)
    {
        HoldLineBatchSprite.BeginUpdate();
        HoldSuccessLineBatchSprite.BeginUpdate();
        HoldTailBatchSprite.BeginUpdate();
        HoldSuccessTailBatchSprite.BeginUpdate();
        HoldNoteBatchSprite.BeginUpdate();

        // last update에서 없애주지 않고 여기서 한방에 없애버림.
        for (int i = 0; i < AddedCoolbombPos.Length; ++i)
        {
            // Render only sets flags for holds it draws, so clearing them here leaves no stale
            // coolbomb state for a track whose hold is gone this frame.
            AddedCoolbombPos[i] = NullVector;
            IsAddedLineCoolbombAlived[i] = false;
            IsLineCoolbombAlived[i] = false;
        }
    }

    /// <summary>
    /// Each batch receives the result of a separate UpdateRenderingOrder call, in the order line,
    /// success line, tail, success tail, note.
    /// </summary>
    public void EndRender(OBRAZOScorePlayer scorePlayer, OBRAZOUnityRenderer renderMgr)
    {
        HoldLineBatchSprite
            .EndUpdate(renderMgr.RenderNotesSorter.UpdateRenderingOrder());
        HoldSuccessLineBatchSprite
            .EndUpdate(renderMgr.RenderNotesSorter.UpdateRenderingOrder());
        HoldTailBatchSprite
            .EndUpdate(renderMgr.RenderNotesSorter.UpdateRenderingOrder());
        HoldSuccessTailBatchSprite
            .EndUpdate(renderMgr.RenderNotesSorter.UpdateRenderingOrder());
        HoldNoteBatchSprite
            .EndUpdate(renderMgr.RenderNotesSorter.UpdateRenderingOrder());
    }

    public void Render(OBRAZOScorePlayer scorePlayer,
        OBRAZOUnityRenderer renderMgr, OBRAZOScoreEvent noteEvent)
    {                
        // The untinted color is kept for the start note; only the lines and tails get the
        // half-alpha tint when the tick is invalid.
        Color color = renderMgr.CalcNoteColor(scorePlayer, noteEvent.Tick);
        Color tinted = color;                

        if (renderMgr.IsInvalid(scorePlayer, noteEvent.Tick))
        {
            tinted.a *= 0.5f;
        }

        uint holdEnd = noteEvent.EndTick;

        // The hold is treated as being succeeded only when its judgement is neither 0 nor 1, its
        // start tick has passed and BreakShield is false. Every other case draws the whole line as
        // missed.
        if (noteEvent.Judgement != 0
         && noteEvent.Judgement != 1
         && noteEvent.Tick < scorePlayer.CurTick
         && noteEvent.BreakShield == false)
        {
            // Clamps the current tick to the hold end. For example, with EndTick 960 and CurTick
            // 1000, holdStart is 960 and the remaining length is 0.
            uint holdStart
                = (scorePlayer.CurTick < holdEnd) ?
                scorePlayer.CurTick
                : holdEnd;

            // holdStart is never above holdEnd, so the uint subtraction cannot wrap.
            float tickCnt
                = Mathf.Abs((float)(holdEnd - holdStart));

            // Remaining length in pixels, computed as TickPerPixel times the tick count. For
            // example, 20 ticks at 2 gives 40, which is below a 64 px scaled tail, so only the
            // succeeded line with its succeeded tail is drawn.
            float tickPixel = renderMgr.TickPerPixel * tickCnt;

            if (tickPixel < HoldTailWidthScale)
            {
                // 성공 라인 & 롱노트 끝만 렌더링                                
                RenderLine(scorePlayer, renderMgr, noteEvent, holdEnd, true, true, tinted);
            }
            else
            {
                // trace 까진 미스 라인
                RenderLine(scorePlayer, renderMgr,
                    noteEvent, holdEnd, false, false, tinted);
                // trace 부터 성공 라인
                RenderLine(scorePlayer, renderMgr,
                    noteEvent, holdStart, true, false, tinted);
            }

            IsLineCoolbombAlived[noteEvent.TrackIdx] = 
                noteEvent.ContainLineNum(scorePlayer.CurLineNumber)
             && noteEvent.EndTick - 1 > scorePlayer.CurCalibrationTick;

            // The plus-timeline position is computed only for a track whose coolbomb is alive.
            if (IsLineCoolbombAlived[noteEvent.TrackIdx])
            {
                IsAddedLineCoolbombAlived[noteEvent.TrackIdx] =
                    RenderReadyToPlusCoolbomb(scorePlayer, renderMgr, noteEvent);
            }
        }        
        else
        {
            // 미스 처리 된 라인
            RenderLine(scorePlayer, renderMgr,
                noteEvent, holdEnd, false, false, tinted);
        }

        // Drawn at depth UniqueId, numerically above the tail at UniqueId - 2 and the line
        // segments, which start from UniqueId - 3.
        RenderStartNote(scorePlayer, renderMgr, noteEvent, color);
    }

    /// <summary>
    /// Draws the head sprite at the note's position, mirrored 180 degrees on Y for right-facing
    /// notes. The timing effect then draws at depth + 1 and the fever coolbomb effect at depth + 2.
    /// </summary>
    protected void RenderStartNote(OBRAZOScorePlayer scorePlayer,
        OBRAZOUnityRenderer renderMgr, OBRAZOScoreEvent noteEvent, Color color)
    {
        uint beatFrame = (uint)(HoldNoteBatchSprite.SpriteRenderCount * scorePlayer.BeatPos);

        Vector2 notePosition = noteEvent.RealPosition.ToVector2();
                
        int sprIdx = renderMgr.CalcNoteSprIdx(scorePlayer, 
            HoldNoteBatchSprite.SpriteNames.Length);

        int depth = noteEvent.UniqueId;
        UIBatchSprite.DefaultSpriteCache sprite
            = HoldNoteBatchSprite.RenderSprite(depth) 
              as UIBatchSprite.DefaultSpriteCache;

        sprite.UpdatePositionAndRotation(
            NGUIPosition.PixelPosToNGUILocalPos(notePosition)
            , HoldNoteWidthScale, HoldNoteHeightScale
            , HoldNoteBatchSprite.SpriteDefaultPivot
            , Quaternion.Euler(0, noteEvent.IsRight ? 180 : 0, 0));
        sprite.UpdateUV(HoldNoteBatchSprite, sprIdx);
        sprite.UpdateColor(color);

        renderMgr.RendererNoteTimingEffect
                 .Render(scorePlayer, renderMgr, noteEvent, 
                 HoldNoteWidthScale, HoldNoteHeightScale, depth + 1);
                 
        renderMgr.RendererFeverCoolbombEffect
            .Render(scorePlayer, renderMgr, noteEvent, depth + 2);        
    }

    /// <summary>
    /// Draws the span from noteEvent.Tick to endTick as one horizontal segment per play line.
    /// Intermediate segments run to the screen edge in that line's direction, and the last one ends
    /// at endTick - 1, with a tail when requested.
    /// </summary>
    protected void RenderLine(OBRAZOScorePlayer scorePlayer,
    OBRAZOUnityRenderer renderMgr, OBRAZOScoreEvent noteEvent,
    uint endTick, bool isSuccess, bool isSucceedTail, Color color)
    {        
        // Number of play lines the span covers; when it is 0, no segment is drawn.
        uint durLineCnt
            = scorePlayer.GetDurLineCnt(noteEvent.Tick, endTick);
        uint startLineNum = noteEvent.LineNumber;
        uint startLine = scorePlayer.GetLineFromLineNumber(startLineNum);
        uint curLineNum = (uint)scorePlayer.GetLineNumber(scorePlayer.CurTick);

        Vector2 startLinePos = noteEvent.RealPosition.ToVector2();

        for (uint lineOffset = 0; lineOffset < durLineCnt; ++lineOffset)
        {
            if (startLineNum + lineOffset >= curLineNum + 2)
            {
                break;
            }

            // Lines alternate between two rows, so only the parity (0 or 1) of the line index
            // picks the direction and row.
            uint currLine = (startLine + lineOffset) % 2;
            bool currIsRightDir = renderMgr.IsRightDirectionFromLine(scorePlayer, currLine);
            bool nextIsRightDir = renderMgr.IsRightDirectionFromLine(scorePlayer, (startLine + lineOffset + 1) % 2);
            bool isKeepXDirection = nextIsRightDir == currIsRightDir;

            Vector2 tickLinePos;
            Vector2 endLinePos;
            if (durLineCnt - 1 == lineOffset)
            {
                // Uses endTick - 1 so the end lands on the last tick inside the span.
                tickLinePos = renderMgr.CalcTickPosition(scorePlayer, noteEvent.TrackIdx, endTick - 1);

                if (isSuccess)
                {
                    // isSucceedTail is true only when Render finds the remaining length shorter
                    // than the tail, and it then draws the succeeded tail right at the end.
                    if (isSucceedTail)
                    {
                        // 종단 노트가 성공했을 때 tail이 표시되어야할 라인
                        endLinePos = tickLinePos;
                        RenderTail(scorePlayer, renderMgr, noteEvent, tickLinePos, true, currIsRightDir, color);
                    }
                    else
                    {
                        // 클래식은 마지막 라인 연장선 추가.
                        endLinePos = renderMgr.CalcLongLinePosition(scorePlayer, noteEvent.TrackIdx, endTick - 1);
                    }
                }
                else
                {
                    // For a missed line, the tail is drawn only when isSucceedTail is false;
                    // Render always passes false when isSuccess is false.
                    if(isSucceedTail == false)
                        RenderTail(scorePlayer, renderMgr, noteEvent, tickLinePos, false, currIsRightDir, color);
                    endLinePos = tickLinePos;
                }
            }
            else
            {
                // An intermediate segment ends at GAME_RECT.right when its line runs right, or at
                // x 0 otherwise, and keeps the start's y.
                tickLinePos.x = currIsRightDir ?
                    scorePlayer.Config.GAME_RECT.right : 0;
                tickLinePos.y = startLinePos.y;
                endLinePos = tickLinePos;
            }
            
            // Success segments use depthOffset 2 and missed ones use 0, so on the same line the
            // success segment sits 2 above the missed one.
            RenderLine(scorePlayer, renderMgr, noteEvent, startLinePos, endLinePos, isSuccess, isSuccess ? 2 : 0, color, lineOffset);

            // When both lines run the same way, the next segment restarts from the opposite edge.
            // For example, with right-running lines and right edge 1280, it restarts at 0.
            // Otherwise it continues from the edge just reached.
            if (isKeepXDirection)
                startLinePos.x = nextIsRightDir ? 0 : scorePlayer.Config.GAME_RECT.right;
            else
                startLinePos.x = tickLinePos.x;

            // Only x has been set above; the y of the next segment's start is left to FlipPos.
            startLinePos = renderMgr.FlipPos(scorePlayer, startLinePos);
        }

        // While a succeeded hold is still running and ends on a later line, a preview segment is
        // also drawn on the next line.
        if (isSuccess && scorePlayer.CurTick < noteEvent.EndTick)
        {
            uint endLineNumber = (uint)scorePlayer.GetLineNumber(noteEvent.EndTick);
            if (curLineNum < endLineNumber)
            {
                RenderReadyToNextLine(scorePlayer, renderMgr, noteEvent, curLineNum, endLineNumber, color);
            }
        }
    }

    // startPos, endPos 는 이미 픽셀 공간에서 계산 끝난 좌표가 되어야한다.
    protected void RenderLine(OBRAZOScorePlayer scorePlayer,
        OBRAZOUnityRenderer renderMgr, OBRAZOScoreEvent noteEvent,
        Vector2 startPos, Vector2 endPos, bool isSuccess, int depthOffset, Color color, uint lineNum)
    {
        // Places the sprite at the segment's midpoint, with its length as the width. For example,
        // (0,100) to (400,100) gives center (200,100) and width 400. No rotation is set, so only
        // the segment's length is used, not its angle.
        Vector2 center = new Vector2((endPos.x - startPos.x) * 0.5f + startPos.x, (endPos.y - startPos.y) * 0.5f + startPos.y);
        float width = Vector2.Distance(startPos, endPos);
        
        UIBatchSprite batchSprite = isSuccess ? HoldSuccessLineBatchSprite : HoldLineBatchSprite;
        int sprIdx = renderMgr.CalcNoteSprIdx(scorePlayer, 
            batchSprite.SpriteNames.Length);

        // 4부터 시작하는건, hold end에서 1 ~ 3까지 사용중이기 때문에.
        // 라인이 덜렉되는걸 막기 위해 줄, tail 순서대로 출력 보장을 시킴.
        int depth = noteEvent.UniqueId - 3 - (int)lineNum * 2 + depthOffset;
        // Example: UniqueId 100, lineNum 1 and a success segment (offset 2) give depth 100 - 3 - 2
        // + 2 = 97.
        UIBatchSprite.DefaultSpriteCache sprite
                = batchSprite.RenderSprite(depth) 
                  as UIBatchSprite.DefaultSpriteCache;
        sprite.UpdatePosition(NGUIPosition.PixelPosToNGUILocalPos(center), width, HoldLineHeightScale, batchSprite.SpriteDefaultPivot);
        sprite.UpdateUV(batchSprite, sprIdx, 1, -1, 0, 0);
        sprite.UpdateColor(color);        
    }

    // 추가노트 관련 함수

    protected bool RenderReadyToPlusCoolbomb(OBRAZOScorePlayer scorePlayer, OBRAZOUnityRenderer renderMgr, OBRAZOScoreEvent noteEvent)
    {
        // Acts only when the plus timeline object is active and the hold spans its line number. It
        // then writes this track's AddedCoolbombPos and IsRightPlusLine and returns true;
        // otherwise it leaves them unchanged and returns false.
        if (renderMgr.TimelinePlus.gameObject.activeSelf
            && noteEvent.ContainLineNum(renderMgr.TimelinePlusLineNum))
        {
            Vector2 timelineCoord 
                = NGUIPosition.NGUILocalPosToPixelPos(renderMgr.Timeline.transform.localPosition);
            Vector2 timelinePlusCoord 
                = NGUIPosition.NGUILocalPosToPixelPos(renderMgr.TimelinePlus.transform.localPosition);
            // top and bottom are the two row indices 0 and 1, chosen by comparing the y of the
            // main and plus timelines; bottom is always the other index.
            uint top = (timelineCoord.y > timelinePlusCoord.y) ? 1u : 0u;
            uint bottom = (top == 0u) ? 1u : 0u;

            // 추가노트 라인의 출력을 판단한다.
            bool isRightDir = renderMgr.IsRightDirectionFromLine(scorePlayer, bottom);
            float orgX = timelinePlusCoord.x;
            // Shifts x by (CoolbombLineSyncPixel - TimelineCenterOffsetX) when the row runs right,
            // or by the negative of that otherwise. For example, offset 10 and sync 4 give x - 6
            // or x + 6.
            timelinePlusCoord.x +=
                isRightDir ?
                -renderMgr.TimelineCenterOffsetX 
                + renderMgr.CoolbombLineSyncPixel 
                :
                -(-renderMgr.TimelineCenterOffsetX 
                + renderMgr.CoolbombLineSyncPixel);

            IDMTConfig config = scorePlayer.Config;
            float gameWidth = config.GAME_RECT.Width;
            // Height of one track lane in the bottom row. For example, a row from 100 to 500 with
            // 4 tracks gives 100.
            float bottomPatternHeight = (scorePlayer.PatternRect[bottom].bottom - scorePlayer.PatternRect[bottom].top) / (float)scorePlayer.PlayTrackCnt;

            // Centers y in the track's lane. Continuing that example, track 2 gives 100 * 2 + 100
            // + 50 = 350.
            timelinePlusCoord.y = bottomPatternHeight * noteEvent.TrackIdx + scorePlayer.PatternRect[bottom].top + bottomPatternHeight / 2.0f;
            AddedCoolbombPos[noteEvent.TrackIdx] = timelinePlusCoord;
            IsRightPlusLine[noteEvent.TrackIdx] = isRightDir;

            return true;
        }

        return false;
    }

    /// <summary>
    /// Draws the part of a succeeded hold that carries onto the next line once the timeline has
    /// passed the current line's end boundary. The segment starts at the next line's edge and grows
    /// as the timeline moves.
    /// </summary>
    protected void RenderReadyToNextLine(OBRAZOScorePlayer scorePlayer,
        OBRAZOUnityRenderer renderMgr, OBRAZOScoreEvent noteEvent, uint curLineNumber,
        uint endLineNumber, Color color)
    {
        uint curLine = curLineNumber % 2;
        uint nextLine = (curLineNumber + 1) % 2;
        bool curIsRightDir = renderMgr.IsRightDirectionFromLine(scorePlayer, curLine);
        bool nextIsRightDir = renderMgr.IsRightDirectionFromLine(scorePlayer, nextLine);
        bool isKeepXDirection = nextIsRightDir == curIsRightDir;

        // Calc line width (not real width)
        IDMTConfig config = scorePlayer.Config;

        OBRAZORect gameRect = config.GAME_RECT;
        float gameWidth = gameRect.Width;
        // The boundary comes from the configured fractions of the game width. For example, with
        // width 1000, a next-line start fraction giving linerStart 50 and TIMELINE_LR_END 0.9 on a
        // right-running line, linerEnd is 900 - 50 = 850.
        float linerStart = nextIsRightDir ?
            config.TIMELINE_LR_START * gameWidth :
            (1.0f - config.TIMELINE_RL_START) * gameWidth;
        float linerEnd = curIsRightDir ?
            config.TIMELINE_LR_END * gameWidth - linerStart :
            config.TIMELINE_RL_END * gameWidth + linerStart;

        // The TickToPosition result is multiplied by gameWidth, so it is treated as a fraction of
        // the width.
        float renderTimelineTickPos
            = scorePlayer.TickToPosition(renderMgr.CurTimelineTick, scorePlayer.IsRightDirection(renderMgr.CurTimelineTick)) * gameWidth;
        bool isResolve
            = curIsRightDir ?
            renderTimelineTickPos > linerEnd
            : renderTimelineTickPos < linerEnd;

        if (isResolve)
        {
            // 그리고 다음 라인의 y값을 계산.
            float bottomPatternHeight = (scorePlayer.PatternRect[nextLine].bottom - scorePlayer.PatternRect[nextLine].top) / (float)scorePlayer.PlayTrackCnt;
            // Distance the timeline has moved past linerEnd, always positive when isResolve is
            // true.
            float renderLineWidth
                = curIsRightDir ?
                renderTimelineTickPos - linerEnd
                : linerEnd - renderTimelineTickPos;
            float newYAxis = bottomPatternHeight * noteEvent.TrackIdx + scorePlayer.PatternRect[nextLine].top + bottomPatternHeight / 2.0f;
            Vector2 newStartPos;
            Vector2 newEndPos;
            newStartPos.x = nextIsRightDir ? 0 : gameWidth;
            // Example: width 1000, distance 30 and TimelineAddPixel 5 give end x 35 on a
            // right-running next line, or 1000 - 30 - 5 = 965 on a left-running one.
            newEndPos.x = nextIsRightDir ? renderLineWidth : gameWidth - renderLineWidth;
            newEndPos.x += nextIsRightDir ? renderMgr.TimelineAddPixel : -renderMgr.TimelineAddPixel;
            newStartPos.y = newEndPos.y = newYAxis;

            // Passes nextLine (0 or 1) as the line index used for depth, with depthOffset 1.
            RenderLine(scorePlayer, renderMgr, noteEvent, newStartPos, newEndPos, true, 1, color, nextLine);
        }
    }


    // 롱노트 관련 함수

    protected void RenderTail(OBRAZOScorePlayer scorePlayer,
    OBRAZOUnityRenderer renderMgr, OBRAZOScoreEvent noteEvent,
    Vector2 endPos, bool isSuccess, bool isRight, Color color)
    {
        // RenderSprite

        UIBatchSprite batchSprite = isSuccess ? HoldSuccessTailBatchSprite : HoldTailBatchSprite;

        int sprIdx = renderMgr.CalcNoteSprIdx(scorePlayer, 
            batchSprite.SpriteNames.Length);

        // UniqueId - 2 places the tail between the start note and the first line segment.
        int depth = noteEvent.UniqueId - 2;
        UIBatchSprite.DefaultSpriteCache sprite
                = batchSprite.RenderSprite(depth) 
                  as UIBatchSprite.DefaultSpriteCache;
        // The tail is unrotated when isRight and mirrored otherwise, which is the opposite of the
        // start note's rotation.
        sprite.UpdatePositionAndRotation(
            NGUIPosition.PixelPosToNGUILocalPos(endPos), HoldTailWidthScale, HoldTailHeightScale, batchSprite.SpriteDefaultPivot, Quaternion.Euler(0, isRight ? 0 : 180, 0));
        sprite.UpdateUV(batchSprite, sprIdx, 1, 0, 0, 0);
        sprite.UpdateColor(color);
    }
    /// <summary>
    /// Example: with ResolutionLineScaleH 0.75, each 64 px base size becomes 48. Call again
    /// whenever the scale changes.
    /// </summary>
    public void SetResolutionScale(OBRAZOScorePlayer scorePlayer)
    {
        float resRatio = scorePlayer.ResolutionLineScaleH;
        HoldNoteWidthScale = HoldNoteWidth * resRatio;
        HoldNoteHeightScale = HoldNoteHeight * resRatio;
        HoldLineHeightScale = HoldLineHeight * resRatio;
        HoldTailWidthScale = HoldTailWidth * resRatio;
        HoldTailHeightScale = HoldTailHeight * resRatio;
    }
}
