/*
 * Shows an end-of-level card by playing a fixed sequence once StartSequence is called. The header
 * key is applied at once, then one coroutine fades in the background group, then the black group,
 * then ticks the body text, and finally fades in the continue button. Each step starts only after
 * the previous one finishes. Awake wires the continue button to the m_OnContinuePressed action and
 * assigns the background sprite.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Note that we are only taking localization keys, so please be aware.
/// </summary>
public class EndOfLevelCard : MonoBehaviour
{
	public CanvasGroup m_BackgroundCG;
	public CanvasGroup m_BlackCG;
	public CanvasGroup m_ContinueButtonCG;
	public Image m_BackgroundGraphic;
	public Sprite m_BackgroundImage;
	public FyStringKeyValueAsset m_HeaderKey;
	public FyStringKeyValueAsset m_BodyKey;
	public FyLocalizationRegistrar m_Header;
	public UITextTicker m_BodyTextTicker;
	public Button m_ContinueButton;
	public FyAction m_OnContinuePressed;
	public float m_CGFadeTime = 2f;

	private void Awake()
	{
		m_ContinueButton.onClick.AddListener(OnContinuePressed);
		m_BackgroundGraphic.sprite = m_BackgroundImage;
	}

	private void OnContinuePressed()
	{
		m_OnContinuePressed.Invoke();
	}

	public void StartSequence()
	{
		m_Header.SetLocalizationKey(m_HeaderKey);
		StartCoroutine(DoSequence());
	}

	private IEnumerator FadeInCanvasGroup(CanvasGroup group)
	{
		float fT = 0f;

		while (fT < 1f)
		{
			// Progress grows by frame time over m_CGFadeTime. With 2 seconds at 60 fps, each frame
			// adds about 0.0083, so alpha reaches 1 after about 2 seconds. The clamp makes the
			// final alpha exactly 1.
			fT += Time.deltaTime / m_CGFadeTime;
			fT = Mathf.Clamp01(fT);

			group.alpha = fT;

			yield return null;
		}

		// Input is enabled only once the group is fully opaque.
		group.interactable = true;
		group.blocksRaycasts = true;
	}

	private IEnumerator TickText(UITextTicker textTicker)
	{
		m_BodyTextTicker.SetLocalizationAsset(m_BodyKey);
		m_BodyTextTicker.Begin();

		// Holds the sequence here until the ticker reports that it has stopped, so the continue
		// button fades in only after the text ends.
		while (m_BodyTextTicker.IsTicking)
		{
			yield return null;
		}
	}

	private IEnumerator DoSequence()
	{
		yield return StartCoroutine(FadeInCanvasGroup(m_BackgroundCG));
		yield return StartCoroutine(FadeInCanvasGroup(m_BlackCG));
		yield return StartCoroutine(TickText(m_BodyTextTicker));
		yield return StartCoroutine(FadeInCanvasGroup(m_ContinueButtonCG));
	}
}
