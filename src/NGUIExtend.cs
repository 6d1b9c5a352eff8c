using UnityEngine;

/// <summary>
/// NGUI helpers.
/// </summary>
public static class NGUIExtend
{
	/// <summary>
	/// The scale of a transform in NGUI's pixel units: the product of the local scales from it up
	/// to its UIRoot, the root's own scale (pixels to world) left out.
	/// </summary>
	public static Vector3 LastNGUIScale(Transform t)
	{
		Vector3 scale = Vector3.one;
		for (; null != t && null == t.GetComponent<UIRoot>(); t = t.parent)
			scale = Vector3.Scale(scale, t.localScale);
		return scale;
	}
}
