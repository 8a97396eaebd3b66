/*
 * Tests platform gating: FyPlatformEnabled activates or enables its target on awake when
 * Application.platform is among its ticked platforms, with ENABLE_ONLY and DISABLE_ONLY applying
 * just one direction; FyPlatformAction calls its stored method on Start when both platform and
 * environment are ticked; and FyFlags, built from a start state and a list of toggles, answers any
 * and all queries.
 */
using UnityEngine;
using Xunit;
using State = FyPlatformEnabled.State;

public class J28_PlatformTests : GameTest
{
	static void Gate(Object target, State state, FyPlatform platform)
	{
		var go = new GameObject("Gate");
		go.SetActive(false);
		var gate = go.AddComponent<FyPlatformEnabled>();
		gate.m_Object = target;
		gate.m_State = state;
		// Starts all off and toggles one platform on.
		gate.m_Platforms = new FyFlags(typeof(FyPlatform), false, (int)platform);
		go.SetActive(true);
	}

	[Fact]
	public void J28_PlatformEnabled_OnAwake_ShowsObjectOnlyOnTickedPlatform()
	{
		var target = new GameObject("AndroidOnly");
		Application.platform = RuntimePlatform.Android;
		target.SetActive(false);
		Gate(target, State.ENABLE_OR_DISABLE, FyPlatform.Android);
		Assert.True(target.activeSelf);
		Application.platform = RuntimePlatform.LinuxPlayer;
		Gate(target, State.ENABLE_OR_DISABLE, FyPlatform.Android);
		// On Linux the ticked Android fails and the target is deactivated.
		Assert.False(target.activeSelf);
	}

	[Fact]
	public void J28_PlatformEnabled_OnlyStates_LeaveTheOtherWay_AndBehavioursAreEnabledFlags()
	{
		// The stand-in's platform is LinuxPlayer.
		var shown = new GameObject("Shown");
		// Android not matching would disable, but ENABLE_ONLY leaves it active.
		Gate(shown, State.ENABLE_ONLY, FyPlatform.Android);
		var hidden = new GameObject("Hidden");
		hidden.SetActive(false);
		// Linux matching would enable, but DISABLE_ONLY leaves it inactive.
		Gate(hidden, State.DISABLE_ONLY, FyPlatform.Linux);
		var animator = new GameObject("Animated").AddComponent<Animator>();
		Gate(animator, State.ENABLE_OR_DISABLE, FyPlatform.Android);
		Assert.True(shown.activeSelf);
		Assert.False(hidden.activeSelf);
		Assert.False(animator.enabled);
		// For a Behaviour the gate sets enabled, not the GameObject's active state.
		Assert.True(animator.gameObject.activeSelf);
	}

	static GameObject Action(FyFlags platforms, FyFlags environment = null)
	{
		var target = new GameObject("Target");
		var go = new GameObject("PlatformAction");
		go.SetActive(false);
		var action = go.AddComponent<FyPlatformAction>();
		action.m_Platforms = platforms;
		if (environment != null) action.m_Environment = environment;
		action.m_Method.m_hObject = target;
		BootScene.Set(action.m_Method, "m_sType", typeof(void).AssemblyQualifiedName);
		BootScene.Set(action.m_Method, "m_sName", "SetActive");
		// The call is SetActive(false) on the target, so a target left active means the call did
		// not run.
		BootScene.Set(action.m_Method, "m_aProperties", new[] { new FyMethod.Property { m_sType = typeof(bool).AssemblyQualifiedName, m_Boolean = false } });
		go.SetActive(true);
		return target;
	}

	[Fact]
	public void J28_PlatformAction_OnStart_CallsItsMethodOnTickedPlatformAndEnvironmentOnly()
	{
		var linux = Action(new FyFlags(typeof(FyPlatform), false, (int)FyPlatform.Linux));
		var android = Action(new FyFlags(typeof(FyPlatform), false, (int)FyPlatform.Android));
		// Environment flags start all on with Release toggled off; the target staying active shows
		// the environment check failed.
		var notRelease = Action(new FyFlags(typeof(FyPlatform), false, (int)FyPlatform.Linux), new FyFlags(typeof(FyEnvironment), true, (int)FyEnvironment.Release));
		// Stepping runs Start.
		EngineDriver.Step();
		Assert.False(linux.activeSelf);
		Assert.True(android.activeSelf);
		Assert.True(notRelease.activeSelf);
	}

	[Fact]
	public void J28_Flags_TogglesFlipTheStartStateAcrossWords()
	{
		// Starting all on, Windows is toggled twice and ends on; Switch and Android end off.
		var flags = new FyFlags(typeof(FyPlatform), true, (int)FyPlatform.Switch, (int)FyPlatform.Windows, (int)FyPlatform.Windows, (int)FyPlatform.Android);
		Assert.True(flags.AllOn((int)FyPlatform.Windows, (int)FyPlatform.Editor));
		Assert.True(flags.AllOff((int)FyPlatform.Switch, (int)FyPlatform.Android));
		Assert.True(flags.AnyOff((int)FyPlatform.Editor, (int)FyPlatform.Switch));
		Assert.False(flags.AnyOn((int)FyPlatform.Switch, (int)FyPlatform.Android));
		// With no arguments the query covers every flag: not all on, as Switch is off, and not all
		// off.
		Assert.False(flags.AllOn());
		Assert.False(flags.AllOff());
	}
}
