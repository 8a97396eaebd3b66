/*
 * Moves a referenced object to a temporary transform's position and back to an original one. A
 * missing object is skipped, and only the hiding path logs it.
 */
using UnityEngine;

public class TutorialWPHider : MonoBehaviour
{
	[SerializeField] private Transform m_TemporaryTransform;
	[SerializeField] private Transform m_OriginalTransform;

	[SerializeField] private FyGameObject m_ObjectToHide;

	public void MoveIntoHiding()
	{
		GameObject go = m_ObjectToHide.Get();
		if (go != null)
		{
			Debug.Log ("<<<<<< Setting temp position for " + gameObject.name);
			// Only position is copied; rotation and parent stay as they were.
			go.transform.position = m_TemporaryTransform.position;
		}
		else
		{
			Debug.Log("<<<<<< CANT SET temp position for " + gameObject.name);
		}
	}

	public void PlaceAtOriginalPosition()
	{
		GameObject go = m_ObjectToHide.Get();
		if (go != null)
		{
			go.transform.position = m_OriginalTransform.position;
		}
	}
}
