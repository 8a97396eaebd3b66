// Stand-in for Unity's 2D colliders and Physics2D point queries (UnityEngine): shapes in the transform's
// XY plane, no physics engine.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Collider2D : Behaviour
	{
		[SerializeField] Vector2 m_Offset = Vector2.zero;
		[SerializeField] bool m_IsTrigger;
		public Vector2 offset { get { return m_Offset; } set { m_Offset = value; } }
		public bool isTrigger { get { return m_IsTrigger; } set { m_IsTrigger = value; } }

		/// <summary>Whether the world point (x, y) lies in the shape; the plain base shape holds none.</summary>
		internal virtual bool Contains(Vector2 point) { return false; }
		internal Vector3 Local(Vector2 point) { return transform.InverseTransformPoint(new Vector3(point.x, point.y, transform.position.z)); }
	}

	public class BoxCollider2D : Collider2D
	{
		[SerializeField] Vector2 m_Size = Vector2.one;
		public Vector2 size { get { return m_Size; } set { m_Size = value; } }
		internal override bool Contains(Vector2 point)
		{
			Vector3 p = Local(point);
			return Mathf.Abs(p.x - offset.x) <= Mathf.Abs(m_Size.x) * 0.5f && Mathf.Abs(p.y - offset.y) <= Mathf.Abs(m_Size.y) * 0.5f;
		}
	}

	public class CircleCollider2D : Collider2D
	{
		[SerializeField] float m_Radius = 0.5f;
		public float radius { get { return m_Radius; } set { m_Radius = value; } }
		internal override bool Contains(Vector2 point)
		{
			Vector3 s = transform.lossyScale, c = transform.TransformPoint(offset);
			float r = m_Radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Abs(s.y));
			return (new Vector2(c.x, c.y) - point).sqrMagnitude <= r * r;
		}
	}

	public static class Physics2D
	{
		public const int IgnoreRaycastLayer = 1 << 2;
		public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
		public const int AllLayers = ~0;
		public static bool queriesHitTriggers { get; set; } = true;

		/// <summary>
		/// Each enabled 2D collider is tested directly against its shape, with no physics world
		/// behind it as there is in Unity.
		/// </summary>
		static List<Collider2D> At(Vector2 point, int layerMask)
		{
			var list = new List<Collider2D>();
			foreach (GameObject go in Engine.GameObjects)
			{
				if (((1 << go.layer) & layerMask) == 0 || !go.activeInHierarchy) continue;
				foreach (Collider2D c in go.GetComponents<Collider2D>())
					if (c.enabled && (queriesHitTriggers || !c.isTrigger) && c.Contains(point)) list.Add(c);
			}
			return list;
		}

		public static Collider2D OverlapPoint(Vector2 point, int layerMask = DefaultRaycastLayers)
		{
			List<Collider2D> found = At(point, layerMask);
			return found.Count > 0 ? found[0] : null;
		}

		/// <summary>Fills results with up to results.Length colliders containing the point and returns how many.</summary>
		public static int OverlapPointNonAlloc(Vector2 point, Collider2D[] results, int layerMask = DefaultRaycastLayers)
		{
			List<Collider2D> found = At(point, layerMask);
			int n = Math.Min(found.Count, results.Length);
			for (int i = 0; i < n; i++) results[i] = found[i];
			return n;
		}
	}
}
