/*
 * Tests quit, link and review menu actions, using a confirmation window assembled from plain
 * GameObjects. The constructor puts the window's root, confirm button and decline button into its
 * private fields through BootScene.Set. The root starts inactive, so m_Root.activeSelf shows
 * whether the prompt is open. QuitButton builds the quit component on an inactive object and
 * activates it only after its fields are filled, then steps the engine once. Each test presses
 * buttons through onClick.Invoke and checks the root's state and Application.quitRequested.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class J86_MenuActionTests : GameTest
{
	readonly Button m_Confirm, m_Decline;
	readonly GameObject m_Root;
	readonly UIConfirmationWindow m_Window;

	public J86_MenuActionTests()
	{
		m_Window = new GameObject("Confirmation").AddComponent<UIConfirmationWindow>();
		m_Root = new GameObject("Root");
		// Starting inactive means a true activeSelf can only come from a quit press opening the
		// prompt.
		m_Root.SetActive(false);
		m_Confirm = new GameObject("Yes").AddComponent<Button>();
		m_Decline = new GameObject("No").AddComponent<Button>();
		BootScene.Set(m_Window, "m_RootWindow", m_Root);
		BootScene.Set(m_Window, "m_Confirm", m_Confirm);
		BootScene.Set(m_Window, "m_Decline", m_Decline);
	}

	Button QuitButton()
	{
		var go = new GameObject("Quit");
		// Kept inactive until the button and window are assigned, so the component never wakes up
		// with unset references.
		go.SetActive(false);
		var quit = go.AddComponent<UIQuitGame>();
		quit.m_QuitButton = go.AddComponent<Button>();
		quit.m_ConfirmationWindow = m_Window;
		go.SetActive(true);
		// One 0.02-second step lets the engine run start-up work on the newly active object before
		// the test presses its button.
		EngineDriver.Step(0.02f);
		return quit.m_QuitButton;
	}

	[Fact]
	public void J86_QuitAsksThenQuits_OpenURLPerPlatform_ReviewAsksStore()
	{
		Button quit = QuitButton();
		quit.onClick.Invoke();
		Assert.True(m_Root.activeSelf);
		Assert.False(Application.quitRequested);
		m_Confirm.onClick.Invoke();
		Assert.True(Application.quitRequested);
		Assert.False(m_Root.activeSelf);

		var go = new GameObject("Link");
		go.SetActive(false);
		var link = go.AddComponent<UIOpenURL>();
		link.m_Button = go.AddComponent<Button>();
		link.m_URLIos = "https://apps.apple.com/game";
		link.m_URLAndroid = "https://play.google.com/game";
		go.SetActive(true);
		EngineDriver.Step(0.02f);
		// The platform changes between the two clicks, so the recorded URLs must come out in
		// iOS-then-Android order.
		Application.platform = RuntimePlatform.IPhonePlayer;
		link.m_Button.onClick.Invoke();
		Application.platform = RuntimePlatform.Android;
		link.m_Button.onClick.Invoke();
		Assert.Equal(new[] { "https://apps.apple.com/game", "https://play.google.com/game" }, Application.openedURLs);

		var review = new GameObject("Review").AddComponent<RequestGameReview>();
		// Reading the count first makes the check independent of any earlier requests.
		int before = NativeReviewRequest.RequestCount;
		((IFyInvoke)review).OnInvoke(null);
		Assert.Equal(before + 1, NativeReviewRequest.RequestCount);
	}

	[Fact]
	public void J86_Quit_DeclineThenAskAgain_SecondPressWhileOpenIgnored()
	{
		Button quit = QuitButton();
		quit.onClick.Invoke();
		m_Decline.onClick.Invoke();
		Assert.False(m_Root.activeSelf);
		Assert.False(Application.quitRequested);

		quit.onClick.Invoke();
		Assert.True(m_Root.activeSelf);
		// A second press while the prompt is open must not stack another prompt or quit.
		quit.onClick.Invoke();
		Assert.False(Application.quitRequested);
		m_Confirm.onClick.Invoke();
		Assert.True(Application.quitRequested);
	}
}
