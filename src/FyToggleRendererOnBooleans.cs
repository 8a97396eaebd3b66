/*
 * Enables or disables every Renderer under the chosen parent objects to match the result of a
 * combination of boolean assets. OnEnable collects the renderers and subscribes to the assets, so
 * changes push a new result through OnResult; Start and OnInvoke force a fresh evaluation.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;

public class FyToggleRendererOnBooleans : MonoBehaviour, IFyInvoke
{
	[FyToggle("Yes", "No")]
	public bool m_EvaluateOnStart = false;

	bool m_InternalState;

	public FyCollection m_RendererParents = new FyCollection(typeof(GameObject), false);
	[Space]
	public FyBooleanCombination m_Booleans = new FyBooleanCombination();
	List<Renderer> m_CachedRenderers = new List<Renderer>();

	private void Reset()
	{
		m_RendererParents.m_UseValue = true;
	}

	private void Awake()
	{
		if (m_Booleans.Count == 0)
		{
			Debug.LogWarning("There are no boolean checks on EnableDisableOnBooleans component: " + FyTypes.GetPath(gameObject));
		}
	}

	private void Start()
	{
		if (m_EvaluateOnStart)
		{
			OnResult(m_Booleans.Evaluate());
		}
	}

	private void OnEnable()
	{
		m_CachedRenderers = new List<Renderer>();
		foreach (GameObject hParent in m_RendererParents)
		{
			// Includes renderers on inactive children; the list is rebuilt only on enable, so
			// renderers added later are not switched.
			m_CachedRenderers.AddRange(hParent.GetComponentsInChildren<Renderer>(true));
		}

		m_Booleans.RegisterToAssets();
		m_Booleans.Register(OnResult);

		OnResult(m_Booleans.Evaluate());
	}

	private void OnDisable()
	{
		m_Booleans.DeregisterFromAssets();
		m_Booleans.Deregister(OnResult);
	}

	void OnResult(bool bResult)
	{
		m_InternalState = bResult;
		SetObjectStates();
	}

	void SetObjectStates()
	{
		foreach (var hRenderer in m_CachedRenderers)
		{
			hRenderer.enabled = m_InternalState;
		}
	}

	public void OnInvoke(Component hFrom)
	{
		OnResult(m_Booleans.Evaluate());
	}
}
