/*
 * Follows a shared fill value each frame. When the value drops below 1, the button starts
 * recharging and fires the start event. The fill image then tracks the value and the button stays
 * non-interactive until the value reaches 1, when the end event fires.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIRechargeButton : MonoBehaviour
{
	public Button m_Button;
	public Image m_FillImage;
	public FyFloatAsset m_FillValue;
	public UnityEngine.Events.UnityEvent m_OnRechargeStart;
	public UnityEngine.Events.UnityEvent m_OnRechargeEnded;

	bool m_IsRecharging;

	void Reset()
	{
		m_FillImage = GetComponentInChildren<Image>();
	}

	void Update()
	{
		if(m_IsRecharging)
		{
			bool bFilled = m_FillValue.Get() >= 1.0f;
			m_Button.interactable = bFilled;
			m_FillImage.fillAmount = m_FillValue.Get();
			if(bFilled)
			{
				m_IsRecharging = false;
				m_OnRechargeEnded.Invoke();
			}
		}
		else if(m_FillValue.Get() < 1.0f)
		{
			m_IsRecharging = true;
			m_OnRechargeStart.Invoke();
		}
	}
}
