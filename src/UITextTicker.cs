/*
 * Reveals a text one character at a time in a UI Text, at a rate taken from an integer value. A
 * tick sound plays on frames where the last shown character is not a space. The text comes from
 * SetNonLocalized or from the localization system, which the component registers with while
 * enabled. Begin clears the display and restarts the reveal; Stop halts it and clears the text.
 */
using System.Text;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class UITextTicker : MonoBehaviour, IFyLocalize
{
	[FyRequired("A localization system is required to display the correct text")]
	public FyLocalizationSystemAsset	m_LocalizationSystem;

	public Text							m_UIText;

	public FyInteger					m_CharactersPerSecond;

	public FyStringKeyValueAsset		m_LocalizationAsset;

	public FyAudioPlayer				m_TickAudio;

	private string						m_ReferenceText;

	private Coroutine					m_TickRoutine;

	private WaitForSeconds				m_Wait;

	private StringBuilder				m_StringBuilder = new StringBuilder();

	/// <summary>
	/// True while the reveal coroutine runs; it is cleared by Stop or when the reveal finishes.
	/// </summary>
	public bool IsTicking
	{
		get { return m_TickRoutine != null; }
	}

	void OnEnable()
	{
		m_LocalizationSystem.Register(this);
	}

	void OnDisable()
	{
		m_LocalizationSystem.Deregister(this);
	}

	void Reset()
	{
		m_LocalizationSystem = FyTypes.FindFirstAsset<FyLocalizationSystemAsset>();
	}

	public void Begin()
	{
		Stop();
		m_TickRoutine = StartCoroutine(TickText());
	}

	public void Stop()
	{
		if (m_TickRoutine != null)
		{
			StopCoroutine(m_TickRoutine);
			m_TickRoutine = null;
		}

		m_StringBuilder.Remove(0, m_StringBuilder.Length);
		m_UIText.text = string.Empty;
	}

	public void SetNonLocalized(string sText)
	{
		m_ReferenceText = sText;
	}

	public void SetLocalizationAsset(FyStringKeyValueAsset localizationAsset)
	{
		if (localizationAsset == null)
		{
			m_UIText.text = string.Empty;
		}

		m_LocalizationAsset = localizationAsset;
		m_LocalizationSystem.Localize(this);
	}

	private IEnumerator TickText()
	{
		string sText = string.Copy(m_ReferenceText);
		// E.g. 20 characters per second gives 0.05 s between characters.
		float fTimeBetweenCharacters = 1f / m_CharactersPerSecond.Get();
		// Both counters start at -1 so the first character shows on the first frame: at 20 per
		// second with a 0.016 s frame, the position goes from -1 to -0.68, which truncates to 0,
		// giving a difference of 1.
		float fCurrentChar = -1;
		int nDisplayedChars = -1;

		while (sText.Length > nDisplayedChars)
		{
			fCurrentChar += Time.deltaTime / fTimeBetweenCharacters;

			int iDiff = (int)fCurrentChar - nDisplayedChars;
			for (int a = 0; a < iDiff; a++)
			{
				nDisplayedChars++;

				// Stops at the end of the string when a long frame moves the position past it.
				if (nDisplayedChars >= sText.Length)
				{
					break;
				}

				m_StringBuilder.Append(sText[nDisplayedChars]);
				m_UIText.text = m_StringBuilder.ToString();
			}

			// Resyncs the count to the truncated position, including after a break at the end.
			nDisplayedChars = (int)fCurrentChar;

			if (m_TickAudio != null && m_UIText.text.Length > 0 && m_UIText.text[m_UIText.text.Length-1] != ' ') 
			{
				m_TickAudio.Play();
			}

			yield return null;
		}

		m_TickRoutine = null;
	}

	FyStringKeyValueAsset IFyLocalize.GetStringKeyValueAsset()
	{
		return m_LocalizationAsset;
	}

	/// <summary>
	/// The new text is used by the next Begin; a reveal already running keeps its own copy.
	/// </summary>
	public void OnLocalized(string sLocalizedText)
	{
		m_ReferenceText = sLocalizedText;

		if (string.IsNullOrEmpty(m_ReferenceText))
		{
			m_UIText.text = string.Empty;
		}
	}
}
