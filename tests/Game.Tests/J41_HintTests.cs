/*
 * Exercises the assistant box and the hint system behind it. The constructor sets the language to
 * English, gives the hint system default and humorous hints, and gives the Ring puzzle two hint
 * keys. It then builds a box whose button toggles it open and shut and whose ticker types the
 * current hint at 60 characters per second. Once the puzzle's hints run out, the box asks through
 * a confirmation window whether to auto-solve. Tests press the button, step a second of frames and
 * read the box's text, width and window state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class J41_HintTests : GameTest, IDisposable
{
	/// <summary>
	/// The box is 40 wide when shut and 200 when open, and 30 high either way.
	/// </summary>
	const float k_Contract = 40f, k_Expand = 200f, k_Height = 30f;
	readonly FyLocalizationSystemAsset m_Localization;
	readonly FyStringKeyValueAsset m_Languages;
	readonly PzHintSystemAsset m_Hints;
	readonly PzPuzzleAsset m_Puzzle;
	readonly UIAIBox m_Box;
	readonly UITextTicker m_Ticker;
	readonly Text m_Text, m_WindowText;
	readonly GameObject m_WindowRoot;
	readonly Button m_Confirm, m_Decline;

	public J41_HintTests()
	{
		m_Languages = FyStringKeyValueAsset.Create("LANGUAGES", new List<string> { "en", "fr" }, null);
		m_Localization = Asset<FyLocalizationSystemAsset>();
		m_Localization.m_Language = Asset<FyStringAsset>();
		m_Localization.m_Language.Set("en");

		m_Hints = Asset<PzHintSystemAsset>();
		BootScene.Set(m_Hints, "m_DefaultHints", new[] { Key("DEFAULT", "Look around") });
		BootScene.Set(m_Hints, "m_DefaultHumorousHints", new[] { Key("JOKE", "Have you tried turning it off?") });
		m_Puzzle = BootScene.Asset<PzPuzzleAsset>("Ring");
		m_Puzzle.GenerateSubAssets();
		BootScene.Set(m_Puzzle, "m_FirstHintKey", Key("HINT_1", "Turn the outer ring"));
		BootScene.Set(m_Puzzle, "m_SecondHintKey", Key("HINT_2", "Align the notches"));

		var window = new GameObject("Confirmation").AddComponent<UIConfirmationWindow>();
		m_WindowRoot = new GameObject("Root");
		// The window root starts hidden; the window shows it to ask about auto-solving and hides
		// it again on either answer.
		m_WindowRoot.SetActive(false);
		m_WindowRoot.transform.SetParent(window.transform);
		m_WindowText = m_WindowRoot.AddComponent<Text>();
		var info = m_WindowRoot.AddComponent<FyLocalizationRegistrar>();
		info.m_LocalizationSystem = m_Localization;
		info.m_Text.SetToValue(m_WindowText);
		m_Confirm = new GameObject("Yes").AddComponent<Button>();
		m_Decline = new GameObject("No").AddComponent<Button>();
		BootScene.Set(window, "m_RootWindow", m_WindowRoot);
		BootScene.Set(window, "m_InfoText", info);
		BootScene.Set(window, "m_Confirm", m_Confirm);
		BootScene.Set(window, "m_Decline", m_Decline);

		var go = new GameObject("AIBox", typeof(RectTransform));
		go.SetActive(false);
		((RectTransform)go.transform).sizeDelta = new Vector2(k_Contract, k_Height);
		var textObject = new GameObject("AIText", typeof(RectTransform));
		textObject.transform.SetParent(go.transform);
		m_Text = textObject.AddComponent<Text>();
		m_Ticker = go.AddComponent<UITextTicker>();
		m_Ticker.m_LocalizationSystem = m_Localization;
		m_Ticker.m_UIText = m_Text;
		m_Ticker.m_CharactersPerSecond = new FyInteger { m_UseValue = true, m_Value = 60 };
		m_Box = go.AddComponent<UIAIBox>();
		m_Box.m_HintSystem = m_Hints;
		m_Box.m_ContractSize = k_Contract;
		m_Box.m_ExpandSize = k_Expand;
		m_Box.m_AnimationTime = 0.25f;
		m_Box.m_SizeMargin = 10f;
		m_Box.m_AIButton = go.AddComponent<Button>();
		m_Box.m_BoxRect = (RectTransform)go.transform;
		m_Box.m_AIText = m_Text;
		m_Box.m_AITicker = m_Ticker;
		m_Box.m_AutoSolveText = Key("AUTOSOLVE", "Shall I solve it?");
		m_Box.m_AfterAutosolveTexts = new[] { Key("SOLVED", "Done.") };
		m_Box.m_ForceUpdateOn = Asset<FyEventAsset>();
		m_Box.m_CloseOn = Asset<FyEventAsset>();
		m_Box.m_AutoSolveConfirmation = window;
		m_Box.m_OpenAudio = go.AddComponent<FyAudioPlayer>();
		m_Box.m_CloseAudio = go.AddComponent<FyAudioPlayer>();
		go.SetActive(true);
	}

	void IDisposable.Dispose()
	{
		// The active puzzle list is static: leave it as found.
		while (PzPuzzleAsset.ActivePuzzleCount > 0) PzPuzzleAsset.GetActivePuzzle(0).DoDeactivate();
		Dispose();
	}

	FyStringKeyValueAsset Key(string key, string english)
	{
		// Values follow the order of the languages list, so with the language set to en the
		// English text is the one shown.
		return FyStringKeyValueAsset.Create(key, new List<string> { english, "(fr) " + english }, m_Languages);
	}

	float Width => m_Box.m_BoxRect.sizeDelta.x;

	/// <summary>Presses the assistant button and lets the box settle (a second is ample at 60 characters per second).</summary>
	string Press()
	{
		m_Box.m_AIButton.onClick.Invoke();
		EngineDriver.Step(60, 1f / 60f);
		return m_Text.text;
	}

	[Fact]
	public void J41_AssistantButton_TicksPuzzleHintsInOrder_ThenConfirmedAutoSolveCompletesPuzzle()
	{
		m_Puzzle.DoActivate();
		EngineDriver.Step();

		m_Box.m_AIButton.onClick.Invoke();
		// This waits up to 60 frames for typing to start; one more step lets the box reach its
		// open width while the text is only partly typed.
		Assert.True(EngineDriver.RunUntil(() => m_Ticker.IsTicking, 60));
		EngineDriver.Step();
		Assert.Equal(k_Expand, Width);
		// xUnit's StartsWith takes the expected start first, so this checks that the shown text is
		// a prefix of the hint.
		Assert.StartsWith(m_Text.text, "Turn the outer ring");
		Assert.NotEqual("Turn the outer ring", m_Text.text);
		// Nineteen characters at 60 per second take about 0.32 s, well within these 60 frames.
		EngineDriver.Step(60, 1f / 60f);
		Assert.Equal("Turn the outer ring", m_Text.text);

		// A second press closes the box, clearing the text and shrinking it back to 40.
		Assert.Equal("", Press());
		Assert.Equal(k_Contract, Width);
		Assert.Equal("Align the notches", Press());
		// This press closes the box after the second hint; with both hints spent, the next opening
		// asks about auto-solving.
		Press();
		Assert.Equal("Shall I solve it?", Press());
		Assert.True(m_WindowRoot.activeSelf);
		Assert.Equal("Shall I solve it?", m_WindowText.text);

		// Confirming solves the puzzle, which completes it, removes it from the active list and
		// hides the window.
		m_Confirm.onClick.Invoke();
		Assert.True(m_Puzzle.IsCompleted);
		Assert.Equal(0, PzPuzzleAsset.ActivePuzzleCount);
		Assert.False(m_WindowRoot.activeSelf);
	}

	[Fact]
	public void J41_ForcedUpdate_WithNoHintLeft_DeclineClosesBoxAndKeepsPuzzleActive()
	{
		BootScene.Set(m_Puzzle, "m_SecondHintKey", null);
		m_Puzzle.DoActivate();
		EngineDriver.Step();
		Assert.Equal("Turn the outer ring", Press());
		// The forced update refreshes the box without a press, and with no hint left the
		// auto-solve question is shown.
		m_Box.m_ForceUpdateOn.Invoke();
		EngineDriver.Step(60, 1f / 60f);
		Assert.Equal("Shall I solve it?", m_Text.text);

		m_Decline.onClick.Invoke();
		EngineDriver.Step(60, 1f / 60f);
		Assert.False(m_WindowRoot.activeSelf);
		Assert.Equal(k_Contract, Width);
		Assert.Equal("", m_Text.text);
		Assert.True(m_Puzzle.IsActive);
		Assert.False(m_Puzzle.IsCompleted);
		// After a decline, the confirm button no longer solves the puzzle.
		m_Confirm.onClick.Invoke();
		Assert.False(m_Puzzle.IsCompleted);
	}

	[Fact]
	public void J41_HintSystem_OverrideFirst_ThenPuzzle_ThenDefaultsWithHumorousEveryFifth()
	{
		FyStringKeyValueAsset overrideHint = Key("OVERRIDE", "Find the key"), first = m_Puzzle.FirstHint;
		m_Hints.SetOverrideHint(overrideHint);
		m_Puzzle.DoActivate();
		// An override wins over an active puzzle's hints and is not reported as a puzzle hint.
		Assert.Same(overrideHint, m_Hints.GetCurrentHint(out bool isPuzzle));
		Assert.False(isPuzzle);
		m_Hints.ClearOverrideHint();
		Assert.Same(first, m_Hints.GetCurrentHint(out isPuzzle));
		Assert.True(isPuzzle);
		m_Puzzle.DoDeactivate();

		string Next() { string key = m_Hints.GetCurrentHint(out isPuzzle).Key; Assert.False(isPuzzle); return key; }
		// With no puzzle active and no override, only the default hint is given.
		Assert.Equal(new[] { "DEFAULT", "DEFAULT", "DEFAULT" }, Enumerable.Range(0, 3).Select(_ => Next()));
		m_Hints.SetOverrideHint(overrideHint);
		Next();
		m_Hints.ClearOverrideHint();
		// The request in between is answered by the override; once it is cleared, the humorous
		// hint comes on the fifth default request.
		Assert.Equal(new[] { "DEFAULT", "DEFAULT", "DEFAULT", "DEFAULT", "JOKE", "DEFAULT" }, Enumerable.Range(0, 6).Select(_ => Next()));
	}

	[Fact]
	public void J41_SceneChange_AfterBoxWasDisabledOnce_SnapsBoxShutMidHintAndClearsOverride()
	{
		m_Box.gameObject.SetActive(false);
		m_Box.gameObject.SetActive(true);
		m_Hints.SetOverrideHint(Key("OVERRIDE", "Find the key by the fountain"));
		m_Box.m_AIButton.onClick.Invoke();
		// Waiting for more than three characters leaves the box open partway through typing.
		Assert.True(EngineDriver.RunUntil(() => m_Text.text.Length > 3, 60));

		SceneManager.LoadScene("Level2", LoadSceneMode.Additive);
		SceneManager.SetActiveScene(SceneManager.GetSceneByName("Level2"));
		// After the scene change the box snaps to 40x30 with no text, and the override is gone, so
		// the default hint comes back.
		EngineDriver.Step(5, 1f / 60f);
		Assert.Equal(new Vector2(k_Contract, k_Height), m_Box.m_BoxRect.sizeDelta);
		Assert.Equal("", m_Text.text);
		Assert.Equal("DEFAULT", m_Hints.GetCurrentHint(out _).Key);
	}
}
