/*
 * Runs a list of FyMethod entries as one action, whether it is called directly, through IFyInvoke,
 * or by an FyEventAsset it listens to. In the editor it reports a null or empty list as a
 * hierarchy warning.
 */
using UnityEngine;
using UnityEngine.Events;

[ExecuteInEditMode]
public class FyAction : MonoBehaviour, IFyInvoke, IFyEventListener, IFyEditorHierarchyMessage
{
	#region Variables
	public FyMethod[]	m_ActionList = null;
	#endregion

	#region MonoBehaviour-Functions
	private void Awake()
	{
		// ExecuteInEditMode makes Awake run outside play too, so it returns here before
		// initializing the entries.
		if (!Application.isPlaying)
		{
			return;
		}
		foreach (FyMethod entry in m_ActionList)
		{
			entry.Initialize();
		}
	}
	#endregion

	#region Methods
	public void Invoke()
	{
		foreach (FyMethod entry in m_ActionList)
		{
			entry.InvokeVoid();
		}
	}

	void IFyInvoke.OnInvoke(Component hFrom)
	{
		Invoke();
	}

	void IFyEventListener.OnEvent(FyEventAsset hAsset, Component hTriggeredBy)
	{
		Invoke();
	}

	FyEditor.HierarchyState IFyEditorHierarchyMessage.GetHierarchyState(ref string sMessage)
	{
		if (m_ActionList == null || m_ActionList.Length == 0)
		{
			sMessage = "method list is empty";
			return FyEditor.HierarchyState.WARNING;
		}
		return FyEditor.HierarchyState.EMPTY;
	}
	#endregion
}
