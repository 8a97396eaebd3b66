/*
 * Keeps a slider, a stored volume value and the FMOD master bus in step. A slider change writes
 * the value, updates the indicator images and sets the bus volume. The button toggles between mute
 * (0) and full (1).
 */
using UnityEngine;
using UnityEngine.UI;

public class UIVolumeSlider : MonoBehaviour
{
	public Slider			m_Slider;
	public FyFloatAsset		m_VolumeAsset;

	public Button			m_Button;

	public Image[]			m_VolumeIndicators;
	public Image			m_MuteLine;

	private FMOD.Studio.Bus m_Bus;

	void Start()
	{
		UpdateIndicators();
		// This is set before the listener is attached, so loading the stored value does not write
		// it back.
		m_Slider.value = m_VolumeAsset.Get();
		m_Slider.onValueChanged.AddListener(OnValueChange);
		m_Button.onClick.AddListener(OnButton);

		m_Bus = FMODUnity.RuntimeManager.GetBus ("Bus:/");
	}

	void OnValueChange(float fValue)
	{
		m_VolumeAsset.Set(fValue, true, null);
		UpdateIndicators();
		m_Bus.setVolume(fValue);
	}

	void OnButton()
	{
		m_Slider.value = m_VolumeAsset.Get() > 0f ? 0 : 1;
		UpdateIndicators();
		OnValueChange(m_Slider.value);
	}

	void UpdateIndicators()
	{
		float fVolume = m_VolumeAsset.Get();
		m_MuteLine.enabled = !(fVolume > 0f);

		for (int a = 0; a < m_VolumeIndicators.Length; a++)
		{
			// With 4 images and volume 0.5, images 0 and 1 are lit (0 and 0.25 are below 0.5), and
			// images 2 and 3 are not.
			m_VolumeIndicators[a].enabled = fVolume > (float)a / m_VolumeIndicators.Length;
		}
	}
}
