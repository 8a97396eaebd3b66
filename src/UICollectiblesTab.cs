/*
 * Builds and shows the collectibles tab. Awake creates one segment per system segment and one
 * element per collectible, and registers itself for selection callbacks. After a frame, it
 * refreshes the layout and the collected count. Activate refreshes and slides the segments in;
 * Deactivate hides the tab. Selecting an element disables input on the main group until that
 * element is deselected.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UICollectiblesTab : MonoBehaviour
{
	[SerializeField] private CanvasGroup m_MainGroup;
	[SerializeField] private RectTransform m_RootTransform;
	[SerializeField] private PzCollectibleSystemAsset m_CollectibleSystem;
	[SerializeField] private PzGameSerializationAsset m_SerializationAsset;
	[SerializeField] private GameObject m_SegmentPrefab;
	[SerializeField] private GameObject m_ElementPrefab;
	[SerializeField] private int m_SegmentSpacing;
	[SerializeField] private AnimationCurve m_EntryCurve;
	[SerializeField] private Text m_CounterText;
	[SerializeField] private Button[] m_CloseCollectibleInspectButtons;
	[SerializeField] private FyAction m_CloseCollectiblesAction;

	[SerializeField] private float m_EntryTimePerGroup = 0.15f;

	private RectTransform[] m_SegmentTransforms;
	private CanvasGroup[] m_SegmentGroups;
	private Coroutine m_EntryRoutine;
	private List<UICollectibleElement> m_CollectibleElements = new List<UICollectibleElement>();

	private UICollectibleElement m_SelectedElement;

	private WaitForEndOfFrame m_Wait = new WaitForEndOfFrame();

	private void Awake()
	{
		Initialize();
	}

	private void Initialize()
	{
		m_SegmentTransforms = new RectTransform[m_CollectibleSystem.Segments.Length];
		m_SegmentGroups = new CanvasGroup[m_CollectibleSystem.Segments.Length];

		for (int i = 0; i < m_CollectibleSystem.Segments.Length; i++)
		{
			// Segment arrays are index-aligned with the system's Segments array.
			m_SegmentTransforms[i] = Instantiate(m_SegmentPrefab, m_RootTransform).GetComponent<RectTransform>();
			m_SegmentGroups[i] = m_SegmentTransforms[i].GetComponent<CanvasGroup>();
			FyLocalizationRegistrar localization = m_SegmentTransforms[i].GetComponentInChildren<FyLocalizationRegistrar>();
			if (localization != null)
			{
				localization.SetLocalizationKey(m_CollectibleSystem.Segments[i].m_SegmentName);
			}

			// Elements go into the segment's first LayoutGroup child, which Refresh later measures
			// for height.
			RectTransform containerTransform = m_SegmentTransforms[i].GetComponentInChildren<LayoutGroup>().GetComponent<RectTransform>();
			int nElementCount = 0;
			foreach (Collectible collectible in m_CollectibleSystem.Segments[i].m_Collectibles)
			{
				UICollectibleElement element = Instantiate(m_ElementPrefab, containerTransform).GetComponent<UICollectibleElement>();
				element.Register(OnElementSelected, OnElementDeselected);
				// Pre-increment numbers each segment's elements from 1, labelled 01, 02 and so on.
				element.Initialize(collectible, CollectibleIndex(++nElementCount));
				m_CollectibleElements.Add(element);
			}
		}

		foreach (Button close in m_CloseCollectibleInspectButtons)
		{
			close.onClick.AddListener(StopCollectibleInspect);
		}
		// Deferred to the end of the frame, after the layout pass, so the container sizes read in
		// Refresh have been computed.
		StartCoroutine(DelayedRefresh());
	}

	private void StopCollectibleInspect ()
	{
		if (m_SelectedElement != null)
		{
			m_SelectedElement.OnElementDeselected ();
		}
	}

	public void Refresh()
	{
		// Starts 64 units down, and each segment goes below the previous one plus spacing. With
		// heights 200 and spacing 10, the first segment sits at -74 and the second at -306, since
		// fHeight becomes 296.
		float fHeight = 64;
		int nObtainedCount = 0;
		int nCollectibleCount = 0;

		foreach (RectTransform segmentTransform in m_SegmentTransforms)
		{
			float fSegmentHeight = segmentTransform.GetComponentInChildren<LayoutGroup>().GetComponent<RectTransform>().sizeDelta.y;
			segmentTransform.sizeDelta = new Vector2(segmentTransform.sizeDelta.x, fSegmentHeight);
			segmentTransform.anchoredPosition = new Vector2(segmentTransform.anchoredPosition.x, -fHeight - m_SegmentSpacing);
			fHeight += fSegmentHeight + 32;
		}

		m_RootTransform.sizeDelta = new Vector2(m_RootTransform.sizeDelta.x, fHeight);
		// The root is moved down by its full height.
		m_RootTransform.anchoredPosition = new Vector2(0, -fHeight);

		// Counts every element and how many are collected, for the counter text.
		foreach (UICollectibleElement element in m_CollectibleElements)
		{
			++nCollectibleCount;
		    bool bCollected = m_SerializationAsset.IsCollected(element.Collectible);
			element.Refresh(bCollected);
			if (bCollected)
			{
				++nObtainedCount;
			}
		}

		m_CounterText.text = string.Format("{0}/{1}", nObtainedCount, nCollectibleCount);
	}

	private IEnumerator SlideEntry()
	{
		m_MainGroup.alpha = 1.0f;
		m_MainGroup.interactable = true;
		m_MainGroup.blocksRaycasts = true;

		// All segments start a quarter of the first segment's width to the right and fully
		// transparent.
		float fOuterPosition = m_SegmentTransforms[0].rect.width / 4f;
		for (int i = 0; i < m_SegmentTransforms.Length; ++i)
		{
			m_SegmentGroups[i].alpha = 0f;
			m_SegmentTransforms[i].anchoredPosition = new Vector2(fOuterPosition, m_SegmentTransforms[i].anchoredPosition.y);
		}

		// Lets the last segment finish. With 4 segments and 0.15, the total is 0.15 + 4 × 0.045 =
		// 0.33 seconds, and the last segment starts at 0.135 and ends at 0.285.
		float fTotalTime = m_EntryTimePerGroup + (m_SegmentGroups.Length) * 0.3f * m_EntryTimePerGroup;

		float fT = 0f;
		while (fT < fTotalTime)
		{
			fT = Mathf.Clamp(fT + Time.deltaTime, 0, fTotalTime);
			for (int i = 0; i < m_SegmentTransforms.Length; ++i)
			{
				// 0.3f and fProgress here are just for cosmetic effect while also making group spawn -after- entirety of element group.

				float fDelay = i * m_EntryTimePerGroup * 0.3f;
				// Mathf.Lerp clamps its t to 0–1. A segment holds at the curve's start value
				// before its delay and at its end value once its window has passed.
				float fProgress = m_EntryCurve.Evaluate(Mathf.Lerp(0, 1, (fT - fDelay) / m_EntryTimePerGroup));

				m_SegmentTransforms[i].anchoredPosition = new Vector2(Mathf.Lerp(fOuterPosition, 0, fProgress), m_SegmentTransforms[i].anchoredPosition.y);
				m_SegmentGroups[i].alpha = fProgress;
			}

			// Advances one frame per loop.
			yield return m_Wait;
		}
	}

	private IEnumerator DelayedRefresh()
	{
		yield return m_Wait;
		Refresh();
	}

	private void OnElementSelected(UICollectibleElement element)
	{
		m_SelectedElement = element;

		// deny changing partway through - but keep the current element selected
		m_MainGroup.interactable = false;
		m_MainGroup.blocksRaycasts = false;
	}

	private void OnElementDeselected(UICollectibleElement element)
	{
		m_SelectedElement = null;

		// allow changing partway through, choosing a new element
		m_MainGroup.interactable = true;
		m_MainGroup.blocksRaycasts = true;
	}

	private string CollectibleIndex(int index)
	{
		// Pads single digits with a zero: 7 becomes "07" and 12 stays "12".
		if (index < 10)
		{
			return "0" + index;
		}
		else
		{
			return index.ToString();
		}
	}

	public void Activate()
	{
		Refresh();
		m_EntryRoutine = StartCoroutine(SlideEntry());
	}

	public void Deactivate()
	{
		// Stops the slide so it cannot keep moving segments after the tab is hidden.
		if (m_EntryRoutine != null)
		{
			StopCoroutine(m_EntryRoutine);
		}

		m_MainGroup.alpha = 0f;
		m_MainGroup.interactable = false;
		m_MainGroup.blocksRaycasts = false;
	}
}
