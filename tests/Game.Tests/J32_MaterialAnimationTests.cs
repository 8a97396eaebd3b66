/*
 * Checks the material modifiers against the renderer's live MaterialPropertyBlock. Modified builds
 * an inactive renderer whose material has an authored tint and _MainTex_ST, with a
 * FyMaterialModifier on it. The tests attach animators and interpolators, activate the objects,
 * step frames with EngineDriver and read values back from the block or the modifier. They also
 * cover line renderers, canvas-group alpha, a time-scale animator, vertex-colour mode, the errors
 * logged when modification is off or there is no MeshRenderer, and zero-duration interpolations.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class J32_MaterialAnimationTests : GameTest
{
	/// <summary>
	/// Shader property ids for the tint colour and for the main texture's scale and offset, shared
	/// by setup and asserts.
	/// </summary>
	static readonly int Tint = FyMaterialPropertyID.GetColorPropertyID(FyMaterialPropertyID.Color.TINT);
	static readonly int MainST = FyMaterialPropertyID.GetTexturePropertyID(FyMaterialPropertyID.Texture.MAIN);
	/// <summary>
	/// The material's own tint. Asserts compare against it to show when a block still holds the
	/// material's value.
	/// </summary>
	static readonly Color Authored = new Color(0.2f, 0.4f, 0.6f, 1f);

	/// <summary>An inactive renderer whose material has a tint and _MainTex_ST (2,2,0.1,0.3), with a modifier to wire.</summary>
	static FyMaterialModifier Modified(string name, int vertices = 4)
	{
		var go = new GameObject(name);
		// Inactive so Unity holds back Awake and OnEnable of the components added below until the
		// test has set their fields.
		go.SetActive(false);
		var material = new Material((Shader)null);
		material.SetColor(Tint, Authored);
		material.SetVector(MainST, new Vector4(2f, 2f, 0.1f, 0.3f));
		go.AddComponent<MeshRenderer>().sharedMaterial = material;
		// The vertices all sit at the origin. Only their count matters, which lets a test choose a
		// small or a large mesh.
		go.AddComponent<MeshFilter>().sharedMesh = new Mesh { vertices = new Vector3[vertices] };
		return go.AddComponent<FyMaterialModifier>();
	}

	/// <summary>
	/// Copies the renderer's current property block so a test reads exactly what was pushed to it.
	/// </summary>
	static MaterialPropertyBlock Block(Component c) { var b = new MaterialPropertyBlock(); c.GetComponent<Renderer>().GetPropertyBlock(b); return b; }
	/// <summary>
	/// Allows 0.001 on the difference's length. Color and Vector3 arguments convert to Vector4
	/// implicitly.
	/// </summary>
	static void Near(Vector4 expected, Vector4 actual) { Assert.True((expected - actual).magnitude < 1e-3f, "expected " + expected + " got " + actual); }
	static void Near(float expected, float actual) { Assert.InRange(actual, expected - 1e-3f, expected + 1e-3f); }

	[Fact]
	public void J32_MaterialAnimation_ModifiersInterpolatorsLinesAndAlphasFollowTheFrames()
	{
		// An animator overriding colour and texture parameters every frame.
		var animated = Modified("Animated");
		animated.m_ModifyTexture = true;
		var animator = animated.gameObject.AddComponent<FyMaterialAnimator>();
		// Reset runs as the editor runs it, giving default field values before the overrides are
		// set.
		BootScene.Command(animator, "Reset");
		animator.m_IsAnimating = animator.m_OverrideColor = animator.m_OverrideTextureParams = true;
		animator.m_Color = Color.red;
		animator.m_TextureTiling = new Vector2(3f, 4f);
		animator.m_TextureOffset = new Vector2(0.5f, 0.25f);

		// A one-second linear colour fade to black that disables its object, and a backwards offset slide.
		var faded = Modified("Faded");
		var fade = faded.gameObject.AddComponent<FyTextureColorInterpolator>();
		BootScene.Command(fade, "Reset");
		fade.m_AnimCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
		fade.m_DisableOnUse = true;
		var slid = Modified("Slid");
		var slide = slid.gameObject.AddComponent<FyTextureOffsetInterpolator>();
		BootScene.Command(slide, "Reset");
		slide.m_AnimCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);

		var fresnel = new GameObject("Fresnel", typeof(MeshRenderer)).AddComponent<FresnelAnimator>();
		BootScene.Set(fresnel, "m_FresnelMaxValue", 2f);
		BootScene.Set(fresnel, "m_Duration", 1f);
		BootScene.Set(fresnel, "m_Curve", AnimationCurve.Linear(0f, 0f, 1f, 1f));

		// An energy line between two child points (inset 0.02), a transform line following two transforms.
		var energy = new GameObject("Energy");
		energy.SetActive(false);
		var a = new GameObject("A").transform; a.SetParent(energy.transform);
		var b = new GameObject("B").transform; b.SetParent(energy.transform); b.localPosition = new Vector3(10f, 0f, 0f);
		BootScene.Set(energy.AddComponent<EnergyLineRenderer>(), "m_points", new[] { a, b });
		var line = new GameObject("Line", typeof(LineRenderer)).AddComponent<TransformLineRenderer>();
		line.m_LineRenderer = line.GetComponent<LineRenderer>();
		line.m_Transforms = new List<Transform> { a, b };

		var group = new GameObject("Group", typeof(CanvasGroup)).GetComponent<CanvasGroup>();
		var lerper = group.gameObject.AddComponent<CanvasGroupAlphaLerper>();
		BootScene.Set(lerper, "m_CanvasGroup", group);
		var alpha = BootScene.Variable<FyFloatAsset, float>("Alpha", 0.3f);
		var other = new GameObject("Other", typeof(CanvasGroup));
		other.SetActive(false);
		var bound = other.AddComponent<PzCanvasGroupAlphaVariable>();
		BootScene.Command(bound, "Reset");
		bound.m_AlphaVariable = alpha;

		// Only the objects created inactive are woken here. fresnel, line and group were active
		// from creation.
		foreach (var m in new Component[] { animated, faded, slid, energy.transform, bound }) m.gameObject.SetActive(true);
		// Right after activation, the modifiers report the material's authored values and the
		// bound group takes the variable's 0.3.
		Assert.Equal(Authored, faded.GetColor());
		Near(new Vector4(2f, 2f, 0.1f, 0.3f), slid.GetTextureParams());
		Assert.Equal(0.3f, other.GetComponent<CanvasGroup>().alpha);
		// One quarter-second frame lets the animator push its overrides: tiling fills x and y of
		// the ST vector, and offset fills z and w.
		EngineDriver.Step(0.25f);
		Assert.Equal(Color.red, Block(animated).GetColor(Tint));
		Near(new Vector4(3f, 4f, 0.5f, 0.25f), Block(animated).GetVector(MainST));
		var energyLine = energy.GetComponent<LineRenderer>();
		// There are four points with the inner two inset. 0.02 of the 10-unit span is 0.2, so they
		// sit at x = 0.2 and x = 9.8.
		Assert.Equal(4, energyLine.positionCount);
		Near(new Vector3(0.2f, 0f, 0f), energyLine.GetPosition(1));
		Near(new Vector3(9.8f, 0f, 0f), energyLine.GetPosition(2));
		Assert.Equal(Color.white, energyLine.colorGradient.Evaluate(0.5f));

		// All of these start in the same frame, so each is 0.5 s in after the next two 0.25 s
		// steps.
		fade.Interpolate();
		slide.InterpolateBackwards();
		fresnel.FadeIn();
		lerper.DoLerp();
		alpha.Set(0.8f);
		// Running backwards, the slide first sets the offset x (z of the ST vector) to the curve's
		// end value, 1, before any frame passes.
		Near(1f, slid.GetTextureParams().z);
		EngineDriver.Step(2, 0.25f);
		// At 0.5 s along linear one-second curves: the colour is halfway to black, the offset is
		// halfway back from 1 at 0.5, the fresnel is half its maximum of 2, and the group alpha is
		// halfway down from 1.
		Near(Color.Lerp(Authored, Color.black, 0.5f), faded.GetColor());
		Near(new Vector4(2f, 2f, 0.5f, 0.3f), slid.GetTextureParams());
		Near(1f, Block(fresnel).GetFloat("_Fresnel"));
		Near(0.5f, group.alpha);
		// The bound group follows the variable's new value of 0.8.
		Assert.Equal(0.8f, other.GetComponent<CanvasGroup>().alpha);

		// B moves: the transform line follows it; the lerper (from 1 to 0 by default) ends at 0.
		b.localPosition = new Vector3(0f, 5f, 0f);
		// Three more steps reach 1.25 s, past every one-second curve. The fade ends at black and,
		// with m_DisableOnUse, turns its object off.
		EngineDriver.Step(3, 0.25f);
		Assert.Equal(Color.black, faded.GetColor());
		Assert.False(faded.gameObject.activeSelf);
		Near(new Vector4(2f, 2f, 0f, 0.3f), slid.GetTextureParams());
		Near(2f, Block(fresnel).GetFloat("_Fresnel"));
		Assert.Equal(0f, group.alpha);
		Near(new Vector3(0f, 5f, 0f), line.m_LineRenderer.GetPosition(1));

		// A time scale animator drives the global scale until it is disabled.
		var timescale = new GameObject("Timescale").AddComponent<TimescaleAnimator>();
		timescale.m_OverrideTimescale = 0.5f;
		// Two frames are stepped, and the 0.125 delta read after the second is the 0.25 step
		// scaled by 0.5.
		EngineDriver.Step(0.25f);
		EngineDriver.Step(0.25f);
		Assert.Equal(0.125f, Time.deltaTime);
		timescale.enabled = false;
		// Disabling the animator puts the time scale back to 1.
		Assert.Equal(1f, Time.timeScale);
	}

	[Fact]
	public void J32_ColorModifier_VertexMode_ColoursACopyTheFilterDrawsButLargeMeshesUseTheBlock()
	{
		var small = Modified("Small");
		small.m_ColorModifier.m_Mode = FyColorModifier.ModifierMode.VERTEX;
		small.m_ColorModifier.m_InitialColor = Color.green;
		var shared = small.GetComponent<MeshFilter>().sharedMesh;
		// Large has 300 vertices against small's 4. Both use VERTEX mode, but the asserts below
		// show only the small mesh gets vertex colours.
		var large = Modified("Large", 300);
		large.m_ColorModifier.m_Mode = FyColorModifier.ModifierMode.VERTEX;
		small.gameObject.SetActive(true);
		large.gameObject.SetActive(true);

		// Setting the colour swaps the filter's mesh for a coloured copy. shared keeps the
		// original, which gets no colours.
		small.SetColor(new Color(0.5f, 0f, 0f, 1f));
		Mesh drawn = small.GetComponent<MeshFilter>().sharedMesh;
		Assert.NotSame(shared, drawn);
		Assert.Equal(new[] { new Color(0.5f, 0f, 0f, 1f), new Color(0.5f, 0f, 0f, 1f), new Color(0.5f, 0f, 0f, 1f), new Color(0.5f, 0f, 0f, 1f) }, drawn.colors);
		Assert.Empty(shared.colors);
		// With vertex colours in use, the small renderer's block tint is all zero rather than the
		// authored tint.
		Assert.Equal(new Color(0f, 0f, 0f, 0f), Block(small).GetColor(Tint));
		// The large renderer's block still shows the authored tint, takes SetColor there, and
		// GetColor reports it.
		Assert.Equal(Authored, Block(large).GetColor(Tint));
		large.SetColor(Color.red);
		Assert.Equal(Color.red, Block(large).GetColor(Tint));
		Assert.Equal(Color.red, large.GetColor());
	}

	[Fact]
	public void J32_MaterialModifier_ModificationOff_LogsAndLeavesTheBlockAlone_NoRenderer_Logs()
	{
		var errors = new List<string>();
		// Only Error messages are collected. The handler is removed in finally so a failed assert
		// cannot leave it attached for later tests.
		System.Action<string, LogType> log = (text, type) => { if (type == LogType.Error) errors.Add(text); };
		Debug.logged += log;
		try
		{
			var modifier = Modified("ColorOnly");
			modifier.gameObject.SetActive(true);
			// Texture modification is not turned on here, so the set is ignored and the get
			// returns zero.
			modifier.SetTextureParams(Vector4.one);
			Assert.Equal(Vector4.zero, modifier.GetTextureParams());
			modifier.m_ModifyColor = false;
			modifier.SetColor(Color.red);
			Assert.Equal(Color.clear, modifier.GetColor());
			Assert.Equal(Authored, Block(modifier).GetColor(Tint));
			Assert.Equal(Vector4.zero, Block(modifier).GetVector(MainST));
			// Four errors are expected from the texture and colour calls made while modification
			// is off.
			Assert.Equal(4, errors.Count);

			// The bare object is active, so its modifier wakes at once and logs the fifth error.
			new GameObject("Bare").AddComponent<FyMaterialModifier>();
			Assert.Equal(5, errors.Count);
			Assert.StartsWith("No MeshRenderer", errors[4]);
		}
		finally { Debug.logged -= log; }
	}

	[Fact]
	public void J32_ZeroDurations_JumpToTheEnd_AndAToggleMidFadeFadesOutFromTheTop()
	{
		var slid = Modified("Slid");
		slid.m_ModifyTexture = true;
		slid.m_ModifyColor = false;
		var slide = slid.gameObject.AddComponent<FyTextureOffsetInterpolator>();
		slide.m_TargetModifier = slid;
		// A zero backwards time must end the slide at once, with no frame stepped.
		slide.m_BackwardsAnimationTime = 0f;
		slid.gameObject.SetActive(true);
		slide.InterpolateBackwards();
		// The offset reaches its end value of 0 immediately, leaving the authored 0.1 behind.
		Near(0f, slid.GetTextureParams().z);

		var fresnel = new GameObject("Fresnel", typeof(MeshRenderer)).AddComponent<FresnelAnimator>();
		BootScene.Set(fresnel, "m_FresnelMaxValue", 2f);
		// With no duration set yet, FadeIn jumps straight to the maximum of 2.
		fresnel.FadeIn();
		Near(2f, Block(fresnel).GetFloat("_Fresnel"));

		// With a duration, toggling mid-fade replaces the fade in by a fade out from the top.
		BootScene.Set(fresnel, "m_Duration", 1f);
		BootScene.Set(fresnel, "m_Curve", AnimationCurve.Linear(0f, 0f, 1f, 1f));
		EngineDriver.Step(0.25f);
		// FadeIn is called again, now with a one-second curve. After the next 0.25 s step the
		// value is at the top, 2.
		fresnel.FadeIn();
		EngineDriver.Step(0.25f);
		fresnel.Toggle();
		Near(2f, Block(fresnel).GetFloat("_Fresnel"));
		// Fading out from 2 over one second gives 1 at 0.5 s and reaches 0 by 1.25 s.
		EngineDriver.Step(2, 0.25f);
		Near(1f, Block(fresnel).GetFloat("_Fresnel"));
		EngineDriver.Step(3, 0.25f);
		Near(0f, Block(fresnel).GetFloat("_Fresnel"));
	}
}
