using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Manages the state of the Heart Mold puzzle. Controls which objects can be interacted with at any given time.
/// </summary>
public class HeartMoldManager : MonoBehaviour
{
	/// <summary>
	/// While this flag is off, ChangeState records the new state but leaves every object as it is.
	/// </summary>
	[SerializeField]
	private FyBooleanAsset m_PuzzleEnabledAsset;
	
	// Tracker for the various steps of the heart mold puzzle
	public enum EHeartMoldStates
	{
		DISABLED,
		CLOSE_CLAMPS,
		CLOSE_LID,
		CLOSE_LOCKS_A,
		CLOSE_LOCKS_B,
		TURN_DISCS,
		COMPLETED
	}

	[HeaderAttribute("Debug")]

	[SerializeField]
	private FyBooleanAsset[] m_CornerCompletionBools;

	[SerializeField]
	private FyBooleanAsset m_IsCompletedBool;

	[SerializeField]
	private PzPuzzleAsset m_PuzzleAsset;

	// Cur state of puzzle
	private EHeartMoldStates m_CurrentState = EHeartMoldStates.DISABLED;

	// Associate a state with some items to be interactable/non-interactable
	[Serializable]
	public class StateInfo
	{
		public EHeartMoldStates State;
		public GameObject[] ActiveObjects;
		public GameObject[] InactiveObjects;
	}

	[SerializeField]
	private List<StateInfo> m_StateInfos = new List<StateInfo>();

	private void Awake()
	{
		// Disable some initial state
		ActivateStateInfo(m_StateInfos[0]);
	}

	// Transition to a state
	public void ChangeState(EHeartMoldStates newState)
	{
		m_CurrentState = newState;

		if (!m_PuzzleEnabledAsset.GetValue())
		{
			return;
		}

		// Change what things in what state should be actives/innactive
		StateInfo stateInfo = m_StateInfos.Find(s => s.State == m_CurrentState);
		ActivateStateInfo(stateInfo);
	}

	private void ActivateStateInfo(StateInfo stateInfo)
	{
		if(stateInfo != null)
		{
			// Objects are deactivated first and activated second, so an object listed in both
			// arrays ends up active.
			for (int i = 0; i < stateInfo.InactiveObjects.Length; ++i)
			{
				stateInfo.InactiveObjects[i].SetActive(false);
			}

			for (int i = 0; i < stateInfo.ActiveObjects.Length; ++i)
			{
				stateInfo.ActiveObjects[i].SetActive(true);
			}
		}
	}

	// Transition to a state. Assumes ID is equal to index in the list.
	public void ChangeState(int stateID)
	{
		ChangeState((EHeartMoldStates) stateID);
	}

	// Re-triggers the current state (what the puzzle is currently up to)
	public void Refresh()
	{
		// This re-applies the current state's objects, for example after the enabled flag has been
		// switched on.
		ChangeState(m_CurrentState);
	}

	// Associates with assemble state in heart mold state. Tells smaller parts (corners) that they should move into their locked in place.
	public void MoveCornersIntoPlace()
	{
		// Corners are searched each call, and GetComponentsInChildren skips inactive ones, so only
		// active corners move.
		HeartMoldCorner[] corners = GetComponentsInChildren<HeartMoldCorner>();
		for (int i = 0; i < corners.Length; ++i)
		{
			corners[i].MoveCornerIntoPlace();
		}
	}
}
