/*
 * Stores one inspector debug parameter: its description, icon, value type and value slots, plus an
 * event that passes the parameter itself.
 */
using UnityEngine;
using UnityEngine.Events;

[System.Serializable]
public class FyDebugParameterEvent : UnityEvent<FyDebugParameter> { }

public class FyDebugParameter : MonoBehaviour
{
	public enum ValueType
	{
		EVENT,
		BOOLEAN,
		INTEGER,
		FLOAT,
		VECTOR2,
		VECTOR3,
		VECTOR4
	}

	public string m_Description;
	public Texture2D m_Icon;
	
	public ValueType m_Type;
	public FyDebugParameterEvent m_Event;
	
	[FyToggle]
	public bool m_bValue;
	public int m_nValue;
	public float m_fValue;
	public Vector4 m_vValue;
}
