using UnityEngine;

/* This component can be attached to an object to control performance settings. */
public class FyDispensableObject : MonoBehaviour
{
	
	[SerializeField] private int m_DispensabilityLevel;
	
	
	void OnEnable ()
	{
		CheckDispensability();
	}
	public void OnDispensabilityLevelSet()
	{
		CheckDispensability();
	}


	void CheckDispensability ()
	{
		// An object is turned off when the current global level is equal to or higher than its own
		// level. It is never turned back on here.
		if (FyPerformanceHandler.CurrentDispensabilityLevel >= m_DispensabilityLevel)
		{
			gameObject.SetActive(false);
		}
	}
}
