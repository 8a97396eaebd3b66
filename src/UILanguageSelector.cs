/*
 * Cycles the localization system through a list of language strings. It moves one step per click
 * on any next-language button and wraps to the first language after the last.
 */
using UnityEngine;
using UnityEngine.UI;

public class UILanguageSelector : MonoBehaviour
{
	[SerializeField]
	FyLocalizationSystemAsset m_LocalizationSystem;
	[SerializeField]
	FyStringKeyValueAsset m_Languages;
	int m_CurrentLanguage;
	[SerializeField]
	FyCollection m_NextLanguageButtons = new FyCollection(typeof(Button), false);

	void Start()
	{
		foreach(Button button in m_NextLanguageButtons)
		{
			button.onClick.AddListener(NextLangauge);
		}
	}

	void Reset()
	{
		m_LocalizationSystem = FyTypes.FindFirstAsset<FyLocalizationSystemAsset>();
	}

	void NextLangauge()
	{
		// With three languages, index 2 becomes 3, which exceeds 2, so it wraps to 0.
		if( ++m_CurrentLanguage > m_Languages.Count - 1 )
			m_CurrentLanguage = 0;

		ChangeLanguage( m_Languages.Get( m_CurrentLanguage ) );
	}

	void ChangeLanguage( string language )
	{
		m_LocalizationSystem.SetLanguage( language );
	}
}
