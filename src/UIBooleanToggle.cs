/*
 * Flips a shared boolean asset when any button in the collection is clicked, and shows a localized
 * on or off label for the asset's value, refreshed at start and after each flip.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIBooleanToggle : MonoBehaviour
{
	public FyLocalizationRegistrar m_Text;

	public FyStringKeyValueAsset m_OnText;
	public FyStringKeyValueAsset m_OffText;

	public FyBooleanAsset m_ToggleAsset;
	public FyCollection m_ToggleButtons = new FyCollection(typeof(Button), false);

	void Start()
	{
		UpdateText();
		foreach(Button button in m_ToggleButtons)
		{
			button.onClick.AddListener(Toggle);
		}
	}

	void Toggle()
	{
		m_ToggleAsset.Not();
		UpdateText();
	}

	void UpdateText()
	{
		if(m_Text != null)
		{
			m_Text.SetLocalizationKey(m_ToggleAsset.Get()? m_OnText : m_OffText);
		}
	}
}
