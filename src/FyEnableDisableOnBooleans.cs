/*
 * Drives the enabled state of listed Behaviours and the active state of listed GameObjects from a
 * boolean combination. While enabled, the component is registered for result callbacks and
 * re-evaluates at once, so its targets match the current result. OnDisable removes both
 * registrations, and OnInvoke forces a fresh evaluation.
 */
using UnityEngine;

public class FyEnableDisableOnBooleans : MonoBehaviour, IFyInvoke
{
	[FyToggle("Yes", "No")]
	public bool m_EvaluateOnStart;

	[Space]
	public FyCollection m_GameObjects = new FyCollection(typeof(GameObject), bAllowDuplicates: false);

	[Space]
	public FyCollection m_Components = new FyCollection(typeof(Behaviour), bAllowDuplicates: false);

	[Space]
	public FyBooleanCombination m_Booleans = new FyBooleanCombination();

	private bool m_InternalState;

	private void Reset()
	{
		m_GameObjects.m_UseValue = true;
		m_Components.m_UseValue = true;
	}

	private void Awake()
	{
		if (m_Booleans.Count == 0)
		{
			Debug.LogWarning("There are no boolean checks on EnableDisableOnBooleans component: " + FyTypes.GetPath(base.gameObject));
		}
	}

	private void Start()
	{
		// OnEnable has already evaluated by the time Start runs, so this is a second evaluation.
		if (m_EvaluateOnStart)
		{
			OnResult(m_Booleans.Evaluate());
		}
	}

	private void OnEnable()
	{
		m_Booleans.RegisterToAssets();
		m_Booleans.Register(OnResult);
		OnResult(m_Booleans.Evaluate());
	}

	private void OnDisable()
	{
		m_Booleans.DeregisterFromAssets();
		m_Booleans.Deregister(OnResult);
	}

	private void OnResult(bool bResult)
	{
		m_InternalState = bResult;
		SetObjectStates();
	}

	/// <summary>
	/// Components and GameObjects all receive the same value on every result, even when the result
	/// has not changed.
	/// </summary>
	private void SetObjectStates()
	{
		foreach (Behaviour component in m_Components)
		{
			component.enabled = m_InternalState;
		}
		foreach (GameObject hGameObject in m_GameObjects)
		{
			hGameObject.SetActive(m_InternalState);
		}
	}

	public void OnInvoke(Component hFrom)
	{
		OnResult(m_Booleans.Evaluate());
	}
}
