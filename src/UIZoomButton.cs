/*
 * Passes a shared boolean zoom flag to the current waypoint movement controller, turning its zoom
 * on or off when the flag changes. It tracks the controller through change callbacks on a shared
 * component asset; the callbacks are registered in Start and removed in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIZoomButton : MonoBehaviour
{
	public  FyComponentAsset		m_MovementController;
	public  FyBooleanAsset			m_IsZoomed;

	private PzWaypointMovementControl	m_MovementControlInternal;

	private void OnMovementControllerChanged(object newController, object oldController, Object calledBy)
	{
		// Any value that is not a PzWaypointMovementControl is stored as null.
		m_MovementControlInternal = newController as PzWaypointMovementControl;
	}

	private void OnZoomStateChanged(object bNew, object bOld, Object changedBy)
	{
		// The callback passes values as object, so the new state is unboxed to bool.
		bool bZoom = (bool)bNew;
		if (bZoom)
		{
			StartZoom();
		}
		else
		{
			StopZoom();
		}

	}

	void Start()
	{
		// Register variables
		m_MovementController.Register(OnMovementControllerChanged);
		m_IsZoomed.Register(OnZoomStateChanged);
		// In case there was already one registered
		m_MovementControlInternal = m_MovementController.Get() as PzWaypointMovementControl;
	}

	void OnDestroy()
	{
		// Unregister variables
		m_MovementController.Deregister(OnMovementControllerChanged);
		m_IsZoomed.Deregister(OnZoomStateChanged);
	}

	void StartZoom()
	{	
		m_MovementControlInternal.EnableZoom();
	}

	void StopZoom()
	{
		m_MovementControlInternal.DisableZoom();
	}
}
