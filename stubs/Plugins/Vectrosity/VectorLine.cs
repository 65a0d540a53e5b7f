// Stand-in for Vectrosity's VectorLine: a line of width and material through a fixed array of points. It holds its points and
// settings; MakeSpline fills the points with a Catmull-Rom spline through the given points, ZeroPoints clears them, Draw3D
// draws nothing and Destroy clears the caller's reference.
using UnityEngine;

namespace Vectrosity
{
	public class VectorLine
	{
		public string name;
		public Material material;
		public float lineWidth;
		public int minDrawIndex;

		readonly Vector3[] mPoints;
		readonly LineType mLineType;
		readonly Joins mJoins;

		public VectorLine(string name, Vector3[] points, Material material, float width, LineType lineType, Joins joins)
		{
			this.name = name;
			mPoints = points;
			this.material = material;
			lineWidth = width;
			mLineType = lineType;
			mJoins = joins;
		}

		public Vector3[] points3 { get { return mPoints; } }
		public LineType lineType { get { return mLineType; } }
		public Joins joins { get { return mJoins; } }

		// Fills points3[0..segments] with a Catmull-Rom spline through splinePoints, start and end included.
		public void MakeSpline(Vector3[] splinePoints, int segments)
		{
			int n = splinePoints.Length;
			if (n == 0 || segments < 1) return;
			int count = Mathf.Min(segments + 1, mPoints.Length);
			for (int i = 0; i < count; i++)
			{
				if (n == 1) { mPoints[i] = splinePoints[0]; continue; }
				float u = (float)i / segments * (n - 1);
				int seg = Mathf.Min((int)u, n - 2);
				float t = u - seg;
				Vector3 p0 = splinePoints[Mathf.Max(seg - 1, 0)];
				Vector3 p1 = splinePoints[seg];
				Vector3 p2 = splinePoints[seg + 1];
				Vector3 p3 = splinePoints[Mathf.Min(seg + 2, n - 1)];
				float t2 = t * t, t3 = t2 * t;
				mPoints[i] = 0.5f * (2f * p1 + (p2 - p0) * t + (2f * p0 - 5f * p1 + 4f * p2 - p3) * t2 + (3f * p1 - p0 - 3f * p2 + p3) * t3);
			}
		}

		public void ZeroPoints()
		{
			for (int i = 0; i < mPoints.Length; i++) mPoints[i] = Vector3.zero;
		}

		// Nothing is drawn.
		public void Draw3D()
		{
		}

		public static void Destroy(ref VectorLine line)
		{
			line = null;
		}
	}
}
