/*
 * Fires a Button's onClick listeners, either directly or through IFyInvoke.
 */
using UnityEngine;
using UnityEngine.UI;

public class UISimulateButtonPress : MonoBehaviour, IFyInvoke
{
	public Button		m_Button;

	public void Simulate()
	{
		m_Button.onClick.Invoke();
	}

	public void OnInvoke(Component hFrom)
	{
		Simulate();
	}
}
