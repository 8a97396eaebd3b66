/*
 * Tests the performance handler, which picks a performance group for the running device and
 * applies its settings. These cover hiding dispensable objects by level, scaling enhanced particle
 * emission, shader LOD, resolution, frame rate, post-processing and drag threshold. Groups are
 * applied on enable and again when a triggering event fires. Because those settings live in
 * statics and process-wide engine state, every test restores them before and after it runs.
 */
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using Group = FyPerformanceHandler.PerformanceGroupInfo;

public class J82_PerformanceTests : GameTest, IDisposable
{
	/// <summary>
	/// Restoring in the constructor as well as in Dispose keeps an earlier test's leftovers out of
	/// this one.
	/// </summary>
	public J82_PerformanceTests() { Restore(); }
	/// <summary>
	/// Hides the base Dispose with new, so the restore runs before the base cleanup.
	/// </summary>
	public new void Dispose() { Restore(); base.Dispose(); }

	/// <summary>The handler's levels, the post-processing settings and the screen are process-wide: put them back for other tests.</summary>
	static void Restore()
	{
		// Private statics are written by reflection, using the handler's field names as they are
		// spelled.
		const BindingFlags flags = BindingFlags.Static | BindingFlags.NonPublic;
		typeof(FyPerformanceHandler).GetField("m_CurrentDispensabilityLevel", flags).SetValue(null, 0);
		typeof(FyPerformanceHandler).GetField("m_EnhanchedParticleSystemsEnabled", flags).SetValue(null, false);
		FyPostProcessGlobalRuntimeSettings.ApplyNewCurrentSettings(new FyPostProcessGlobalRuntimeSettings());
		Screen.SetResolution(1920, 1080, true);
		Screen.dpi = 96f;
	}

	/// <summary>
	/// Groups and triggering events are private, so they are set before enabling, which is when the
	/// handler applies its group.
	/// </summary>
	static FyPerformanceHandler Handler(FyEventAsset trigger, params Group[] groups)
	{
		var go = new GameObject("Performance");
		go.SetActive(false);
		var handler = go.AddComponent<FyPerformanceHandler>();
		BootScene.Set(handler, "m_PerformanceGroups", groups);
		BootScene.Set(handler, "m_TriggeringEvents", new[] { trigger });
		go.SetActive(true);
		return handler;
	}

	/// <summary>
	/// The level is set before activation, so it is in place when the component first runs.
	/// </summary>
	static GameObject Dispensable(int level)
	{
		var go = new GameObject("Dispensable" + level);
		go.SetActive(false);
		BootScene.Set(go.AddComponent<FyDispensableObject>(), "m_DispensabilityLevel", level);
		go.SetActive(true);
		return go;
	}

	/// <summary>
	/// The emission rate is set before FyEnhancedParticleSystem is added and the object activated,
	/// so the component sees the base rate it scales.
	/// </summary>
	static ParticleSystem Particles(ParticleSystem.MinMaxCurve rate)
	{
		var go = new GameObject("Particles");
		go.SetActive(false);
		ParticleSystem particles = go.AddComponent<ParticleSystem>();
		ParticleSystem.EmissionModule emission = particles.emission;
		emission.rateOverTime = rate;
		go.AddComponent<FyEnhancedParticleSystem>();
		go.SetActive(true);
		return particles;
	}

	[Fact]
	public void J82_Performance_TheDevicesGroupIsAppliedOnEnable()
	{
		GameObject low = Dispensable(2), high = Dispensable(3);
		ParticleSystem particles = Particles(10f);
		var events = new GameObject("EventSystem");
		events.SetActive(false);
		events.AddComponent<EventSystem>().pixelDragThreshold = 10;
		events.AddComponent<FyDragThresholdController>();
		// The dpi is raised while the event system object is still inactive, before the drag
		// threshold controller first runs.
		Screen.dpi = 480f;
		events.SetActive(true);
		Assert.True(low.activeSelf && high.activeSelf);

		// Only the group listing device 0 matches here; the other group's level 9 must not be
		// applied.
		var otherDevice = new Group { InfluencedIOSDevices = new[] { 5 }, DispensabilityLevel = 9 };
		var thisDevice = new Group
		{
			InfluencedIOSDevices = new[] { 0 }, DispensabilityLevel = 2, EnhancedParticleSystems = true,
			MaxShaderLOD = 300, ResolutionFactor = 0.5f, TargetFrameRate = 30,
			PostProcessingSettings = new FyPostProcessGlobalRuntimeSettings { SharpeningEnabled = false },
		};
		Handler(Asset<FyEventAsset>(), otherDevice, thisDevice);
		EngineDriver.Step();

		// Level 2 deactivates the level-2 object and leaves the level-3 one active.
		Assert.Equal(2, FyPerformanceHandler.CurrentDispensabilityLevel);
		Assert.False(low.activeSelf);
		Assert.True(high.activeSelf);
		// With enhanced particles, the base rate of 10 becomes 50 and the particle cap is set to
		// 5000.
		Assert.Equal(5000, particles.main.maxParticles);
		Assert.Equal(50f, particles.emission.rateOverTime.constant);
		Assert.Equal(300, Shader.globalMaximumLOD);
		// Resolution factor 0.5 halves 1920×1080 to 960×540.
		Assert.Equal((960, 540), (Screen.width, Screen.height));
		Assert.Equal(30, Application.targetFrameRate);
		Assert.False(FyPostProcessGlobalRuntimeSettings.CurrentSettings.SharpeningEnabled);
		// At dpi 480, the controller raises the 10-pixel threshold to 30.
		Assert.Equal(30, events.GetComponent<EventSystem>().pixelDragThreshold);
	}

	[Fact]
	public void J82_Performance_CurveRatesAreScaledAndRestoredOnTheTriggerEvent()
	{
		var curve = new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(1f, 3f));
		ParticleSystem one = Particles(new ParticleSystem.MinMaxCurve(2f, curve));
		ParticleSystem two = Particles(new ParticleSystem.MinMaxCurve(2f, new AnimationCurve(new Keyframe(0f, 0f)), curve));
		// Effective rate at t = 0.5 is the multiplier times the chosen curve. The linear curve
		// from 1 to 3 gives 2, so the base rate is 2 × 2 = 4.
		Func<ParticleSystem, Func<ParticleSystem.MinMaxCurve, AnimationCurve>, float> rate =
			(p, pick) => p.emission.rateOverTime.curveMultiplier * pick(p.emission.rateOverTime).Evaluate(0.5f);
		FyEventAsset trigger = Asset<FyEventAsset>();
		var group = new Group { InfluencedIOSDevices = new[] { 0 }, EnhancedParticleSystems = true };
		Handler(trigger, group);

		// Enhancement on enable multiplies the rate by 5, to 20, for the single curve and for the
		// max curve of a two-curve rate alike.
		Assert.Equal(20f, rate(one, r => r.curve), 3);
		Assert.Equal(20f, rate(two, r => r.curveMax), 3);

		// Changing the group object and firing the trigger makes the handler apply the group
		// again, which restores the original rates.
		group.EnhancedParticleSystems = false;
		trigger.Invoke();

		Assert.False(FyPerformanceHandler.EnhanchedParticleSystemsEnabled);
		Assert.Equal(4f, rate(one, r => r.curve), 3);
		Assert.Equal(4f, rate(two, r => r.curveMax), 3);
	}
}
