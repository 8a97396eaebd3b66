/*
 * Runs a state machine on a MonoBehaviour: states are registered by enum identifier, and
 * ChangeState exits the old state, enters the new one and restarts per-frame and per-physics-step
 * coroutines only for callbacks the new state has. Disabling the component stops those loops, and
 * re-enabling it restarts them for the current state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace IxneRel.FiniteStateMachine
{
	public class FiniteStateMachine : MonoBehaviour
	{
		public FSMState CurrentState
		{
			get
			{
				return m_CurrentState;
			}
		}

		public float CurrentStateTime
		{
			get
			{
				// Measured with scaled Time.time, so it pauses while the time scale is zero.
				return Time.time - m_CurrentStateEnterTime;
			}
		}

		protected virtual void OnEnable()
		{
			// Resumes the loops after the component is re-enabled; before any state is set, there
			// is nothing to run.
			if (m_CurrentState != null)
			{
				StartUpdate();
				StartFixedUpdate();
			}
		}

		protected virtual void OnDisable()
		{
			StopAllUpdates();
		}

		protected virtual void CreateState(Enum stateIdentifier, FSMState.OnEnterDelegate onEnter = null, FSMState.OnExitDelegate onExit = null, FSMState.OnUpdateDelegate onUpdate = null, FSMState.OnFixedUpdateDelegate onFixedUpdate = null)
		{
			// Duplicate identifiers are accepted, but GetState only ever finds the first one.
			FSMState state = new FSMState(stateIdentifier, onEnter, onExit, onUpdate, onFixedUpdate);
			AddState(state);
		}

		protected virtual void AddState(FSMState state)
		{
			m_States.Add(state);
		}

		protected virtual void ChangeState(Enum stateIdentifier)
		{
			FSMState state = GetState(stateIdentifier);
			if (state != null)
			{
				ChangeState(state);
			}
			else
			{
				Debug.LogError(string.Concat(new object[]
				{
					"State with identifier '",
					stateIdentifier,
					"' wasn't found. State wasn't changed on game object '",
					base.gameObject.name,
					"'!"
				}), base.gameObject);
			}
		}

		protected virtual void ChangeState(FSMState state)
		{
			// Stopping the loops first keeps the old state's update from running after its Exit.
			StopAllUpdates();
			FSMState previousState = m_CurrentState;
			if (m_CurrentState != null)
			{
				// Exit receives the incoming state, and Enter below receives the outgoing one.
				m_CurrentState.Exit(state);
			}
			m_CurrentState = state;
			// Reset before Enter, so CurrentStateTime reads zero inside the enter callback.
			m_CurrentStateEnterTime = Time.time;
			if (m_CurrentState != null)
			{
				m_CurrentState.Enter(previousState);
				if (m_CurrentState.HasUpdateMethod)
				{
					StartUpdate();
				}
				if (m_CurrentState.HasFixedUpdateMethod)
				{
					StartFixedUpdate();
				}
			}
			else
			{
				Debug.LogWarning("Changed state to NULL state on '" + base.gameObject.name + "'. Did you intend to do this?", base.gameObject);
			}
		}

		protected FSMState GetState(Enum stateIdentifier)
		{
			// Boxed enum Equals matches only the same enum type and value, so equal numbers from
			// different enums do not match.
			return (from s in m_States
			where s.Identifier.Equals(stateIdentifier)
			select s).FirstOrDefault<FSMState>();
		}

		protected void StopAllUpdates()
		{
			StopUpdate();
			StopFixedUpdate();
		}

		protected void StopUpdate()
		{
			if (m_UpdateCoroutine != null)
			{
				base.StopCoroutine(m_UpdateCoroutine);
			}
			m_UpdateCoroutine = null;
		}

		protected void StopFixedUpdate()
		{
			if (m_FixedUpdateCoroutine != null)
			{
				base.StopCoroutine(m_FixedUpdateCoroutine);
			}
			m_FixedUpdateCoroutine = null;
		}

		protected void StartAllUpdated()
		{
			StartUpdate();
			StartFixedUpdate();
		}

		protected void StartUpdate()
		{
			StopUpdate();
			// Dereferences m_CurrentState, so callers must ensure a state is set.
			if (m_CurrentState.HasUpdateMethod)
			{
				m_UpdateCoroutine = UpdateCoroutine();
				base.StartCoroutine(m_UpdateCoroutine);
			}
		}

		protected void StartFixedUpdate()
		{
			StopFixedUpdate();
			if (m_CurrentState.HasFixedUpdateMethod)
			{
				m_FixedUpdateCoroutine = FixedUpdateCoroutine();
				base.StartCoroutine(m_FixedUpdateCoroutine);
			}
		}

		private IEnumerator UpdateCoroutine()
		{
			for (;;)
			{
				// Yields before the first call, so a newly entered state's Update first runs on
				// the next frame.
				yield return null;
				m_CurrentState.Update();
			}
		}

		private IEnumerator FixedUpdateCoroutine()
		{
			for (;;)
			{
				// One cached WaitForFixedUpdate is reused instead of allocating a new one on every
				// step.
				yield return m_WaitForFixedUpdate;
				m_CurrentState.FixedUpdate();
			}
		}

		private FSMState m_CurrentState;
		private float m_CurrentStateEnterTime;
		private readonly List<FSMState> m_States = new List<FSMState>();
		private IEnumerator m_UpdateCoroutine;
		private IEnumerator m_FixedUpdateCoroutine;
		private readonly WaitForFixedUpdate m_WaitForFixedUpdate = new WaitForFixedUpdate();
	}
}
