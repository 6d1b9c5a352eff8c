/*
 * Keeps a pool of integer-keyed quad sprites and passes the ones drawn this frame to an output
 * list. A frame calls BeginUpdate to clear every pooled entry's Use flag. It then calls
 * RenderSprite for each key to draw, which reuses or allocates an entry and marks it used. Finally
 * EndUpdate drops unused entries and appends the rest to a buffer. UVs come from atlas sprites
 * found through SpriteIndexes, which is rebuilt whenever the names or the atlas change.
 */
using UnityEngine;
using System.Collections.Generic;


// ReSharper disable once CheckNamespace
/// <summary>
/// バッチでスプライトを処理するクラス
/// </summary>
// ReSharper disable once CheckNamespace
public class UIBatchSprite : MonoBehaviour
{
	/// <summary>
	/// A source of quads: Start and Count give a range of quads, and the Get methods are read at
	/// vertex indices quad*4 through quad*4+3.
	/// </summary>
	public interface IBatchSpritable
	{
		bool	Use	{get;set;}
		int		Key	{get;set;}
		int		Count	{get;}
		int		Start	{get;}
		
		Vector2			GetPosition(int idx);
		Vector2			GetUV(int idx);
		Color32			GetColor(int idx);
	}
	
	/// <summary>
	/// Holds one quad (Start 0, Count 1), so its four-element arrays are indexed 0 to 3; corners
	/// and UVs both run top-right, bottom-right, bottom-left, top-left.
	/// </summary>
	public class DefaultSpriteCache : IBatchSpritable
	{
		public bool	Use	{get;set;}
		public int		Key	{get;set;}

		public float deltaTime	= 0f;
		public int sprIdx;
		
		public Vector2[] pos	= new Vector2[4];
		public Vector2[] uv	= new Vector2[4];
		public Color32 color	= Color.white;
		
		public int Count{get{return 1;}}
		public int Start{get{return 0;}}
		
		public Vector2 GetPosition(int idx)	{return pos[idx];}
		public Vector2 GetUV(int idx)		{return uv[idx];}
		public Color32 GetColor(int idx)	{return color;}
		
		public void UpdatePosition(Vector2 localPosition, Vector2 localScale, UIWidget.Pivot pivot)
		{
			UpdatePosition(localPosition.x, localPosition.y, localScale.x, localScale.y, pivot);
		}
		
		public void UpdatePosition(float x, float y, Vector2 localScale, UIWidget.Pivot pivot)
		{
			UpdatePosition(x, y, localScale.x, localScale.y, pivot);
		}
		
		public void UpdatePosition(Vector2 localPosition, float w, float h, UIWidget.Pivot pivot)
		{
			UpdatePosition(localPosition.x, localPosition.y, w, h, pivot);
		}
		
		/// <summary>
		/// The pivot offset moves the given point to the quad's top-left corner, and the corners
		/// are laid out from there. Example with Center, x=10, y=20, w=4, h=6: offset (-2, 3) gives
		/// top-left (8, 23), so the corners are (12,23), (12,17), (8,17), (8,23), centered on
		/// (10,20).
		/// </summary>
		public void UpdatePosition(float x, float y, float w, float h, UIWidget.Pivot pivot)
		{
			Vector2 po = UIBatchSprite.CalcPivotOffset(pivot);
			po.x *= w;
			po.y *= h;
			x += po.x;
			y += po.y;
			
			pos[0].x = x + w;
			pos[0].y = y;
			
			pos[1].x = x + w;
			pos[1].y = y - h;

			pos[2].x = x;
			pos[2].y = y - h;

			pos[3].x = x;
			pos[3].y = y;
		}
		
		public void UpdatePositionAndRotation(Vector2 localPosition, Vector2 localScale, UIWidget.Pivot pivot, Quaternion localRotation)
		{
			UpdatePositionAndRotation(localPosition.x, localPosition.y, localScale.x, localScale.y, pivot, localRotation);
		}

		public void UpdatePositionAndRotation(float x, float y, Vector2 localScale, UIWidget.Pivot pivot, Quaternion localRotation)
		{
			UpdatePositionAndRotation(x, y, localScale.x, localScale.y, pivot, localRotation);
		}
		
		public void UpdatePositionAndRotation(Vector2 localPosition, float w, float h, UIWidget.Pivot pivot, Quaternion localRotation)
		{
			UpdatePositionAndRotation(localPosition.x, localPosition.y, w, h, pivot, localRotation);
		}
		
		/// <summary>
		/// Corners are built around the pivot at the origin and rotated as 3D vectors, with z
		/// dropped on the way back. Only then are they moved to (x, y), so the sprite turns about
		/// its pivot.
		/// </summary>
		public void UpdatePositionAndRotation(float x, float y, float w, float h, UIWidget.Pivot pivot, Quaternion localRotation)
		{
			Vector2 po = UIBatchSprite.CalcPivotOffset(pivot);
			
			pos[0].x = (1f + po.x) * w;
			pos[0].y = (0f + po.y) * h;
						
			pos[1].x = (1f + po.x) * w;
			pos[1].y = (-1f + po.y) * h;

			pos[2].x = (0f + po.x) * w;
			pos[2].y = (-1f + po.y) * h;

			pos[3].x = (0f + po.x) * w;
			pos[3].y = (0f + po.y) * h;
			
			pos[0] = localRotation * pos[0];
			pos[1] = localRotation * pos[1];
			pos[2] = localRotation * pos[2];
			pos[3] = localRotation * pos[3];

			pos[0].x += x;
			pos[0].y += y;
			
			pos[1].x += x;
			pos[1].y += y;

			pos[2].x += x;
			pos[2].y += y;

			pos[3].x += x;
			pos[3].y += y;
		}
		
		/// <summary>
		/// UV corners follow the position corner order, so each vertex gets the matching texture
		/// corner.
		/// </summary>
		public void UpdateUV(UIBatchSprite batchSprite, int sprIdx)
		{
	        this.sprIdx = sprIdx;
			
			Rect uvRect = batchSprite.GetSpriteUV(sprIdx);
			
			uv[0].x = uvRect.xMax; // right
	        uv[0].y = uvRect.yMax; // top

	        uv[1].x = uvRect.xMax; // right
	        uv[1].y = uvRect.yMin; // bottom

	        uv[2].x = uvRect.xMin; // left
	        uv[2].y = uvRect.yMin; // bottom

	        uv[3].x = uvRect.xMin; // left
	        uv[3].y = uvRect.yMax; // top
		}
		
		/// <summary>
		/// The offsets widen or shrink the atlas rectangle before it is normalized.
		/// </summary>
		public void UpdateUV(UIBatchSprite batchSprite, int sprIdx, int xMinOffset, int xMaxOffset, int yMinOffset, int yMaxOffset)
		{
	        this.sprIdx = sprIdx;
			
			Rect uvRect = batchSprite.CalcSpriteUV(sprIdx, xMinOffset, xMaxOffset, yMinOffset, yMaxOffset);
			
			uv[0].x = uvRect.xMax; // right
	        uv[0].y = uvRect.yMax; // top

	        uv[1].x = uvRect.xMax; // right
	        uv[1].y = uvRect.yMin; // bottom

	        uv[2].x = uvRect.xMin; // left
	        uv[2].y = uvRect.yMin; // bottom

	        uv[3].x = uvRect.xMin; // left
	        uv[3].y = uvRect.yMax; // top
		}
		
		public void UpdateColor(Color32 color)
		{
			this.color = color;
		}
	}
	
	public UIAtlas		Atlas				= null;
	public int			SpriteMaxCount;
	public string[]		SpriteNames;
	public string		SpriteNamePrefix;
	public UIWidget.Pivot	SpriteDefaultPivot = UIWidget.Pivot.Center;
	protected CachedPool<IBatchSpritable> Pool;
	
	public FixedArray<string> SpriteNamesFinished { get; protected set; }
	public FixedValueArray<int> SpriteIndexes { get; protected set; }
	
	public int SpriteRenderCount
	{
		get
		{
			return Pool.Count;
		}
	}
	
	/// <summary>
	/// Subclasses can override this to pool another IBatchSpritable; Awake calls it before
	/// ChangeSpriteNames.
	/// </summary>
	protected virtual void OnMakePool()
	{
		Pool = new CachedPool<IBatchSpritable>(SpriteMaxCount, (p) =>
		{
			var spr = new DefaultSpriteCache();
			spr.Key		= 0;
			spr.Use		= false;
			spr.deltaTime	= 0f;
			spr.sprIdx	= -1;
			return spr;
		});
	}
	
	/// <summary>
	/// Prepends SpriteNamePrefix when it is non-empty, so prefix "icon_" turns "a" into "icon_a".
	/// It then reloads the atlas indices, which match these names by position.
	/// </summary>
	public void ChangeSpriteNames()
	{
		SpriteNamesFinished = new FixedArray<string>(SpriteNames.Length);
		for (int i=0, iend=SpriteNames.Length; i<iend; ++i)
		{
			if (  SpriteNamePrefix != null
			   && 0 < SpriteNamePrefix.Length
			   )
			{
				SpriteNamesFinished.Add(SpriteNamePrefix + SpriteNames[i]);
			} else
			{
				SpriteNamesFinished.Add(SpriteNames[i]);
			}
		}
		
		LoadIndexes();
	}
	
	/// <summary>
	/// Indices into spriteList belong to one atlas, so they are reloaded on every swap; the
	/// previous atlas is returned.
	/// </summary>
	public UIAtlas ChangeAtlas(UIAtlas atlas)
	{
		UIAtlas cur = this.Atlas;
		this.Atlas = atlas;
		
		LoadIndexes();
		
		return cur;
	}
	
	protected void LoadIndexes()
	{
        if (   SpriteIndexes == null
        	|| SpriteIndexes.Capacity < SpriteNamesFinished.Capacity
        	)
        {
        	SpriteIndexes = new FixedValueArray<int>(SpriteNamesFinished.Count);
        } else
        {
        	SpriteIndexes.Clear();
        }
        
        for (int i=0, iend=SpriteNamesFinished.Count; i<iend; ++i)
        {
        	var name = SpriteNamesFinished[i];
        	// A name the atlas lacks, or a null atlas, stores -1 at that position.
        	SpriteIndexes.Add(null != Atlas ? Atlas.FindSpriteIndex(name) : -1);
        }
	}
	
	void Awake()
	{
		OnMakePool();
		ChangeSpriteNames();
	}
	
	public virtual void BeginUpdate()
	{
		for (var node = Pool.First; node != null; node = node.Next)
		{
			node.Value.Use = false;
		}
	}
	
	/// <summary>
	/// Walks from last to first, removing entries whose Use flag stayed false since BeginUpdate.
	/// The buffer therefore receives the used entries in reverse pool order, and an empty pool adds
	/// nothing.
	/// </summary>
	public virtual void EndUpdate(BetterList<IBatchSpritable> buffer)
	{
		if (0 >= Pool.Count)
		{
			return;
		}
		
		var node = Pool.Last;
		while(node != null)
		{
			if (!node.Value.Use)
			{
				// The previous node is read before Remove so the walk can go on after this node
				// leaves the list.
				var prevNode = node.Previous;
				Pool.Remove(node.Value);
				node = prevNode;
				continue;
			}
			
			buffer.Add(node.Value);
			
			node = node.Previous;
		}
	}
	
	/// <summary>
	/// Searches linearly by key, and with duplicate keys the first match wins. An unknown key gets
	/// a new entry at the end of the pool.
	/// </summary>
	public virtual IBatchSpritable RenderSprite(int key)
	{
		for (var node = Pool.First; node != null; node = node.Next)
		{
			if (node.Value.Key == key)
			{
				node.Value.Use = true;
				return node.Value;
			}
		}
		
		var spr = Pool.AllocLast().Value;
		spr.Key = key;
		spr.Use = true;
		return spr;
	}
	
	/// <summary>
	/// Offsets are added in the atlas's own units (pixels under Pixels coordinates), before
	/// normalizing by the texture size.
	/// </summary>
	public Rect CalcSpriteUV(int sprIdx, int xMinOffset, int xMaxOffset, int yMinOffset = 0, int yMaxOffset = 0)
	{
		Rect uvRect = Atlas.spriteList[SpriteIndexes[sprIdx]].outer;
		
		uvRect.xMin += xMinOffset;
		uvRect.xMax += xMaxOffset;
		uvRect.yMin += yMinOffset;
		uvRect.yMax += yMaxOffset;
		
        Texture tex = Atlas.texture;

        if (Atlas.coordinates == UIAtlas.Coordinates.Pixels)
        {
            uvRect = NGUIMath.ConvertToTexCoords(uvRect, tex.width, tex.height);
		}
		return uvRect;
	}
	
	public Rect GetSpriteUV(int sprIdx)
	{
		Rect uvRect = Atlas.spriteList[SpriteIndexes[sprIdx]].outer;
		Texture tex = Atlas.texture;

        if (Atlas.coordinates == UIAtlas.Coordinates.Pixels)
        {
            uvRect = NGUIMath.ConvertToTexCoords(uvRect, tex.width, tex.height);
		}
		return uvRect;
	}
	
	/// <summary>
	/// Returns the shift from the pivot to the top-left corner, as fractions of width and height. x
	/// is 0, -0.5 or -1 for left, middle or right pivots, and y is 0, 0.5 or 1 for top, middle or
	/// bottom. Center gives (-0.5, 0.5).
	/// </summary>
	public static Vector2 CalcPivotOffset(UIWidget.Pivot pivot)
	{
		Vector2 po	= Vector2.zero;
		
		if (  pivot == UIWidget.Pivot.Top
		   || pivot == UIWidget.Pivot.Center
		   || pivot == UIWidget.Pivot.Bottom
		   )
		{
			po.x = -0.5f;
		} else if (  pivot == UIWidget.Pivot.TopRight
			      || pivot == UIWidget.Pivot.Right
			      || pivot == UIWidget.Pivot.BottomRight
			      )
		{
			po.x = -1f;
		}
		
		if (  pivot == UIWidget.Pivot.Left
		   || pivot == UIWidget.Pivot.Center
		   || pivot == UIWidget.Pivot.Right
		   )
		{
			po.y = 0.5f;
		} else if (  pivot == UIWidget.Pivot.BottomLeft
			      || pivot == UIWidget.Pivot.Bottom
			      || pivot == UIWidget.Pivot.BottomRight
			      )
		{
			po.y = 1f;
		}
		return po;
	}

}
