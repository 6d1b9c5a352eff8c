/*
 * Draws a result graph with batched sprites. MakeLine builds a polyline from a y function over
 * count points and stores PointCount and PointWidth. AddFever collects fever ranges into Fevers,
 * which Awake sizes to GraphFever.SpriteMaxCount. Each UpdateRender call refreshes the draw order
 * from both sorters, then renders part of the line plus the fever backgrounds, dots and text.
 * MakeLine must run before fevers are rendered, because their positions use PointWidth.
 */
using UnityEngine;

public class ResultSceneGraph : MonoBehaviour
{
	// Polygon, Line, Fever...
	public UIBatchSpriteSorter	SorterPoint;

	// Filter, FeverDot, FeverText...
	public UIBatchSpriteSorter	SorterFilter;

	public UIBatchPolySprite	GraphLines;
	public UIBatchSprite		GraphBG;
	public UIBatchSprite		GraphFever;
	public UIBatchSprite		GraphFeverDot;
	public UIBatchSprite		GraphFeverBG;

	/// <summary>
	/// Sprite keys. Each fever key adds the fever index, so keys stay distinct while the index is
	/// below 2000. For example, index 3 gives keys 3003, 10003, 12003 and 20003.
	/// </summary>
	protected const int N_KEY_LINE = 5000;
	protected const int N_KEY_FEVER_BG = 3000;
	protected const int N_KEY_FEVER_DOT = 10000;
	protected const int N_KEY_FEVER_DOT_RIGHT = 12000;
	protected const int N_KEY_FEVER_TEXT = 20000;

	public FastValueArray<FeverRenderData> Fevers { get; protected set; }
	public int PointCount { get; protected set; }
	public float PointWidth { get; protected set; }

    public const int N_FEVER_TEXT_Y = 150;

	void Awake()
	{
		Fevers = new FastValueArray<FeverRenderData>(GraphFever.SpriteMaxCount);
	}

	/// <summary>
	/// last is passed on as the point count for RenderLine, not as an end index.
	/// </summary>
	public void UpdateRender(int start, int last, bool showFever)
	{
		SorterPoint.BeginUpdate();
		SorterFilter.BeginUpdate();

		BetterList<UIBatchSprite.IBatchSpritable> polySortedList = SorterPoint.UpdateRenderingOrder();
		BetterList<UIBatchSprite.IBatchSpritable> filterSortedList = SorterFilter.UpdateRenderingOrder();
	
		RenderLine(polySortedList, GraphLines, start, last);

		if (showFever)
		{
			RenderFever(polySortedList, filterSortedList, GraphFeverBG, GraphFeverDot, GraphFever, 0, Fevers.Count);
		}
		else
		{
			// Still called with a count of 0, so the fever batches are updated with no fever
			// sprites.
			RenderFever(polySortedList, filterSortedList, GraphFeverBG, GraphFeverDot, GraphFever, 0, 0);
		}

		SorterPoint.EndUpdate();
		SorterFilter.EndUpdate();
	}

	/// <summary>
	/// Two poly indices are used per point, and count points give count - 1 segments. For example,
	/// start 10 with count 50 gives start index 20 and count 98.
	/// </summary>
	void RenderLine(BetterList<UIBatchSprite.IBatchSpritable> bufferPoint, UIBatchPolySprite line, int start, int count)
	{
		line.BeginUpdate();
	
		UIBatchPolySprite.PolyCache sprite = (UIBatchPolySprite.PolyCache)line.RenderSprite(N_KEY_LINE);

		sprite.UpdateUV(line, 0);
		sprite.UpdateColor(Color.white);
		sprite.UpdateStartAndCount(start * 2, (count - 1) * 2);

		line.EndUpdate(bufferPoint);
	}

	void RenderFever(BetterList<UIBatchSprite.IBatchSpritable> bufferPoint, BetterList<UIBatchSprite.IBatchSpritable> bufferFilter, UIBatchSprite feverBg, UIBatchSprite feverDot, UIBatchSprite feverText,
		int start, int count)
	{
		feverBg.BeginUpdate();
		feverDot.BeginUpdate();
		feverText.BeginUpdate();

		Vector2 pos = new Vector2();
		Vector2 size = new Vector2();

		pos.y = 0;
		size.y = SorterPoint.relativeSize.y;

		Vector2 pos2;
		Vector2 size2;
		Vector2 sizeDot = feverDot.transform.localScale;

		Vector2 posText = new Vector2();
		posText.y = N_FEVER_TEXT_Y;
		Vector2 sizeText = feverText.transform.localScale;

		for (int i = start, la = start + count; i < la; ++i)
		{
            int start2 = Fevers[i].start;
            int last2 = Fevers[i].last;
            float start2Life = Fevers[i].startLife;
            float last2Life = Fevers[i].lastLife;

            // Background spans from the start point to the last point, rounded to the nearest
            // pixel. With PointWidth 4, start 10 and last 25, x is 40 and width is 60.
            pos.x = (int)(start2 * PointWidth + 0.5f);
            size.x = (int)((last2 - start2) * PointWidth + 0.5f);

			// FEVER BG 트리의 정리
			UIBatchSprite.DefaultSpriteCache bg = (UIBatchSprite.DefaultSpriteCache)feverBg.RenderSprite(N_KEY_FEVER_BG + i);

			bg.UpdatePosition(pos, size, feverBg.SpriteDefaultPivot);
			bg.UpdateUV(feverBg, 0);

			// FEVER DOT 트리의 정리
			pos2.x = (int)(start2 * PointWidth);
			// size2 is used as the right dot's position: the x of the last point and its life
			// times graph height. For example, lastLife 0.5 with height 200 gives y 100.
			size2.x = (int)(last2 * PointWidth);
			pos2.y = (int)(start2Life * size.y);
			size2.y = (int)(last2Life * size.y);

			UIBatchSprite.DefaultSpriteCache dot = (UIBatchSprite.DefaultSpriteCache)feverDot.RenderSprite(N_KEY_FEVER_DOT + i);
            
			dot.UpdatePosition(pos2, sizeDot, feverDot.SpriteDefaultPivot);
			dot.UpdateUV(feverDot, 0);

			// FEVER RIGHT DOT 트리의 정리
			UIBatchSprite.DefaultSpriteCache dot2 = (UIBatchSprite.DefaultSpriteCache)feverDot.RenderSprite(N_KEY_FEVER_DOT_RIGHT + i);
		       
		
			dot2.UpdatePosition(size2, sizeDot, feverDot.SpriteDefaultPivot);
			dot2.UpdateUV(feverDot, 0);

			// FEVER TEXT 트리의 정리
			posText.x = (int)((start2 + last2) * 0.5f * PointWidth);
			UIBatchSprite.DefaultSpriteCache text = (UIBatchSprite.DefaultSpriteCache)feverText.RenderSprite(N_KEY_FEVER_TEXT + i);

			
			text.UpdatePosition(posText, sizeText, feverText.SpriteDefaultPivot);
			text.UpdateUV(feverText, 0);
        }
    
		// Backgrounds go to the point buffer, while dots and text go to the filter buffer, as the
		// sorter field comments list.
		feverBg.EndUpdate(bufferPoint);
		feverDot.EndUpdate(bufferFilter);
		feverText.EndUpdate(bufferFilter);
    }

    /// <summary>
    /// PointWidth is the graph width divided by count: width 400 with 100 points gives 4. Each
    /// point after the first writes 8 vertices at (i - 1) * 8. These are the corners of a square
    /// around the previous point and one around the current point, each with half-size one third of
    /// the line scale. poly must therefore hold at least (count - 1) * 8 entries.
    /// </summary>
    public void MakeLine(UIBatchPolySprite line, YFunction yFunc, int count)
    {
		PointCount = count;

		Vector2 size = SorterPoint.relativeSize;
		PointWidth = size.x / (count);

        float scaleX = line.transform.localScale.x;
        float scaleY = line.transform.localScale.y;

		float scaleX2 = scaleX * 0.3333f;
        float scaleY2 = scaleY * 0.3333f;
        
		UIBatchPolySprite.PolyCache sprite = (UIBatchPolySprite.PolyCache)line.RenderSprite(N_KEY_LINE);
		Vector2[] poly = sprite.UpdatePoly();

		Vector2 p1 = new Vector2(-scaleX2, scaleY2);
		Vector2 p2 = new Vector2(scaleX2, scaleY2);
		Vector2 p3 = new Vector2(scaleX2, -scaleY2);
		Vector2 p4 = new Vector2(-scaleX2, -scaleY2);

		Vector2 p5;
		Vector2 p5NextA = new Vector2(-scaleX2, scaleY2);
		Vector2 p5NextB = new Vector2(scaleX2, scaleY2);
		Vector2 p5NextC = new Vector2(scaleX2, -scaleY2);
		Vector2 p5NextD = new Vector2(-scaleX2, -scaleY2);

		Vector2 pos = new Vector2(0, 0);
		float y = 1;
		for (int i = 0; i < count; i++)
		{
			p5 = pos;
			pos.x = i * PointWidth;
			
			y = yFunc(i);
			// yFunc gives a fraction of the graph height. The test functions below return values
			// from 0 to 1.
			pos.y = y * size.y;
            
			
            if (i > 0)
			{
				int n = i - 1;
				p1 = new Vector2(p5.x - scaleX2, p5.y + scaleY2);
				p2 = new Vector2(p5.x + scaleX2, p5.y + scaleY2);
				p3 = new Vector2(p5.x + scaleX2, p5.y - scaleY2);
				p4 = new Vector2(p5.x - scaleX2, p5.y - scaleY2);

				p5NextA = new Vector2(pos.x - scaleX2, pos.y + scaleY2);
				p5NextB = new Vector2(pos.x + scaleX2, pos.y + scaleY2);
				p5NextC = new Vector2(pos.x + scaleX2, pos.y - scaleY2);
				p5NextD = new Vector2(pos.x - scaleX2, pos.y - scaleY2);

				// The first square is reshaped into a band reaching the next square. On a downward
				// step it uses the previous top-right and the next top-right and bottom-left.
				// Otherwise it uses the next top-left and bottom-right and the previous
				// bottom-right.
				if (p5.y > pos.y)
				{
					p1 = p2;
					p2 = p5NextB;
					p3 = p5NextD;
				}
				else
				{
					p4 = p3;
					p2 = p5NextA;
					p3 = p5NextC;
				}

				poly[(n * 8)] = p1;
				poly[(n * 8) + 1] = p2;
				poly[(n * 8) + 2] = p3;
				poly[(n * 8) + 3] = p4;
					
				poly[(n * 8) + 4] = p5NextA;
				poly[(n * 8) + 5] = p5NextB;
				poly[(n * 8) + 6] = p5NextC;
				poly[(n * 8) + 7] = p5NextD;
            }
        }
    }

	/// <summary>
	/// s and l are point indices and the life values are fractions of the graph height. Fevers
	/// holds at most the capacity set in Awake.
	/// </summary>
	public void AddFever(short s, short l, float startLife, float lastLife)
	{
		Fevers.Add(new FeverRenderData(s, l, startLife, lastLife));
	}

	public struct FeverRenderData
	{
		public short start;
		public short last;   
		public float startLife;
		public float lastLife;

		public FeverRenderData(short s, short l, float startLife, float lastLife)
		{
			this.start = s;
			this.last = l;
			this.startLife = startLife;
			this.lastLife = lastLife;
		}
	}



	public delegate float YFunction(int n);

	float TestFunctionSin(int n)
	{
		// n is read as degrees: n = 90 gives 1 and n = 270 gives 0.
		return 0.5f + Mathf.Sin(n * Mathf.Deg2Rad) * 0.5f;
	}

	float TestFunctionRandom(int n)
	{
		return Random.Range(0.0f, 1.0f);
	}

	float TestFunctionGamePlayRandom(int n, float prevRandom, float powerMin, float powerMax)
	{
		// Random.Range(0, 4) returns an integer from 0 to 3, so the value changes on one call in
		// four.
		bool sudden = 0 == Random.Range(0, 4);

		if (!sudden)
			return prevRandom;
		
		int dx = Random.Range(Random.Range(-1, -4), 10);

		if (dx < 0)
			prevRandom += dx * 5 * 0.01f;
		else
			prevRandom += (dx % 6 / 2) * Random.Range(1, 2) * 0.01f;

		return Mathf.Clamp(prevRandom, 0, 1);
	}
}
