/*
 * Shows a subtitle in a UI Text. SetSubtitle keeps the key asset and passes this component to the
 * localization system, and OnLocalized writes the text it receives. A null subtitle clears the
 * text but leaves the stored key unchanged.
 */
using UnityEngine;
using UnityEngine.UI;

public class FySubtitle : MonoBehaviour, IFyLocalize
{
    public FyLocalizationSystemAsset m_LocalizationSystem;
    public Text m_Text;
    FyStringKeyValueAsset m_Subtitle;

    protected virtual void Reset()
    {
        m_LocalizationSystem = FyTypes.FindFirstAsset<FyLocalizationSystemAsset>();
        m_Text = GetComponent<Text>();
    }

    public FyStringKeyValueAsset GetStringKeyValueAsset()
    {
        return m_Subtitle;
    }

    void SetText(string sText)
    {
        m_Text.text = sText;
    }

    public void SetSubtitle(FyStringKeyValueAsset subtitle)
    {
        if(subtitle == null)
        {
            SetText(string.Empty);
            return;
        }
        m_Subtitle = subtitle;
        m_LocalizationSystem.Localize(this);
    }

    public void OnLocalized(string sLocalizedText)
    {
        SetText(sLocalizedText);
    }
}
