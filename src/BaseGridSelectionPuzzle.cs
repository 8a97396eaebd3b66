/*
 * Grid swap puzzle. Pressing a slot selects it and highlights its neighbours, pressing a neighbour
 * swaps the two tiles, and pressing the selected slot again clears the selection. Each step runs
 * as a coroutine that raises a busy flag, and presses are dropped while any flag is set.
 * Subclasses supply the swap, the solution test and the solve animation through virtual
 * coroutines. Highlight and deselect effects play on per-tile clones of template sequences.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class BaseGridSelectionPuzzle : PzPuzzle
{
	[Header("Debug")]
	[FyExecute("DebugSolveAnimation")] public bool showReward = false;

	[Header("Sequences")]
	[SerializeField] FySequence m_SelectionHighlightSequence = null;
	[SerializeField] FySequence m_OptionHighlightSequence = null;
	[SerializeField] FySequence m_DeselectSequence = null;

	[Header("Audio")]
	[SerializeField] FyAudioPlayer m_OnSelectAudio = null;
	[SerializeField] FyAudioPlayer m_OnDeselectAudio = null;
	[SerializeField] FyAudioPlayer m_OnSwitchAudio = null;

	protected IBaseGridSelectionPuzzleSlot[] m_AllSlots;
	List<IBaseGridSelectionPuzzleSlot> m_CurrentHighlightedSlots = new List<IBaseGridSelectionPuzzleSlot>();
	IBaseGridSelectionPuzzleSlot m_CurrentSelectedSlot;
	/// <summary>
	/// Clones of m_OptionHighlightSequence, reused once they stop playing and destroyed when the
	/// puzzle completes.
	/// </summary>
	List<FySequence> m_OptionHighlightSequenceClones = new List<FySequence>();
	List<FySequence> m_DeselectSequenceClones = new List<FySequence>();
	/// <summary>
	/// Created in Initialize, under this object, if nothing has set it yet.
	/// </summary>
	protected Transform m_RotationPivotTransform;

	protected bool m_IsSelecting;
	protected bool m_IsSwapping;
	protected bool m_IsDoingCompleteAnimation;

	#region Setters / Getters
	public bool IsInteractable
	{
		get
		{
			// True while a selection, swap or solve coroutine runs, or while the puzzle asset is
			// inactive or completed; SlotTilePressed ignores presses whenever this is true.
			return m_IsSelecting || m_IsSwapping || m_IsDoingCompleteAnimation || !m_PuzzleAsset.IsActive || m_PuzzleAsset.IsCompleted;
		}
	}
	#endregion

	private void Awake()
	{
		Initialize();
	}

	public virtual void SlotTilePressed(IBaseGridSelectionPuzzleSlot slot)
	{
		Debug.Log("Pressed slot " + slot.GetTransform().name);

		if (IsInteractable)
		{
			return;
		}

		if (m_CurrentSelectedSlot == null)
		{
			Debug.Log("Select slot");
			if (m_OnSelectAudio != null)
			{
				m_OnSelectAudio.Play();
			}
			StartCoroutine(SelectSlotCoroutine(slot));
		}
		else if (m_CurrentSelectedSlot.IsSlotNeighbour(slot))
		{
			// The neighbour test runs before the equality test, so a slot that counts as its own
			// neighbour would swap rather than deselect.
			if (m_OnSwitchAudio != null)
			{
				m_OnSwitchAudio.Play();
			}
			StartCoroutine(SwapTilesInSlotsCouroutine(m_CurrentSelectedSlot, slot));
		}
		else if (slot == m_CurrentSelectedSlot)
		{
			if (m_OnDeselectAudio != null)
			{
				m_OnDeselectAudio.Play();
			}
			StartCoroutine(DeselectAll());
		}
		else
		{
			// Any other slot moves the selection there; SelectSlotCoroutine deselects the old one
			// first.
			if (m_OnSelectAudio != null)
			{
				m_OnSelectAudio.Play();
			}
			StartCoroutine(SelectSlotCoroutine(slot));
		}
	}

	protected override void OnCompleted()
	{
		base.OnCompleted();

		DestroySequenceClonesInList(m_OptionHighlightSequenceClones);
		DestroySequenceClonesInList(m_DeselectSequenceClones);
	}

	protected void HighlightSelection(GameObject go)
	{
		// The one selection sequence is retargeted rather than cloned, since only one slot is
		// selected at a time.
		ApplyGameObjectToAllEntriesInSequence(go, m_SelectionHighlightSequence);
		m_SelectionHighlightSequence.Replay();
	}

	protected void HighlightOptions(GameObject[] gos)
	{
		PlaySequenceForMultipleGameObjects(ref m_OptionHighlightSequenceClones, m_OptionHighlightSequence, gos);
	}

	protected void Deselect(GameObject[] gos)
	{
		PlaySequenceForMultipleGameObjects(ref m_DeselectSequenceClones, m_DeselectSequence, gos);
	}

	protected virtual bool CheckSolution()
	{
		return false;
	}

	protected bool IsHighlighting()
	{
		return IsAnySequenceInListPlaying(m_OptionHighlightSequenceClones);
	}

	protected bool IsDeselecting()
	{
		return IsAnySequenceInListPlaying(m_DeselectSequenceClones);
	}

	private void Initialize()
	{
		// Includes inactive children; each slot gets a reference back to this puzzle.
		m_AllSlots = GetComponentsInChildren<IBaseGridSelectionPuzzleSlot>(true);
		for (int i = 0; i < m_AllSlots.Length; i++)
		{
			m_AllSlots[i].Initialize(this);
		}

		if (m_RotationPivotTransform == null)
		{
			m_RotationPivotTransform = new GameObject("RotationPivotTransform").transform;
			m_RotationPivotTransform.parent = transform;
		}
	}

	/// <summary>
	/// Plays one template copy per non-null object, reusing idle clones and creating new ones only
	/// when none is free. The list is passed by ref because the sort below replaces it with a new
	/// list.
	/// </summary>
	private void PlaySequenceForMultipleGameObjects(ref List<FySequence> sequenceList, FySequence sequenceTemplate, GameObject[] gos)
	{
		if (sequenceList == null)
		{
			sequenceList = new List<FySequence>();
		}

		int startIndex = 0;

		if (sequenceList.Count > 0)
		{
			// The stable sort puts playing clones first. Example: [playing, idle, idle] with three
			// objects gives startIndex 1, so objects 0 and 1 reuse indices 1 and 2, and object 2
			// lands past the end and gets a new clone.
			sequenceList = sequenceList.OrderByDescending(x => x.IsPlaying()).ToList();
			// If every clone is playing, IndexOf(null) returns -1 and Max clamps it to 0; index 0
			// is playing, so new clones are added.
			startIndex = Mathf.Max(0, sequenceList.IndexOf(sequenceList.FirstOrDefault(x => !x.IsPlaying())));
		}

		for (int i = 0; i < gos.Length; i++)
		{
			// A null entry is skipped but still uses up its index, so that idle clone stays unused
			// for this call.
			if (gos[i] != null)
			{
				int actualIndex = i + startIndex;
				if (sequenceList.Count <= actualIndex || sequenceList[actualIndex].IsPlaying())
				{
					sequenceList.Add(CreateSequenceCopy(sequenceTemplate, gos[i]));
				}
				else
				{
					ApplyGameObjectToAllEntriesInSequence(gos[i], sequenceList[actualIndex]);
					sequenceList[actualIndex].Replay();
				}
			}
		}
	}

	private FySequence CreateSequenceCopy(FySequence template, GameObject targetObject, bool playSequence = true)
	{
		FySequence newSequence = Instantiate(template);
		newSequence.transform.parent = template.transform.parent;
		ApplyGameObjectToAllEntriesInSequence(targetObject, newSequence);
		if (playSequence)
		{
			newSequence.Replay();
		}
		return newSequence;
	}

	private void ApplyGameObjectToAllEntriesInSequence(GameObject go, FySequence sequence)
	{
		for (int i = 0; i < sequence.m_Entries.Length; i++)
		{
			sequence.m_Entries[i].m_Object.m_Value = go;
		}
	}

	private bool IsAnySequenceInListPlaying(List<FySequence> sequences)
	{
		for (int i = 0; i < sequences.Count; i++)
		{
			if (sequences[i].IsPlaying())
			{
				return true;
			}
		}
		return false;
	}

	private void DestroySequenceClonesInList(List<FySequence> sequences)
	{
		for (int i = 0; i < sequences.Count; i++)
		{
			Destroy(sequences[i].gameObject);
			sequences[i] = null;
		}
		sequences.Clear();
	}

	/// <summary>
	/// Called straight from a press without setting any busy flag, so presses are still accepted
	/// while it waits.
	/// </summary>
	protected IEnumerator DeselectAll()
	{
		List<GameObject> targetObjects = new List<GameObject>();
		//not always asociated with materialmodifier. Handle is separately
		if (m_CurrentSelectedSlot != null)
		{
			targetObjects.Add(m_CurrentSelectedSlot.GetCurrentTile().GetMaterialModifierGameObject());
		}

		for (int i = 0; i < m_CurrentHighlightedSlots.Count; i++)
		{
			targetObjects.Add(m_CurrentHighlightedSlots[i].GetCurrentTile().GetMaterialModifierGameObject());
		}
		Deselect(targetObjects.ToArray());

		// Waits for every deselect clone, including ones started earlier, before clearing the
		// selection.
		while (IsAnySequenceInListPlaying(m_DeselectSequenceClones))
		{
			yield return null;
		}

		m_CurrentSelectedSlot = null;
		m_CurrentHighlightedSlots.Clear();
	}

	IEnumerator SelectSlotCoroutine(IBaseGridSelectionPuzzleSlot slot)
	{
		// Set first so presses are ignored through both the deselect wait and the highlight
		// animation.
		m_IsSelecting = true;

		if (m_CurrentSelectedSlot != null)
		{
			yield return StartCoroutine(DeselectAll());
		}

		m_CurrentSelectedSlot = slot;
		HighlightSelection(slot.GetCurrentTile().GetMaterialModifierGameObject());
		// Kept so DeselectAll can later fade the same neighbour tiles.
		m_CurrentHighlightedSlots = slot.GetAllNeighbours();
		GameObject[] tileGameObjects = m_CurrentHighlightedSlots.Select(x => x.GetCurrentTile().GetMaterialModifierGameObject()).ToArray();
		HighlightOptions(tileGameObjects);

		//if the selection sequence finished, but not the neighbours, we can theoretically select a new tile. Play the option highlighting until the end
		while (m_SelectionHighlightSequence.IsPlaying() || IsAnySequenceInListPlaying(m_OptionHighlightSequenceClones))
		{
			yield return null;
		}

		m_IsSelecting = false;
	}

	IEnumerator SwapTilesInSlotsCouroutine(IBaseGridSelectionPuzzleSlot slotA, IBaseGridSelectionPuzzleSlot slotB)
	{
		m_IsSwapping = true;

		yield return StartCoroutine(PuzzleSpecificSlotSwap(slotA, slotB));

		m_IsSwapping = false;

		if (CheckSolution())
		{
			// m_IsDoingCompleteAnimation stays set during this animation, and DoComplete runs only
			// after it ends.
			yield return StartCoroutine(DoSolveAnimation());

			m_PuzzleAsset.DoComplete();
		}
	}
	protected virtual IEnumerator PuzzleSpecificSlotSwap(IBaseGridSelectionPuzzleSlot slotA, IBaseGridSelectionPuzzleSlot slotB)
	{
		yield return null;
	}

	/// <summary>
	/// Computes the end pose by rotating once and restoring, then applies degress * deltaTime /
	/// duration each frame. The frame slices need not add up to exactly degress, so the precomputed
	/// pose is set at the end. Example: 90 degrees over 0.5 s at 0.1 s frames gives 18 degrees per
	/// frame.
	/// </summary>
	protected IEnumerator RotateTransformAroundPoint(Transform targetTransform, Vector3 point, Vector3 axis, float degress, float duration)
	{
		Vector3 prevPosition = targetTransform.localPosition;
		Quaternion prevRotation = targetTransform.localRotation;

		targetTransform.RotateAround(point, axis, degress);

		Vector3 newPosition = targetTransform.localPosition;
		Quaternion newRotation = targetTransform.localRotation;

		targetTransform.localPosition = prevPosition;
		targetTransform.localRotation = prevRotation;

		float time = 0;

		while (time < duration)
		{
			time += Time.deltaTime;
			var stepSize = Time.deltaTime / duration;
			targetTransform.RotateAround(point, axis, degress * stepSize);

			yield return null;
		}

		targetTransform.localPosition = newPosition;
		targetTransform.localRotation = newRotation;
	}

	/// <summary>
	/// Uses Slerp on the clamped time fraction and then sets end exactly; with a duration of 0 or
	/// less, the transform jumps straight to end.
	/// </summary>
	protected IEnumerator MoveTransform(Transform targetTransform, Vector3 start, Vector3 end, float duration, bool local)
	{
		float time = 0;

		while (time < duration)
		{
			time += Time.deltaTime;
			var p = Mathf.Clamp01(time / duration);
			if (local)
			{
				targetTransform.localPosition = Vector3.Slerp(start, end, p);
			}
			else
			{
				targetTransform.position = Vector3.Slerp(start, end, p);
			}

			yield return null;
		}

		if (local)
		{
			targetTransform.localPosition = end;
		}
		else
		{
			targetTransform.position = end;
		}
	}

	IEnumerator DoSolveAnimation()
	{
		m_IsDoingCompleteAnimation = true;
		yield return StartCoroutine(PuzzleSpecificSolveAnimation());
		m_IsDoingCompleteAnimation = false;
	}
	protected virtual IEnumerator PuzzleSpecificSolveAnimation()
	{
		yield return null;
	}

	public void DebugSolveAnimation()
	{
		StartCoroutine(DoSolveAnimation());
	}
}
