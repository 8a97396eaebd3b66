/*
 * Scales this object's EventSystem drag threshold by screen DPI over 160 and never lowers it; for
 * example, 10 at 320 dpi becomes 20.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class FyDragThresholdController : MonoBehaviour
{
	private void Start()
	{
		EventSystem eventSystem = gameObject.GetComponent<EventSystem>();
		int pixelDragThreshold = eventSystem.pixelDragThreshold;
		eventSystem.pixelDragThreshold = Mathf.Max(pixelDragThreshold, (int)(pixelDragThreshold * Screen.dpi / 160f)); 
	}
}
