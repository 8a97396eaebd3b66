/*
 * Builds the vortex slider from components whose private fields are filled through BootScene.Set.
 * It then drives the slider either with the mouse on the dial or by writing the angle asset
 * directly. The dial, slider and crosshair share one float asset. The dots report through event
 * assets whose listeners are registered by hand in the constructor, so those registrations are
 * what carry touches to the controller and to the reset.
 */
using UnityEngine;
using Xunit;
using Type = VortexAlignmentDot.EDotType;

/// <summary>
/// The vortex slider as a scene wires it: a dial in front of the camera writes the slider angle (-90..90) that
/// turns the slider and moves the crosshair's white dot along x (angle 45 puts it at x -1); blue dots at x -1
/// and +1 report to the controller, a red dot at x -2 starts the slider's reset, whose end resets the dots.
/// </summary>
public class J68_VortexAlignmentTests : GameTest
{
	readonly InputRig m_Rig;
	readonly FyFloatAsset m_Angle;
	readonly VortexAlignmentSlider m_Slider;
	readonly VortexAlignmentCrosshair m_Crosshair;
	/// <summary>
	/// Ordered as placed below: index 0 is the blue dot at x -1, index 1 the blue dot at x +1, and
	/// index 2 the red dot at x -2; the tests index into it by these positions.
	/// </summary>
	readonly VortexAlignmentDot[] m_Dots = new VortexAlignmentDot[3];
	readonly Transform m_Aim;
	/// <summary>
	/// Counts firings of the all-blue event, so a test can tell how many times the puzzle reported
	/// itself solved.
	/// </summary>
	int m_Solved;
	/// <summary>
	/// The dial angle that Turn last moved the mouse to; 0 means the dial has not been grabbed yet.
	/// </summary>
	float m_At;
	static readonly Vector3 Dial = new Vector3(0f, 0f, 5f);

	public J68_VortexAlignmentTests()
	{
		m_Rig = new InputRig();
		m_Angle = Asset<FyFloatAsset>("SliderRotation");
		FyEventAsset blue = Asset<FyEventAsset>("BlueTouched"), red = Asset<FyEventAsset>("RedTouched"), reset = Asset<FyEventAsset>("Reset"), solved = Asset<FyEventAsset>("AllBlue");
		var dial = m_Rig.Interaction<FyInteractionRotate>("Dial", Dial);
		// The dial turns its own transform, so the angle comes from where the mouse sits around
		// the dial's centre.
		dial.m_TargetTransform.SetToValue(dial.transform);
		dial.m_RotationAxis = FyMath.Axis.FORWARD;
		dial.m_Endcaps = new Vector2(-90f, 90f);
		dial.m_EndcapBehavior = FyMath.EndcapBehavior.CLAMP;
		dial.m_CurrentValue = m_Angle;
		dial.gameObject.SetActive(true);

		var slider = new GameObject("Slider");
		// Kept inactive while its private fields are set, so that its Awake and OnEnable run only
		// once the angle asset and reset event are in place; the crosshair and the dot parent
		// follow the same pattern.
		slider.SetActive(false);
		m_Slider = slider.AddComponent<VortexAlignmentSlider>();
		BootScene.Set(m_Slider, "m_RotationValue", m_Angle);
		BootScene.Set(m_Slider, "m_ResetEvent", reset);
		slider.SetActive(true);

		var crosshair = new GameObject("Crosshair");
		crosshair.SetActive(false);
		// Placed at z 20, the same depth as the dots, so the white dot on the aim can overlap
		// them.
		crosshair.transform.position = new Vector3(0f, 0f, 20f);
		var rotator = new GameObject("Rotator").transform;
		rotator.SetParent(crosshair.transform, false);
		m_Aim = new GameObject("Aim").transform;
		m_Aim.SetParent(rotator, false);
		m_Crosshair = crosshair.AddComponent<VortexAlignmentCrosshair>();
		foreach (var (field, value) in new (string, object)[] { ("m_SliderRotationValue", m_Angle), ("m_MinSliderRotationValue", -90f), ("m_MaxSliderRotationValue", 90f), ("m_TranslationTransform", m_Aim), ("m_TranslationRange", 2f), ("m_RotationTransform", rotator), ("m_RotationSpeed", 90f) })
			BootScene.Set(m_Crosshair, field, value);
		Dot(m_Aim.gameObject, Type.WHITE, null);
		crosshair.SetActive(true);

		var dots = new GameObject("Dots");
		dots.SetActive(false);
		var controller = dots.AddComponent<VortexAlignmentDotController>();
		BootScene.Set(controller, "m_EventOnAllBlueDotsCollected", solved);
		float[] x = { -1f, 1f, -2f };
		for (int i = 0; i < 3; i++)
		{
			var go = new GameObject("Dot" + i);
			go.transform.SetParent(dots.transform, false);
			go.transform.position = new Vector3(x[i], 0f, 20f);
			// Scale 0.2 together with the detection radius 0.3 set in Dot decides how close the
			// white dot must come; the renderer is what the tests check is hidden once a dot is
			// collected.
			go.transform.localScale = Vector3.one * 0.2f;
			go.AddComponent<BoxCollider>();
			go.AddComponent<MeshRenderer>();
			m_Dots[i] = Dot(go, i < 2 ? Type.BLUE : Type.RED, i < 2 ? blue : red);
		}
		dots.SetActive(true);

		blue.Register(new BootScene.Listener(controller.BlueDotCollected));
		solved.Register(new BootScene.Listener(() => m_Solved++));
		red.Register(new BootScene.Listener(m_Slider.ResetToOrigin));
		// Dots are reset before the crosshair, all inside one listener, so when the slider's reset
		// ends, every dot is uncollected and the aim is back at local zero together.
		reset.Register(new BootScene.Listener(() => { foreach (var dot in m_Dots) dot.ResetToOrigin(); m_Crosshair.ResetToOrigin(); }));
		// One step lets the components' start-up run before any test touches the dial or the
		// angle.
		EngineDriver.Step();
	}

	static VortexAlignmentDot Dot(GameObject go, Type type, FyEventAsset touched)
	{
		var dot = go.AddComponent<VortexAlignmentDot>();
		BootScene.Set(dot, "m_DotType", type);
		BootScene.Set(dot, "m_DetectionRadius", 0.3f);
		BootScene.Set(dot, "m_EventOnTouched", touched);
		return dot;
	}

	/// <summary>
	/// Returns a point 0.4 from the dial centre, turned by the given degrees around the forward
	/// axis: Rim(0) is (0.4, 0, 5) and Rim(90) is (0, 0.4, 5).
	/// </summary>
	static Vector3 Rim(float degrees) { return Dial + Quaternion.AngleAxis(degrees, Vector3.forward) * (Vector3.right * 0.4f); }

	/// <summary>Turns the held dial on to an angle, a few degrees a frame (the first turn grabs it at 0).</summary>
	void Turn(float to)
	{
		// The mouse is pressed only while m_At is 0, so a second Turn in the same test keeps
		// dragging the dial already held.
		if (m_At == 0f) m_Rig.MouseDown(Rim(0f));
		// Moves at most 5 degrees per move and steps a frame after each: Turn(45) from 0 makes
		// nine moves, and Turn(-45) from 45 makes eighteen; the last move lands exactly on the
		// target, which ends the loop.
		for (; Mathf.Abs(to - m_At) > 0.01f; EngineDriver.Step()) m_Rig.MouseMove(Rim(m_At = Mathf.MoveTowards(m_At, to, 5f)));
	}

	[Fact]
	public void J68_VortexAlignment_SteeringTheWhiteDotOverBothBlueDots_SolvesThePuzzle()
	{
		Turn(45f);
		Assert.Equal(45f, m_Angle.Get(), 1);
		Assert.Equal(-1f, m_Aim.position.x, 2);
		Assert.Equal(45f, Vector3.SignedAngle(Vector3.forward, m_Slider.transform.forward, Vector3.up), 1);
		// Disabling, re-enabling and stepping checks that the slider stays at the angle the asset
		// holds.
		m_Slider.enabled = false;
		m_Slider.enabled = true;
		EngineDriver.Step();
		Assert.Equal(45f, Vector3.SignedAngle(Vector3.forward, m_Slider.transform.forward, Vector3.up), 1);
		Assert.True(m_Dots[0].Collected);
		Assert.False(m_Dots[0].GetComponent<Renderer>().enabled);
		// One blue dot alone does not report the puzzle solved.
		Assert.Equal(0, m_Solved);
		// Swinging to -45 carries the white dot across x 0 to +1, so it never reaches the red dot
		// at x -2, which stays uncollected.
		Turn(-45f);
		Assert.True(m_Dots[1].Collected);
		Assert.Equal(1, m_Solved);
		Assert.False(m_Dots[2].Collected);
		m_Rig.MouseUp();
	}

	[Fact]
	public void J68_RedDot_ResetsTheSliderToCentre_ThenEveryDotAndTheCrosshair_AndCollectedDotsCountAgain()
	{
		// Writes the angle straight into the asset, bypassing the dial; two frames of 1/60 s let
		// the crosshair follow.
		m_Angle.SetValue(45f);
		EngineDriver.Step(2, 1f / 60f);
		Assert.True(m_Dots[0].Collected);
		// At 90, the end of the range, the white dot lies on the red dot at x -2.
		m_Angle.SetValue(90f);
		EngineDriver.Step(2, 1f / 60f);
		Assert.True(m_Dots[2].Collected);
		// The red touch starts the slider's reset; waiting up to 120 frames for the red dot to
		// clear gives that reset time to finish and fire the reset event.
		Assert.True(EngineDriver.RunUntil(() => !m_Dots[2].Collected, 120));
		Assert.Equal(0f, m_Angle.Get());
		Assert.Equal(Vector3.zero, m_Aim.localPosition);
		Assert.All(m_Dots, dot => Assert.True(!dot.Collected && dot.GetComponent<Renderer>().enabled));
		// After the reset, the first blue dot can be collected again, and on its own it still
		// leaves the puzzle unsolved.
		m_Angle.SetValue(45f);
		EngineDriver.Step(2, 1f / 60f);
		Assert.True(m_Dots[0].Collected);
		Assert.Equal(0, m_Solved);
	}
}
