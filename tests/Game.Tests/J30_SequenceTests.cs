/*
 * Exercises FySequence by building entries with Entry, wrapping them in a component with Sequence,
 * starting it, and stepping EngineDriver by fixed amounts, then reading back transforms, a float
 * variable, a material colour and event counts. The first test checks that the entries run one
 * after another in array order, that an invoke during play is ignored, and what Replay and Stop
 * do. The other tests check that a stop and replay in the same frame advance only once per frame,
 * and that SPEED for a rotate, variable or colour range is measured in that entry's own units.
 */
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;
using Xunit;
using A = FySequence.Action;

public class J30_SequenceTests : GameTest
{
	/// <summary>
	/// durationOrSpeed goes into m_DurationSpeedTime and is read as seconds or as units per second
	/// depending on end. Each entry gets a fresh AnimationCurve, and its m_Object is pointed at
	/// target, which may be null for event and variable entries.
	/// </summary>
	static FySequence.Entry Entry(A action, GameObject target, float durationOrSpeed, FySequence.TimeframeEnd end = FySequence.TimeframeEnd.DURATION)
	{
		var e = new FySequence.Entry { m_Action = action, m_TimeframeEnd = end, m_DurationSpeedTime = durationOrSpeed, m_Curve = new AnimationCurve() };
		e.m_Object.SetToValue(target);
		return e;
	}

	static FySequence Sequence(params FySequence.Entry[] entries)
	{
		var go = new GameObject("Sequence");
		go.SetActive(false);
		var sequence = go.AddComponent<FySequence>();
		sequence.m_Entries = entries;
		go.SetActive(true);
		return sequence;
	}

	/// <summary>A renderer whose FyMaterialModifier drives the material colour through a property block.</summary>
	static FyMaterialModifier Painted(Color color)
	{
		var go = new GameObject("Painted");
		go.SetActive(false);
		// The colour is written under the property ID that GetColorPropertyID(default) returns.
		// The modifier is added while the object is inactive, so it initialises only once the
		// renderer, material and mesh are in place.
		var material = new Material((Shader)null);
		material.SetColor(FyMaterialPropertyID.GetColorPropertyID(default), color);
		go.AddComponent<MeshRenderer>().sharedMaterial = material;
		go.AddComponent<MeshFilter>().sharedMesh = new Mesh { vertices = new Vector3[3] };
		var modifier = go.AddComponent<FyMaterialModifier>();
		go.SetActive(true);
		return modifier;
	}

	/// <summary>
	/// Allows a tolerance of ±0.001 to absorb frame-step rounding.
	/// </summary>
	static void Near(float expected, float actual) { Assert.InRange(actual, expected - 1e-3f, expected + 1e-3f); }

	[Fact]
	public void J30_Sequence_InvokedReplaysEachEntryKindInTurn_IgnoresAReplayWhilePlaying_AndStops()
	{
		int events = 0, clips = 0;
		var started = Asset<FyEventAsset>("Started");
		started.Register(new BootScene.Listener(() => events++));
		var cue = Asset<FyEventAsset>("Cue");
		cue.Register(new BootScene.Listener(() => clips++));

		var box = new GameObject("Box");
		var amount = BootScene.Variable<FyFloatAsset, float>("Amount", 0f);
		var painted = Painted(Color.black);
		var timeline = Asset<TimelineAsset>();
		timeline.durationMode = TimelineAsset.DurationMode.FixedLength;
		timeline.fixedDuration = 1;
		var clip = timeline.CreateTrack<FyEventPlayableTrack>("Events").CreateClip<FyEventPlayableClip>();
		clip.start = 0.5;
		clip.duration = 0.25;
		((FyEventPlayableClip)clip.asset).m_Behaviour.m_Events.m_Value = new Object[] { cue };
		var cutscene = new GameObject("Cutscene");
		var director = cutscene.AddComponent<PlayableDirector>();
		director.playOnAwake = false;
		director.playableAsset = timeline;

		var evt = Entry(A.EVENT, null, 0);
		evt.m_Event.m_Asset = started;
		var move = Entry(A.MOVE, box, 1);
		// A RANGE move over 1 s to y = 2 puts the box at y = 1 after the first 0.5 s step and at y
		// = 2 after the second.
		move.m_ValueType = FySequence.ValueType.RANGE;
		move.m_TargetValue = new Vector3(0, 2, 0);
		// With SPEED the 90 is degrees per second, so turning to 90 degrees takes 1 s and reads 45
		// degrees half-way through.
		var rotate = Entry(A.ROTATE, box, 90, FySequence.TimeframeEnd.SPEED);
		rotate.m_TargetValue = new Vector3(0, 90, 0);
		var scale = Entry(A.SCALE, box, 1);
		// An OFFSET of 2 on a unit scale ends at 3, the value asserted once the sequence finishes.
		scale.m_ValueType = FySequence.ValueType.OFFSET;
		scale.m_TargetValue = new Vector3(2, 2, 2);
		var variable = Entry(A.VARIABLE, null, 2);
		variable.m_Variable = amount;
		variable.m_TargetFloat = 6;
		var colour = Entry(A.COLOR, painted.gameObject, 1);
		colour.m_TargetColor = Color.red;
		var play = Entry(A.TIMELINE, cutscene, 1);
		play.m_Timeline = timeline;
		var sequence = Sequence(evt, move, rotate, scale, variable, colour, play);

		((IFyInvoke)sequence).OnInvoke(null);
		EngineDriver.Step(0.5f);
		Assert.Equal(1, events);
		Near(1, box.transform.localPosition.y);
		((IFyInvoke)sequence).OnInvoke(null);   // ignored: the move goes on
		EngineDriver.Step(0.5f);
		Assert.Equal(1, events);
		Near(2, box.transform.localPosition.y);

		EngineDriver.Step(0.5f);                // half-way through the rotation, at 90 degrees a second
		Near(45, box.transform.localEulerAngles.y);
		// This allows up to 30 half-second frames for the variable, colour and timeline entries to
		// finish.
		Assert.True(EngineDriver.RunUntil(() => !sequence.IsPlaying(), 30, 0.5f));
		Near(90, box.transform.localEulerAngles.y);
		Near(3, box.transform.localScale.x);
		Near(6, amount.Get());
		Assert.Equal(Color.red, painted.GetColor());
		Assert.Equal(1, clips);                 // the director entry played its timeline's clip

		// After Replay, the event count reaches 2 and y reads 1 again after half a second, so the
		// move starts over instead of carrying on from the 2 it reached.
		sequence.Replay();
		EngineDriver.Step(0.5f);
		Assert.Equal(2, events);
		Near(1, box.transform.localPosition.y);
		sequence.Stop();
		Assert.False(sequence.IsPlaying());
		EngineDriver.Step(0.5f);                // the frame under way still runs
		// The value is captured after the in-flight frame has run. The next frame must leave it
		// unchanged.
		var stoppedAt = box.transform.localPosition.y;
		EngineDriver.Step(0.5f);
		Assert.Equal(stoppedAt, box.transform.localPosition.y);
	}

	[Fact]
	public void J30_Sequence_StopThenReplayInOneFrame_AdvancesOnceAFrame()
	{
		var box = new GameObject("Box");
		var move = Entry(A.MOVE, box, 1);
		move.m_ValueType = FySequence.ValueType.RANGE;
		move.m_TargetValue = new Vector3(0, 2, 0);
		var sequence = Sequence(move);

		sequence.Play();
		EngineDriver.Step(0.5f);
		sequence.Stop();
		sequence.Replay();
		// If both the stopped run and the replayed run advanced, 0.25 s would carry the move to y
		// = 1. Advancing once gives 0.25 / 1 s × 2 = 0.5.
		EngineDriver.Step(0.25f);
		Near(0.5f, box.transform.localPosition.y);
	}

	[Fact]
	public void J30_Sequence_SpeedOfARotateVariableOrColourRange_IsMeasuredOnItsOwnValues()
	{
		var box = new GameObject("Box");
		var rotate = Entry(A.ROTATE, box, 90, FySequence.TimeframeEnd.SPEED);
		rotate.m_ValueType = FySequence.ValueType.RANGE;
		rotate.m_TargetValue = new Vector3(0, 90, 0);
		var amount = BootScene.Variable<FyFloatAsset, float>("Amount", 0f);
		// OFFSET 10 at 10 per second takes 1 s, so the variable reads 5 at 0.5 s.
		var variable = Entry(A.VARIABLE, box, 10, FySequence.TimeframeEnd.SPEED);
		variable.m_ValueType = FySequence.ValueType.OFFSET;
		variable.m_Variable = amount;
		variable.m_TargetFloat = 10;
		var painted = Painted(Color.black);
		// Black to red differs by 1 in the red channel, so at speed 1 the change takes 1 s and red
		// reads 0.5 at half-time.
		var colour = Entry(A.COLOR, painted.gameObject, 1, FySequence.TimeframeEnd.SPEED);
		colour.m_ValueType = FySequence.ValueType.RANGE;
		colour.m_SourceColor = Color.black;
		colour.m_TargetColor = Color.red;
		var sequences = new[] { Sequence(rotate), Sequence(variable), Sequence(colour) };

		foreach (var s in sequences) s.Play();
		EngineDriver.Step(0.5f);                // each lasts a second
		Near(45, box.transform.localEulerAngles.y);
		Near(5, amount.Get());
		Near(0.5f, painted.GetColor().r);
		Assert.All(sequences, s => Assert.True(s.IsPlaying()));
	}
}
