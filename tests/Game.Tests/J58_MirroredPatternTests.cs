using System.Linq;
using FMODUnity;
using UnityEngine;
using UnityEngine.Events;
using Xunit;

/// <summary>
/// The mirrored pattern as a scene wires it: four tiles in a row, each a press calling its tile's
/// OnPressed, a submit press calling EvaluatePuzzle, the puzzle asset's complete event as the
/// pattern's, and audio players for its cues. Tiles 0 and 2 make the pattern.
/// </summary>
public class J58_MirroredPatternTests : GameTest, System.IDisposable
{
	const string Correct = "event:/Mirror/Correct", Incorrect = "event:/Mirror/Incorrect";
	static readonly Vector3 Submit = new Vector3(0f, -2f, 5f);
	readonly InputRig m_Rig;
	readonly PzPuzzleAsset m_Asset;
	readonly MirroredPattern m_Pattern;

	static Vector3 At(int i) { return new Vector3(2f * i - 3f, 0f, 5f); }

	static FyAudioPlayer Player(GameObject go, string cue)
	{
		var player = go.AddComponent<FyAudioPlayer>();
		player.m_AudioAsset = Asset<FyAudioAsset>(cue);
		player.m_AudioAsset.m_Event = cue;
		return player;
	}

	public J58_MirroredPatternTests()
	{
		m_Rig = new InputRig();
		m_Asset = BootScene.Asset<PzPuzzleAsset>("MirroredPattern");
		m_Asset.GenerateSubAssets();
		var root = new GameObject("MirroredPattern");
		root.SetActive(false);
		m_Pattern = root.AddComponent<MirroredPattern>();
		m_Pattern.m_CorrectTileIndexes = new[] { 0, 2 };
		m_Pattern.m_CompleteEvent = m_Asset.CompleteEventAsset;
		m_Pattern.m_AudioAnyTileShown = Player(root, "event:/Mirror/Shown");
		m_Pattern.m_AudioAnyTileHidden = Player(root, "event:/Mirror/Hidden");
		m_Pattern.m_AudioCorrect = Player(root, Correct);
		m_Pattern.m_AudioIncorrect = Player(root, Incorrect);
		m_Pattern.m_Tiles = new MirroredTile[4];
		for (int i = 0; i < 4; i++)
		{
			var press = m_Rig.Interaction<FyInteractionPress>("Tile" + i, At(i));
			var tile = m_Pattern.m_Tiles[i] = press.gameObject.AddComponent<MirroredTile>();
			tile.m_PatternPuzzle = m_Pattern;
			tile.m_Press = press;
			tile.m_TurnOnSequence = press.gameObject.AddComponent<FySequence>();
			tile.m_TurnOffSequence = press.gameObject.AddComponent<FySequence>();
			tile.m_RevertSequence = press.gameObject.AddComponent<FySequence>();
			tile.m_IncorrectSequence = press.gameObject.AddComponent<FySequence>();
			tile.m_CorrectSequence = press.gameObject.AddComponent<FySequence>();
			press.m_Complete = Event(tile.OnPressed);
			press.gameObject.SetActive(true);
		}
		var submit = m_Rig.Interaction<FyInteractionPress>("Submit", Submit);
		submit.m_Complete = Event(m_Pattern.EvaluatePuzzle);
		submit.gameObject.SetActive(true);
		root.SetActive(true);
		m_Asset.DoActivate();
	}

	void System.IDisposable.Dispose()
	{
		m_Asset.DoDeactivate();
		Dispose();
	}

	/// <summary>Clicks the tiles, then submit, with a frame's pause after each click as a hand gives.</summary>
	void Press(params int[] tiles)
	{
		foreach (Vector3 at in System.Array.ConvertAll(tiles, At).Append(Submit)) { m_Rig.Click(at); EngineDriver.Step(); }
	}

	[Fact]
	public void J58_MirroredPattern_PressingTheShownTilesAndSubmitting_CompletesThePuzzle()
	{
		m_Pattern.Activate();
		Press(2, 0);
		Assert.True(m_Asset.IsCompleted);
		Assert.Contains(Correct, RuntimeManager.StartedEvents);
	}

	[Fact]
	public void J58_AWrongAttemptClearsThePresses_AndASecondPressTogglesATileOff()
	{
		m_Pattern.Activate();
		Press(0, 1);
		Assert.False(m_Asset.IsCompleted);
		Assert.Contains(Incorrect, RuntimeManager.StartedEvents);

		// Left over from the wrong attempt, 0 and 1 would toggle off here and 2 stand alone.
		Press(0, 2, 1, 1);
		Assert.True(m_Asset.IsCompleted);
	}

	[Fact]
	public void J58_DeactivatedTilesIgnorePresses_UntilThePatternIsActivatedAgain()
	{
		m_Pattern.Activate();
		m_Pattern.Deactivate();
		Press(0, 2);
		Assert.False(m_Asset.IsCompleted);

		m_Pattern.Activate();
		Press(0, 2);
		Assert.True(m_Asset.IsCompleted);
	}
}
