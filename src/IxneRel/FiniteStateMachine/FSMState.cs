/*
 * Holds one state's identifier plus optional enter, exit, update and fixed-update callbacks, and
 * invokes each only if it is set. The Add methods never subscribe the same delegate twice, and
 * FiniteStateMachine uses the HasUpdate properties to decide which loops to run.
 */
using System;

namespace IxneRel.FiniteStateMachine
{
	[Serializable]
	public class FSMState
	{
		private Enum m_Identifier;
		private OnEnterDelegate m_OnEnter;
		private OnUpdateDelegate m_OnUpdate;
		private OnFixedUpdateDelegate m_OnFixedUpdate;
		private OnExitDelegate m_OnExit;

		public Enum Identifier
		{
			get
			{
				return m_Identifier;
			}
		}

		public bool HasUpdateMethod
		{
			get
			{
				return m_OnUpdate != null;
			}
		}

		public bool HasFixedUpdateMethod
		{
			get
			{
				return m_OnFixedUpdate != null;
			}
		}

		public FSMState(Enum identifier, OnEnterDelegate onEnter = null, OnExitDelegate onExit = null, OnUpdateDelegate onUpdate = null, OnFixedUpdateDelegate onFixedUpdate = null)
		{
			m_Identifier = identifier;
			if (onEnter != null)
			{
				m_OnEnter += onEnter;
			}
			if (onUpdate != null)
			{
				m_OnUpdate += onUpdate;
			}
			if (onFixedUpdate != null)
			{
				m_OnFixedUpdate += onFixedUpdate;
			}
			if (onExit != null)
			{
				m_OnExit += onExit;
			}
		}

		public void AddOnEnterCallback(OnEnterDelegate onEnter)
		{
			if (onEnter != null)
			{
				// Removing first makes adding an already-registered delegate a no-op instead of a
				// duplicate call.
				m_OnEnter -= onEnter;
				m_OnEnter += onEnter;
			}
		}

		public void AddOnExitCallback(OnExitDelegate onExit)
		{
			if (onExit != null)
			{
				m_OnExit -= onExit;
				m_OnExit += onExit;
			}
		}

		public void AddOnUpdateCallback(OnUpdateDelegate onUpdate)
		{
			if (onUpdate != null)
			{
				m_OnUpdate -= onUpdate;
				m_OnUpdate += onUpdate;
			}
		}

		public void AddOnFixedUpdateCallback(OnFixedUpdateDelegate onFixedUpdate)
		{
			if (onFixedUpdate != null)
			{
				m_OnFixedUpdate -= onFixedUpdate;
				m_OnFixedUpdate += onFixedUpdate;
			}
		}

		public void RemoveOnEnterCallback(OnEnterDelegate onEnter)
		{
			// Removing a delegate that was never added leaves the list unchanged.
			m_OnEnter -= onEnter;
		}

		public void RemoveOnExitCallback(OnExitDelegate onExit)
		{
			m_OnExit -= onExit;
		}

		public void RemoveOnUpdateCallback(OnUpdateDelegate onUpdate)
		{
			m_OnUpdate -= onUpdate;
		}

		public void RemoveOnFixedUpdateCallback(OnFixedUpdateDelegate onFixedUpdate)
		{
			m_OnFixedUpdate -= onFixedUpdate;
		}

		/// <summary>
		/// fromState is the previously current state, which is null on the first entry.
		/// </summary>
		public void Enter(FSMState fromState)
		{
			if (m_OnEnter != null)
			{
				m_OnEnter(fromState);
			}
		}

		/// <summary>
		/// Its argument is the state being entered next.
		/// </summary>
		public void Exit(FSMState toState)
		{
			if (m_OnExit != null)
			{
				m_OnExit(toState);
			}
		}

		public void Update()
		{
			if (m_OnUpdate != null)
			{
				m_OnUpdate();
			}
		}

		public void FixedUpdate()
		{
			if (m_OnFixedUpdate != null)
			{
				m_OnFixedUpdate();
			}
		}

		public delegate void OnEnterDelegate(FSMState fromState);

		public delegate void OnExitDelegate(FSMState toState);

		public delegate void OnFixedUpdateDelegate();

		public delegate void OnUpdateDelegate();
	}
}
