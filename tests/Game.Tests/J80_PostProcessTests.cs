/*
 * Tests the post-processing system asset through the shader globals and keywords it sets and the
 * camera it drives. Each test gets a camera with a processor bound to a fresh system, stepped once
 * so the starting values (bloom on, fog max 100) are already in the globals. BlendToProfile starts
 * blends that advance per step, while SetProfile replaces the profile outright.
 */
using UnityEngine;
using Xunit;

public class J80_PostProcessTests : GameTest
{
	readonly FyPostProcessSystemAsset m_System;
	readonly Camera m_Camera;

	/// <summary>
	/// The object stays inactive until both the system and the camera are set, then one step
	/// applies the starting state.
	/// </summary>
	public J80_PostProcessTests()
	{
		m_System = Asset<FyPostProcessSystemAsset>();
		var go = new GameObject("Camera");
		go.SetActive(false);
		m_Camera = go.AddComponent<Camera>();
		var processor = go.AddComponent<FyPostProcessor>();
		processor.m_PostProcessingSystem = m_System;
		processor.m_Camera = m_Camera;
		go.SetActive(true);
		EngineDriver.Step(0.1f);
	}

	/// <summary>
	/// Profiles differ only in fog far distance, bloom on or off, and colour lookup blend; fog
	/// always starts at 10.
	/// </summary>
	static FyPostProcessProfileAsset Profile(float fogMax, bool bloom, float colorBlend)
	{
		var profile = Asset<FyPostProcessProfileAsset>();
		profile.m_FogSettings.m_Min = 10f;
		profile.m_FogSettings.m_Max = fogMax;
		profile.m_BloomSettings.m_Enabled = bloom;
		profile.m_ColorCorrectSettings.m_Blend = colorBlend;
		return profile;
	}

	[Fact]
	public void J80_BlendToProfile_ReachesShaderGlobalsAndKeywords()
	{
		Assert.True(Shader.IsKeywordEnabled("_BLOOM"));
		Assert.Equal(100f, Shader.GetGlobalVector("_FogParams").y);

		FyPostProcessProfileAsset target = Profile(300f, false, 0.5f);
		m_System.BlendToProfile(target, 1f);
		EngineDriver.Step(0.1f);
		EngineDriver.Step(0.1f);
		Vector4 fog = Shader.GetGlobalVector("_FogParams");
		// After 0.2 s of a 1 s blend, the fog far value lies strictly between the old 100 and the
		// new 300, while bloom already reads off.
		Assert.InRange(fog.y, 101f, 299f);
		Assert.False(Shader.IsKeywordEnabled("_BLOOM"));

		// Once the blend reports the target as current, one more step writes its final values,
		// including the camera far plane set to the fog max of 300.
		EngineDriver.RunUntil(() => m_System.CurrentProfile == target);
		EngineDriver.Step(0.1f);
		Assert.Equal(new Vector4(10f, 300f, 0.8f, 0f), Shader.GetGlobalVector("_FogParams"));
		Assert.Equal(0.5f, Shader.GetGlobalFloat("_ColorLutBlend"));
		Assert.True(Shader.IsKeywordEnabled("_FOG"));
		Assert.Equal(300f, m_Camera.farClipPlane);

		FyPostProcessProfileAsset back = Profile(100f, true, 0f);
		m_System.BlendToProfile(back, 0f);              // a zero duration lands on its first step
		// No step precedes this check: a zero-duration blend writes its globals inside the call,
		// while the far plane and CurrentProfile are checked after a step.
		Assert.Equal(100f, Shader.GetGlobalVector("_FogParams").y);
		EngineDriver.Step(0.1f);
		Assert.Equal(100f, m_Camera.farClipPlane);
		Assert.Same(back, m_System.CurrentProfile);
	}

	[Fact]
	public void J80_Modifier_AppliesBloomOverrides()
	{
		var go = new GameObject("Modifier");
		go.SetActive(false);
		var modifier = go.AddComponent<FyPostProcessModifier>();
		modifier.m_SystemAsset = m_System;
		modifier.m_Updating = true;
		modifier.m_ModifyBloom = true;
		modifier.m_OverrideBloomMinThreshold = true;
		modifier.m_MinThreshold = 0.5f;
		modifier.m_OverrideBloomStrength = true;
		modifier.m_BloomStrength = 4f;
		modifier.m_BloomMaxThreshold = 7f; // not overridden: the current value stays
		go.SetActive(true);
		EngineDriver.Step(0.1f);

		// Min threshold 0.5 and strength 4 come from the overrides. Max threshold stays at 3
		// because its override flag is unset.
		Assert.Equal(new Vector4(0.5f, 3f, 4f, 0f), Shader.GetGlobalVector("_BloomParams"));
	}

	[Fact]
	public void J80_ForceRefreshColorCorrect_RebuildsLookup()
	{
		// The test only needs a new texture object afterwards, not different contents.
		Texture before = Shader.GetGlobalTexture("_ColorLutA");

		m_System.ForceRefreshColorCorrect();

		Texture after = Shader.GetGlobalTexture("_ColorLutA");
		Assert.NotNull(after);
		Assert.NotSame(before, after);
	}

	[Fact]
	public void J80_SetProfileDuringBlend_EndsBlending()
	{
		m_System.BlendToProfile(Profile(300f, true, 0f), 1f);
		EngineDriver.Step(0.1f);
		FyPostProcessProfileAsset set = Profile(200f, true, 0f);
		m_System.SetProfile(set);

		// No blend is running, so the next one starts from the set profile rather than a frozen copy.
		m_System.BlendToProfile(Profile(400f, true, 0f), 1f);

		// This is checked straight after the new blend starts, with no step, so the current
		// profile is still the one just set.
		Assert.Same(set, m_System.CurrentProfile);
	}
}
