// Stand-in for Unity's Physics queries and LayerMask (UnityEngine): raycasts, sphere casts, overlaps and
// penetration against the live colliders' real geometry; no simulation.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }

	public static class Physics
	{
		public const int IgnoreRaycastLayer = 1 << 2;
		public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
		public const int AllLayers = ~0;
		/// <summary>As in Unity, queries hit trigger colliders unless told otherwise.</summary>
		public static bool queriesHitTriggers { get; set; } = true;

		/// <summary>Enabled colliders on active GameObjects whose layer is in the mask, in scene order.</summary>
		internal static List<Collider> Live(int layerMask, QueryTriggerInteraction triggers)
		{
			bool hitTriggers = triggers == QueryTriggerInteraction.Collide || (triggers == QueryTriggerInteraction.UseGlobal && queriesHitTriggers);
			var list = new List<Collider>();
			foreach (GameObject go in Engine.GameObjects)
			{
				if (((1 << go.layer) & layerMask) == 0 || !go.activeInHierarchy) continue;
				foreach (Collider c in go.GetComponents<Collider>())
					if (c.enabled && (hitTriggers || !c.isTrigger)) list.Add(c);
			}
			return list;
		}

		static bool Cast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction triggers)
		{
			hitInfo = new RaycastHit();
			bool found = false;
			foreach (Collider c in Live(layerMask, triggers))
			{
				if (!c.shape.Cast(ray, maxDistance, radius, out float t, out Vector3 point, out Vector3 normal)) continue;
				if (found && t >= hitInfo.distance) continue;
				hitInfo = new RaycastHit { m_Collider = c, point = point, normal = normal, distance = t };
				found = true;
			}
			return found;
		}

		/// <summary>The nearest hit along the ray; colliders the ray starts inside are not hit.</summary>
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			return Cast(ray, 0f, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
		}

		/// <summary>The nearest collider a sphere meets moving along the ray; colliders it starts in are not hit.</summary>
		public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			return Cast(ray, Mathf.Max(0f, radius), out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
		}

		static List<Collider> Overlapping(Shape query, int layerMask, QueryTriggerInteraction triggers)
		{
			return Live(layerMask, triggers).FindAll(c => Shape.Overlap(query, c.shape, out Vector3 d, out float depth));
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			return Overlapping(Shape.Sphere(position, radius), layerMask, queryTriggerInteraction).ToArray();
		}

		/// <summary>Fills results with up to results.Length overlapping colliders and returns how many.</summary>
		public static int OverlapSphereNonAlloc(Vector3 position, float radius, Collider[] results, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			List<Collider> found = Overlapping(Shape.Sphere(position, radius), layerMask, queryTriggerInteraction);
			int n = Math.Min(found.Count, results.Length);
			for (int i = 0; i < n; i++) results[i] = found[i];
			return n;
		}

		public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents) { return OverlapBox(center, halfExtents, Quaternion.identity); }
		public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents, Quaternion orientation, int layerMask = AllLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
		{
			Vector3 h = new Vector3(Mathf.Abs(halfExtents.x), Mathf.Abs(halfExtents.y), Mathf.Abs(halfExtents.z));
			return Overlapping(Shape.Box(center, orientation, h), layerMask, queryTriggerInteraction).ToArray();
		}

		/// <summary>
		/// True when the two colliders, placed at the poses given (with their own centre, size and scale),
		/// penetrate; direction and distance then move colliderA out of colliderB. Disabled colliders never do.
		/// </summary>
		public static bool ComputePenetration(Collider colliderA, Vector3 positionA, Quaternion rotationA, Collider colliderB, Vector3 positionB, Quaternion rotationB, out Vector3 direction, out float distance)
		{
			direction = Vector3.zero; distance = 0f;
			if (colliderA == null || colliderB == null) throw new ArgumentNullException(colliderA == null ? "colliderA" : "colliderB");
			if (!colliderA.enabled || !colliderB.enabled) return false;
			if (!Shape.Overlap(colliderA.GetShape(positionA, rotationA), colliderB.GetShape(positionB, rotationB), out Vector3 d, out float depth) || depth <= 0f) return false;
			direction = d; distance = depth;
			return true;
		}
	}

	[Serializable]
	public struct LayerMask
	{
		[SerializeField] int m_Mask;

		// Unity's built-in layers, plus the ones the game names ("Item" for the physical inventory).
		static readonly string[] s_Names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "Item", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "" };

		public int value { get { return m_Mask; } set { m_Mask = value; } }
		public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
		public static implicit operator LayerMask(int intVal) { LayerMask m; m.m_Mask = intVal; return m; }

		public static string LayerToName(int layer) { return layer >= 0 && layer < 32 ? s_Names[layer] : ""; }
		public static int NameToLayer(string layerName) { return string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(s_Names, layerName); }
		public static int GetMask(params string[] layerNames)
		{
			if (layerNames == null) throw new ArgumentNullException(nameof(layerNames));
			int mask = 0;
			foreach (string n in layerNames)
			{
				int layer = NameToLayer(n);
				if (layer != -1) mask |= 1 << layer;
			}
			return mask;
		}
	}
}
