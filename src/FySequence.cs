/*
 * Plays a list of timed entries, each changing one thing such as a transform, an object's active
 * state, an event, a timeline, a variable asset or a material colour. Play starts the RunSequence
 * coroutine, which after each frame adds the frame time to m_PlaybackTime and hands the span since
 * the previous frame to RunSection. RunSection works out each entry's start time, calls
 * InitializeEntry once as that start is crossed to capture the from and to values and the end
 * time, then calls UpdateEntry to write the interpolated value. An entry counts as finished while
 * its m_Reference equals m_PlaybackReference, so bumping that counter clears every finished mark
 * at once.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Timeline;
using UnityEngine.Playables;
using UnityEngine.Serialization;
using UnityEngine.SceneManagement;

public class FySequence : MonoBehaviour, IFyInvoke, IFyEditorHierarchyMessage
{
	/// <summary>
	/// EVENT and ENABLE act once at their start and take no time, as does VARIABLE on a boolean
	/// asset; the other actions interpolate over their timeframe.
	/// </summary>
	public enum Action
	{
		MOVE,
		ROTATE,
		SCALE,
		EVENT,
		ENABLE,
		TIMELINE,
		VARIABLE,
		COLOR
	}

	/// <summary>
	/// Chooses the from and to values in InitializeEntry: TARGET runs from the current value to the
	/// target, OFFSET from the current value to current plus target (rotations compose), RANGE from
	/// the source to the target whatever the current state.
	/// </summary>
	public enum ValueType
	{
		TARGET,
		OFFSET,
		RANGE
	}

	/// <summary>
	/// SEQUENTIAL starts when the previous timed entry ends, DELAYED m_SequentialDelayedTime
	/// seconds later, AT_TIME at m_SequentialDelayedTime seconds on the sequence clock.
	/// </summary>
	public enum TimeframeStart
	{
		SEQUENTIAL,
		DELAYED,
		AT_TIME
	}

	/// <summary>
	/// m_DurationSpeedTime is then seconds, units per second (degrees per second for rotations), or
	/// an absolute end time on the sequence clock.
	/// </summary>
	public enum TimeframeEnd
	{
		DURATION,
		SPEED,
		AT_TIME
	}

	public enum CoordinateSpace
	{
		LOCAL,
		WORLD
	}

	public enum VariableTargetType
	{
		VALUE,
		START,
		MIN,
		MAX
	}

	public enum BooleanTargetType
	{
		VALUE,
		START,
		TOGGLE
	}

	[Serializable]
	public class Entry
	{
		public Action m_Action = Action.MOVE;
		public ValueType m_ValueType = ValueType.TARGET;
		public TimeframeStart m_TimeframeStart;
		public TimeframeEnd m_TimeframeEnd;
		public CoordinateSpace m_CoordinateSpace;
		public FyGameObject m_Object;
		public FyEvent m_Event;

		[FyToggle("Yes", "No")]
		public bool m_Enable = true;

		public TimelineAsset m_Timeline;
		/// <summary>
		/// Delay for DELAYED, absolute start for AT_TIME, unused for SEQUENTIAL.
		/// </summary>
		public float m_SequentialDelayedTime;
		public float m_DurationSpeedTime;
		public Vector3 m_SourceValue;
		public Vector3 m_TargetValue;
		/// <summary>
		/// Remaps progress from 0..1; with fewer than two keys progress stays linear, and curve
		/// values outside 0..1 overshoot moves, rotations, scales and variables.
		/// </summary>
		public AnimationCurve m_Curve;
		public FyMaterialModifier m_MaterialModifier = null;
		[Tooltip("Only Boolean, Float, and Integer assets are supported for now")]
		public UnityEngine.Object m_Variable;
		public BooleanTargetType m_BooleanTargetType;
		[FyToggle] public bool m_TargetBool;
		public VariableTargetType m_VariableTargetType;
		public float m_SourceFloat;
		public float m_TargetFloat;
		public int m_SourceInt;
		public int m_TargetInt;
		[ColorUsage(true, true)] public Color m_SourceColor = Color.white;
		[ColorUsage(true, true)] public Color m_TargetColor = Color.white;

		[NonSerialized] public PlayableDirector m_Director;
		[NonSerialized] public Vector3 m_InterpolateVA;
		[NonSerialized] public Vector3 m_InterpolateVB;
		[NonSerialized] public Quaternion m_InterpolateQA;
		[NonSerialized] public Quaternion m_InterpolateQB;
		[NonSerialized] public float m_StartTime;
		[NonSerialized] public float m_EndTime;
		/// <summary>
		/// Set to m_PlaybackReference when the entry finishes; that counter starts at 1 and this at
		/// 0, so nothing counts as finished before the first run.
		/// </summary>
		[NonSerialized] public uint m_Reference;
		[NonSerialized] public float m_InterpolateFloatA;
		[NonSerialized] public float m_InterpolateFloatB;
		[NonSerialized] public Color m_InterpolateColorA;
		[NonSerialized] public Color m_InterpolateColorB;
	}

	[FyToggle]
	public bool m_Looping;

	public Entry[] m_Entries;

	private bool m_Playing = false;
	private Coroutine m_Run;
	private float m_PlaybackTime;
	private uint m_PlaybackReference = 1;
	private WaitForEndOfFrame m_WaitForFrame = new WaitForEndOfFrame();

	public void Play()
	{
		if (enabled == false)
		{
			return;
		}

		if (m_Playing == false)
		{
			m_Playing = true;

			// A run stopped earlier in this frame has not ended yet, so it is stopped here rather
			// than left running alongside the new one.
			if (m_Run != null)
				StopCoroutine(m_Run);
			m_Run = StartCoroutine(RunSequence());
		}
	}

	/// <summary>
	/// Ignored while a run is active, so repeated invokes don't restart a sequence mid-way.
	/// </summary>
	public void Replay()
	{
		if (enabled == false)
		{
			return;
		}

		if (m_Playing == false)
		{
			Rewind();
			Play();
		}
	}

	/// <summary>
	/// Bumping the reference voids every entry's finished mark, so sequential entries again wait on
	/// the ones before them.
	/// </summary>
	public void Rewind()
	{
		m_PlaybackTime = 0.0f;
		++m_PlaybackReference;
	}

	/// <summary>
	/// Takes effect on the next step, which covers the span from the coroutine's last recorded time
	/// to this value plus the frame time; a backward jump gives an empty span that touches no
	/// entry.
	/// </summary>
	public void SetTime(float fTime)
	{
		m_PlaybackTime = fTime;
	}

	/// <summary>
	/// RunSequence tests this flag only after a full step, so a step already waiting at its yield
	/// still runs once.
	/// </summary>
	public void Stop()
	{
		m_Playing = false;
	}

	public bool IsPlaying()
	{
		return m_Playing;
	}

	private void OnDisable()
	{
		Stop();
	}

	void IFyInvoke.OnInvoke(Component hFrom)
	{
		Replay();
	}

	FyEditor.HierarchyState IFyEditorHierarchyMessage.GetHierarchyState(ref string sMessage)
	{
		if (m_Entries == null || m_Entries.Length == 0)
		{
			sMessage = "entry list is empty";
			return FyEditor.HierarchyState.WARNING;
		}

		return FyEditor.HierarchyState.EMPTY;
	}

	/// <summary>
	/// Single-frame entries end where they start, are never passed to UpdateEntry, and don't push
	/// back the start of later sequential entries.
	/// </summary>
	public static bool IsSingleFrameAction(Entry entry)
	{
		var action = entry.m_Action;
		return action == Action.EVENT || action == Action.ENABLE || entry.m_Variable is FyBooleanAsset;
	}

	//	INITIALIZATION

	private void InitializeEntry(Entry e)
	{
		var hObject = e.m_Object.Get();
		var bSingleFrameAction = IsSingleFrameAction(e);

		if (e.m_Action == Action.EVENT)
		{
			//	nothing to initialize
			e.m_Event.Invoke(this);
		}
		else if (e.m_Action == Action.ENABLE)
		{
			//	nothing to initialize
			hObject.SetActive(e.m_Enable);
		}
		else if (e.m_Action == Action.TIMELINE)
		{
			//	Initialize for interpolation
			e.m_Director = hObject.GetComponent<PlayableDirector>();
			// Manual mode keeps the director from advancing by itself; UpdateEntry sets its time
			// and evaluates it.
			e.m_Director.timeUpdateMode = DirectorUpdateMode.Manual;
			e.m_Director.time = 0.0d;
		}
		else if (e.m_Action == Action.MOVE)
		{
			//	Initialize for interpolation
			var t = hObject.transform;

			switch (e.m_ValueType)
			{
				case ValueType.TARGET:
				{
					// Reading the current position when the entry starts lets a move that follows
					// another continue from where the first one left off.
					e.m_InterpolateVA = (e.m_CoordinateSpace == CoordinateSpace.LOCAL) ? t.localPosition : t.position;
					e.m_InterpolateVB = e.m_TargetValue;
					break;
				}

				case ValueType.OFFSET:
				{
					e.m_InterpolateVA = (e.m_CoordinateSpace == CoordinateSpace.LOCAL) ? t.localPosition : t.position;
					e.m_InterpolateVB = e.m_InterpolateVA + e.m_TargetValue;
					break;
				}

				case ValueType.RANGE:
				{
					e.m_InterpolateVA = e.m_SourceValue;
					e.m_InterpolateVB = e.m_TargetValue;
					break;
				}
			}
		}
		else if (e.m_Action == Action.ROTATE)
		{
			//	Initialize for interpolation
			var t = hObject.transform;

			switch (e.m_ValueType)
			{
				case ValueType.TARGET:
				{
					e.m_InterpolateQA = (e.m_CoordinateSpace == CoordinateSpace.LOCAL) ? t.localRotation : t.rotation;
					e.m_InterpolateQB = Quaternion.Euler(e.m_TargetValue);
					break;
				}

				case ValueType.OFFSET:
				{
					e.m_InterpolateQA = (e.m_CoordinateSpace == CoordinateSpace.LOCAL) ? t.localRotation : t.rotation;
					// The offset is multiplied on the right, so it turns about the object's own
					// axes as they are at start: (0, 90, 0) is a quarter turn about its own up
					// axis.
					e.m_InterpolateQB = e.m_InterpolateQA * Quaternion.Euler(e.m_TargetValue);
					break;
				}

				case ValueType.RANGE:
				{
					e.m_InterpolateQA = Quaternion.Euler(e.m_SourceValue);
					e.m_InterpolateQB = Quaternion.Euler(e.m_TargetValue);
					break;
				}
			}
   		}
		else if (e.m_Action == Action.SCALE)
		{
			//	Initialize for interpolation
			var t = hObject.transform;

			switch (e.m_ValueType)
			{
				case ValueType.TARGET:
				{
					e.m_InterpolateVA = t.localScale;
					e.m_InterpolateVB = e.m_TargetValue;
					break;
				}

				case ValueType.OFFSET:
				{
					e.m_InterpolateVA = t.localScale;
					e.m_InterpolateVB = e.m_InterpolateVA + e.m_TargetValue;
					break;
				}

				case ValueType.RANGE:
				{
					e.m_InterpolateVA = e.m_SourceValue;
					e.m_InterpolateVB = e.m_TargetValue;
					break;
				}
			}
		}
 		else if (e.m_Action == Action.VARIABLE)
		{
			if (e.m_Variable is FyBooleanAsset fyBooleanVariable)
			{
				// set! The value, start, and toggle are the important elements for booleans.
				switch (e.m_BooleanTargetType)
				{
					case BooleanTargetType.VALUE: { fyBooleanVariable.Set(e.m_TargetBool, true, this); break; }
					case BooleanTargetType.START: { fyBooleanVariable.Set(fyBooleanVariable.m_StartingValue, true, this); break; }
					case BooleanTargetType.TOGGLE: { fyBooleanVariable.Set(!fyBooleanVariable.Get(), true, this); break; }
				}
			}
			else
			{
				switch (e.m_VariableTargetType)
				{
					case VariableTargetType.VALUE:
					{
						switch (e.m_ValueType)
						{
							case ValueType.TARGET:
							{
								if (e.m_Variable is FyFloatAsset)
								{
									e.m_InterpolateFloatA = (e.m_Variable as FyFloatAsset).Get();
									e.m_InterpolateFloatB = e.m_TargetFloat;
								}
								else if (e.m_Variable is FyIntegerAsset)
								{
									e.m_InterpolateFloatA = (e.m_Variable as FyIntegerAsset).Get();
									e.m_InterpolateFloatB = e.m_TargetInt;
								}
								break;
							}

							case ValueType.OFFSET:
							{
								if (e.m_Variable is FyFloatAsset)
								{
									e.m_InterpolateFloatA = (e.m_Variable as FyFloatAsset).Get();
									e.m_InterpolateFloatB = e.m_InterpolateFloatA + e.m_TargetFloat;
								}
								else if (e.m_Variable is FyIntegerAsset)
								{
									e.m_InterpolateFloatA = (e.m_Variable as FyIntegerAsset).Get();
									e.m_InterpolateFloatB = e.m_InterpolateFloatA + e.m_TargetInt;
								}
								break;
							}

							case ValueType.RANGE:
							{
								if (e.m_Variable is FyFloatAsset)
								{
									e.m_InterpolateFloatA = e.m_SourceFloat;
									e.m_InterpolateFloatB = e.m_TargetFloat;
								}
								else if (e.m_Variable is FyIntegerAsset)
								{
									e.m_InterpolateFloatA = e.m_SourceInt;
									e.m_InterpolateFloatB = e.m_TargetInt;
								}
								break;
							}
						}
						break;
					}

					case VariableTargetType.START:
					{
						if (e.m_Variable is FyFloatAsset)
						{
							var fyVariable = e.m_Variable as FyFloatAsset;
							e.m_InterpolateFloatA = fyVariable.Get();
							e.m_InterpolateFloatB = fyVariable.m_StartingValue;
						}
						else if (e.m_Variable is FyIntegerAsset)
						{
							var fyVariable = e.m_Variable as FyIntegerAsset;
							e.m_InterpolateFloatA = fyVariable.Get();
							e.m_InterpolateFloatB = fyVariable.m_StartingValue;
						}
						break;
					}

					case VariableTargetType.MIN:
					{
						if (e.m_Variable is FyFloatAsset)
						{
							var fyVariable = e.m_Variable as FyFloatAsset;
							e.m_InterpolateFloatA = fyVariable.Get();
							e.m_InterpolateFloatB = fyVariable.m_MinMax.x;
						}
						else if (e.m_Variable is FyIntegerAsset)
						{
							var fyVariable = e.m_Variable as FyIntegerAsset;
							e.m_InterpolateFloatA = fyVariable.Get();
							e.m_InterpolateFloatB = fyVariable.m_MinMax.x;
						}
						break;
					}

					case VariableTargetType.MAX:
					{
						if (e.m_Variable is FyFloatAsset)
						{
							var fyVariable = e.m_Variable as FyFloatAsset;
							e.m_InterpolateFloatA = fyVariable.Get();
							e.m_InterpolateFloatB = fyVariable.m_MinMax.y;
						}
						else if (e.m_Variable is FyIntegerAsset)
						{
							var fyVariable = e.m_Variable as FyIntegerAsset;
							e.m_InterpolateFloatA = fyVariable.Get();
							e.m_InterpolateFloatB = fyVariable.m_MinMax.y;
						}
						break;
					}
				}

				// The check only warns; the value still heads to the target. A zero min-max vector
				// counts as no range set.
				bool bIsWithinRange = true;

				if (e.m_Variable is FyFloatAsset)
				{
					var minMax = (e.m_Variable as FyFloatAsset).m_MinMax;
					if (minMax != Vector2.zero)
					{
						if (e.m_InterpolateFloatB < minMax.x ||
							e.m_InterpolateFloatB > minMax.y)
						{
							bIsWithinRange = false;
						}
					}
				}
				else if (e.m_Variable is FyIntegerAsset)
				{
					var minMax = (e.m_Variable as FyIntegerAsset).m_MinMax;
					if (minMax != Vector2.zero)
					{
						// The cast truncates toward zero, so a target of 10.7 is checked as 10.
						if ((int)e.m_InterpolateFloatB < minMax.x ||
							(int)e.m_InterpolateFloatB > minMax.y)
						{
							bIsWithinRange = false;
						}
					}
				}

				if (bIsWithinRange == false)
				{
					Debug.LogWarning("Sequence is trying to set a target value outside of min-max range for " + e.m_Variable.name);
				}
			}
		}
		else if (e.m_Action == Action.COLOR)
		{
			e.m_MaterialModifier = e.m_Object.Get().GetComponent<FyMaterialModifier>();
			if (e.m_MaterialModifier == null)
			{
				Debug.LogError("Object " + FyTypes.GetPath(e.m_Object.Get()) + " does not have a FyMaterialModifier Component attached - Can't execute sequence at: " + FyTypes.GetPath(gameObject));
				return;
			}

			if (e.m_ValueType == ValueType.OFFSET)
			{
				e.m_InterpolateColorA = e.m_MaterialModifier.GetColor();
				e.m_InterpolateColorB = e.m_InterpolateColorA + e.m_TargetColor;
			}
			else if (e.m_ValueType == ValueType.RANGE)
			{
				e.m_InterpolateColorA = e.m_SourceColor;
				e.m_InterpolateColorB = e.m_TargetColor;
			}
			else if (e.m_ValueType == ValueType.TARGET)
			{
				e.m_InterpolateColorA = e.m_MaterialModifier.GetColor();
				e.m_InterpolateColorB = e.m_TargetColor;
			}
		}

		// Fixed once per start from the values captured above; RunSection uses it to place the
		// next sequential entry.
		if (bSingleFrameAction)
		{
			e.m_EndTime = e.m_StartTime;
		}
		else if (e.m_TimeframeEnd == TimeframeEnd.DURATION)
		{
			e.m_EndTime = e.m_StartTime + e.m_DurationSpeedTime;
		}
		else if (e.m_TimeframeEnd == TimeframeEnd.SPEED)
		{
			if (e.m_Action == Action.MOVE || e.m_Action == Action.SCALE)
			{
				// Example: (0,0,0) to (3,4,0) at speed 2 takes 5 / 2 = 2.5 seconds.
				e.m_EndTime = e.m_StartTime + (e.m_InterpolateVB - e.m_InterpolateVA).magnitude / e.m_DurationSpeedTime;
			}
			else if (e.m_Action == Action.VARIABLE)
			{
				e.m_EndTime = e.m_StartTime + Mathf.Abs(e.m_InterpolateFloatB - e.m_InterpolateFloatA) / e.m_DurationSpeedTime;
			}
			else if (e.m_Action == Action.COLOR)
			{
				var vColorDelta = new Vector3(e.m_InterpolateColorB.r - e.m_InterpolateColorA.r,
									e.m_InterpolateColorB.g - e.m_InterpolateColorA.g,
									e.m_InterpolateColorB.b - e.m_InterpolateColorA.b);
				e.m_EndTime = e.m_StartTime + vColorDelta.magnitude / e.m_DurationSpeedTime;
			}
			else
			{
				// Remaining actions use the angle in degrees between the captured rotations: a 90
				// degree turn at speed 45 takes 2 seconds.
				e.m_EndTime = e.m_StartTime + Quaternion.Angle(e.m_InterpolateQA, e.m_InterpolateQB) / e.m_DurationSpeedTime;
			}
		}
		else if (e.m_TimeframeEnd == TimeframeEnd.AT_TIME)
		{
			// Absolute: an entry starting at 2 with m_DurationSpeedTime 5 runs for 3 seconds.
			e.m_EndTime = e.m_DurationSpeedTime;
		}
	}

	//	UPDATE

	private void UpdateEntry(Entry e)
	{
		// Only the entries that move, turn or scale the object's transform need the object.
		var hObject = e.m_Object.Get();
		if (hObject == null && (e.m_Action == Action.MOVE || e.m_Action == Action.ROTATE || e.m_Action == Action.SCALE))
		{
			return;
		}

		var t = hObject != null ? hObject.transform : null;
		// Progress through the entry: start 1, end 3, playback 2 gives 0.5; the clamp holds it at
		// 1 afterwards so the final value is written exactly.
		var fTime = Mathf.Clamp((m_PlaybackTime - e.m_StartTime) / (e.m_EndTime - e.m_StartTime), 0.0f, 1.0f);
		if (e.m_Curve.length > 1)
		{
			fTime = e.m_Curve.Evaluate(fTime);
		}

		if (e.m_Action == Action.MOVE)
		{
			if (e.m_CoordinateSpace == CoordinateSpace.LOCAL)
			{
				// Unclamped lerp lets curve values outside 0..1 overshoot the endpoints.
				t.localPosition = Vector3.LerpUnclamped(e.m_InterpolateVA, e.m_InterpolateVB, fTime);
			}
			else if (e.m_CoordinateSpace == CoordinateSpace.WORLD)
			{
				t.position = Vector3.LerpUnclamped(e.m_InterpolateVA, e.m_InterpolateVB, fTime);
			}
		}
		else if (e.m_Action == Action.ROTATE)
		{
			if (e.m_ValueType == ValueType.TARGET)
			{
				if (e.m_CoordinateSpace == CoordinateSpace.LOCAL)
				{
					t.localRotation = Quaternion.SlerpUnclamped(e.m_InterpolateQA, e.m_InterpolateQB, fTime);
				}
				else if (e.m_CoordinateSpace == CoordinateSpace.WORLD)
				{
					t.rotation = Quaternion.SlerpUnclamped(e.m_InterpolateQA, e.m_InterpolateQB, fTime);
				}
			}
			else
			{
				if (e.m_CoordinateSpace == CoordinateSpace.LOCAL)
				{
					t.localRotation = Quaternion.SlerpUnclamped(e.m_InterpolateQA, e.m_InterpolateQB, fTime);
				}
				else if (e.m_CoordinateSpace == CoordinateSpace.WORLD)
				{
					t.rotation = Quaternion.SlerpUnclamped(e.m_InterpolateQA, e.m_InterpolateQB, fTime);
				}
			}
		}
		else if (e.m_Action == Action.SCALE)
		{
			t.localScale = Vector3.LerpUnclamped(e.m_InterpolateVA, e.m_InterpolateVB, fTime);
		}
		else if (e.m_Action == Action.TIMELINE)
		{
			// Progress spans the timeline's full length, so the entry's duration sets the playback
			// speed.
			e.m_Director.time = fTime * e.m_Timeline.duration;
			e.m_Director.Evaluate();
		}
		else if (e.m_Action == Action.VARIABLE)
		{
			if (e.m_Variable is FyFloatAsset)
			{
				var fFloat = e.m_InterpolateFloatA + (e.m_InterpolateFloatB - e.m_InterpolateFloatA) * fTime;
				(e.m_Variable as FyFloatAsset).Set(fFloat, true, this);
			}
			else if (e.m_Variable is FyIntegerAsset)
			{
				// From 0 to 10 at progress 0.55 gives 5.5, written as 5.
				var fFloat = e.m_InterpolateFloatA + (e.m_InterpolateFloatB - e.m_InterpolateFloatA) * fTime;
				(e.m_Variable as FyIntegerAsset).Set((int)fFloat, true, this);
			}
		}
		else if (e.m_Action == Action.COLOR)
		{
			// Color.Lerp clamps progress, so colours never overshoot.
			e.m_MaterialModifier.SetColor(Color.Lerp(e.m_InterpolateColorA, e.m_InterpolateColorB, fTime));
		}
	}

	//	RUN

	private bool RunSection(float fSectionTimeFrom, float fSectionTimeTo, ref float fFinalEndTime)
	{
		var iEntriesCompleted = 0;
		fFinalEndTime = 0.0f;

		// The sub-span end is only ever lowered to a start strictly above the sub-span's
		// beginning, so fSectionTimeFrom always advances and the loop ends.
		while (fSectionTimeFrom < fSectionTimeTo)
		{
			var fSectionTimeStart = fSectionTimeFrom;
			var fSectionTimeEnd = fSectionTimeTo;

			//	calculate start times based on end times
			var fSequentialTime = 0.0f;

			// Example: A and B sequential, 1 second each, frame from 0.9 to 1.2. B starts at 1,
			// inside the span, so the first pass covers 0.9 to 1 and finishes A, and the second
			// covers 1 to 1.2 and starts B.
			foreach (var e in m_Entries)
			{
				switch (e.m_TimeframeStart)
				{
					case TimeframeStart.SEQUENTIAL: { e.m_StartTime = fSequentialTime; break; }
					case TimeframeStart.DELAYED: { e.m_StartTime = fSequentialTime + e.m_SequentialDelayedTime; break; }
					case TimeframeStart.AT_TIME: { e.m_StartTime = e.m_SequentialDelayedTime; break; }
				}

				if (IsSingleFrameAction(e))
				{
					continue;
				}

				//	clamp to lowest start time of current section range
				if (e.m_StartTime > fSectionTimeStart && e.m_StartTime < fSectionTimeEnd)
				{
					fSectionTimeEnd = e.m_StartTime;
				}

				fSequentialTime = e.m_EndTime;
			}

			fSectionTimeFrom = fSectionTimeEnd;

			Entry hPrevious = null;
			iEntriesCompleted = 0;

			foreach (var e in m_Entries)
			{
				// Taken before the skip below, so entries not yet started count with their start.
				fFinalEndTime = Mathf.Max(fFinalEndTime, e.m_StartTime);

				if (e.m_StartTime >= fSectionTimeEnd)
				{
					continue;
				}

				// Non-AT_TIME entries wait until the last entry handled before them has finished
				// in this playback; AT_TIME entries run on their own clock.
				if (e.m_TimeframeStart != TimeframeStart.AT_TIME && hPrevious != null && hPrevious.m_Reference != m_PlaybackReference)
				{
					continue;
				}

				//	Start?
				if (e.m_StartTime >= fSectionTimeStart && e.m_StartTime < fSectionTimeEnd)
				{
					InitializeEntry(e);
				}

				fFinalEndTime = Mathf.Max(fFinalEndTime, e.m_EndTime);

				//	Playing?
				if (IsSingleFrameAction(e) == false && fSectionTimeStart < e.m_EndTime)
				{
					UpdateEntry(e);
				}

				//	Finishing this frame
				if (fSectionTimeEnd >= e.m_EndTime)
				{
					e.m_Reference = m_PlaybackReference;

					++iEntriesCompleted;
				}

				hPrevious = e;
			}
		}

		return (iEntriesCompleted == m_Entries.Length);
	}

	private IEnumerator RunSequence()
	{
		var fPreviousPlaybackTime = m_PlaybackTime;

		while(m_Playing)
		{
			// Steps run after rendering and add the scaled frame time; a zero delta, as when the
			// time scale is 0, gives an empty span.
			yield return m_WaitForFrame;

			//	iterate time
			m_PlaybackTime += Time.deltaTime;

			//	calculate section timing information
			var fTimeReached = 0.0f;
			var bCompleted = RunSection(fPreviousPlaybackTime, m_PlaybackTime, ref fTimeReached);

			//	if sequence is finished we can loop it
			if (bCompleted)
			{
				m_Playing = m_Looping;

				if (m_Looping)
				{
					//	Set the loop time to reflect the final time that was reached - smoothens out the animation
					m_PlaybackTime -= fTimeReached;
					// Example: end reached at 3.0 with playback at 3.1 leaves 0.1 seconds; the new
					// reference clears every finished mark for the next lap.
					++m_PlaybackReference;

					// Plays that carried 0.1 seconds from zero right away, so the next lap starts
					// in this same frame.
					RunSection(0.0f, m_PlaybackTime, ref fTimeReached);
				}
			}

			fPreviousPlaybackTime = m_PlaybackTime;
		}
	}
}
