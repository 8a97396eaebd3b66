// Stand-in for Cinemachine's paths (namespace Cinemachine): CinemachinePathBase with path units, distance
// and normalized units through a sampled distance table, and CinemachineSmoothPath, a C2 cubic spline
// through its waypoints (position and roll) in the path's local space, placed by its transform.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Cinemachine
{
	public abstract class CinemachinePathBase : MonoBehaviour
	{
		public enum PositionUnits { PathUnits, Distance, Normalized }

		/// <summary>Samples per segment of the distance table.</summary>
		public int m_Resolution = 20;

		float[] m_Distances;
		object m_DistanceKey;

		public abstract float MinPos { get; }
		public abstract float MaxPos { get; }
		public abstract bool Looped { get; }
		public virtual int DistanceCacheSampleStepsPerSegment { get { return Mathf.Max(1, m_Resolution); } }

		/// <summary>Point in path units, in the path's local space.</summary>
		public abstract Vector3 EvaluateLocalPosition(float pos);
		/// <summary>Derivative along path units, in the path's local space.</summary>
		public abstract Vector3 EvaluateLocalTangent(float pos);
		/// <summary>Roll around the tangent, in degrees.</summary>
		protected abstract float EvaluateRoll(float pos);
		// Changes whenever the shape does, so the distance table is rebuilt only then.
		protected abstract object ShapeKey();

		public virtual Vector3 EvaluatePosition(float pos) { return transform.TransformPoint(EvaluateLocalPosition(StandardizePos(pos))); }
		public virtual Vector3 EvaluateTangent(float pos) { return transform.TransformVector(EvaluateLocalTangent(StandardizePos(pos))); }
		/// <summary>Looks along the tangent with the transform's up, rolled by the waypoints' roll.</summary>
		public virtual Quaternion EvaluateOrientation(float pos)
		{
			pos = StandardizePos(pos);
			Quaternion rot = transform.rotation;
			Vector3 fwd = EvaluateTangent(pos);
			if (fwd.sqrMagnitude < 1e-10f) return rot;
			return Quaternion.LookRotation(fwd, rot * Vector3.up) * Quaternion.AngleAxis(EvaluateRoll(pos), Vector3.forward);
		}

		public Vector3 EvaluatePositionAtUnit(float pos, PositionUnits units) { return EvaluatePosition(ToNativePathUnits(pos, units)); }
		public Vector3 EvaluateTangentAtUnit(float pos, PositionUnits units) { return EvaluateTangent(ToNativePathUnits(pos, units)); }
		public Quaternion EvaluateOrientationAtUnit(float pos, PositionUnits units) { return EvaluateOrientation(ToNativePathUnits(pos, units)); }

		/// <summary>Clamps to MinPos..MaxPos, or wraps when looped.</summary>
		public virtual float StandardizePos(float pos)
		{
			if (Looped && MaxPos > 0f)
			{
				pos = pos % MaxPos;
				return pos < 0f ? pos + MaxPos : pos;
			}
			return Mathf.Clamp(pos, MinPos, MaxPos);
		}

		public float StandardizeUnit(float pos, PositionUnits units)
		{
			if (units == PositionUnits.PathUnits) return StandardizePos(pos);
			if (units == PositionUnits.Distance) return StandardizePathDistance(pos);
			float len = PathLength;
			return len < 1e-4f ? 0f : StandardizePathDistance(pos * len) / len;
		}

		public float StandardizePathDistance(float distance)
		{
			float len = PathLength;
			if (len < 1e-4f) return 0f;
			if (Looped)
			{
				distance = distance % len;
				return distance < 0f ? distance + len : distance;
			}
			return Mathf.Clamp(distance, 0f, len);
		}

		public float ToNativePathUnits(float pos, PositionUnits units)
		{
			if (units == PositionUnits.PathUnits) return pos;
			if (units == PositionUnits.Normalized) pos *= PathLength;
			return GetPathPositionFromDistance(pos);
		}

		public float FromPathNativeUnits(float pos, PositionUnits units)
		{
			if (units == PositionUnits.PathUnits) return pos;
			float d = GetPathDistanceFromPosition(pos);
			if (units == PositionUnits.Distance) return d;
			float len = PathLength;
			return len < 1e-4f ? 0f : d / len;
		}

		/// <summary>World length of the path, measured along the samples of the distance table.</summary>
		public float PathLength { get { float[] d = Distances(); return d[d.Length - 1]; } }

		public void InvalidateDistanceCache() { m_Distances = null; m_DistanceKey = null; }

		float[] Distances()
		{
			object key = Tuple.Create(ShapeKey(), transform.lossyScale, m_Resolution);
			if (m_Distances != null && Equals(key, m_DistanceKey)) return m_Distances;
			int steps = DistanceCacheSampleStepsPerSegment;
			int n = Mathf.Max(0, Mathf.RoundToInt((MaxPos - MinPos) * steps));
			var d = new float[n + 1];
			Vector3 prev = EvaluatePosition(MinPos);
			for (int i = 1; i <= n; i++)
			{
				Vector3 p = EvaluatePosition(MinPos + (MaxPos - MinPos) * i / n);
				d[i] = d[i - 1] + Vector3.Distance(prev, p);
				prev = p;
			}
			m_Distances = d; m_DistanceKey = key;
			return d;
		}

		public float GetPathPositionFromDistance(float distance)
		{
			float[] d = Distances();
			int n = d.Length - 1;
			if (n == 0) return MinPos;
			distance = StandardizePathDistance(distance);
			int i = Array.BinarySearch(d, distance);
			if (i >= 0) return MinPos + (MaxPos - MinPos) * i / n;
			i = ~i;
			if (i > n) return MaxPos;
			float t = (distance - d[i - 1]) / Mathf.Max(1e-6f, d[i] - d[i - 1]);
			return MinPos + (MaxPos - MinPos) * (i - 1 + t) / n;
		}

		public float GetPathDistanceFromPosition(float pos)
		{
			float[] d = Distances();
			int n = d.Length - 1;
			if (n == 0) return 0f;
			float f = (StandardizePos(pos) - MinPos) / (MaxPos - MinPos) * n;
			int i = Mathf.Clamp(Mathf.FloorToInt(f), 0, n - 1);
			return Mathf.LerpUnclamped(d[i], d[i + 1], f - i);
		}

		/// <summary>Path position (path units) of the point nearest p, searched by sampling then refined.</summary>
		public virtual float FindClosestPoint(Vector3 p, int startSegment, int searchRadius, int stepsPerSegment)
		{
			float start = MinPos, end = MaxPos;
			if (searchRadius >= 0)
			{
				start = Looped ? startSegment - searchRadius : Mathf.Max(MinPos, startSegment - searchRadius);
				end = Looped ? startSegment + searchRadius + 1 : Mathf.Min(MaxPos, startSegment + searchRadius + 1);
			}
			stepsPerSegment = Mathf.Max(1, stepsPerSegment);
			float best = start, bestD = float.MaxValue, step = 1f / stepsPerSegment;
			for (float f = start; f <= end + 1e-5f; f += step)
			{
				float dd = (EvaluatePosition(f) - p).sqrMagnitude;
				if (dd < bestD) { bestD = dd; best = f; }
			}
			for (int k = 0; k < 20; k++)
			{
				step *= 0.5f;
				float a = best - step, b = best + step;
				float da = (EvaluatePosition(a) - p).sqrMagnitude, db = (EvaluatePosition(b) - p).sqrMagnitude;
				if (da < bestD && (Looped || a >= MinPos)) { bestD = da; best = a; }
				else if (db < bestD && (Looped || b <= MaxPos)) { bestD = db; best = b; }
			}
			return StandardizePos(best);
		}
	}

	public class CinemachineSmoothPath : CinemachinePathBase
	{
		[Serializable]
		public struct Waypoint
		{
			/// <summary>In the path's local space.</summary>
			public Vector3 position;
			/// <summary>Degrees around the path's tangent.</summary>
			public float roll;
		}

		public bool m_Looped;
		public Waypoint[] m_Waypoints = new Waypoint[0];

		Waypoint[] m_Cached;
		bool m_CachedLooped;
		Vector4[] m_Ctrl1, m_Ctrl2;

		public override float MinPos { get { return 0f; } }
		public override float MaxPos
		{
			get
			{
				int n = m_Waypoints == null ? 0 : m_Waypoints.Length;
				if (n < 2) return 0f;
				return m_Looped ? n : n - 1;
			}
		}
		public override bool Looped { get { return m_Looped; } }

		protected override object ShapeKey() { Prepare(); return m_Cached; }

		public override Vector3 EvaluateLocalPosition(float pos)
		{
			Vector4 v = Evaluate(pos, false);
			return new Vector3(v.x, v.y, v.z);
		}
		public override Vector3 EvaluateLocalTangent(float pos)
		{
			Vector4 v = Evaluate(pos, true);
			return new Vector3(v.x, v.y, v.z);
		}
		protected override float EvaluateRoll(float pos) { return Evaluate(pos, false).w; }

		public void InvalidatePathCache() { m_Cached = null; InvalidateDistanceCache(); }

		static Vector4 Point(Waypoint w) { return new Vector4(w.position.x, w.position.y, w.position.z, w.roll); }

		Vector4 Evaluate(float pos, bool derivative)
		{
			Prepare();
			int n = m_Cached.Length;
			if (n == 0) return Vector4.zero;
			if (n == 1) return derivative ? Vector4.zero : Point(m_Cached[0]);
			pos = StandardizePos(pos);
			int segments = m_CachedLooped ? n : n - 1;
			int i = Mathf.Clamp(Mathf.FloorToInt(pos), 0, segments - 1);
			float t = pos - i;
			Vector4 p0 = Point(m_Cached[i]), p1 = m_Ctrl1[i], p2 = m_Ctrl2[i], p3 = Point(m_Cached[(i + 1) % n]);
			float u = 1f - t;
			if (derivative) return 3f * u * u * (p1 - p0) + 6f * u * t * (p2 - p1) + 3f * t * t * (p3 - p2);
			return u * u * u * p0 + 3f * u * u * t * p1 + 3f * u * t * t * p2 + t * t * t * p3;
		}

		// Bezier control points of the C2 cubic spline through the waypoints: natural ends when open,
		// periodic when looped. The system is small, so it is solved directly.
		void Prepare()
		{
			Waypoint[] w = m_Waypoints ?? new Waypoint[0];
			if (m_Cached != null && m_CachedLooped == m_Looped && Same(m_Cached, w)) return;
			m_Cached = (Waypoint[])w.Clone();
			m_CachedLooped = m_Looped;
			InvalidateDistanceCache();
			int n = w.Length;
			int segments = n < 2 ? 0 : (m_Looped ? n : n - 1);
			m_Ctrl1 = new Vector4[segments];
			m_Ctrl2 = new Vector4[segments];
			if (segments == 0) return;
			var k = new Vector4[n];
			for (int i = 0; i < n; i++) k[i] = Point(w[i]);
			if (!m_Looped && n == 2)
			{
				m_Ctrl1[0] = Vector4.Lerp(k[0], k[1], 1f / 3f);
				m_Ctrl2[0] = Vector4.Lerp(k[0], k[1], 2f / 3f);
				return;
			}
			// Unknowns: first control point of each segment. Second control points follow from C1/C2.
			int m = segments;
			var a = new double[m, m];
			var rhs = new Vector4[m];
			for (int i = 0; i < m; i++)
			{
				if (m_Looped)
				{
					a[i, (i + m - 1) % m] += 1; a[i, i] += 4; a[i, (i + 1) % m] += 1;
					rhs[i] = 4f * k[i] + 2f * k[(i + 1) % n];
				}
				else if (i == 0) { a[0, 0] = 2; a[0, 1] = 1; rhs[0] = k[0] + 2f * k[1]; }
				else if (i == m - 1) { a[i, i - 1] = 2; a[i, i] = 7; rhs[i] = 8f * k[i] + k[i + 1]; }
				else { a[i, i - 1] = 1; a[i, i] = 4; a[i, i + 1] = 1; rhs[i] = 4f * k[i] + 2f * k[i + 1]; }
			}
			Solve(a, rhs);
			for (int i = 0; i < m; i++)
			{
				m_Ctrl1[i] = rhs[i];
				if (m_Looped || i < m - 1) m_Ctrl2[i] = 2f * k[(i + 1) % n] - rhs[(i + 1) % m];
				else m_Ctrl2[i] = (k[i + 1] + rhs[i]) * 0.5f;
			}
		}

		static bool Same(Waypoint[] a, Waypoint[] b)
		{
			if (a.Length != b.Length) return false;
			for (int i = 0; i < a.Length; i++)
				if (a[i].position.x != b[i].position.x || a[i].position.y != b[i].position.y || a[i].position.z != b[i].position.z || a[i].roll != b[i].roll) return false;
			return true;
		}

		// Gaussian elimination with partial pivoting; rhs is overwritten with the solution.
		static void Solve(double[,] a, Vector4[] rhs)
		{
			int n = rhs.Length;
			var b = new double[n, 4];
			for (int i = 0; i < n; i++) { b[i, 0] = rhs[i].x; b[i, 1] = rhs[i].y; b[i, 2] = rhs[i].z; b[i, 3] = rhs[i].w; }
			for (int c = 0; c < n; c++)
			{
				int p = c;
				for (int r = c + 1; r < n; r++) if (Math.Abs(a[r, c]) > Math.Abs(a[p, c])) p = r;
				if (p != c)
				{
					for (int j = 0; j < n; j++) { double t = a[c, j]; a[c, j] = a[p, j]; a[p, j] = t; }
					for (int j = 0; j < 4; j++) { double t = b[c, j]; b[c, j] = b[p, j]; b[p, j] = t; }
				}
				for (int r = c + 1; r < n; r++)
				{
					double f = a[r, c] / a[c, c];
					if (f == 0) continue;
					for (int j = c; j < n; j++) a[r, j] -= f * a[c, j];
					for (int j = 0; j < 4; j++) b[r, j] -= f * b[c, j];
				}
			}
			for (int r = n - 1; r >= 0; r--)
			{
				for (int j = 0; j < 4; j++)
				{
					double s = b[r, j];
					for (int c = r + 1; c < n; c++) s -= a[r, c] * b[c, j];
					b[r, j] = s / a[r, r];
				}
			}
			for (int i = 0; i < n; i++) rhs[i] = new Vector4((float)b[i, 0], (float)b[i, 1], (float)b[i, 2], (float)b[i, 3]);
		}
	}
}
