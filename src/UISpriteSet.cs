/*
 * Draws pooled NGUI sprites in an immediate style, keyed by integer. Each frame the caller calls
 * BeginUpdate, then RenderSprite or RenderSpriteAutoAnim once per key, then EndUpdate. EndUpdate
 * hides and removes every entry that was not touched since BeginUpdate. Awake prefixes the sprite
 * names and builds the pool through the overridable OnMakePool.
 */
using UnityEngine;
using System.Collections.Generic;

public class UISpriteSet : MonoBehaviour
{
	public UIAtlas Atlas;
	public UIPanel Panel;
	public GameObject ObjectBase;
	public int SpriteMaxCount;
	public string[] SpriteNames;
	public string SpriteNamePrefix;

	public UIWidget.Pivot SpritePivot = UIWidget.Pivot.Center;

	/// <summary>
	/// key links an entry to the caller's id. use marks whether it was touched this frame.
	/// deltaTime and sprIdx hold that entry's animation progress.
	/// </summary>
	protected class SpriteCache
	{
		public int key;
		public bool use;

		public float deltaTime;
		public int sprIdx;
		public UISprite sprite;
	}

	protected CachedPool<SpriteCache> Pool;
	public int SpriteRenderCount { get { return Pool.Count; } }

	protected virtual void OnMakePool()
	{
		// The factory needs an atlas with at least one sprite, which serves as a placeholder name.
		// New sprites start inactive, and GetSpriteCache activates them. With a component named Fx
		// and AllocCount 7, the name becomes Fx_s007.
		Pool = new CachedPool<SpriteCache>(SpriteMaxCount,
			(p) =>
			{
				SpriteCache iSprite = new SpriteCache();
				iSprite.use = false;
				iSprite.sprite = NGUITools.AddSprite(Panel.gameObject, Atlas, Atlas.spriteList[0].name);
				iSprite.sprite.name = string.Format("{0}_s{1:D3}", name, p.AllocCount);
				iSprite.sprite.pivot = SpritePivot;
				iSprite.sprite.gameObject.SetActive(false);
				iSprite.deltaTime = 0;
				iSprite.sprIdx = 0;
				if (null != ObjectBase)
				{
					iSprite.sprite.transform.parent = ObjectBase.transform;
				}
				else
				{
					iSprite.sprite.transform.parent = Panel.transform;
				}
				return iSprite;
			}
		);
	}

	void Awake()
	{
		// The prefix is added in place, so "ok" with prefix "btn_" becomes "btn_ok". SpriteNames
		// must not be null when the prefix is non-empty.
		if(SpriteNamePrefix != null && 0 < SpriteNamePrefix.Length)
		{
			for(int v = 0; v < SpriteNames.Length; v++)
			{
				SpriteNames[v] = SpriteNamePrefix + SpriteNames[v];
			}
		}
		OnMakePool();
	}

	public void BeginUpdate()
	{
		// Clearing every use flag here is what lets EndUpdate tell which keys went unrendered this
		// frame.
		for (LinkedListNode<SpriteCache> node = Pool.First; node != null; node = node.Next)
		{
			node.Value.use = false;
		}
	}

	public void EndUpdate()
	{
		if (0 >= Pool.Count) return;
		// The loop walks backward and saves Previous before Remove detaches the node, so it can
		// keep going.
		for (LinkedListNode<SpriteCache> node = Pool.Last; node != null; )
		{
			if (false == node.Value.use)
			{
				node.Value.sprite.gameObject.SetActive(false);
				LinkedListNode<SpriteCache> bk = node.Previous;
				Pool.Remove(node.Value);
				node = bk;
			}
			else
			{
				node = node.Previous;
			}
		}
	}

	protected SpriteCache GetSpriteCache(int key)
	{
		// This is a linear search by key. If the same key is rendered twice in one frame, both
		// calls reuse and overwrite the same sprite.
		for (LinkedListNode<SpriteCache> node = Pool.First; node != null; node = node.Next)
		{
			if (node.Value.key == key)
			{
				node.Value.use = true;
				return node.Value;
			}
		}
		SpriteCache ret = Pool.AllocLast().Value;
		ret.sprite.gameObject.SetActive(true);
		ret.key = key;
		ret.use = true;
		return ret;
	}

	 public Rect CalcSpriteUV(int sprIdx,
										int xMinOffset,
										int yMinOffset,
										int xMaxOffset,
										int yMaxOffset)
	{
		// The sprite's outer rect gets each edge shifted by its offset. For example, (0,0,32,32)
		// with offsets 1,1,-1,-1 becomes 1..31 on both axes. For pixel-coordinate atlases, the
		// result is then converted to texture coordinates using the texture's width and height.
		Rect uv = Atlas.GetSprite(SpriteNames[sprIdx]).outer;
		uv.xMin += xMinOffset;
		uv.yMin += yMinOffset;
		uv.xMax += xMaxOffset;
		uv.yMax += yMaxOffset;
		Texture tex = Atlas.texture;
		if (UIAtlas.Coordinates.Pixels == Atlas.coordinates)
		{
			uv = NGUIMath.ConvertToTexCoords(uv, tex.width, tex.height);
		}
		return uv;
	}

	public UISprite RenderSprite(int key, Vector2 pos, float w, float h, int sprIdx, int depth)
	{
		SpriteCache iSpriteM = GetSpriteCache(key);
		iSpriteM.sprIdx = sprIdx;
		iSpriteM.sprite.spriteName = SpriteNames[sprIdx];
		iSpriteM.sprite.cachedTransform.localPosition = new Vector3(pos.x, pos.y, 1);
		iSpriteM.sprite.cachedTransform.localScale = new Vector3(w, h, 1);
		iSpriteM.sprite.depth = depth;
		return iSpriteM.sprite;
	}

	public UISprite RenderSpriteAutoAnim(int key, Vector2 pos, float w, float h, float fps, int depth)
	{
		SpriteCache iSpriteM = GetSpriteCache(key);
		// The check runs after GetSpriteCache, so the entry is already marked used when this
		// throws. Animation needs at least two names.
		if (1 >= SpriteNames.Length)
		{
			throw new System.Exception("ERROR: spriteset animate error. sprite len = " + SpriteNames.Length);
		}

		if (0 < fps)
		{
			// Time accumulates, and one frame advances when it passes 1/fps. The surplus carries
			// over: at fps 10, an accumulated 0.12 s steps once and keeps 0.02. At most one step
			// happens per call, and fps ≤ 0 freezes the frame.
			iSpriteM.deltaTime += Time.deltaTime;
			float deltaFPS = 1.0f / fps;
			if (deltaFPS < iSpriteM.deltaTime)
			{
				iSpriteM.deltaTime = (0 < deltaFPS ? iSpriteM.deltaTime - deltaFPS : 0.0f);
				// After the last name, sprIdx wraps to 0. An index set earlier by RenderSprite is
				// where animation resumes.
				if (SpriteNames.Length <= ++iSpriteM.sprIdx) iSpriteM.sprIdx = 0;
				iSpriteM.sprite.spriteName = SpriteNames[iSpriteM.sprIdx];
			}
		}
		iSpriteM.sprite.cachedTransform.localPosition = new Vector3(pos.x, pos.y, 1);
		iSpriteM.sprite.cachedTransform.localScale = new Vector3(w, h, 1);
		iSpriteM.sprite.depth = depth;

		return iSpriteM.sprite;
	}
}
