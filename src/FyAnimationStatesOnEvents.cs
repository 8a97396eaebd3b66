/*
 * Sets animator parameters when listed event assets fire. Each entry names an event, a parameter
 * and a value. While enabled, the component registers with every entry's non-null event. On each
 * event it applies every entry whose event is that same asset.
 */
using System;
using UnityEngine;

public class FyAnimationStatesOnEvents : MonoBehaviour, IFyEventListener
{
	[Serializable]
	public class AnimationParameterEntry
	{
		[FyRequired]
		[Tooltip("The event to trigger the parameter changes on")]
		public FyEventAsset	m_TriggerOnEvent = null;
		public AnimationParameterType m_ParameterType = default(AnimationParameterType);
		[FyToggle]
		public bool			m_BooleanValue = false;
		public int			m_IntValue = 0;
		public float		m_FloatValue = 0.0f;
		public string		m_ParameterName = null;

		/// <summary>
		/// Picks the Animator setter by m_ParameterType. For TRIGGER the three value fields are
		/// ignored.
		/// </summary>
		public void OnEvent(Animator animator)
		{
			switch (m_ParameterType)
			{
				case AnimationParameterType.BOOL:
					animator.SetBool(m_ParameterName, m_BooleanValue);
					break;
				case AnimationParameterType.INT:
					animator.SetInteger(m_ParameterName, m_IntValue);
					break;
				case AnimationParameterType.FLOAT:
					animator.SetFloat(m_ParameterName, m_FloatValue);
					break;
				case AnimationParameterType.TRIGGER:
					animator.SetTrigger(m_ParameterName);
					break;
			}
		}
	}

	public enum AnimationParameterType
	{
		TRIGGER,
		BOOL,
		INT,
		FLOAT,
	}

	#region Variables
	[SerializeField, FyRequired]
	[Tooltip("The target animator to change parameters of")]
	private Animator				m_Animator	= null;
	[SerializeField]
	private AnimationParameterEntry[]	m_ParameterEntries = null;
	#endregion

	#region MonoBehaviour-Methods
	/// <summary>
	/// Reset runs when the component is added or reset in the editor, filling the animator from
	/// this object or its children.
	/// </summary>
	private void Reset()
	{
		m_Animator = GetComponentInChildren<Animator>();
	}

	private void OnEnable()
	{
		Register(true);
	}

	private void OnDisable()
	{
		Register(false);
	}
	#endregion

	#region Methods
	public void OnEvent(FyEventAsset hAsset, Component hTriggeredBy)
	{
		foreach (AnimationParameterEntry entry in m_ParameterEntries)
		{
			// Matching is by reference, so several entries can share one event and all apply in
			// array order. For example, two entries on the same asset set two parameters.
			if (ReferenceEquals(hAsset, entry.m_TriggerOnEvent))
			{
				entry.OnEvent(m_Animator);
			}
		}
	}

	private void Register(bool bRegister)
	{
		foreach (AnimationParameterEntry entry in m_ParameterEntries)
		{
			if (entry.m_TriggerOnEvent == null)
			{
				continue;
			}
			if (bRegister)
			{
				entry.m_TriggerOnEvent.Register(this);
			}
			else
			{
				entry.m_TriggerOnEvent.Deregister(this);
			}
		}
	}
	#endregion
}
