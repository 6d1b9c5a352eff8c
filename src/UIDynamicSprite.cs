/// <summary>
/// Sprite is a textured element in the UI hierarchy.
/// </summary>
[UnityEngine.AddComponentMenu("NGUI/UI/Sprite (Dynamic)")]
[UnityEngine.ExecuteInEditMode]
public class UIDynamicSprite : UISprite
{
    /// <summary>
    /// Sprite rectangle in the atlas's own coordinate space, kept in step with mUV by both property
    /// setters.
    /// </summary>
    [UnityEngine.SerializeField][UnityEngine.HideInInspector] UnityEngine.Rect mOffsetRect = new UnityEngine.Rect(0, 0, 0, 0);
    /// <summary>
    /// The same rectangle in normalized texture coordinates; OnFill reads it for the quad's UVs.
    /// </summary>
    [UnityEngine.HideInInspector][UnityEngine.SerializeField] UnityEngine.Rect mUV = new UnityEngine.Rect(0, 0, 0, 0);

    public UnityEngine.Rect OffsetRect
    {
        get
        {
            return this.mOffsetRect;
        }
        set
        {
            if (this.mOffsetRect != value)
            {
                this.mOffsetRect = value;
                this.mUV = value;
                // For a pixel-based atlas with a texture, the rect is normalized by texture size,
                // e.g. a 64-pixel-wide rect on a 256-wide texture gives a UV width of 0.25;
                // otherwise it is used as UVs unchanged.
                if ((int)(atlas.coordinates) == (int)UIAtlas.Coordinates.Pixels &&
                    null != atlas.texture)
                {
                    this.mUV = NGUIMath.ConvertToTexCoords(this.mUV, atlas.texture.width, atlas.texture.height);
                }
                // Flags the widget so its geometry is rebuilt with the new UVs.
                this.MarkAsChanged();
            }
        }
    }

    /// <summary>
    /// Inverse of OffsetRect: writing UVs derives the offset rect by the reverse conversion, so
    /// either form can be set.
    /// </summary>
    [UnityEngine.SerializeField] public UnityEngine.Rect UV
    {
        get
        {
            return this.mUV;
        }
        set
        {
            if (this.mUV != value)
            {
                this.mUV = value;
                this.mOffsetRect = value;
                if ((int)(atlas.coordinates) == (int)UIAtlas.Coordinates.Pixels &&
                    null != atlas.texture)
                {
                    this.mOffsetRect = NGUIMath.ConvertToPixels(this.mOffsetRect, atlas.texture.width, atlas.texture.height, true);
                }
                this.MarkAsChanged();
            }
        }
    }

    /// <summary>
    /// Copies mOuter back through the OffsetRect setter, so mUV is recomputed too.
    /// </summary>
    public virtual void ResetUV()
    {
        this.OffsetRect = this.mOuter;
    }

    /// <summary>
    /// Make the sprite pixel-perfect.
    /// </summary>
    public override void MakePixelPerfect()
    {
        // Nothing is changed without a sprite entry.
        if (sprite == null) return;

        UnityEngine.Texture tex = mainTexture;

        UnityEngine.Vector3 scale = cachedTransform.localScale;

        if (tex != null)
        {
            // Scale comes from the offset rect rather than the atlas sprite, e.g. a 31x20 rect at
            // pixelSize 1 gives scale (31, 20, 1).
            float pixelSize = atlas.pixelSize;
            scale.x = UnityEngine.Mathf.RoundToInt(this.OffsetRect.width * pixelSize);
            scale.y = UnityEngine.Mathf.RoundToInt(this.OffsetRect.height * pixelSize);
            scale.z = 1f;

            cachedTransform.localScale = scale;
        }

        // Auto-adjust the pivot position to be pixel-perfect
        int width = UnityEngine.Mathf.RoundToInt(scale.x * (1f + mSprite.paddingLeft + mSprite.paddingRight));
        // Padding enlarges the size used for the odd/even checks below; with scale 31 and no
        // padding the width is 31, which is odd.
        int height = UnityEngine.Mathf.RoundToInt(scale.y * (1f + mSprite.paddingTop + mSprite.paddingBottom));
        UnityEngine.Vector3 pos = cachedTransform.localPosition;

        pos.z = UnityEngine.Mathf.RoundToInt(pos.z);

        // For odd numbers, offset by 0.5 pixel (NGUI coordinates are at the center of the pixel)
        // Even numbers stay at integer coordinates to make their edges pixel-perfect
        if (width % 2 == 1 && (pivot == Pivot.Top || pivot == Pivot.Center || pivot == Pivot.Bottom)) pos.x = UnityEngine.Mathf.Floor(pos.x) + 0.5f;
        else pos.x = UnityEngine.Mathf.Round(pos.x);
        // Y uses Ceil minus 0.5 where X uses Floor plus 0.5; with odd sizes and a Center pivot, x
        // 10.7 becomes 10.5 and y 10.2 becomes 10.5.
        if (height % 2 == 1 && (pivot == Pivot.Left || pivot == Pivot.Center || pivot == Pivot.Right)) pos.y = UnityEngine.Mathf.Ceil(pos.y) - 0.5f;
        else pos.y = UnityEngine.Mathf.Round(pos.y);

        cachedTransform.localPosition = pos;
    }

    /// <summary>
    /// Fill the draw buffers.
    /// </summary>
    public override void OnFill(BetterList<UnityEngine.Vector3> verts, BetterList<UnityEngine.Vector2> uvs, BetterList<UnityEngine.Color32> cols)
    {
        // The quad spans 0 to 1 rightward and 0 to -1 downward in local space, and the transform
        // scale set in MakePixelPerfect stretches it to size.
        UnityEngine.Vector2 uv0 = new UnityEngine.Vector2(this.mUV.xMin, this.mUV.yMin);
        UnityEngine.Vector2 uv1 = new UnityEngine.Vector2(this.mUV.xMax, this.mUV.yMax);
        
        // Add the vertices
        verts.Add(new UnityEngine.Vector3(1f, 0f, 0f));
        verts.Add(new UnityEngine.Vector3(1f, -1f, 0f));
        verts.Add(new UnityEngine.Vector3(0f, -1f, 0f));
        verts.Add(new UnityEngine.Vector3(0f, 0f, 0f));
        
        // UVs follow the vertex order: the top-right corner takes uv1, the bottom-left takes uv0,
        // and the other two mix their components.
        uvs.Add(uv1);
        uvs.Add(new UnityEngine.Vector2(uv1.x, uv0.y));
        uvs.Add(uv0);
        uvs.Add(new UnityEngine.Vector2(uv0.x, uv1.y));

        // One colour is used for all four corners.
        UnityEngine.Color32 c = this.color;
        cols.Add(c);
        cols.Add(c);
        cols.Add(c);
        cols.Add(c);
    }
}
