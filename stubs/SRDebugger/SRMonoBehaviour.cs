// Stand-in for SRF's SRMonoBehaviour (namespace SRF): a MonoBehaviour with cached transform and game
// object and editor-only assertion helpers.
using System.Diagnostics;
using UnityEngine;

namespace SRF
{
	public abstract class SRMonoBehaviour : MonoBehaviour
	{
		Transform m_CachedTransform;
		GameObject m_CachedGameObject;

		public Transform CachedTransform { get { if (m_CachedTransform == null) m_CachedTransform = transform; return m_CachedTransform; } }
		public GameObject CachedGameObject { get { if (m_CachedGameObject == null) m_CachedGameObject = gameObject; return m_CachedGameObject; } }

		[Conditional("UNITY_EDITOR")]
		protected void AssertNotNull(object value, string fieldName = null)
		{
			if (value == null || (value is Object o && o == null))
				UnityEngine.Debug.LogError("Field " + (fieldName ?? "?") + " is null on " + name);
		}

		[Conditional("UNITY_EDITOR")]
		protected void Assert(bool condition, string message = null)
		{
			if (!condition) UnityEngine.Debug.LogError(message ?? "Assertion failed on " + name);
		}
	}
}
