/*
 * Each LateUpdate copies the chosen parts of one object's transform onto another: world position,
 * world rotation and local scale. It does nothing while either object is unset, and Reset points
 * the child at this object's own transform.
 */
using UnityEngine;

public class FyTransformMirror : MonoBehaviour
{
	public enum Affect
	{
		POSITION,
		ROTATION,
		SCALE
	}

	[SerializeField] FyComponent m_Parent;
	[SerializeField] FyComponent m_Child;

	[SerializeField] FyFlags m_Affect = new FyFlags(typeof(Affect), true, (int)Affect.SCALE);

	private void Reset()
	{
		m_Child.SetToValue(transform);
	}

	private void LateUpdate()
	{
		if (m_Parent.Get() == null || m_Child.Get() == null)
		{
			return;
		}

		var hSource = m_Parent.Get().transform;
		var hTarget = m_Child.Get().transform;

		if (m_Affect.IsOn((int)Affect.POSITION))
		{
			hTarget.position = hSource.position;
		}

		if (m_Affect.IsOn((int)Affect.ROTATION))
		{
			hTarget.rotation = hSource.rotation;
		}

		if (m_Affect.IsOn((int)Affect.SCALE))
		{
			hTarget.localScale = hSource.localScale;
		}
	}
}
