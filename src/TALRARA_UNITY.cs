/*
 * Copies an OBRAZOPoint's x and y into a Unity Vector2 for the renderers.
 */
using UnityEngine;
using TALRARA;

public static class TALRARA_UNITY
{
	public static Vector2 ToVector2(this OBRAZOPoint obrazoPos)
	{
		return new Vector2(obrazoPos.x, obrazoPos.y);
	}
}
