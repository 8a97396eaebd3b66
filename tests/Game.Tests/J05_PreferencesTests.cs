/*
 * Checks that the player preferences component carries the language, subtitles and volume choices
 * from one start of the scene to the next, and how it picks the first language. StartScene builds
 * fresh assets at fixed starting values and wires a PzPlayerPreferences before activating it, so
 * after a second start any value that differs from those starting values must come from what the
 * first start stored. Each test sets Application.systemLanguage before StartScene, because the
 * starting language is already chosen when StartScene returns. Each test also puts English back in
 * finally, since that value is static state.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class J05_PreferencesTests : GameTest
{
	FyLocalizationSystemAsset m_Localization;
	FyBooleanAsset m_Subtitles;
	FyFloatAsset m_Volume;

	/// <summary>One start of the scene: its assets at their starting values, then the preferences' Awake.</summary>
	void StartScene()
	{
		var language = Asset<FyStringAsset>("Language");
		language.m_StartingValue = "ENGLISH";
		language.ResetVariable();
		m_Localization = Asset<FyLocalizationSystemAsset>();
		m_Localization.m_Language = language;
		m_Subtitles = Asset<FyBooleanAsset>("SubtitlesEnabled");
		m_Subtitles.m_StartingValue = true;
		m_Subtitles.ResetVariable();
		m_Volume = Asset<FyFloatAsset>("VolumeMaster");
		m_Volume.m_StartingValue = 1f;
		m_Volume.ResetVariable();

		var go = new GameObject("Preferences");
		go.SetActive(false);
		var preferences = go.AddComponent<PzPlayerPreferences>();
		BootScene.Set(preferences, "m_LocalizationSystemAsset", m_Localization);
		// The scene names the same "Language" asset here and in the localization system.
		BootScene.Set(preferences, "m_LanguageAsset", language);
		BootScene.Set(preferences, "m_LanguagesAsset", FyStringKeyValueAsset.Create("LANGUAGES", new List<string> { "ENGLISH", "FRENCH", "GERMAN" }, null));
		BootScene.Set(preferences, "m_SubtitlesEnabledAsset", m_Subtitles);
		BootScene.Set(preferences, "m_VolumeAsset", m_Volume);
		go.SetActive(true);
	}

	[Fact]
	public void J05_Preferences_KeptAndRestoredAcrossTwoStarts()
	{
		try
		{
			Application.systemLanguage = SystemLanguage.French;
			StartScene();
			Assert.Equal("FRENCH", m_Localization.m_Language.Get());

			m_Localization.SetLanguage("GERMAN");
			m_Subtitles.Set(false);
			m_Volume.Set(0.25f);
			EngineDriver.Reset();

			StartScene();
			Assert.Equal("GERMAN", m_Localization.m_Language.Get());
			Assert.False(m_Subtitles.Get());
			Assert.Equal(0.25f, m_Volume.Get());
		}
		finally { Application.systemLanguage = SystemLanguage.English; }
	}

	[Fact]
	public void J05_SystemLanguageNotListed_KeepsTheDefaultAndStoresNothing()
	{
		try
		{
			// JAPANESE is not among the three listed languages, so the starting ENGLISH stays and
			// no Language key is written.
			Application.systemLanguage = SystemLanguage.Japanese;
			StartScene();
			Assert.Equal("ENGLISH", m_Localization.m_Language.Get());
			Assert.False(PlayerPrefs.HasKey("Language"));
			Assert.Equal(1f, m_Volume.Get());
		}
		finally { Application.systemLanguage = SystemLanguage.English; }
	}
}
