/*
 * Keeps this GameObject in the collection asset while it is enabled, edit mode included. An
 * unassigned collection throws.
 */
using UnityEngine;

[ExecuteInEditMode]
public class FyCollectionRegistrar : MonoBehaviour
{
	#region Variables
	[FyRequired]	public FyCollectionAsset	m_Collection = null;
	#endregion

	#region MonoBehaviour-Methods
	private void OnEnable()													{ m_Collection.Register(gameObject); }
	private void OnDisable()												{ m_Collection.Deregister(gameObject); }
	#endregion
}
