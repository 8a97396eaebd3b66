/*
 * Attaches a note to an object. The hierarchy message returns the chosen indicator and label, and
 * the text area comment is only stored.
 */
using UnityEngine;
using UnityEngine.UI;

public class FyComment : MonoBehaviour, IFyEditorHierarchyMessage
{
	#region Variables
	public FyEditor.HierarchyState	m_Indicator	= default(FyEditor.HierarchyState);
	public string					m_Label		= null;
	[TextArea] public string		m_Comment	= null;
	#endregion

	#region Message Methods
	FyEditor.HierarchyState IFyEditorHierarchyMessage.GetHierarchyState(ref string sMessage)
	{
		sMessage = m_Label;
		return m_Indicator;
	}
	#endregion
}
