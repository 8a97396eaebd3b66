/*
 * Field marker carrying an optional message. The parameterless form stores an empty string, and
 * the other stores its argument unchanged, null included.
 */
using UnityEngine;

public class FyRequiredAttribute : PropertyAttribute
{
	#region Variables
	public readonly string			m_Message;
	#endregion

	#region Constructors
	public FyRequiredAttribute()
	{
		m_Message = string.Empty;
	}

	public FyRequiredAttribute(string sMessage)
	{
		m_Message = sMessage;
	}
	#endregion

	#region Public Methods
	public string GetMessage()
	{
		return m_Message;
	}
	#endregion
}
