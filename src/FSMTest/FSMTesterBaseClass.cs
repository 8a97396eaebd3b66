/*
 * Two test state machines built on FiniteStateMachine. The base class creates INACTIVE and ACTIVE
 * in Awake and enters INACTIVE in Start, so every state exists before the first change. The child
 * class extends Awake with FOO and BAR and adds an update hook to ACTIVE. Context menu entries
 * switch states by hand.
 */
using UnityEngine;
using IxneRel.FiniteStateMachine;

namespace FSMTest
{
	public class FSMTesterBaseClass : FiniteStateMachine
	{
		public enum BaseTestStates
		{
			INACTIVE,
			ACTIVE,
			
			/// <summary>
			/// HIGHEST marks the end of the base ids, so derived enums can start after it.
			/// </summary>
			HIGHEST
		}
		
		protected virtual void Awake ()
		{
			CreateState (BaseTestStates.INACTIVE, OnEnterInactive, OnExitInactive, null, null);
			CreateState (BaseTestStates.ACTIVE, null, null, null, null);
		}
		
		protected virtual void Start ()
		{
			ChangeState (BaseTestStates.INACTIVE);
		}
		
		void OnEnterInactive (FSMState fromState)
		{
			// fromState can be null here, and it is then logged as "NULL state".
			Debug.Log ("Enter INACTIVE state. Came from " + (fromState != null ? fromState.Identifier.ToString () : "NULL state") + ".");
		}
		
		void OnExitInactive (FSMState toState)
		{
			Debug.Log ("Exit IDLE state. Go to " + toState.Identifier.ToString ());
		}
		
		[ContextMenu ("Change To INACTIVE")]
		void ChangeToIdle ()
		{
			ChangeState (BaseTestStates.INACTIVE);
		}
		
		[ContextMenu ("Change To ACTIVE")]
		void ChangeToRun ()
		{
			ChangeState (BaseTestStates.ACTIVE);
		}
	}
	
	public class FSMTesterChildClass : FSMTesterBaseClass
	{
		public enum ExtendedTestStates
		{
			/// <summary>
			/// Child ids continue after the base ones: INACTIVE=0, ACTIVE=1, HIGHEST=2, FOO=3,
			/// BAR=4.
			/// </summary>
			FOO = (int)BaseTestStates.HIGHEST + 1,
			BAR
		}
		
		protected override void Awake ()
		{
			// base.Awake must run first, because GetState(ACTIVE) needs that state to exist.
			base.Awake ();
			
			GetState (BaseTestStates.ACTIVE).AddOnUpdateCallback (OnUpdateActiveState);
			
			CreateState (ExtendedTestStates.FOO, OnEnterFooState, null, null, null);
			
			CreateState (ExtendedTestStates.BAR, null, OnExitBarState, OnUpdateBarState, null);
		}
		
		void OnUpdateActiveState ()
		{
			if (Input.GetKeyUp (KeyCode.Space))
			{
				ChangeState (ExtendedTestStates.FOO);
			}
		}
		
		void OnEnterFooState (FSMState fromState)
		{
			if (fromState != null && fromState.Identifier.Equals (BaseTestStates.ACTIVE))
			{
			}
		}
		
		void OnUpdateBarState ()
		{
			// BAR hands over to FOO once CurrentStateTime exceeds 5.
			if (CurrentStateTime > 5.0f)
			{
				ChangeState (ExtendedTestStates.FOO);
			}
		}
		
		void OnExitBarState (FSMState toState)
		{
			if (toState != null && !toState.Identifier.Equals (ExtendedTestStates.FOO))
			{
			}
		}
	}
}
