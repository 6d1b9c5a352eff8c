using UnityEngine;

/// <summary>
/// Scales the x and y of a vector or of a transform's local position/scale; z stays as it is
/// (OBRAZOUnityRenderer's resolution fitting).
/// </summary>
public static class XYExtension
{
	public static Vector3 ScaleXY(this Vector3 v, float x, float y) { return new Vector3(v.x * x, v.y * y, v.z); }
	public static void MultiplyLocalPositionXY(this Transform t, float x, float y) { t.localPosition = t.localPosition.ScaleXY(x, y); }
	public static void MultiplyLocalScaleXY(this Transform t, float x, float y) { t.localScale = t.localScale.ScaleXY(x, y); }
	public static void MultiplyLocalScaleX(this Transform t, float x) { t.localScale = t.localScale.ScaleXY(x, 1.0f); }
}
