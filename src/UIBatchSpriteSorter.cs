/*
 * Draws quads from IBatchSpritable entries as one NGUI widget geometry. Each update calls
 * BeginUpdate to empty SpriteRenderOrder, and producers then append entries to the list that
 * UpdateRenderingOrder returns. EndUpdate follows, and OnFill emits four vertices, UVs and colors
 * per quad in list order.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


// ReSharper disable once CheckNamespace
/// <summary>
/// バッチでスプライトを処理するクラス
/// </summary>
// ReSharper disable once CheckNamespace
public class UIBatchSpriteSorter : UIWidget
{
	/// <summary>
	/// Orders entries by ascending Key; equal keys compare as 0.
	/// </summary>
	public class Comparer : IComparer<UIBatchSprite.IBatchSpritable>
	{
		public int Compare(UIBatchSprite.IBatchSpritable x, UIBatchSprite.IBatchSpritable y)
		{
			return (x.Key < y.Key) ? -1 : (x.Key > y.Key) ? 1 : 0;
		}
	}
	
	public UIAtlas		Atlas				= null;
	public Vector2		ClippingSize		= Vector2.one;
	public int			RectangleMaxNum;
	public Comparer		cp					= new Comparer();
	protected BetterList<UIBatchSprite.IBatchSpritable> SpriteRenderOrder;
	
	public void SetAtlas(UIAtlas atlas)
	{
		this.Atlas		= atlas;
        material	= Atlas ? Atlas.spriteMaterial : null;
	}
	
    /// <summary>
    /// With no material set yet, falls back to the atlas's sprite material and stores it through
    /// the setter, so later reads get the base value.
    /// </summary>
    public override Material material
    {
        get
        {
            Material mat = base.material;
	    	if (mat == null )
			{
		    	mat			= Atlas != null ? Atlas.spriteMaterial : null;
	        	material	= mat;
			}
			return mat;
		}
	}
	
	public override Vector2 relativeSize
	{
		get
		{
			return ClippingSize;
		}
	}
	
	/// <summary>
	/// Sets mChanged so the widget refills its geometry, and hands back the list for the caller to
	/// fill.
	/// </summary>
	public BetterList<UIBatchSprite.IBatchSpritable> UpdateRenderingOrder()
	{
		mChanged = true;
		return SpriteRenderOrder;
	}
	
	/// <summary>
	/// Scale is reset to one so quad corners pass through unscaled; the list starts with capacity
	/// RectangleMaxNum.
	/// </summary>
	protected override void OnStart()
	{
        material	= Atlas ? Atlas.spriteMaterial : null;
		
		cachedTransform.localScale = Vector3.one;
		
		SpriteRenderOrder = new BetterList<UIBatchSprite.IBatchSpritable>(RectangleMaxNum);
	}
	
	/// <summary>
	/// Clearing a non-empty list marks the widget changed, so the removed quads vanish on the next
	/// fill.
	/// </summary>
	public void BeginUpdate()
	{
		if (0 != SpriteRenderOrder.size)
		{
			mChanged = true;
			SpriteRenderOrder.Clear();
		}
	}
	
	public void EndUpdate()
	{
		if (0 == SpriteRenderOrder.size)
		{
			return;
		}
		
		Array.Sort(SpriteRenderOrder.ToArray(), 0, SpriteRenderOrder.size, cp);
	}

	public override void OnFill(BetterList<Vector3>	verts, BetterList<Vector2> uvs, BetterList<Color32> cols)
	{
		if (null == SpriteRenderOrder)
		{
			return;
		}

		// Each entry's quads Start through Count-1 are read at indices i*4 to i*4+3; an entry
		// whose Start is not below Count adds nothing.
		for (int j=0; j<SpriteRenderOrder.size; ++j)
		{
			var batchSprite = SpriteRenderOrder[j];
			
			if (batchSprite.Start >= batchSprite.Count)
			{
				continue;
			}
	
			for (int i=batchSprite.Start; i<batchSprite.Count; ++i)
			{
				int idx = i*4;
				
				verts.Add(batchSprite.GetPosition(idx));
				verts.Add(batchSprite.GetPosition(idx + 1));
				verts.Add(batchSprite.GetPosition(idx + 2));
				verts.Add(batchSprite.GetPosition(idx + 3));
	
				uvs.Add(batchSprite.GetUV(idx));
				uvs.Add(batchSprite.GetUV(idx + 1));
				uvs.Add(batchSprite.GetUV(idx + 2));
				uvs.Add(batchSprite.GetUV(idx + 3));
				
				cols.Add(batchSprite.GetColor(idx));
				cols.Add(batchSprite.GetColor(idx + 1));
				cols.Add(batchSprite.GetColor(idx + 2));
				cols.Add(batchSprite.GetColor(idx + 3));
			}
		}
	}
	
	/// <summary>
	/// Four vertices per rectangle, for RectangleMaxNum rectangles.
	/// </summary>
	public override int CalcVertexCapacity()
	{
		return RectangleMaxNum * 4;
	}
	
	protected override void OnApplyTransform(ref Matrix4x4 worldToPanel, bool generateNormals)
	{
		mGeom.ApplyTransform(worldToPanel * cachedTransform.localToWorldMatrix, generateNormals);
	}
}
