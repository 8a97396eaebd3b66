// Stand-in for Unity's Collider, BoxCollider, SphereCollider, CapsuleCollider, MeshCollider and RaycastHit
// (UnityEngine): real geometry in the collider's transform, no physics engine.
namespace UnityEngine
{
	public struct RaycastHit
	{
		internal Collider m_Collider;
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
		public Collider collider { get { return m_Collider; } }
		public Transform transform { get { return m_Collider != null ? m_Collider.transform : null; } }
	}

	public class Collider : Component
	{
		[SerializeField] bool m_Enabled = true;
		[SerializeField] bool m_IsTrigger;

		/// <summary>A disabled collider is left out of every query, as in Unity; it sends no message.</summary>
		public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
		public bool isTrigger { get { return m_IsTrigger; } set { m_IsTrigger = value; } }
		internal bool live { get { return m_Enabled && !m_Destroyed && m_GameObject != null && m_GameObject.activeInHierarchy; } }

		/// <summary>The world volume with the collider's centre, size and the transform's scale, at the pose given.</summary>
		internal virtual Shape GetShape(Vector3 position, Quaternion rotation) { return Shape.Box(position, rotation, Vector3.zero); }
		internal Shape shape { get { return GetShape(transform.position, transform.rotation); } }
		internal Vector3 WorldCenter(Vector3 center, Vector3 position, Quaternion rotation) { return position + rotation * Vector3.Scale(center, transform.lossyScale); }
		internal Vector3 AbsScale { get { Vector3 s = transform.lossyScale; return new Vector3(Mathf.Abs(s.x), Mathf.Abs(s.y), Mathf.Abs(s.z)); } }

		/// <summary>World axis-aligned box; empty when the collider is disabled or its GameObject inactive, as in Unity.</summary>
		public Bounds bounds { get { return live ? shape.bounds : new Bounds(); } }

		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = new RaycastHit();
			if (!live || !shape.Cast(ray, maxDistance, 0f, out float t, out Vector3 point, out Vector3 normal)) return false;
			hitInfo = new RaycastHit { m_Collider = this, point = point, normal = normal, distance = t };
			return true;
		}

		/// <summary>The point of the collider nearest to position; position itself when it is inside.</summary>
		public Vector3 ClosestPoint(Vector3 position) { return shape.Closest(position); }
		public Vector3 ClosestPointOnBounds(Vector3 position) { return bounds.ClosestPoint(position); }
	}

	public class BoxCollider : Collider
	{
		[SerializeField] Vector3 m_Center = Vector3.zero;
		[SerializeField] Vector3 m_Size = Vector3.one;
		public Vector3 center { get { return m_Center; } set { m_Center = value; } }
		public Vector3 size { get { return m_Size; } set { m_Size = value; } }
		internal override Shape GetShape(Vector3 position, Quaternion rotation)
		{
			return Shape.Box(WorldCenter(m_Center, position, rotation), rotation, Vector3.Scale(m_Size, AbsScale) * 0.5f);
		}
	}

	public class SphereCollider : Collider
	{
		[SerializeField] Vector3 m_Center = Vector3.zero;
		[SerializeField] float m_Radius = 0.5f;
		public Vector3 center { get { return m_Center; } set { m_Center = value; } }
		public float radius { get { return m_Radius; } set { m_Radius = value; } }
		internal override Shape GetShape(Vector3 position, Quaternion rotation)
		{
			Vector3 s = AbsScale;
			return Shape.Sphere(WorldCenter(m_Center, position, rotation), m_Radius * Mathf.Max(s.x, Mathf.Max(s.y, s.z)));
		}
	}

	public class CapsuleCollider : Collider
	{
		[SerializeField] Vector3 m_Center = Vector3.zero;
		[SerializeField] float m_Radius = 0.5f;
		[SerializeField] float m_Height = 2f;
		[SerializeField] int m_Direction = 1;
		public Vector3 center { get { return m_Center; } set { m_Center = value; } }
		public float radius { get { return m_Radius; } set { m_Radius = value; } }
		public float height { get { return m_Height; } set { m_Height = value; } }
		/// <summary>The axis the capsule lies along: 0 = X, 1 = Y, 2 = Z.</summary>
		public int direction { get { return m_Direction; } set { m_Direction = value; } }
		internal override Shape GetShape(Vector3 position, Quaternion rotation)
		{
			Vector3 s = AbsScale;
			int d = Mathf.Clamp(m_Direction, 0, 2);
			float r = m_Radius * Mathf.Max(s[(d + 1) % 3], s[(d + 2) % 3]);
			Vector3 half = Vector3.zero;
			half[d] = Mathf.Max(0f, m_Height * s[d] * 0.5f - r);
			return Shape.Rounded(WorldCenter(m_Center, position, rotation), rotation, half, r);
		}
	}

	/// <summary>No mesh is read: the collider is the unit box of its transform (its scale gives the size).</summary>
	public class MeshCollider : Collider
	{
		[SerializeField] bool m_Convex;
		public bool convex { get { return m_Convex; } set { m_Convex = value; } }
		internal override Shape GetShape(Vector3 position, Quaternion rotation) { return Shape.Box(position, rotation, AbsScale * 0.5f); }
	}

	/// <summary>
	/// A convex world volume: a box core (centre, orthonormal axes, half sizes, some possibly zero) grown by a
	/// radius. A box has radius 0, a sphere a point core, a capsule a segment core.
	/// </summary>
	internal struct Shape
	{
		public Vector3 c, h;
		public Vector3 ax, ay, az;
		public float r;
		const float Eps = 1e-5f;

		public static Shape Rounded(Vector3 center, Quaternion rotation, Vector3 half, float radius)
		{
			return new Shape { c = center, h = half, r = radius, ax = rotation * Vector3.right, ay = rotation * Vector3.up, az = rotation * Vector3.forward };
		}
		public static Shape Box(Vector3 center, Quaternion rotation, Vector3 half) { return Rounded(center, rotation, half, 0f); }
		public static Shape Sphere(Vector3 center, float radius) { return Rounded(center, Quaternion.identity, Vector3.zero, radius); }

		public Vector3 Axis(int i) { return i == 0 ? ax : i == 1 ? ay : az; }
		int Dimensions { get { return (h.x > 0 ? 1 : 0) + (h.y > 0 ? 1 : 0) + (h.z > 0 ? 1 : 0); } }

		public Vector3 CoreClosest(Vector3 p)
		{
			Vector3 d = p - c, q = c;
			for (int i = 0; i < 3; i++) q += Axis(i) * Mathf.Clamp(Vector3.Dot(d, Axis(i)), -h[i], h[i]);
			return q;
		}
		public Vector3 Closest(Vector3 p)
		{
			Vector3 q = CoreClosest(p), v = p - q;
			float dist = v.magnitude;
			return dist <= r ? p : q + v * (r / dist);
		}
		/// <summary>Distance from p to the surface, 0 or less inside (only the sign counts inside).</summary>
		public float Distance(Vector3 p) { return (p - CoreClosest(p)).magnitude - r; }

		public Bounds bounds
		{
			get
			{
				Vector3 e = Vector3.zero;
				for (int j = 0; j < 3; j++) e[j] = Mathf.Abs(ax[j]) * h.x + Mathf.Abs(ay[j]) * h.y + Mathf.Abs(az[j]) * h.z + r;
				return new Bounds(c, e * 2f);
			}
		}

		void Project(Vector3 n, out float min, out float max)
		{
			float m = Vector3.Dot(c, n), e = h.x * Mathf.Abs(Vector3.Dot(ax, n)) + h.y * Mathf.Abs(Vector3.Dot(ay, n)) + h.z * Mathf.Abs(Vector3.Dot(az, n)) + r;
			min = m - e; max = m + e;
		}

		// The core's longest axis as a segment (a point when the core has no size).
		void Segment(out Vector3 a, out Vector3 b)
		{
			int k = h.x >= h.y && h.x >= h.z ? 0 : h.y >= h.z ? 1 : 2;
			a = c - Axis(k) * h[k]; b = c + Axis(k) * h[k];
		}

		// Closest points of two cores, one of which is a point or a segment: the distance to the other
		// core is convex along the segment, so a ternary search finds it.
		static void CoreClosest(Shape seg, Shape other, out Vector3 pa, out Vector3 pb)
		{
			seg.Segment(out Vector3 a, out Vector3 b);
			float lo = 0f, hi = 1f;
			for (int i = 0; i < 60 && hi - lo > 1e-7f; i++)
			{
				float m1 = lo + (hi - lo) / 3f, m2 = hi - (hi - lo) / 3f;
				Vector3 p1 = Vector3.LerpUnclamped(a, b, m1), p2 = Vector3.LerpUnclamped(a, b, m2);
				if ((other.CoreClosest(p1) - p1).sqrMagnitude <= (other.CoreClosest(p2) - p2).sqrMagnitude) hi = m2; else lo = m1;
			}
			pa = Vector3.LerpUnclamped(a, b, (lo + hi) * 0.5f);
			pb = other.CoreClosest(pa);
		}

		/// <summary>
		/// Separating-axis test. When they overlap, direction (unit) and depth tell how far A must move to
		/// leave B. Touching shapes count as overlapping with depth 0.
		/// </summary>
		public static bool Overlap(Shape A, Shape B, out Vector3 direction, out float depth)
		{
			direction = Vector3.zero; depth = float.MaxValue;
			var axes = new System.Collections.Generic.List<Vector3>(16);
			for (int i = 0; i < 3; i++) { axes.Add(A.Axis(i)); axes.Add(B.Axis(i)); }
			for (int i = 0; i < 3; i++) for (int j = 0; j < 3; j++) axes.Add(Vector3.Cross(A.Axis(i), B.Axis(j)));
			if (A.r > 0f || B.r > 0f)
			{
				Vector3 pa, pb;
				if (A.Dimensions <= B.Dimensions) CoreClosest(A, B, out pa, out pb);
				else CoreClosest(B, A, out pb, out pa);
				axes.Add(pa - pb);
				axes.Add(A.c - B.c);
			}
			foreach (Vector3 raw in axes)
			{
				float len = raw.magnitude;
				if (len < 1e-6f) continue;
				Vector3 n = raw / len;
				A.Project(n, out float minA, out float maxA);
				B.Project(n, out float minB, out float maxB);
				float up = maxB - minA, down = maxA - minB;
				if (up < 0f || down < 0f) { depth = 0f; direction = Vector3.zero; return false; }
				if (up < depth) { depth = up; direction = n; }
				if (down < depth) { depth = down; direction = -n; }
			}
			if (depth == float.MaxValue) depth = 0f;
			return true;
		}

		/// <summary>
		/// Casts a sphere of sweepRadius (a ray when 0) along the ray; a shape the cast starts inside is not hit.
		/// </summary>
		public bool Cast(Ray ray, float maxDistance, float sweepRadius, out float t, out Vector3 point, out Vector3 normal)
		{
			t = 0f; point = normal = Vector3.zero;
			Vector3 o = ray.origin, d = ray.direction;
			float R = r + sweepRadius;
			if (R <= 0f) return Slab(o, d, maxDistance, out t, out point, out normal);
			if (Dimensions == 0)
			{
				Vector3 m = o - c;
				float b = Vector3.Dot(m, d), cc = m.sqrMagnitude - R * R;
				if (cc <= 0f) return false;
				float disc = b * b - cc;
				if (b > 0f || disc < 0f) return false;
				t = -b - Mathf.Sqrt(disc);
				if (t > maxDistance) return false;
				normal = (o + d * t - c).normalized;
				point = c + normal * r;
				return true;
			}
			// Sphere tracing: the distance to a convex shape is exact, so each step is safe.
			float dist = Distance(o) - sweepRadius;
			if (dist <= 0f) return false;
			for (int i = 0; i < 1000; i++)
			{
				Vector3 p = o + d * t;
				dist = Distance(p) - sweepRadius;
				if (dist < Eps)
				{
					if (t > maxDistance) return false;
					Vector3 q = CoreClosest(p);
					normal = (p - q).normalized;
					point = q + normal * r;
					return true;
				}
				t += dist;
				if (t > maxDistance + Eps) return false;
			}
			return false;
		}

		bool Slab(Vector3 o, Vector3 d, float maxDistance, out float t, out Vector3 point, out Vector3 normal)
		{
			t = 0f; point = normal = Vector3.zero;
			float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
			Vector3 rel = o - c;
			for (int i = 0; i < 3; i++)
			{
				Vector3 a = Axis(i);
				float oi = Vector3.Dot(rel, a), di = Vector3.Dot(d, a);
				if (Mathf.Abs(di) < 1e-9f)
				{
					if (Mathf.Abs(oi) > h[i]) return false;
					continue;
				}
				float t1 = (-h[i] - oi) / di, t2 = (h[i] - oi) / di;
				if (t1 > t2) { float tmp = t1; t1 = t2; t2 = tmp; }
				if (t1 > tmin) { tmin = t1; normal = di > 0f ? -a : a; }
				if (t2 < tmax) tmax = t2;
				if (tmin > tmax) return false;
			}
			if (tmin < 0f || tmin > maxDistance) return false;
			t = tmin;
			point = o + d * t;
			return true;
		}
	}
}
