/*
 * Builds a transition component whose roots are object assets, with the tactile panel and the
 * screen each carrying a material modifier driven by an interpolator. It then checks when the
 * puzzle content is hidden and when it is shown. The moment the puzzle root asset gets a value
 * decides when the content is hidden; the second test covers a root that already holds a value at
 * start-up.
 */
using UnityEngine;
using UnityEngine.Events;
using Xunit;

/// <summary>
/// The tactile panel gives way to its puzzle: the puzzle root's first child is hidden once the root is known,
/// then the transition shows it, fades the tactile panel's interpolators and disables the panel, dissolves the
/// screen and fires the finished event.
/// </summary>
public class J69_TactileToPuzzleTests : GameTest
{
	readonly TactileToPuzzle m_Transition;
	readonly FyGameObjectAsset m_PuzzleRoot;
	readonly GameObject m_Puzzle, m_Tactile, m_Screen;
	readonly FyMaterialModifier m_Fade, m_Dissolve;
	int m_Finished;

	/// <summary>
	/// Adds a renderer with a shader-less material and a modifier that changes either the texture
	/// or the colour, never both; the object stays inactive meanwhile so the modifier is enabled
	/// only after its flags are set.
	/// </summary>
	static FyMaterialModifier Modifier(GameObject go, bool texture)
	{
		go.SetActive(false);
		go.AddComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null);
		var modifier = go.AddComponent<FyMaterialModifier>();
		modifier.m_ModifyTexture = texture;
		modifier.m_ModifyColor = !texture;
		go.SetActive(true);
		return modifier;
	}

	/// <summary>
	/// An unnamed object asset that already holds its value, so this root is known before the
	/// transition starts.
	/// </summary>
	static FyGameObjectAsset Root(GameObject value) { var asset = Asset<FyGameObjectAsset>(); asset.SetValue(value); return asset; }

	public J69_TactileToPuzzleTests()
	{
		m_Puzzle = new GameObject("Puzzle");
		new GameObject("PuzzleContent").transform.parent = m_Puzzle.transform;
		m_Tactile = new GameObject("Tactile");
		var panel = new GameObject("Panel");
		panel.transform.parent = m_Tactile.transform;
		// The panel's colour fades toward red over 0.5 s along a straight curve; the test later
		// checks that it ends exactly red.
		m_Fade = Modifier(panel, false);
		var fade = panel.AddComponent<FyTextureColorInterpolator>();
		fade.m_TargetModifier = m_Fade;
		fade.m_AnimCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
		fade.m_AnimationTime = 0.5f;
		fade.m_TargetColor = Color.red;
		m_Screen = new GameObject("Screen");
		m_Dissolve = Modifier(m_Screen, true);
		var dissolve = m_Screen.AddComponent<FyTextureOffsetInterpolator>();
		dissolve.m_TargetModifier = m_Dissolve;
		// The screen's interpolator keeps its default duration; the test expects the z of its
		// texture params to reach 1.
		dissolve.m_AnimCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);

		var go = new GameObject("TactileToPuzzle");
		go.SetActive(false);
		m_Transition = go.AddComponent<TactileToPuzzle>();
		// Only the puzzle root is left without a value, so the test decides when that root becomes
		// known.
		m_PuzzleRoot = Asset<FyGameObjectAsset>("PuzzleRoot");
		BootScene.Set(m_Transition, "m_PuzzleRoot", m_PuzzleRoot);
		BootScene.Set(m_Transition, "m_TactileRoot", Root(m_Tactile));
		BootScene.Set(m_Transition, "m_ScreenRoot", Root(m_Screen));
		BootScene.Set(m_Transition, "m_DelayBeforeTactileDisappears", 0.5f);
		BootScene.Set(m_Transition, "m_DelayBeforeScreenDisappears", 0.5f);
		m_Transition.m_DissolveSound = go.AddComponent<FyAudioPlayer>();
		var finished = Event(() => m_Finished++);
		BootScene.Set(m_Transition, "m_TriggerOnFinished", finished);
		go.SetActive(true);
		// One step runs the transition's start-up while the puzzle root is still empty.
		EngineDriver.Step();
	}

	[Fact]
	public void J69_TactileToPuzzle_RootArrivesThenTransition_RevealsPuzzleRemovesPanelAndScreen()
	{
		GameObject content = m_Puzzle.transform.GetChild(0).gameObject;
		Assert.True(content.activeSelf);
		// Setting the root hides its first child at once, without a frame passing.
		m_PuzzleRoot.SetValue(m_Puzzle);
		Assert.False(content.activeSelf);

		m_Transition.DoTransitionToPuzzle();
		Assert.True(content.activeSelf);
		// Up to 600 frames covers both 0.5 s delays and the fades before the finished event fires.
		Assert.True(EngineDriver.RunUntil(() => m_Finished > 0, 600));
		Assert.Equal(Color.red, m_Fade.GetColor());
		Assert.Equal(1f, m_Dissolve.GetTextureParams().z);
		Assert.False(m_Tactile.activeSelf);
		Assert.False(m_Screen.activeSelf);
		Assert.Equal(1, m_Finished);

		// Clearing and then setting the root again after the transition leaves the content shown.
		m_PuzzleRoot.SetValue(null);
		m_PuzzleRoot.SetValue(m_Puzzle);
		Assert.True(content.activeSelf);
	}

	[Fact]
	public void J69_RootKnownAtStart_HidesItsContentAtOnce_AndLaterRootChangesAreNotWatched()
	{
		var go = new GameObject("Second");
		go.SetActive(false);
		var second = go.AddComponent<TactileToPuzzle>();
		BootScene.Set(second, "m_PuzzleRoot", Root(m_Puzzle));
		go.SetActive(true);
		EngineDriver.Step();
		Assert.False(m_Puzzle.transform.GetChild(0).gameObject.activeSelf);
		var other = new GameObject("Other");
		new GameObject("OtherContent").transform.parent = other.transform;
		((FyGameObjectAsset)BootScene.Get(second, "m_PuzzleRoot")).SetValue(other);
		Assert.True(other.transform.GetChild(0).gameObject.activeSelf);
	}
}
