/*
 * Evaluates a uniform cubic B-spline through 2D control points. MakePoint stores the points and
 * spaces knot times evenly from 0 to 1. Evaluate then maps a time onto a point, using GetCtrlKey
 * to pick four neighbouring points and rescale the time into their segment.
 */
using System;

namespace TALRARA
{
	public class DMTBSpline
	{
		FixedValueArray<OBRAZOPoint> Points;
		FixedValueArray<float> Times;
		bool Loop;
		int[] Key = new int[4];

		public DMTBSpline(int maxPoint)
		{
			Points = new FixedValueArray<OBRAZOPoint>(maxPoint + 4);
			Times = new FixedValueArray<float>(maxPoint + 2);
		}

		//! コントロール・ポイントの作成
		/*! \param controlPoints    制御点の配列
		\param length           制御点の配列長（配列長より大きい指定はＮＧ
		\param loop             ループ有の場合はtrue
		\return bool            制御点の生成に成功したかどうか
		*/
		public bool MakePoint(OBRAZOPoint[] controlPoints, int controlPointCount, bool loop)
		{
			if (0 >= controlPointCount)
			{
				return false;
			}

			Points.Clear();
			Times.Clear();
			Loop = loop;

			// In loop mode the first point is appended again to close the curve; a single point is
			// never doubled.
			var pointCount = (Loop && (controlPointCount != 1)) ? (controlPointCount + 1) : controlPointCount;
			Points.Resize(pointCount);
			Times.Resize(pointCount);

			for (var i = 0; i < controlPointCount; i++)
			{
				Points[i] = controlPoints[i];
			}

			if (Loop)
			{
				Points[controlPointCount] = controlPoints[0];
			}

			for (var i = 0; i < pointCount; i++)
			{
				// With 5 stored points the times come out as 0, 0.25, 0.5, 0.75 and 1.
				var t = (float)i / (float)(pointCount - 1);
				Times[i] = t;
			}

			return true;
		}

		//! スプライン曲線の座標計算
		/*! \param t    時間 (0〜(1.0f * (length - loop ? 1 : 0)))
		\return 計算した座標
		*/
		public OBRAZOPoint Evaluate(float t)
		{
			if (Points.Count == 0)
			{
				return OBRAZOPoint.Zero;
			}

			// This wraps t into 0..1: -0.25 becomes 0.75 and 1.5 becomes 0.5. Exactly 1 is kept,
			// while 2.0 becomes 0.
			if (t < 0f)
			{
				t = 1f + (t - (int)t);
			}
			else if (t > 1f)
			{
				t -= (int)t;
			}

			if (3 <= Points.Count)
			{
				GetCtrlKey(ref t, ref Key);

				var p0 = Points[Key[0]];
				var p1 = Points[Key[1]];
				var p2 = Points[Key[2]];
				var p3 = Points[Key[3]];

				var t2 = (t * t);
				var t3 = (t * t2);

				// These are the cubic B-spline basis weights; they sum to 6 for every t, hence the
				// 1/6 scale below.
				OBRAZOPoint result = p0 * (-t3 + 3 * t2 + -3 * t + 1) + p1 * (3 * t3 + -6 * t2 + 4) + p2 * (-3 * t3 + 3 * t2 + 3 * t + 1) + p3 * t3;
				result *= (1.0f / 6.0f);

				return result;
			}

			if (Points.Count == 2)
			{
				var p0 = Points[0];
				var p1 = Points[1];
				return p0 + (p1 - p0) * t;
			}

			return Points[0];
		}

		protected void GetCtrlKey(ref float t, ref int[] key)
		{
			// tが区間の最初から見て(k-1)番目と(k)番目区間の間にあるものとして、キーを探す処理
			var k = 0;
			// k counts the interior knots below t. For times 0, 0.25, 0.5, 0.75, 1 and t = 0.6, k
			// ends at 2, so the keys are 1..4 and t becomes (0.6 - 0.5) / 0.25 = 0.4.
			for (var i = 1; i < (Times.Count - 1); i++)
			{
				if (Times[i] < t)
				{
					k++;
				}
				else
				{
					break;
				}
			}

			// On an end segment the missing outer neighbour is clamped to the end point. When
			// looping it is taken from the other end instead, because the last stored point
			// repeats the first.
			if (k == 0)
			{
				key[0] = Loop ? (Times.Count - 2) : 0;
				key[1] = 0;
				key[2] = 1;
				key[3] = 2;
			}
			else if ((Times.Count - 2) == k)
			{
				key[0] = (Times.Count - 3);
				key[1] = (Times.Count - 2);
				key[2] = (Times.Count - 1);
				key[3] = (Loop ? 1 : (Times.Count - 1));
			}
			else
			{
				key[0] = k - 1;
				key[1] = k;
				key[2] = k + 1;
				key[3] = k + 2;
			}

			var time0 = Times[key[1]];
			var time1 = Times[key[2]];
			var time = (time1 - time0);
			if (0f == time)
			{
				throw new Exception("ERROR: INTERNAL ERROR");
			}

			t = (t - time0) / time;
		}
	}
}
