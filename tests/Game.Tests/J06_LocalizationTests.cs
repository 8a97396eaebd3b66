/*
 * Checks that localization registrars keep UI Text labels in step with the current language of a
 * FyLocalizationSystemAsset. The constructor gives every test a three-language list and a language
 * asset already set to ENGLISH. Row builds a translation row against that list, and Registrar
 * wires and activates a label for it, returning the Text it writes. The tests then change the
 * language, either through a UILanguageSelector button or with SetLanguage, and read the labels.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class J06_LocalizationTests : GameTest
{
	readonly FyLocalizationSystemAsset m_Localization;
	readonly FyStringKeyValueAsset m_Languages;

	public J06_LocalizationTests()
	{
		m_Languages = FyStringKeyValueAsset.Create("LANGUAGES", new List<string> { "ENGLISH", "FRENCH", "GERMAN" }, null);
		m_Localization = Asset<FyLocalizationSystemAsset>();
		m_Localization.m_Language = Asset<FyStringAsset>("Language");
		m_Localization.m_Language.Set("ENGLISH");
	}

	/// <summary>
	/// Values line up with m_Languages by position, so Row("Hello", "Bonjour", "Hallo") gives
	/// Bonjour for FRENCH.
	/// </summary>
	FyStringKeyValueAsset Row(params string[] values) { return FyStringKeyValueAsset.Create("HELLO", new List<string>(values), m_Languages); }

	Text Registrar(FyStringKeyValueAsset row)
	{
		var go = new GameObject("Label");
		go.SetActive(false);
		var text = go.AddComponent<Text>();
		var registrar = go.AddComponent<FyLocalizationRegistrar>();
		registrar.m_LocalizationSystem = m_Localization;
		registrar.m_LocalizationAsset = row;
		registrar.m_Text.SetToValue(text);
		go.SetActive(true);
		return text;
	}

	[Fact]
	public void J06_LanguageButton_CyclesTheLanguages_RegisteredTextsFollow()
	{
		Text label = Registrar(Row("Hello", "Bonjour", "Hallo"));
		Assert.Equal("Hello", label.text);

		var go = new GameObject("LanguageSelector");
		go.SetActive(false);
		var button = go.AddComponent<Button>();
		var selector = go.AddComponent<UILanguageSelector>();
		BootScene.Set(selector, "m_LocalizationSystem", m_Localization);
		BootScene.Set(selector, "m_Languages", m_Languages);
		BootScene.Set(selector, "m_NextLanguageButtons", new FyCollection(typeof(Button)) { m_UseValue = true, m_Value = new Object[] { button } });
		go.SetActive(true);
		EngineDriver.Step();

		var seen = new List<string>();
		// Three clicks step ENGLISH to FRENCH to GERMAN and then wrap back to ENGLISH.
		for (int i = 0; i < 3; i++) { button.onClick.Invoke(); seen.Add(label.text); }
		Assert.Equal(new[] { "Bonjour", "Hallo", "Hello" }, seen);
		Assert.Equal("ENGLISH", m_Localization.m_Language.Get());
	}

	[Fact]
	public void J06_Localize_MissingTranslationOrLanguageFallsBackToTheFirstColumn_NoTextIsMissing_DisabledTextsWait()
	{
		Text partial = Registrar(Row("Hello", "", "Hallo"));
		Text empty = Registrar(Row("", "", ""));
		Text disabled = Registrar(Row("Hello", "Bonjour", "Hallo"));
		disabled.gameObject.SetActive(false);

		m_Localization.SetLanguage("FRENCH");
		Assert.Equal("Hello", partial.text);
		Assert.Equal("[!MISSING!]", empty.text);
		Assert.Equal("Hello", disabled.text);
		// Localize itself returns null for an all-empty row and for no row, while the label for
		// the all-empty row showed the marker text.
		Assert.Null(m_Localization.Localize(Row("", "", "")));
		Assert.Null(m_Localization.Localize((FyStringKeyValueAsset)null));

		disabled.gameObject.SetActive(true);
		Assert.Equal("Bonjour", disabled.text);
		m_Localization.SetLanguage("SPANISH");
		// SPANISH is not in the list, so the first column is used.
		Assert.Equal("Hello", disabled.text);
		disabled.GetComponent<FyLocalizationRegistrar>().SetLocalizationKey(null);
		Assert.Equal("", disabled.text);
	}
}
