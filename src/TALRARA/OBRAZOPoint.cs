/*
 * A mutable 2D float vector with componentwise addition, subtraction and scaling, used for touch
 * positions and spline blending.
 */
using System;

namespace TALRARA
{
	public struct OBRAZOPoint
	{
		public float x;
		public float y;

		public OBRAZOPoint(float _x, float _y) { x = _x; y = _y; }
		public static OBRAZOPoint Zero = new OBRAZOPoint(0f, 0f);

		/// <summary>
		/// Euclidean length; OBRAZOInputBase.CheckBounds compares this against a radius.
		/// </summary>
		public float Length() { return (float)Math.Sqrt(x * x + y * y); }

		/// <summary>
		/// Both coordinates are formatted with the current culture's number format.
		/// </summary>
		public override string ToString()
		{
			return string.Format("{0}, {1}", x, y);
		}

		public static OBRAZOPoint operator +(OBRAZOPoint l, OBRAZOPoint r) { return new OBRAZOPoint(l.x + r.x, l.y + r.y); }
		public static OBRAZOPoint operator -(OBRAZOPoint l, OBRAZOPoint r) { return new OBRAZOPoint(l.x - r.x, l.y - r.y); }
		/// <summary>
		/// Scaling works from either side, so p * 0.5f and 0.5f * p give the same point.
		/// </summary>
		public static OBRAZOPoint operator *(OBRAZOPoint l, float r) { return new OBRAZOPoint(l.x * r, l.y * r); }
		public static OBRAZOPoint operator *(float l, OBRAZOPoint r) { return new OBRAZOPoint(l * r.x, l * r.y); }
		public static OBRAZOPoint operator /(OBRAZOPoint l, float r) { float a = 1f / r; return new OBRAZOPoint(l.x * a, l.y * a); }
		public static OBRAZOPoint operator /(float l, OBRAZOPoint r) { float a = 1f / l; return new OBRAZOPoint(a * r.x, a * r.y); }
	}
}
