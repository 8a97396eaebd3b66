/*
 * Drives a set of small UI components through the entry points they are wired to (button clicks,
 * IFyInvoke, event assets and public calls), then runs frames and reads their visible results. The
 * first test covers a boolean toggle, simulated press, recharge button, colour lerp, echo, size
 * animator, black bars and change log in sequence within one scene. The second covers a scroll and
 * its end event.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class J85_UIWidgetTests : GameTest
{
	/// <summary>
	/// Creates a UI object with a RectTransform. Pass active false to set fields before the
	/// component's enable hooks run, then activate it.
	/// </summary>
	static T Ui<T>(string name, bool active = true) where T : Component
	{
		var go = new GameObject(name, typeof(RectTransform));
		go.SetActive(false);
		T c = go.AddComponent<T>();
		if (active) go.SetActive(true);
		return c;
	}

	[Fact]
	public void J85_Widgets_RunFromTheirWiredEntriesThroughFrames()
	{
		// Boolean toggle: either wired button flips the asset and the text key follows.
		var flag = Asset<FyBooleanAsset>();
		var on = Asset<FyStringKeyValueAsset>("On"); var off = Asset<FyStringKeyValueAsset>("Off");
		var b1 = Ui<Button>("B1"); var b2 = Ui<Button>("B2");
		var text = Ui<FyLocalizationRegistrar>("Label", false);
		var toggle = Ui<UIBooleanToggle>("Toggle", false);
		toggle.m_Text = text; toggle.m_OnText = on; toggle.m_OffText = off; toggle.m_ToggleAsset = flag;
		toggle.m_ToggleButtons.m_UseValue = true; toggle.m_ToggleButtons.m_Value = new Object[] { b1, b2 };
		// Enabled after all fields are set; the step lets it show the off text for the initial
		// false value.
		toggle.gameObject.SetActive(true);
		EngineDriver.Step();
		Assert.Same(off, text.m_LocalizationAsset);
		b2.onClick.Invoke();
		Assert.True(flag.Get()); Assert.Same(on, text.m_LocalizationAsset);
		b1.onClick.Invoke();
		Assert.False(flag.Get()); Assert.Same(off, text.m_LocalizationAsset);

		// Simulated press runs the button's listeners from an IFyInvoke list.
		var sim = Ui<UISimulateButtonPress>("Sim"); sim.m_Button = b1;
		((IFyInvoke)sim).OnInvoke(null);
		Assert.True(flag.Get());

		// Recharge: below 1 starts, reaching 1 re-enables the button and ends.
		var fill = Asset<FyFloatAsset>(); fill.Set(1f);
		var recharge = Ui<UIRechargeButton>("Recharge", false);
		int starts = 0, ends = 0;
		recharge.m_Button = Ui<Button>("RB"); recharge.m_FillImage = Ui<Image>("Fill"); recharge.m_FillValue = fill;
		recharge.m_OnRechargeStart = new UnityEngine.Events.UnityEvent(); recharge.m_OnRechargeStart.AddListener(() => starts++);
		recharge.m_OnRechargeEnded = new UnityEngine.Events.UnityEvent(); recharge.m_OnRechargeEnded.AddListener(() => ends++);
		recharge.gameObject.SetActive(true);
		// Dropping to 0.25 fires the start event once over two steps and disables the button,
		// while the fill image shows 0.25.
		fill.Set(0.25f); EngineDriver.Step(); EngineDriver.Step();
		Assert.Equal(1, starts); Assert.False(recharge.m_Button.interactable); Assert.Equal(0.25f, recharge.m_FillImage.fillAmount);
		fill.Set(1f); EngineDriver.Step();
		Assert.Equal(1, ends); Assert.True(recharge.m_Button.interactable);

		// Colour lerp from IFyInvoke, echo and size animator from their public calls.
		var lerp = Ui<UIColorLerp>("Lerp"); lerp.m_TargetGraphic = Ui<Image>("Tint"); lerp.m_TargetColor = Color.black; lerp.m_TransitionTime = 0.5f;
		((IFyInvoke)lerp).OnInvoke(null);
		var echo = Ui<UIEchoEffect>("Echo", false); echo.m_Image = Ui<Image>("EchoImg"); echo.m_Transform = echo.m_Image.rectTransform;
		echo.m_ScaleCurve = AnimationCurve.Linear(0, 0, 1, 1); echo.m_AlphaCurve = AnimationCurve.Linear(0, 0, 1, 1);
		echo.gameObject.SetActive(true); echo.DoEcho();
		var sizer = Ui<UISizeAnimator>("Size"); sizer.m_TargetTransform = (RectTransform)sizer.transform; sizer.m_Curve = AnimationCurve.Linear(0, 0, 1, 1);
		sizer.DoSize(new Vector2(300f, 50f), 0.5f);
		// One second of frames outlasts the 0.5 s lerp and size animation and lets the echo
		// finish.
		EngineDriver.Step(60, 1f / 60f);
		// Colours are compared through ToString, which rounds each component, so tiny float error
		// from the lerp does not fail the check.
		Assert.Equal(Color.black.ToString(), lerp.m_TargetGraphic.color.ToString());
		Assert.Equal(new Vector3(2.5f, 2.5f, 2.5f), echo.m_Transform.localScale); Assert.Equal(0f, echo.m_Image.color.a, 3);
		Assert.Equal(new Vector2(300f, 50f), sizer.m_TargetTransform.sizeDelta);

		// Black bars: open animates to full height, close snaps back.
		var open = Asset<FyEventAsset>("Open"); var close = Asset<FyEventAsset>("Close");
		var bars = Ui<UIBlackBars>("Bars", false); bars.m_TopBar = (RectTransform)Ui<Image>("Top").transform; bars.m_BottomBar = (RectTransform)Ui<Image>("Bottom").transform;
		bars.m_OpenOn = open; bars.m_CloseOn = close; bars.m_Duration = 0.5f;
		bars.gameObject.SetActive(true);
		// 40 frames is about 0.67 s, past the 0.5 s open duration, so both bars sit at 128.
		open.Invoke(); EngineDriver.Step(40, 1f / 60f);
		Assert.Equal(128f, bars.m_TopBar.sizeDelta.y); Assert.Equal(128f, bars.m_BottomBar.sizeDelta.y);
		close.Invoke();
		// No step comes between close and this check, because closing sets the height straight
		// away.
		Assert.Equal(0f, bars.m_TopBar.sizeDelta.y);

		// Change log: shown once for a version, faded in after a second; a raised version shows again.
		var log = Ui<UIChangeLog>("Log"); log.m_ChangeLogGroup = Ui<CanvasGroup>("Group"); log.m_ChangeLogGroup.alpha = 0f; log.m_CurrentChangeLogVersion = 1.5f;
		log.ShowForCurrentVersion();
		EngineDriver.Step(150, 1f / 60f);
		Assert.Equal(1f, log.m_ChangeLogGroup.alpha); Assert.True(log.m_ChangeLogGroup.interactable);
		log.DismissChangeLog();
		// The log was dismissed for version 1.5, so asking again for the same version keeps the
		// group at alpha 0.
		log.ShowForCurrentVersion(); EngineDriver.Step(150, 1f / 60f);
		Assert.Equal(0f, log.m_ChangeLogGroup.alpha);
		// Version 2 is higher than the dismissed one, so the log shows again.
		log.m_CurrentChangeLogVersion = 2f; log.ShowForCurrentVersion(); EngineDriver.Step(150, 1f / 60f);
		Assert.Equal(1f, log.m_ChangeLogGroup.alpha);
	}

	[Fact]
	public void J85_Scroll_EndsOnceWhenPastTheEnd_AndSkipEnds()
	{
		var content = Ui<Image>("Content"); ((RectTransform)content.transform).sizeDelta = new Vector2(100f, 200f);
		var scroll = Ui<UIScroll>("Scroll", false);
		int ended = 0;
		// Content is 200 high and scrolls at 1000 units per second.
		scroll.m_ScrollRect = (RectTransform)content.transform; scroll.m_ScrollSpeed = 1000f;
		scroll.m_OnScrollEnded = new UnityEngine.Events.UnityEvent(); scroll.m_OnScrollEnded.AddListener(() => ended++);
		scroll.gameObject.SetActive(true);
		EngineDriver.Step(60, 1f / 60f);   // 1000 units: not yet past 200 + 1080 * 1.5 = 1820
		Assert.Equal(0, ended);
		EngineDriver.Step(120, 1f / 60f);  // well past the end
		Assert.Equal(1, ended);
		// Skip raises the end event again even after the natural end, taking the count to 2.
		scroll.Skip();
		Assert.Equal(2, ended);
	}
}
