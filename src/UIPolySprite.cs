/// <summary>
/// Draws a UISprite as an arbitrary list of vertices and UVs instead of a quad. Points and UVs are
/// paired by index and are set either once in OnStart, from the inspector's TestPoints and TestUVs
/// when at least four points are given, or at any time through UpdatePloy, which also sets the
/// sprite name and first index to draw and marks the widget changed. Both paths throw when the
/// point and UV counts differ, and OnStart keeps only x and y of each test UV and always clears the
/// test arrays afterwards. OnFill emits every point from StartIdx to the end with the widget
/// colour, and nothing when fewer than four remain.
/// </summary>
public class UIPolySprite : UISprite
{
    [UnityEngine.HideInInspector]
    public FixedValueArray<UnityEngine.Vector3> Points;

    [UnityEngine.HideInInspector]
    public FixedValueArray<UnityEngine.Vector2> UVs;

    public UnityEngine.Vector3[] TestPoints;
    public UnityEngine.Vector3[] TestUVs;

    public int StartIdx = 0;

    protected override void OnStart()
    {
        if (null != this.TestPoints && 4 <= TestPoints.Length)
        {
            if (TestPoints.Length != TestUVs.Length)
                throw new System.InvalidOperationException("ERROR: POINT COUNT(" + this.TestPoints.Length + ") != UV COUNT(" + this.TestUVs.Length + ")");

            this.Points = new FixedValueArray<UnityEngine.Vector3>(this.TestPoints.Length);
            this.UVs = new FixedValueArray<UnityEngine.Vector2>(this.TestUVs.Length);

            for (int i = 0; i < this.TestPoints.Length; ++i)
            {
                this.Points[i] = this.TestPoints[i];
                this.UVs[i] = this.TestUVs[i];
            }
            this.mChanged = true;
        }
        this.TestPoints = null;
        this.TestUVs = null;
    }

    public void UpdatePloy(FixedValueArray<UnityEngine.Vector3> points, FixedValueArray<UnityEngine.Vector2> uvs, int startIdx, string spriteName)
    {
        this.mChanged = true;
        this.Points = points;
        this.UVs = uvs;
        this.StartIdx = startIdx;
        this.spriteName = spriteName;
        if (Points.Count != UVs.Count)
            throw new System.InvalidOperationException("ERROR: POINT COUNT(" + this.Points.Count + ") != UV COUNT(" + this.UVs.Count + ")");
    }
    public override void OnFill(BetterList<UnityEngine.Vector3> verts, BetterList<UnityEngine.Vector2> uvs, BetterList<UnityEngine.Color32> cols)
    {
        if (this.Points.Count <= this.StartIdx || 4 > this.Points.Count - this.StartIdx)
            return;

        UnityEngine.Color32 c = this.color;
        for (int i = this.StartIdx; i < Points.Count; ++i)
        {
            verts.Add(this.Points[i]);
            uvs.Add(this.UVs[i]);
            cols.Add(c);
        }
    }
}
