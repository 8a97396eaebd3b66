/*
 * Runs a hint box that widens to show text and narrows to close. The button toggles it. Expanding
 * animates the width and then runs a callback that shows the current hint, or the auto-solve offer
 * when there is none. While open, Update grows the height to fit the ticking text. The box
 * contracts on scene change, on the close event, when a puzzle opens or closes, on declining
 * auto-solve, and after the auto-close timer. m_AnimatingWidth blocks input and text changes
 * mid-animation, and m_IsExpanded changes only when a width animation finishes.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class UIAIBox : MonoBehaviour, IFyEventListener
{
	public PzHintSystemAsset m_HintSystem;
	public float m_ContractSize;
	public float m_ExpandSize;
	public float m_AnimationTime;
	public float m_SizeMargin;
	public Button m_AIButton;
	public RectTransform m_BoxRect;
	public Text m_AIText;
	public UITextTicker m_AITicker;
	public FyStringKeyValueAsset m_AutoSolveText;
	public FyStringKeyValueAsset[] m_AfterAutosolveTexts;
	public FyEventAsset m_ForceUpdateOn;
	public FyEventAsset m_CloseOn;
	public UIConfirmationWindow m_AutoSolveConfirmation;
	public FyAudioPlayer m_OpenAudio;
	public FyAudioPlayer m_CloseAudio;

	public float m_AutoCloseTime = 10f;

	private bool m_IsExpanded;
	private bool m_AnimatingWidth;
	private float m_DefaultBoxHeight;
	private bool m_AnimatingHeight;
	private Coroutine m_AutoCloseRoutine;
	private Coroutine m_WidthRoutine;
	private Coroutine m_HeightRoutine;
	private bool m_IsInPuzzle;

	/// <summary>
	/// Editor Reset callback that fills in the first hint system asset found.
	/// </summary>
	private void Reset()
	{
		m_HintSystem = FyTypes.FindFirstAsset<PzHintSystemAsset>();
	}

	private void OnEnable()
	{
		m_ForceUpdateOn.Register(this);
		m_CloseOn.Register(this);
		SceneManager.activeSceneChanged += OnSceneChanged;
	}

	private void OnDisable()
	{
		m_ForceUpdateOn.Deregister(this);
		m_CloseOn.Deregister(this);
		SceneManager.activeSceneChanged -= OnSceneChanged;
	}

	/// <summary>
	/// Snaps back to the contracted size at once, with no animation or audio, and clears every
	/// flag.
	/// </summary>
	public void ForceReset()
	{
		if (m_AutoCloseRoutine != null)
		{
			StopCoroutine(m_AutoCloseRoutine);
		}

		if (m_WidthRoutine != null)
		{
			StopCoroutine(m_WidthRoutine);
		}

		if (m_HeightRoutine != null)
		{
			StopCoroutine(m_HeightRoutine);
		}

		if (m_BoxRect != null)
		{
			m_BoxRect.sizeDelta = new Vector2(m_ContractSize, m_DefaultBoxHeight);
		}
		if (m_AITicker != null)
		{
			m_AITicker.Stop();
			m_AITicker.SetLocalizationAsset(null);
		}

		m_IsExpanded = false;
		m_AnimatingHeight = false;
		m_AnimatingWidth = false;
	}

	private void Awake()
	{
		m_AIButton.onClick.AddListener(OnAIButton);
		// The starting height is the target every height reset returns to.
		m_DefaultBoxHeight = m_BoxRect.sizeDelta.y;
	}

	private void OnSceneChanged(Scene from, Scene to)
	{
		m_HintSystem.ClearOverrideHint();
		ForceReset();
	}

	private void Update()
	{
		// Height growth is checked only while open and while no height animation is running.
		if (m_IsExpanded && !m_AnimatingHeight)
		{
			EnsureBoxHeight();
		}

		// m_IsInPuzzle records the last seen state, so the box contracts once on each transition
		// between no active puzzles and some.
		if (m_IsInPuzzle && PzPuzzleAsset.ActivePuzzleCount == 0)
		{
			// closing puzzle while open
			Contract(null);
			m_IsInPuzzle = false;
		}
		else if (!m_IsInPuzzle && PzPuzzleAsset.ActivePuzzleCount > 0)
		{
			// opening puzzle while open
			Contract(null);
			m_IsInPuzzle = true;
		}
	}

	private void EnsureBoxHeight()
	{
		// Grows the box when the text needs more than the box height minus the margin. A box of
		// 100 with margin 10 and text of 95 grows to 105.
		if (m_AIText.preferredHeight > m_BoxRect.sizeDelta.y - m_SizeMargin)
		{
			StartCoroutine(DoHeight(m_BoxRect.sizeDelta.y, m_AIText.preferredHeight + m_SizeMargin));
		}
	}

	private void StartAutoClose(float fTime)
	{
		if (m_AutoCloseRoutine != null)
		{
			StopCoroutine(m_AutoCloseRoutine);
		}

		m_AutoCloseRoutine = StartCoroutine(AutoClose(fTime));
	}

	private void OnAIButton()
	{
		// Presses are ignored while the width is animating.
		if (m_AnimatingWidth)
		{
			return;
		}

		if (m_IsExpanded)
		{
			Close();
		}
		else
		{
			Expand(ShowCurrentHint);
		}
	}

	private void ShowCurrentHint()
	{
		bool puzzleActive;
		FyStringKeyValueAsset current = m_HintSystem.GetCurrentHint(out puzzleActive);
		// With no hint available, the box shows the auto-solve text and asks for confirmation.
		if (current == null)
		{
			current = m_AutoSolveText;
			// show confirmation
			m_AutoSolveConfirmation.ShowConfirmation(m_AutoSolveText, OnAutoSolve, OnDeclineAutosovle);
		}
		SetText(current);
	}

	private void OnAutoSolve()
	{
		// The int overload of Random.Range excludes its upper bound, so any index of the array can
		// be picked.
		int textIndex = Random.Range(0, m_AfterAutosolveTexts.Length);
		SetText(m_AfterAutosolveTexts[textIndex]);
		PzPuzzleAsset.AutoSolveActivePuzzles();
		StartAutoClose(m_AutoCloseTime);
	}

	private void OnDeclineAutosovle()
	{
		Contract(null);
	}

	public void Close()
	{
		Contract(null);
	}

	public void SetText(FyStringKeyValueAsset localizedText)
	{
		if (m_AnimatingWidth)
		{
			return;
		}

		if (!m_IsExpanded)
		{
			// When closed, the box expands first and then calls this method again, once the width
			// animation has set m_IsExpanded.
			Expand(() => SetText(localizedText));
			return;
		}

		ResetHeight();
		m_AITicker.SetLocalizationAsset(localizedText);
		m_AITicker.Begin();
	}

	public void SetText(string sText)
	{
		if (m_AnimatingWidth)
		{
			return;
		}

		if (!m_IsExpanded)
		{
			Expand(() => SetText(sText));
			return;
		}

		ResetHeight();
		m_AITicker.SetNonLocalized(sText);
		m_AITicker.Begin();
	}

	private void Expand(System.Action onComplete)
	{
		if (m_AutoCloseRoutine != null)
		{
			StopCoroutine(m_AutoCloseRoutine);
		}

		m_OpenAudio.Play();

		if (m_WidthRoutine != null)
		{
			StopCoroutine(m_WidthRoutine);
		}
		// The start and end values only fix direction, speed and clamping. DoWidth reads the
		// current width each frame, so an interrupted contraction resumes from its present width.
		m_WidthRoutine = StartCoroutine(DoWidth(m_ContractSize, m_ExpandSize, onComplete, true));
	}

	private void Contract(System.Action onComplete)
	{
		m_CloseAudio.Play();
		m_AITicker.Stop();
		m_AITicker.SetLocalizationAsset(null);
		m_AutoSolveConfirmation.HideConfirmation();
		if (m_WidthRoutine != null)
		{
			StopCoroutine(m_WidthRoutine);
		}
		m_WidthRoutine = StartCoroutine(DoWidth(m_ExpandSize, m_ContractSize, onComplete, false));
		// Resets the height right away, alongside the width animation.
		ResetHeight();
	}

	private void ResetHeight()
	{
		if (m_HeightRoutine != null)
		{
			StopCoroutine(m_HeightRoutine);
		}

		m_HeightRoutine = StartCoroutine(DoHeight(m_BoxRect.sizeDelta.y, m_DefaultBoxHeight));
	}

	private IEnumerator DoWidth(float fFrom, float fTo, System.Action onComplete, bool bSetValue)
	{
		m_AnimatingWidth = true;
		while (GetShouldLerp(fFrom, fTo, m_BoxRect.sizeDelta.x))
		{
			Vector2 vSize = m_BoxRect.sizeDelta;
			float fWidth = vSize.x;
			// The step is a fixed share of the full span. From 100 to 400 over 0.5 seconds with
			// 0.02-second frames, width grows by 12 per frame.
			fWidth += (fTo - fFrom) * (Time.deltaTime / m_AnimationTime);
			ClampBetween(fFrom, fTo, ref fWidth);
			vSize.x = fWidth;
			m_BoxRect.sizeDelta = vSize;
			yield return null;
		}
		m_AnimatingWidth = false;
		// For expansion this is set true before the callback runs, so a SetText called from the
		// callback proceeds.
		m_IsExpanded = bSetValue;
		if (onComplete != null)
		{
			onComplete.Invoke();
		}
	}

	private void ClampBetween(float fFrom, float fTo, ref float fValue)
	{
		// Orders the bounds so clamping works in either direction.
		fValue = fFrom < fTo ? Mathf.Clamp(fValue, fFrom, fTo) : Mathf.Clamp(fValue, fTo, fFrom);
	}

	private bool GetShouldLerp(float fFrom, float fTo, float fValue)
	{
		// Continues while the value has not yet reached the target in the direction of travel.
		// Equal start and end values stop the loop at once.
		if (fFrom < fTo && fTo > fValue)
		{
			return true;
		}

		if (fTo < fFrom && fTo < fValue)
		{
			return true;
		}

		return false;
	}

	private IEnumerator DoHeight(float fFrom, float fTo)
	{
		m_AnimatingHeight = true;
		float fCurrent = m_BoxRect.sizeDelta.y;
		while(GetShouldLerp(fFrom, fTo, fCurrent))
		{
			// The height animation always takes about 0.05 seconds for its span, regardless of
			// m_AnimationTime.
			fCurrent += (fTo - fFrom) * Time.deltaTime / (0.05f);
			ClampBetween(fFrom, fTo, ref fCurrent);
			Vector2 vSize = m_BoxRect.sizeDelta;
			vSize.y = fCurrent;
			m_BoxRect.sizeDelta = vSize;
			yield return null;
		}
		m_AnimatingHeight = false;
	}

	private IEnumerator AutoClose(float fDuration)
	{
		yield return new WaitForSeconds(fDuration);
		Contract(null);
	}

	public void OnEvent(FyEventAsset hAsset, Component hTriggeredBy)
	{
		// Both registrations share this callback, so the asset reference tells which event fired.
		if (ReferenceEquals(hAsset, m_ForceUpdateOn))
		{
			ShowCurrentHint();
		}
		else if (ReferenceEquals(hAsset, m_CloseOn))
		{
			Contract(null);
		}
	}
}
