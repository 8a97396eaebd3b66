/*
 * Tests a root cannon whose two crystal charges are fed by a wheel the player turns, and the
 * shooter and screen effect that follow a shot. The wheel's rotation interaction writes its angle
 * and velocity into assets the cannon manager reads. The manager writes the first and second
 * charge progress. Each crystal turns its pivot by up to 90 degrees from one of those values while
 * the shared charging flag is on. Tests turn the wheel with mouse drags and wait until its damped
 * velocity is exactly zero. They then read progress, pivot yaw, the outer and inner transforms and
 * the animator's charge parameters.
 */
using UnityEngine;
using Xunit;

public class J66_RootCannonTests : GameTest
{
	static readonly Vector3 Center = new Vector3(0f, 0f, 5f);
	readonly InputRig m_Rig;
	readonly FyFloatAsset m_Velocity, m_First, m_Second, m_Shot, m_AudioCharge;
	readonly FyBooleanAsset m_Charging;
	readonly Animator m_Animator;
	readonly Transform m_Outer, m_Inner;
	readonly Transform[] m_Pivots = new Transform[2];

	/// <summary>The wheel the player turns, feeding the velocity the cannon reads, and one crystal per charge.</summary>
	public J66_RootCannonTests()
	{
		m_Rig = new InputRig();
		var wheel = m_Rig.Interaction<FyInteractionRotate>("Wheel", Center);
		wheel.m_TargetTransform.SetToValue(wheel.transform);
		wheel.m_RotationAxis = FyMath.Axis.FORWARD;
		wheel.m_VelocityDampeningBehavior = FyMath.DampenBehavior.TIMED;
		// Timed dampening of 10 lets the wheel coast to a stop; Turn waits up to 600 steps for the
		// velocity to read exactly zero.
		wheel.m_VelocityDampeningAmount = 10f;
		wheel.m_CurrentValue = Asset<FyFloatAsset>("Rotation");
		wheel.m_CurrentVelocity = m_Velocity = Asset<FyFloatAsset>("Velocity");
		wheel.gameObject.SetActive(true);

		var go = new GameObject("RootCannon");
		go.SetActive(false);
		var cannon = go.AddComponent<RootCannonManager>();
		m_Animator = go.AddComponent<Animator>();
		BootScene.Set(cannon, "m_OuterRotation", m_Outer = new GameObject("Outer").transform);
		BootScene.Set(cannon, "m_InnerRotation", m_Inner = new GameObject("Inner").transform);
		BootScene.Set(cannon, "m_RotationValue", wheel.m_CurrentValue);
		BootScene.Set(cannon, "m_RotationVelocity", m_Velocity);
		BootScene.Set(cannon, "m_FirstChargeProgress", m_First = Asset<FyFloatAsset>("First"));
		BootScene.Set(cannon, "m_SecondChargeProgress", m_Second = Asset<FyFloatAsset>("Second"));
		BootScene.Set(cannon, "m_ShootProgress", m_Shot = Asset<FyFloatAsset>("Shot"));
		BootScene.Set(cannon, "m_Animator", m_Animator);
		BootScene.Set(cannon, "m_OuterRotationSpeed", 1f);
		BootScene.Set(cannon, "m_InnerRotationSpeed", 1f);
		// Charging is twice as fast as draining: 0.002 against 0.001.
		BootScene.Set(cannon, "m_ChargeSpeed", 0.002f);
		BootScene.Set(cannon, "m_DechargeSpeed", 0.001f);
		BootScene.Set(cannon, "m_AudioChargeProgress", m_AudioCharge = Asset<FyFloatAsset>("AudioCharge"));
		m_Charging = Asset<FyBooleanAsset>("Charging");
		// The charging flag starts on, so the crystal pivots follow their progress from the first
		// turn.
		m_Charging.Set(true);
		for (int i = 0; i < 2; i++)
		{
			var crystal = go.AddComponent<RootCannonCrystal>();
			BootScene.Set(crystal, "m_ChargeRotationPivot", m_Pivots[i] = new GameObject("Pivot" + i).transform);
			BootScene.Set(crystal, "m_MaxChargeRotation", 90f);
			BootScene.Set(crystal, "m_IsChargingAsset", m_Charging);
			BootScene.Set(crystal, "m_ChargeProgress", i == 0 ? m_First : m_Second);
		}
		go.SetActive(true);
	}

	/// <summary>Drags the wheel's rim by degrees (positive turns toward up) in 10 degree steps and lets it coast to rest.</summary>
	void Turn(float degrees)
	{
		Vector3 rim = Vector3.right * 0.4f;
		m_Rig.MouseDown(Center + rim);
		// Each pass moves the pointer 10 degrees further round the rim. For example, -540 makes 54
		// moves ending at -540, and +45 makes 5 moves ending at 50.
		for (float a = 0f; Mathf.Abs(a) < Mathf.Abs(degrees); a += Mathf.Sign(degrees) * 10f)
			m_Rig.MouseMove(Center + Quaternion.AngleAxis(a + Mathf.Sign(degrees) * 10f, Vector3.forward) * rim);
		m_Rig.MouseUp();
		Assert.True(EngineDriver.RunUntil(() => m_Velocity.Get() == 0f, 600));
	}

	/// <summary>
	/// Crystal pivots turn about local Y, and the tests expect a yaw of 90 times the progress.
	/// </summary>
	static float Yaw(Transform t) { return t.localEulerAngles.y; }

	[Fact]
	public void J66_RootCannon_TurningOneWayThenTheOther_ChargesBothCrystalSets_ThenTheShotRaisesTheBlend()
	{
		int blend = Animator.StringToHash("Charge-Blend");
		EngineDriver.Step();
		Assert.True(m_Animator.GetBool("Charge-Begin"));

		// Turning negative fills the first set to exactly 1 and leaves the second at zero; the
		// positive turn then fills the second.
		Turn(-540f);
		Assert.Equal(1f, m_First.Get());
		Assert.Equal(0f, m_Second.Get(), 4);
		Turn(540f);
		Assert.Equal(1f, m_Second.Get());
		Assert.Equal(90f, Yaw(m_Pivots[0]), 2);
		Assert.Equal(90f, Yaw(m_Pivots[1]), 2);
		EngineDriver.Step(60, 1f / 60f);
		// With no shot, a second of frames is expected to settle the blend at 2/3.
		Assert.Equal(2f / 3f, m_Animator.GetFloat(blend), 4);

		m_Shot.Set(1f);
		EngineDriver.Step(30, 1f / 60f);
		Assert.Equal(1f, m_Animator.GetFloat(blend), 4);
	}

	[Fact]
	public void J66_TurningBackDrainsOnlyTheSetBeingCharged_TheSecondWaitsForAFullFirst_AndAnIdleCrystalKeepsItsAngle()
	{
		Turn(-90f);
		float first = m_First.Get();
		Assert.InRange(first, 0.05f, 0.95f);
		// A partial charge turns pivot 0 in proportion, so progress 0.5 would give 45 degrees. So
		// far only the outer transform has turned, not the inner.
		Assert.Equal(90f * first, Yaw(m_Pivots[0]), 1);
		Assert.True(Quaternion.Angle(Quaternion.identity, m_Outer.localRotation) > 1f);
		Assert.True(Quaternion.Angle(Quaternion.identity, m_Inner.localRotation) < 0.1f);

		// With charging off, turning back drains the first set, yet pivot 0 keeps the angle it
		// had.
		m_Charging.Set(false);
		Turn(45f);
		Assert.InRange(m_First.Get(), 0.01f, first - 0.01f);
		Assert.Equal(0f, m_Second.Get(), 4);
		Assert.Equal(90f * first, Yaw(m_Pivots[0]), 1);
		// After the reverse turn, the inner transform has moved as well.
		Assert.True(Quaternion.Angle(Quaternion.identity, m_Inner.localRotation) > 1f);

		// The long negative turn tops the first set up to 1; only then does the positive turn
		// charge the second.
		Turn(-720f);
		Turn(90f);
		float second = m_Second.Get();
		Assert.InRange(second, 0.05f, 0.95f);
		Turn(-45f);
		Assert.InRange(m_Second.Get(), 0.01f, second - 0.01f);
		Assert.Equal(1f, m_First.Get());
		// The audio charge is the mean of both progresses: with the first at 1 and the second at
		// 0.4, it would read 0.7.
		Assert.Equal((1f + m_Second.Get()) / 2f, m_AudioCharge.Get(), 4);
	}

	[Fact]
	public void J66_Shooter_EasesToTheRestBlendThenTowardTheShot_AndTheEffectLightsTheScreenUpToItsFinalEmission()
	{
		var go = new GameObject("Shooter");
		go.SetActive(false);
		// A shooter and screen effect on their own object, apart from the cannon built in the
		// constructor.
		var shooter = go.AddComponent<RootCannonShooter>();
		var animator = go.AddComponent<Animator>();
		var shot = Asset<FyFloatAsset>("Shot");
		BootScene.Set(shooter, "m_ShootProgress", shot);
		BootScene.Set(shooter, "m_Animator", animator);
		GameObject dark = new GameObject("Dark"), lit = new GameObject("Lit");
		var screen = lit.AddComponent<MeshRenderer>();
		var effect = go.AddComponent<RootCannonShootEffect>();
		BootScene.Set(effect, "m_NoEmissionScreenObject", dark);
		BootScene.Set(effect, "m_EmissionScreenObject", lit);
		BootScene.Set(effect, "m_SwitchDuration", 0.5f);
		BootScene.Set(effect, "m_InitialEmissionColor", Color.black);
		BootScene.Set(effect, "m_FinalEmissionColor", Color.red * 4f);
		go.SetActive(true);
		Assert.True(dark.activeSelf);
		Assert.False(lit.activeSelf);

		EngineDriver.Step(30, 1f / 60f);
		Assert.True(animator.GetBool("Charge-Begin"));
		Assert.Equal(0.5f, animator.GetFloat("Charge-Blend"), 3);
		EngineDriver.Step(30, 1f / 60f);
		// After half a second the blend is 0.5, and after a second 2/3; with the shot at 0.5 it
		// becomes 5/6. These fit 2/3 plus a third of the shot, which reaches 1 at a full shot, as
		// in the first test.
		Assert.Equal(2f / 3f, animator.GetFloat("Charge-Blend"), 4);
		shot.Set(0.5f);
		EngineDriver.Step(30, 1f / 60f);
		Assert.Equal(5f / 6f, animator.GetFloat("Charge-Blend"), 4);

		var block = new MaterialPropertyBlock();
		effect.DoEffect();
		Assert.False(dark.activeSelf);
		Assert.True(lit.activeSelf);
		// Fifteen frames are half of the 0.5 s switch, so the red emission is expected near 2,
		// halfway to the final 4.
		EngineDriver.Step(15, 1f / 60f);
		screen.GetPropertyBlock(block);
		Assert.InRange(block.GetColor("_EmissionColor").r, 1.5f, 2.5f);
		// By 45 frames, past the 0.5 s switch, the emission must equal the final colour exactly.
		EngineDriver.Step(30, 1f / 60f);
		screen.GetPropertyBlock(block);
		Assert.Equal(Color.red * 4f, block.GetColor("_EmissionColor"));
	}
}
