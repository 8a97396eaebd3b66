/*
 * Runs the end-of-level card from StartSequence to its continue button. The header is localized
 * into the selected language, the background fades in and then the black layer, the body text
 * ticks in, and the continue group becomes usable only once the text is complete. Pressing
 * continue runs the card's action list.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class J84_EndCardTests : GameTest
{
	/// <summary>
	/// Creates a named child under parent, so each card text lives in its own object.
	/// </summary>
	static GameObject Child(GameObject parent, string name)
	{
		var child = new GameObject(name);
		child.transform.SetParent(parent.transform);
		return child;
	}

	[Fact]
	public void J84_EndCard_FadesIn_TicksItsLocalizedText_AndContinueRunsItsAction()
	{
		// Languages are listed as en then fr, so each key's second string is its French text.
		var languages = FyStringKeyValueAsset.Create("LANGUAGES", new List<string> { "en", "fr" }, null);
		var localization = Asset<FyLocalizationSystemAsset>();
		localization.m_Language = Asset<FyStringAsset>();
		localization.m_Language.Set("fr");
		var next = new GameObject("NextLevel");
		// Starts inactive; the continue action activating it shows that the action ran.
		next.SetActive(false);

		var go = new GameObject("EndCard");
		go.SetActive(false);
		var card = go.AddComponent<EndOfLevelCard>();
		card.m_BackgroundCG = new GameObject("Background").AddComponent<CanvasGroup>();
		card.m_BlackCG = new GameObject("Black").AddComponent<CanvasGroup>();
		card.m_ContinueButtonCG = new GameObject("ContinueGroup").AddComponent<CanvasGroup>();
		// All three groups start hidden and non-interactive, so each fade and unlock can be seen.
		foreach (CanvasGroup group in new[] { card.m_BackgroundCG, card.m_BlackCG, card.m_ContinueButtonCG }) { group.alpha = 0f; group.interactable = false; }
		card.m_BackgroundGraphic = new GameObject("Graphic").AddComponent<Image>();
		card.m_HeaderKey = FyStringKeyValueAsset.Create("END_TITLE", new List<string> { "The End", "Fin" }, languages);
		card.m_BodyKey = FyStringKeyValueAsset.Create("END_BODY", new List<string> { "Well done", "Bravo" }, languages);
		var header = Child(go, "Header").AddComponent<Text>();
		card.m_Header = header.gameObject.AddComponent<FyLocalizationRegistrar>();
		card.m_Header.m_LocalizationSystem = localization;
		card.m_Header.m_Text.SetToValue(header);
		var body = Child(go, "Body").AddComponent<Text>();
		card.m_BodyTextTicker = body.gameObject.AddComponent<UITextTicker>();
		card.m_BodyTextTicker.m_LocalizationSystem = localization;
		card.m_BodyTextTicker.m_UIText = body;
		card.m_BodyTextTicker.m_CharactersPerSecond = new FyInteger { m_UseValue = true, m_Value = 10 };
		card.m_ContinueButton = new GameObject("Continue").AddComponent<Button>();
		card.m_OnContinuePressed = go.AddComponent<FyAction>();
		card.m_OnContinuePressed.m_ActionList = new[] { J24_ActionTests.Method(next, "SetActive", true) };
		card.m_CGFadeTime = 1f;
		go.SetActive(true);

		card.StartSequence();
		Assert.Equal("Fin", header.text);
		EngineDriver.Step(30, 1f / 60f);
		// 30 frames of 1/60 s is 0.5 s of a 1 s fade, so the background is about halfway and the
		// black layer has not begun.
		Assert.InRange(card.m_BackgroundCG.alpha, 0.4f, 0.6f);
		Assert.Equal(0f, card.m_BlackCG.alpha);
		EngineDriver.Step(105, 1f / 60f);
		// After 135 frames in total, 2.25 s, the black layer is full and the body, at 10
		// characters per second, shows only part of its five letters.
		Assert.Equal(1f, card.m_BlackCG.alpha);
		Assert.True(body.text.Length > 0 && body.text.Length < "Bravo".Length);
		Assert.True(EngineDriver.RunUntil(() => card.m_ContinueButtonCG.interactable, 600));
		Assert.Equal("Bravo", body.text);
		Assert.Equal(1f, card.m_ContinueButtonCG.alpha);

		card.m_ContinueButton.onClick.Invoke();
		Assert.True(next.activeSelf);
	}
}
