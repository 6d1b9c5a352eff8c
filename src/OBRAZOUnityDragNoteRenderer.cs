/*
 * Draws drag notes as three parts: a head sprite that moves along a path, the path as a strip of
 * quads, and a tail quad past the last path point. OpenDragLines builds one CurveLine per
 * DragNoteInfo from the score player, with its quad corners precomputed in NGUI local space.
 * Render then looks up a curve by using the note's Param as the index into CurveLines.
 * CloseDragLines empties the pool. SetResolutionScale must run before OpenDragLines, because line
 * thickness and tail length come from its scales.
 */
using UnityEngine;
using TALRARA;


public class OBRAZOUnityDragNoteRenderer : MonoBehaviour
{
	/// <summary>
	/// Path data for one drag note: points holds four corners for each segment between drag points,
	/// and tailPoints holds the extra quad past the end.
	/// </summary>
	public class CurveLine
	{
		public OBRAZOScorePlayer.DragNoteInfo dragNoteInfo;
		public FixedValueArray<Vector2> points;

		/// <summary>
		/// Tail corners are stored in the same v1, v2, v4, v3 order as the segment quads.
		/// </summary>
		public Vector2[] tailPoints = new Vector2[4];
	}
	public UIBatchSprite			DragNoteBatchSprite;
	protected float				DragNoteWidthScale;
	protected float				DragNoteHeightScale;
	public float					DragNoteWidth = 64f;
	public float					DragNoteHeight = 64f;

	public UIBatchPolySprite		DragLineBatchPolySprite;
	public float					DragLineWidth = 64f;
	public float					DragLineHeight = 64f;
	protected float					DragLineWidthScale;
	protected float					DragLineHeightScale;

	public UIBatchSprite			DragTailBatchSprite;			// DragNote 뒤쪽에 붙는 동그라미

	public FixedPool<CurveLine> CurveLines { get; private set; }	// DragNoteInfo 의 확장

	private void Awake()
	{
		// The factory gives each pooled CurveLine its own points array; OnMakeDragLine clears and
		// resizes that array instead of replacing it.
		CurveLines = new FixedPool<CurveLine>(128, 32, (p) => { return new CurveLine() { points = new FixedValueArray<Vector2>(1024, 256) }; });
	}

	/// <summary>
	/// NoteSkinAtlas 를 설정
	/// </summary>
	public void SetNoteSkinAtlas(UIAtlas atlas)
	{
		DragNoteBatchSprite.ChangeAtlas(atlas);
		DragLineBatchPolySprite.ChangeAtlas(atlas);
		DragTailBatchSprite.ChangeAtlas(atlas);
	}


	/// <summary>
	/// DragNote 전에 미리 Line 부터 만들어 둔다
	/// </summary>
	public void OpenDragLines(OBRAZOScorePlayer scorePlayer, OBRAZOUnityRenderer renderMgr)
	{
		foreach(OBRAZOScorePlayer.DragNoteInfo info in scorePlayer.DragNoteInfos)
			OnMakeDragLine(scorePlayer, renderMgr, info);
	}



	/// <summary>
	/// Each segment's end edge is made by scaling the segment direction to half the line height and
	/// turning it 90 degrees. The previous end edge becomes the next start edge, so neighbouring
	/// quads share corners.
	/// </summary>
	protected void OnMakeDragLine(OBRAZOScorePlayer scorePlayer, OBRAZOUnityRenderer renderMgr, OBRAZOScorePlayer.DragNoteInfo dragNoteInfo)
	{
		// 선 설정
		CurveLine curveLine = CurveLines.Alloc();
		curveLine.dragNoteInfo = dragNoteInfo;
		curveLine.points.Clear();

		// The side that v2 and v4 fall on depends on the direction at the tick of the drag note's
		// first event.
		bool isRight = scorePlayer.IsRightDirection(scorePlayer.Score.TrackEvents[dragNoteInfo.trackIdx][dragNoteInfo.eventIdx].Tick);

		float lineHalfHeightScale = DragLineHeightScale * 0.5f;
		Vector2 pp;

		pp.x = curveLine.dragNoteInfo.dragPoints[0].x;
		pp.y = curveLine.dragNoteInfo.dragPoints[0].y;
		pp = NGUIPosition.PixelPosToNGUILocalPos(pp);

		Vector2 v;
		// The first start edge is a plain vertical offset above and below point 0, not
		// perpendicular to the first segment.
		Vector3 v1 = new Vector3(pp.x, pp.y + lineHalfHeightScale, 0f);
		Vector3 v2 = new Vector3(pp.x, pp.y + lineHalfHeightScale, 0f);
		Vector3 v4 = new Vector3(pp.x, pp.y - lineHalfHeightScale, 0f);
		Vector3 v3 = new Vector3(pp.x, pp.y - lineHalfHeightScale, 0f);

		// There is one quad per segment, so 5 drag points give 4 quads and 16 vertices; a single
		// point gives none.
		curveLine.points.Resize((curveLine.dragNoteInfo.dragPoints.Count - 1) * 4);
		for(int j=0; j<curveLine.dragNoteInfo.dragPoints.Count; ++j)
		{
			pp.x = curveLine.dragNoteInfo.dragPoints[j].x;
			pp.y = curveLine.dragNoteInfo.dragPoints[j].y;
			pp = NGUIPosition.PixelPosToNGUILocalPos(pp);

			if(j > 0)
			{
				int k = j - 1;
				v.x = curveLine.dragNoteInfo.dragPoints[k].x;
				v.y = curveLine.dragNoteInfo.dragPoints[k].y;
				v = NGUIPosition.PixelPosToNGUILocalPos(v);
				// Example: from (0,0) to (10,0) with half height 32, n is (1,0) and wcN is (32,0).
				// With isRight, v2 is (10,32) and v4 is (10,-32).
				Vector2 n = (pp - v).normalized;
				Vector2 wcN = n * lineHalfHeightScale;

				v1 = v2;
				v3 = v4;
				if(isRight)
				{
					v2.x = pp.x - wcN.y;
					v2.y = pp.y + wcN.x;
					v4.x = pp.x + wcN.y;
					v4.y = pp.y - wcN.x;
				}
				else
				{
					v2.x = pp.x + wcN.y;
					v2.y = pp.y - wcN.x;
					v4.x = pp.x - wcN.y;
					v4.y = pp.y + wcN.x;
				}
				// The quad is stored as start top, end top, end bottom, start bottom, so the four
				// corners run around its outline.
				curveLine.points[(k * 4)] = v1;
				curveLine.points[(k * 4) + 1] = v2;
				curveLine.points[(k * 4) + 2] = v4;
				curveLine.points[(k * 4) + 3] = v3;

				// After the last point, one more quad is pushed forward along the final direction
				// by the line width scale, forming the tail.
				if(j == curveLine.dragNoteInfo.dragPoints.Count - 1)
				{
					Vector2 wcN2 = n * DragLineWidthScale;
					v1 = v2;
					v3 = v4;
					v2.x += wcN2.x;
					v2.y += wcN2.y;
					v4.x += wcN2.x;
					v4.y += wcN2.y;

					curveLine.tailPoints[0] = v1;
					curveLine.tailPoints[1] = v2;
					curveLine.tailPoints[2] = v4;
					curveLine.tailPoints[3] = v3;
				}
			}
		}
	}

	/// <summary>
	/// DragNote 후에 Line 을 닫는다
	/// </summary>
	public void CloseDragLines(OBRAZOScorePlayer scorePlayer, OBRAZOUnityRenderer renderMgr)
	{
		// Clear releases every line at once, so CurveLines is empty until OpenDragLines runs
		// again.
		CurveLines.Clear();
	}



	public void BeginRender(OBRAZOScorePlayer scorePlayer, OBRAZOUnityRenderer renderMgr)
	{
		DragLineBatchPolySprite.BeginUpdate();
		DragTailBatchSprite.BeginUpdate();
		DragNoteBatchSprite.BeginUpdate();
	}

	public void EndRender(OBRAZOScorePlayer scorePlayer, OBRAZOUnityRenderer renderMgr)
	{
		// Line, tail and head batches are closed in that order, each with its own
		// UpdateRenderingOrder call.
		DragLineBatchPolySprite.EndUpdate(renderMgr.RenderNotesSorter.UpdateRenderingOrder());
		DragTailBatchSprite.EndUpdate(renderMgr.RenderNotesSorter.UpdateRenderingOrder());
		DragNoteBatchSprite.EndUpdate(renderMgr.RenderNotesSorter.UpdateRenderingOrder());
	}

	public void Render(OBRAZOScorePlayer scorePlayer, OBRAZOUnityRenderer renderMgr, OBRAZOScoreEvent noteEvent)
	{
		float tickPos = 0f;
		// tickPos is the fraction of the duration already played. For a note at tick 1000 with
		// duration 400, tick 1100 gives 0.25. Before the note's tick it stays 0, and after the end
		// it goes above 1.
		if(noteEvent.Tick < renderMgr.CurTimelineTick)
		{
			// 범위 밖에 있으면 틱 범위 안으로
			tickPos = (float)(renderMgr.CurTimelineTick - noteEvent.Tick) / noteEvent.Duration;
		}

		Color color = renderMgr.CalcNoteColor(scorePlayer, noteEvent.Tick);

		bool isRight = noteEvent.IsRight;

		CurveLine curve = CurveLines[(int)noteEvent.Param];

		RenderLine(scorePlayer, renderMgr, noteEvent, curve, tickPos, color, isRight);
		RenderNote(scorePlayer, renderMgr, noteEvent, curve, tickPos, color, isRight);
	}

	protected void RenderLine(OBRAZOScorePlayer scorePlayer, OBRAZOUnityRenderer renderMgr, OBRAZOScoreEvent noteEvent, CurveLine curve, float tickPos, Color color, bool isRight)
	{
		// Once the whole duration has passed, neither the line nor the tail is drawn.
		if(tickPos >= 1f) return;

		// Passed vertices are rounded down to whole points: with 5 points and tickPos 0.5,
		// (int)2.5 is 2, giving 8. numOfVertices is 20 here, so visibleVertices is 12.
		int afterTickNum = (int)(curve.dragNoteInfo.dragPoints.Count * tickPos) * 4;
		int numOfVertices = curve.dragNoteInfo.dragPoints.Count * 4;
		int visibleVertices = numOfVertices - afterTickNum;



		// afterTickNum 을 벗어났을 경우, 아래 입력과 로직 처리를 하지 않는다
		if(4 > visibleVertices) return;



		int sprIdx = renderMgr.CalcNoteSprIdx(scorePlayer, DragLineBatchPolySprite.SpriteNames.Length);
		// The line uses the note's id minus 1, and the tail uses minus 101, so neither overlaps
		// the head or its effects at plus 1 and plus 2.
		int uniqueId = noteEvent.UniqueId - 1;

		UIBatchPolySprite.PolyCache polyCache = DragLineBatchPolySprite.RenderSprite(uniqueId) as UIBatchPolySprite.PolyCache;
		// UpdatePoly hands back the vertex array for this frame, which the loop below fills.
		Vector2[] poly = polyCache.UpdatePoly();
		// Points not yet passed are copied in reverse order, filling indices from zero up.
		for(int i=0; i<curve.points.Count - afterTickNum; ++i)
			poly[i] = curve.points[curve.points.Count - i - 1];

		// UV setting
		Rect uvRect = DragLineBatchPolySprite.CalcSpriteUV(sprIdx, 1, -1);
		// Every quad in the strip maps the same UV rectangle, with corners in min-min, max-min,
		// max-max, min-max order.
		polyCache.uv[0] = new Vector2(uvRect.xMin, uvRect.yMin);
		polyCache.uv[1] = new Vector2(uvRect.xMax, uvRect.yMin);
		polyCache.uv[2] = new Vector2(uvRect.xMax, uvRect.yMax);
		polyCache.uv[3] = new Vector2(uvRect.xMin, uvRect.yMax);

		// The count is in quads. With 16 points and 8 passed, the 8 reversed vertices make 2 quads
		// starting at index 0.
		polyCache.UpdateStartAndCount(0, (curve.points.Count - afterTickNum) / 4);
		polyCache.UpdateColor(color);

		// =============================

		sprIdx = renderMgr.CalcNoteSprIdx(scorePlayer, DragTailBatchSprite.SpriteNames.Length);
		int uniqueId2 = uniqueId - 100;
		UIBatchSprite.DefaultSpriteCache spriteCache = DragTailBatchSprite.RenderSprite(uniqueId2) as UIBatchSprite.DefaultSpriteCache;
		// Tail corners are used as they were precomputed, with no per-frame transform.
		spriteCache.pos[0] = curve.tailPoints[0];
		spriteCache.pos[1] = curve.tailPoints[1];
		spriteCache.pos[2] = curve.tailPoints[2];
		spriteCache.pos[3] = curve.tailPoints[3];

		Rect uvRect2 = DragTailBatchSprite.CalcSpriteUV(sprIdx, 1, -1);
		// The tail's UVs start from yMax, so they are flipped vertically compared with the line's.
		spriteCache.uv[0] = new Vector2(uvRect2.xMin, uvRect2.yMax);
		spriteCache.uv[1] = new Vector2(uvRect2.xMax, uvRect2.yMax);
		spriteCache.uv[2] = new Vector2(uvRect2.xMax, uvRect2.yMin);
		spriteCache.uv[3] = new Vector2(uvRect2.xMin, uvRect2.yMin);

		spriteCache.UpdateColor(color);
	}

	protected void RenderNote(OBRAZOScorePlayer scorePlayer, OBRAZOUnityRenderer renderMgr, OBRAZOScoreEvent noteEvent, CurveLine curve, float tickPos, Color color, bool isRight)
	{
		Vector2 startPos;
		startPos.x = curve.dragNoteInfo.dragPoints[0].x;
		startPos.y = curve.dragNoteInfo.dragPoints[0].y;
		Vector2 pos = CalcDragNotePos(renderMgr, isRight, startPos, curve, tickPos);
		int sprIdx = renderMgr.CalcNoteSprIdx(scorePlayer, DragNoteBatchSprite.SpriteNames.Length);
		int uniqueId = noteEvent.UniqueId;

		// sprite 초기화를 한다
		UIBatchSprite.DefaultSpriteCache defaultSpriteCache = DragNoteBatchSprite.RenderSprite(uniqueId) as UIBatchSprite.DefaultSpriteCache;
		// Unlike ordinary notes, a right-facing drag head keeps no rotation and a left-facing one
		// is turned 180 degrees.
		defaultSpriteCache.UpdatePositionAndRotation(NGUIPosition.PixelPosToNGUILocalPos(pos), DragNoteWidthScale, DragNoteHeightScale, DragNoteBatchSprite.SpriteDefaultPivot, Quaternion.Euler(0f, isRight ? 0 : 180, 0f));
		defaultSpriteCache.UpdateUV(DragNoteBatchSprite, sprIdx);
		defaultSpriteCache.UpdateColor(color);

		renderMgr.RendererNoteTimingEffect.Render(scorePlayer, renderMgr, noteEvent, DragNoteWidthScale, DragNoteHeightScale, uniqueId + 1);
		// The fever effect follows the head only until the note's tick; once the drag is under way
		// it is no longer drawn.
		if(renderMgr.CurTimelineTick <= noteEvent.Tick)
		{
			renderMgr.RendererFeverCoolbombEffect.Render(scorePlayer, renderMgr, noteEvent, uniqueId + 2);
		}
	}

	/// <summary>
	/// Works out tickPos the same way Render does, for callers that only need the head position.
	/// </summary>
	public Vector2 CalcDragNotePos(OBRAZOScorePlayer scorePlayer, OBRAZOUnityRenderer renderMgr, OBRAZOScoreEvent noteEvent)
	{
		float tickPos = 0f;
		if(noteEvent.Tick < renderMgr.CurTimelineTick)
		{
			// 범위 밖에 있으면 틱 범위 안으로
			tickPos = (float)(renderMgr.CurTimelineTick - noteEvent.Tick) / noteEvent.Duration;
		}

		CurveLine curve = CurveLines[(int)noteEvent.Param];

		Vector2 startPos;
		startPos.x = curve.dragNoteInfo.dragPoints[0].x;
		startPos.y = curve.dragNoteInfo.dragPoints[0].y;

		return CalcDragNotePos(renderMgr, noteEvent.IsRight, startPos, curve, tickPos);
	}

	public Vector2 CalcDragNotePos(OBRAZOUnityRenderer renderMgr, bool isRight, Vector2 startPos, CurveLine curve, float tickPos)
	{
		float endPos = curve.dragNoteInfo.dragPoints[curve.dragNoteInfo.dragPoints.Count - 1].x;

		// This is the index of the drag point whose y the head takes, capped at the last point.
		// With 5 points, tickPos 0.5 gives 2 and 1.2 gives 4.
		int tickNum = tickPos >= 1f ? curve.dragNoteInfo.dragPoints.Count - 1 : (int)(curve.dragNoteInfo.dragPoints.Count * tickPos);

		Vector2 pos;
		// x moves linearly between the first and last point's x, while y steps from one drag point
		// to the next.
		pos.x = startPos.x + (endPos - startPos.x) * tickPos;
		// At tickPos 0 the head stays exactly on the start point's y.
		pos.y = (tickPos != 0f) ? curve.dragNoteInfo.dragPoints[tickNum].y : startPos.y;
		return pos;
	}



	public void SetResolutionScale(OBRAZOScorePlayer scorePlayer)
	{
		float ResolutionScaleH = scorePlayer.ResolutionLineScaleH;
		DragNoteWidthScale = DragNoteWidth * ResolutionScaleH;
		DragNoteHeightScale = DragNoteHeight * ResolutionScaleH;

		// The width scale sets the tail's length along the path, and the height scale sets the
		// strip's thickness.
		DragLineWidthScale = DragLineWidth * ResolutionScaleH;
		DragLineHeightScale = DragLineHeight * ResolutionScaleH;
	}
}
