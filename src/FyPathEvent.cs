/*
 * Holds settings for an event tied to a spot on an FyPath: the path, a position clamped to 0..1 in
 * the Inspector, the event, a direction choice and a connections toggle; it runs no logic itself.
 */
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

//-------------------------------------//
//	CLASS	: FyPathEvent			   //
//-------------------------------------//




public class FyPathEvent : MonoBehaviour
{
	// ENUMS
	// - - - - - - - -

	public enum Direction
	{
		BOTH,
		FORWARD,
		BACKWARD
	}


	// INTERFACE
	//------------
	// PUBLIC
	[FyRequired]
	public	FyPath 		m_Path;

	[Range(0.0f, 1.0f)]
	public  float 		m_PathLocation;

	public	FyEvent		m_Event;
	public	Direction	m_TriggerDirection;

	[FyToggle]
	public	bool		m_TriggerFromConnections = true;



	// PRIVATE

	// Functions ///////////////////

	// EVENTS
	protected void Reset()
	{
		// Unity calls Reset when the component is added or reset in the editor; this picks up an
		// FyPath on the same GameObject, or null if there is none.
		m_Path = GetComponent<FyPath>();
	}

	protected void Start()
	{
	}
}
