/*
 * Tests the charge sphere's button charger. The press interaction's grab and release call the
 * charger's start and release handlers. The shown charge is read back as texture parameter z from
 * the material modifier and compared with the hold-amount float asset. With a two-second charge
 * time and a linear curve, the tests check that holding fills the charge and solves once with the
 * collider disabled, that an early release drops the charge to zero, and that pressing before
 * OnActivatePuzzle never solves.
 */
using UnityEngine;
using UnityEngine.Events;
using Xunit;

/// <summary>
/// The charge sphere's button as a scene wires it: a press interaction whose grab starts the charge and
/// whose release lets it go, a textured renderer showing the charge, and a solve event.
/// </summary>
public class J50_ChargeSphereTests : GameTest
{
	static readonly Vector3 At = new Vector3(0f, 0f, 5f);
	readonly InputRig m_Rig;
	readonly ChargeSphereButtonCharger m_Charger;
	readonly FyMaterialModifier m_Material;
	readonly FyFloatAsset m_HoldAmount;
	int m_Solved;

	public J50_ChargeSphereTests()
	{
		m_Rig = new InputRig();
		var press = m_Rig.Interaction<FyInteractionPress>("ChargeButton", At);
		GameObject go = press.gameObject;
		go.AddComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null);
		m_Material = go.AddComponent<FyMaterialModifier>();
		m_Material.m_ModifyTexture = true;
		m_Charger = go.AddComponent<ChargeSphereButtonCharger>();
		// Two seconds to charge; with the linear curve, the charge shown is elapsed hold time
		// divided by two.
		BootScene.Set(m_Charger, "m_SecondsToCharge", 2f);
		BootScene.Set(m_Charger, "m_Collider", go.GetComponent<BoxCollider>());
		BootScene.Set(m_Charger, "m_materialMod", m_Material);
		BootScene.Set(m_Charger, "m_ChargeCurve", AnimationCurve.Linear(0f, 0f, 1f, 1f));
		BootScene.Set(m_Charger, "audio_ButtonStart", Asset<FyAudioAsset>("Start"));
		BootScene.Set(m_Charger, "audio_ButtonRelease", Asset<FyAudioAsset>("Release"));
		var hold = go.AddComponent<FyAudioPlayer>();
		hold.m_AudioAsset = Asset<FyAudioAsset>("Hold");
		BootScene.Set(m_Charger, "audio_ButtonHold", hold);
		// The charger also writes its charge into this float asset, which the test compares with
		// the shown value.
		BootScene.Set(m_Charger, "m_audio_HoldAmount", m_HoldAmount = Asset<FyFloatAsset>("HoldAmount"));
		BootScene.Set(m_Charger, "m_EventOnSolve", Event(() => m_Solved++));
		press.m_Grabbed = Event(m_Charger.OnPlayerStartsPressing);
		press.m_Released = Event(m_Charger.OnPlayerReleasesFinger);
		go.SetActive(true);
	}

	float Shown() { return m_Material.GetTextureParams().z; }

	[Fact]
	public void J50_ChargeSphere_HoldingTheButtonForItsChargeTime_SolvesIt()
	{
		m_Charger.OnActivatePuzzle();
		m_Rig.MouseDown(At);
		EngineDriver.Step(60, 1f / 60f);
		// Sixty frames of 1/60 are one second of a two-second charge, so about 0.5 is shown.
		Assert.Equal(0.5f, Shown(), 1);
		Assert.Equal(Shown(), m_HoldAmount.Get());
		Assert.Equal(0, m_Solved);

		Assert.True(EngineDriver.RunUntil(() => m_Solved > 0, 200));
		Assert.Equal(1f, Shown());
		// Once solved, the button's collider is disabled.
		Assert.False(m_Charger.GetComponent<BoxCollider>().enabled);
		EngineDriver.Step(10, 1f / 60f);
		m_Rig.MouseUp();
		// Releasing after the solve neither fires it again nor drops the shown charge.
		Assert.Equal(1, m_Solved);
		Assert.Equal(1f, Shown());
	}

	[Fact]
	public void J50_ReleasingEarly_DropsTheCharge_AndTheButtonIsDeadUntilActivated()
	{
		m_Rig.MouseDown(At);
		EngineDriver.Step(150, 1f / 60f);
		m_Rig.MouseUp();
		// Two and a half seconds of holding before OnActivatePuzzle produce no solve.
		Assert.Equal(0, m_Solved);

		m_Charger.OnActivatePuzzle();
		m_Rig.MouseDown(At);
		EngineDriver.Step(90, 1f / 60f);
		m_Rig.MouseUp();
		// One and a half seconds is short of the charge time, so releasing drops the shown charge
		// to zero.
		Assert.Equal(0f, Shown());
		m_Rig.MouseDown(At);
		EngineDriver.Step(90, 1f / 60f);
		Assert.Equal(0, m_Solved);
		// The new hold starts over from zero, so 90 frames are not enough and the solve arrives
		// within the next 60 frames.
		Assert.True(EngineDriver.RunUntil(() => m_Solved > 0, 60));
	}
}
