/*
 * Builds an energy-steps puzzle in the shape a scene uses, and writes the master's, buttons' and
 * bars' private fields through BootScene.Set. Each selector press calls its EnergyStepsButton,
 * which swaps child lights to m_On. The execute press starts the master's run, and the m_Solved
 * and m_Ended counters record the solve and execute-end events. The tests drive everything through
 * InputRig clicks and EngineDriver steps, and read progress from the lights, bars, crystals and
 * the master's private flags.
 */
using UnityEngine;
using UnityEngine.Events;
using Xunit;

/// <summary>
/// The energy steps as a scene wires them: four sections of a pressable selector and a two-notch bar
/// whose fill child is textured, two centre crystals, an execute button and a solve event.
/// </summary>
public class J53_EnergyStepsTests : GameTest
{
	static readonly Vector3 Execute = new Vector3(0f, -3f, 5f);
	readonly InputRig m_Rig;
	readonly EnergyStepsMaster m_Master;
	readonly EnergyStepsProgressBar[] m_Bars = new EnergyStepsProgressBar[4];
	readonly MeshRenderer[] m_Crystals = new MeshRenderer[2];
	/// <summary>
	/// Each entry includes the Lights parent itself, because it is also a MeshRenderer and
	/// GetComponentsInChildren returns the root too. That gives six renderers per selector.
	/// </summary>
	readonly MeshRenderer[][] m_Lights = new MeshRenderer[4][];
	readonly Material m_On;
	/// <summary>
	/// These count m_EventOnSolve and m_OnExecuteEnds invocations.
	/// </summary>
	int m_Solved, m_Ended;

	/// <summary>
	/// Places the selectors at x = -3, -1, 1 and 3, in a row above Execute.
	/// </summary>
	static Vector3 Button(int i) { return new Vector3(2f * i - 3f, 0f, 5f); }

	static MeshRenderer Lit(string name, Transform parent)
	{
		var go = new GameObject(name);
		go.transform.parent = parent;
		var renderer = go.AddComponent<MeshRenderer>();
		renderer.sharedMaterial = new Material((Shader)null);
		return renderer;
	}

	static FyMaterialModifier Textured(string name, Transform parent)
	{
		var modifier = Lit(name, parent).gameObject.AddComponent<FyMaterialModifier>();
		// Texture modification is enabled so the fill child's GetTextureParams can be asserted
		// after a solve.
		modifier.m_ModifyTexture = true;
		return modifier;
	}

	/// <summary>Sections 0-2 add one point of their own; section 3 adds none, so its selector must show 2 to fill its bar.</summary>
	public J53_EnergyStepsTests()
	{
		m_Rig = new InputRig();
		m_On = new Material((Shader)null);
		var root = new GameObject("EnergySteps");
		root.SetActive(false);
		m_Master = root.AddComponent<EnergyStepsMaster>();
		var sections = new System.Collections.Generic.List<EnergyStepsMaster.EnergyStepsSection>();
		for (int i = 0; i < 4; i++)
		{
			var press = m_Rig.Interaction<FyInteractionPress>("Selector" + i, Button(i));
			var button = press.gameObject.AddComponent<EnergyStepsButton>();
			press.m_Complete = Event(button.OnPress);
			var lights = Lit("Lights" + i, press.transform).transform;
			for (int light = 1; light < 6; light++)
				Lit("Light" + light, lights);
			BootScene.Set(button, "m_InputButtonParentModel", lights);
			m_Lights[i] = lights.GetComponentsInChildren<MeshRenderer>(true);
			BootScene.Set(button, "m_MaterialON", m_On);
			BootScene.Set(button, "audio_OnPress", Asset<FyAudioAsset>());
			press.gameObject.SetActive(true);
			var notches = Textured("Bar" + i, root.transform);
			Textured("Fill" + i, notches.transform);
			m_Bars[i] = notches.gameObject.AddComponent<EnergyStepsProgressBar>();
			BootScene.Set(m_Bars[i], "m_MaterialModifierNotches", notches);
			// Every bar has two notches. Only sections 0 to 2 add a point of their own.
			sections.Add(new EnergyStepsMaster.EnergyStepsSection { m_pointsToAdd = i < 3 ? 1 : 0, m_Button = button, m_ProgressBar = m_Bars[i], m_Notches = 2 });
		}
		for (int i = 0; i < 2; i++)
			m_Crystals[i] = Lit("Crystal" + i, root.transform);
		BootScene.Set(m_Master, "m_allSections", sections);
		BootScene.Set(m_Master, "m_allCenterCrystals", m_Crystals);
		BootScene.Set(m_Master, "m_MaterialOn", m_On);
		// The master is given a fresh UnityEvent, which is read back so the listener attaches to
		// the same instance the master invokes.
		BootScene.Set(m_Master, "m_OnExecuteEnds", new UnityEvent());
		((UnityEvent)BootScene.Get(m_Master, "m_OnExecuteEnds")).AddListener(() => m_Ended++);
		BootScene.Set(m_Master, "audio_PressButton", Asset<FyAudioAsset>());
		BootScene.Set(m_Master, "audio_AdvanceProgressBar", Asset<FyAudioAsset>());
		BootScene.Set(m_Master, "m_EventOnSolve", Event(() => m_Solved++));
		var execute = m_Rig.Interaction<FyInteractionPress>("Execute", Execute);
		execute.m_Complete = Event(m_Master.OnPlayerPressedExecute);
		execute.gameObject.SetActive(true);
		// The root is activated last, so the master and bars initialise with every reflected field
		// already set.
		root.SetActive(true);
		EngineDriver.Step();
	}

	/// <summary>
	/// Counts how many of a selector's renderers currently use the on material.
	/// </summary>
	int LightsOn(int button) { return System.Array.FindAll(m_Lights[button], r => r.sharedMaterial == m_On).Length; }

	/// <summary>
	/// A run counts as under way while the master keeps execute disabled and no solve has fired.
	/// </summary>
	bool Running() { return !(bool)BootScene.Get(m_Master, "isExecuteButtonEnabled") && m_Solved == 0; }

	/// <summary>A click, then a frame released: the controller swallows a press in the frame right after a completed one.</summary>
	void Click(Vector3 at)
	{
		m_Rig.Click(at);
		EngineDriver.Step();
	}

	void Run()
	{
		Click(Execute);
		// This allows up to 600 frames for the run to finish.
		Assert.True(EngineDriver.RunUntil(() => !Running(), 600));
	}

	[Fact]
	public void J53_EnergySteps_SettingTheLastSelectorToTwo_FillsEveryBar_Solves()
	{
		// This click comes before OnActivatePuzzle, yet it still lights one light. The second
		// click after activation makes two.
		Click(Button(3));
		Assert.Equal(1, LightsOn(3));      // a selector lights as many lights as its value
		m_Master.OnActivatePuzzle();
		Click(Button(3));
		Assert.Equal(2, LightsOn(3));
		Run();

		Assert.Equal(1, m_Solved);
		Assert.All(m_Bars, b => Assert.True(b.IsFullyCharged()));
		// The fill child of bar 3 ends with its texture parameter z at 0.
		Assert.Equal(0f, m_Bars[3].transform.GetChild(0).GetComponent<FyMaterialModifier>().GetTextureParams().z, 3);
		Assert.All(m_Crystals, c => Assert.Same(m_On, c.sharedMaterial));
		Assert.True((bool)BootScene.Get(m_Master, "thisPuzzleWasSolved"));
		// A solving run fires only the solve event, not m_OnExecuteEnds.
		Assert.Equal(0, m_Ended);
	}

	[Fact]
	public void J53_AShortBarReopensThePuzzle_SelectorsAreLockedDuringARun_AndFullBarsWrapToOne()
	{
		m_Master.OnActivatePuzzle();
		Click(Execute);
		// The selector is clicked after execute, while the run is going. The run still ends
		// without a solve, fires m_OnExecuteEnds once, leaves bar 3 showing 1 and lights only the
		// first crystal.
		Click(Button(3));
		Assert.True(EngineDriver.RunUntil(() => !Running(), 600));

		Assert.Equal(0, m_Solved);
		Assert.Equal(1, m_Ended);
		Assert.Equal(1, m_Bars[3].m_displayedCharge);
		Assert.Same(m_On, m_Crystals[0].sharedMaterial);
		Assert.NotSame(m_On, m_Crystals[1].sharedMaterial);

		// Full bars take two more steps: past the last notch to one, then full again.
		Run();
		Assert.Equal(1, m_Solved);
		Assert.All(m_Bars, b => Assert.True(b.IsFullyCharged()));
	}
}
