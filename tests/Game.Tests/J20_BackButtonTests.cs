/*
 * Tests the Android back-button stack, driven by the Escape key. Each button made by Button()
 * registers when enabled, and a press invokes an event asset whose recorder appends the button's
 * name to m_Pressed. Escape() holds the key for one frame and releases it the next. The tests
 * cover routing to the latest live button, disabled and destroyed buttons, cutscene and memory
 * flags, and a duplicate handler.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class J20_BackButtonTests : GameTest
{
	readonly List<string> m_Pressed = new List<string>();

	/// <summary>A back button whose press raises an event named after it, wired while inactive, then enabled (registering itself).</summary>
	AndroidRegisterBackButton Button(string name, bool deregisterAutomatically = true)
	{
		var go = new GameObject(name);
		go.SetActive(false);
		var button = go.AddComponent<AndroidRegisterBackButton>();
		var pressed = Asset<FyEventAsset>(name);
		pressed.Register(new Recorder { Log = m_Pressed });
		// Serialized fields are set by name through BootScene.Set while the object is still
		// inactive.
		BootScene.Set(button, "m_InvokeObjects", new FyCollection(typeof(IFyInvoke)) { m_Value = new Object[] { pressed } });
		BootScene.Set(button, "m_DeregisterAutomatically", deregisterAutomatically);
		go.SetActive(true);
		return button;
	}

	static void Escape()
	{
		Input.SetKey(KeyCode.Escape, true);
		EngineDriver.Step();
		Input.SetKey(KeyCode.Escape, false);
		EngineDriver.Step();
	}

	[Fact]
	public void J20_BackButton_EscapeGoesToTheLatestLiveButton()
	{
		Button("Menu");
		var dialog = Button("Dialog");
		Escape();
		Assert.Equal(new[] { "Dialog" }, m_Pressed);

		Object.Destroy(dialog.gameObject);
		Escape();
		Assert.Equal(new[] { "Dialog", "Menu" }, m_Pressed);
	}

	[Fact]
	public void J20_BackButton_DisabledButton_PassesEscapeDownUnlessKeptRegistered()
	{
		Button("Menu");
		var kept = Button("Kept", false);
		var dialog = Button("Dialog");
		dialog.gameObject.SetActive(false);
		kept.gameObject.SetActive(false);
		// Dialog is disabled and drops out; Kept is disabled but stays registered, so this Escape
		// reaches Kept and not Menu.
		Escape();
		dialog.gameObject.SetActive(true);
		// Re-enabled, Dialog registers again on top and takes the second Escape.
		Escape();
		Assert.Equal(new[] { "Kept", "Dialog" }, m_Pressed);
	}

	[Fact]
	public void J20_BackButton_CutscenePlaying_IgnoresEscapeUnlessAMemoryPlays()
	{
		Button("Menu");
		var cutscene = Asset<FyBooleanAsset>("Cutscene");
		var memory = Asset<FyBooleanAsset>("Memory");
		// The handler's cutscene and memory flags are pointed at assets the test controls.
		BootScene.Set(AndroidBackButtonHandler.Instance, "m_IsCutscenePlayingAsset", cutscene);
		BootScene.Set(AndroidBackButtonHandler.Instance, "m_IsMemoryAsset", memory);
		cutscene.Set(true);
		Escape();
		Assert.Empty(m_Pressed);
		memory.Set(true);
		Escape();
		Assert.Equal(new[] { "Menu" }, m_Pressed);
	}

	[Fact]
	public void J20_BackButton_SecondHandler_RemovesItself()
	{
		Button("Menu");
		var first = AndroidBackButtonHandler.Instance;
		var second = new GameObject("Second").AddComponent<AndroidBackButtonHandler>();
		Escape();
		Assert.Equal(new[] { "Menu" }, m_Pressed);
		// Unity's overloaded == reports a destroyed object as null.
		Assert.True(second == null);
		Assert.Same(first, AndroidBackButtonHandler.Instance);
	}
}
