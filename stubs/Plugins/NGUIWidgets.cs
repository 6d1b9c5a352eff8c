// Stands in for NGUI 2.x's widgets (UIWidget, UISprite, UIFilledSprite, UILabel, UITexture), UIPanel, UIRoot, UIAtlas, BetterList, NGUITools and NGUIMath: they hold what is set on them and draw nothing.
using System.Collections.Generic;
using UnityEngine;

/// <summary>A growing array whose buffer callers may sort in place through ToArray.</summary>
public class BetterList<T>
{
	public T[] buffer;
	public int size;

	public BetterList() : this(8) { }
	public BetterList(int capacity) { buffer = new T[capacity > 0 ? capacity : 8]; }

	public T this[int i] { get { return buffer[i]; } set { buffer[i] = value; } }

	public void Add(T item)
	{
		if (size == buffer.Length) System.Array.Resize(ref buffer, size * 2);
		buffer[size++] = item;
	}

	public void Clear() { size = 0; }

	/// <summary>Trims the buffer to size and hands it out (not a copy).</summary>
	public T[] ToArray()
	{
		if (buffer.Length != size) System.Array.Resize(ref buffer, size);
		return buffer;
	}
}

/// <summary>The widget's mesh; only keeps the last transform applied.</summary>
public class UIGeometry
{
	public Matrix4x4 widgetToPanel;
	public void ApplyTransform(Matrix4x4 widgetToPanel, bool normals) { this.widgetToPanel = widgetToPanel; }
}

public class UIWidget : MonoBehaviour
{
	public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

	protected Color mColor = Color.white;
	protected Pivot mPivot = Pivot.Center;
	protected int mDepth;
	protected Material mMat;
	protected Texture mTex;
	protected bool mChanged = true;
	protected UIGeometry mGeom = new UIGeometry();

	public Color color { get { return mColor; } set { mColor = value; mChanged = true; } }
	public float alpha { get { return mColor.a; } set { mColor.a = value; mChanged = true; } }
	public Pivot pivot { get { return mPivot; } set { mPivot = value; mChanged = true; } }
	public int depth { get { return mDepth; } set { mDepth = value; mChanged = true; } }
	public Transform cachedTransform { get { return transform; } }
	public virtual Material material { get { return mMat; } set { mMat = value; } }
	public virtual Texture mainTexture { get { return mTex; } set { mTex = value; mChanged = true; } }
	/// <summary>Size in local units before the transform's scale (NGUI 2 widgets are sized by localScale).</summary>
	public virtual Vector2 relativeSize { get { return Vector2.one; } }

	public virtual void MarkAsChanged() { mChanged = true; }
	public virtual void MakePixelPerfect() { }
	public virtual int CalcVertexCapacity() { return 4; }
	public virtual void OnFill(BetterList<Vector3> verts, BetterList<Vector2> uvs, BetterList<Color32> cols) { }
	protected virtual void OnStart() { }
	protected virtual void OnApplyTransform(ref Matrix4x4 worldToPanel, bool generateNormals) { }

	protected void Start() { OnStart(); }
}

public class UISprite : UIWidget
{
	[SerializeField] protected UIAtlas mAtlas;
	protected string mSpriteName;
	protected UIAtlas.Sprite mSprite;
	protected Rect mOuter;

	public UIAtlas atlas { get { return mAtlas; } set { mAtlas = value; mSprite = null; mChanged = true; } }
	public string spriteName { get { return mSpriteName; } set { mSpriteName = value; mSprite = null; mChanged = true; } }

	/// <summary>The atlas entry named by spriteName, looked up on first use.</summary>
	public UIAtlas.Sprite sprite
	{
		get
		{
			if (mSprite == null && mAtlas != null && !string.IsNullOrEmpty(mSpriteName))
			{
				mSprite = mAtlas.GetSprite(mSpriteName);
				if (mSprite != null) mOuter = mSprite.outer;
			}
			return mSprite;
		}
	}

	/// <summary>Binds an atlas and one of its entries without a lookup; (null, null) unbinds.</summary>
	public void SetAtlasAndSpriteFast(UIAtlas atlas, UIAtlas.Sprite sp)
	{
		mAtlas = atlas;
		mSprite = sp;
		mSpriteName = sp != null ? sp.name : null;
		if (sp != null) mOuter = sp.outer;
		mChanged = true;
	}

	public override Material material { get { return mAtlas != null ? mAtlas.spriteMaterial : base.material; } set { base.material = value; } }
	public override Texture mainTexture { get { return mAtlas != null ? mAtlas.texture : base.mainTexture; } set { base.mainTexture = value; } }
}

public class UIFilledSprite : UISprite
{
	float mFill = 1f;
	public float fillAmount { get { return mFill; } set { mFill = Mathf.Clamp01(value); mChanged = true; } }
}

public class UILabel : UIWidget
{
	string mText = "";
	public int lineWidth;
	public string text { get { return mText; } set { mText = value ?? ""; mChanged = true; } }
}

public class UITexture : UIWidget
{
	public Rect uvRect = new Rect(0f, 0f, 1f, 1f);
}

public class UIPanel : MonoBehaviour
{
	/// <summary>Centre x, y and size z (width), w (height) in the panel's space; zero size means no clipping.</summary>
	public Vector4 clipRange;
	public Vector2 clipSoftness;

	public Transform cachedTransform { get { return transform; } }
	public void Refresh() { }

	/// <summary>Whether the widget (sized by its localScale) overlaps the clip area.</summary>
	public bool CheckVisible(UIWidget w)
	{
		if (clipRange.z <= 0f || clipRange.w <= 0f) return true;
		Vector3 p = NGUIMath.PositionIn(w.cachedTransform, cachedTransform);
		Vector3 s = w.cachedTransform.localScale;
		return Mathf.Abs(p.x - clipRange.x) <= (clipRange.z + Mathf.Abs(s.x)) * 0.5f
			&& Mathf.Abs(p.y - clipRange.y) <= (clipRange.w + Mathf.Abs(s.y)) * 0.5f;
	}
}

public class UIRoot : MonoBehaviour
{
}

public class UIAtlas : MonoBehaviour
{
	public enum Coordinates { Pixels, TexCoords }

	public class Sprite
	{
		public string name;
		public Rect outer = new Rect(0f, 0f, 1f, 1f);
		public Rect inner = new Rect(0f, 0f, 1f, 1f);
		public float paddingLeft, paddingRight, paddingTop, paddingBottom;
	}

	public Material spriteMaterial;
	public Texture texture;
	public List<Sprite> spriteList = new List<Sprite>();
	/// <summary>TexCoords by default: a blank atlas has no texture to measure pixels against.</summary>
	public Coordinates coordinates = Coordinates.TexCoords;
	public float pixelSize = 1f;

	/// <summary>Index of the named entry, or -1. An atlas without texture is blank art: it answers every name with a blank entry.</summary>
	public int FindSpriteIndex(string name)
	{
		for (int i = 0; i < spriteList.Count; i++) if (spriteList[i].name == name) return i;
		if (texture != null || string.IsNullOrEmpty(name)) return -1;
		Sprite s = new Sprite();
		s.name = name;
		spriteList.Add(s);
		return spriteList.Count - 1;
	}

	public Sprite GetSprite(string name)
	{
		int i = FindSpriteIndex(name);
		return i < 0 ? null : spriteList[i];
	}
}

public static class NGUITools
{
	public static bool GetActive(GameObject go) { return go != null && go.activeInHierarchy; }

	public static T FindInParents<T>(GameObject go) where T : Component
	{
		for (Transform t = go != null ? go.transform : null; t != null; t = t.parent)
		{
			T[] cs = t.GetComponents<T>();
			if (cs.Length > 0) return cs[0];
		}
		return null;
	}

	public static int CalculateNextDepth(GameObject go)
	{
		int depth = -1;
		foreach (UIWidget w in go.GetComponentsInChildren<UIWidget>(true)) depth = Mathf.Max(depth, w.depth);
		return depth + 1;
	}

	/// <summary>A new child object at the parent's origin holding a new T.</summary>
	public static T AddChild<T>(GameObject parent) where T : Component
	{
		GameObject go = new GameObject(typeof(T).Name);
		go.transform.parent = parent.transform;
		go.transform.localPosition = Vector3.zero;
		go.transform.localRotation = Quaternion.identity;
		go.transform.localScale = Vector3.one;
		return go.AddComponent<T>();
	}

	public static UISprite AddSprite(GameObject go, UIAtlas atlas, string spriteName)
	{
		int depth = CalculateNextDepth(go);
		UISprite s = AddChild<UISprite>(go);
		s.atlas = atlas;
		s.spriteName = spriteName;
		s.depth = depth;
		return s;
	}
}

public static class NGUIMath
{
	/// <summary>Pixel rect (y down from the top) to texture coordinates (y up from the bottom).</summary>
	public static Rect ConvertToTexCoords(Rect rect, int width, int height)
	{
		if (width == 0 || height == 0) return rect;
		return new Rect(rect.xMin / width, 1f - rect.yMax / height, rect.width / width, rect.height / height);
	}

	public static Rect ConvertToPixels(Rect rect, int width, int height, bool round)
	{
		Rect r = new Rect(rect.xMin * width, (1f - rect.yMax) * height, rect.width * width, rect.height * height);
		if (round) r = new Rect(Mathf.RoundToInt(r.x), Mathf.RoundToInt(r.y), Mathf.RoundToInt(r.width), Mathf.RoundToInt(r.height));
		return r;
	}

	/// <summary>The position of t in root's space, through each parent's scale and offset (rotation ignored).</summary>
	internal static Vector3 PositionIn(Transform t, Transform root)
	{
		Vector3 p = t.localPosition;
		for (Transform q = t.parent; q != null && q != root; q = q.parent) { Vector3 k = q.localScale; p = new Vector3(p.x * k.x, p.y * k.y, p.z * k.z) + q.localPosition; }
		return p;
	}
}
