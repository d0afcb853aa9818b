using UnityEngine;

namespace LanteTra.Math
{
	/// <summary>Easing and curve helpers: a cubic Hermite ease between 0 and 1, and Bezier curves.</summary>
	public static class Interpolation
	{
		/// <summary>
		/// Cubic Hermite from 0 (at t = 0) to 1 (at t = 1) with the given slopes at the start and the
		/// end: (0, 0) is the smooth step 3t² - 2t³; a larger slope starts or ends faster.
		/// </summary>
		public static float HermiteCubicSimple(float tangentStart, float tangentEnd, float t)
		{
			float t2 = t * t;
			float t3 = t2 * t;
			return (t3 - 2f * t2 + t) * tangentStart + (-2f * t3 + 3f * t2) + (t3 - t2) * tangentEnd;
		}

		/// <summary>Quadratic Bezier through p0 and p2 with control point p1.</summary>
		public static float BezierQuadratic(float p0, float p1, float p2, float t)
		{
			float u = 1f - t;
			return u * u * p0 + 2f * u * t * p1 + t * t * p2;
		}

		/// <summary>Cubic Bezier through p0 and p3 with control points p1 and p2.</summary>
		public static Vector3 BezierCubic(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t)
		{
			float u = 1f - t;
			float uu = u * u;
			float tt = t * t;
			return p0 * (uu * u) + p1 * (3f * uu * t) + p2 * (3f * u * tt) + p3 * (tt * t);
		}

		/// <summary>Derivative (direction of travel) of the cubic Bezier at t; not normalized.</summary>
		public static Vector3 BezierCubicTangent(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t)
		{
			float u = 1f - t;
			return (p1 - p0) * (3f * u * u) + (p2 - p1) * (6f * u * t) + (p3 - p2) * (3f * t * t);
		}
	}
}
