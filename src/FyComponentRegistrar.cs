/*
 * Publishes a component, by default this transform, through a component asset while enabled.
 */
using UnityEngine;

public class FyComponentRegistrar : MonoBehaviour
{
	#region Variables
	[FyRequired] public FyComponentAsset	m_Variable = null;
	[FyRequired] public Component			m_Component = null;
	#endregion

	#region MonoBehaviour-Methods
	private void Reset()													{ m_Component = transform; }
	private void OnEnable()													{ m_Variable.Set(m_Component, true, null); }
	/// <summary>
	/// Clears the asset only if it still holds this component, so another registrar's newer value
	/// survives.
	/// </summary>
	private void OnDisable()												{ if (ReferenceEquals(m_Variable.Get(), m_Component)) { m_Variable.Set(null, true, null); } }
	#endregion
}
