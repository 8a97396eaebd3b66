/*
 * Stores inspector settings only: an activation key, a touch count and a speed.
 */
using UnityEngine;

public class FyDebugTimeScalar : MonoBehaviour
{
	public KeyCode m_ActivationKey = KeyCode.Tab;
	
	public int m_ActivationTouchCount = 3;
	
	public float m_Speed = 25.0f;
}
