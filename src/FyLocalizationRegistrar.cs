using UnityEngine.UI;
using UnityEngine;

/// <summary>
/// Registers with the localization system while enabled and writes the text it supplies into a Text
/// component.
/// </summary>
public class FyLocalizationRegistrar : MonoBehaviour, IFyLocalize
{
    [FyRequired]    public FyLocalizationSystemAsset    m_LocalizationSystem;       // localization registry
    public FyStringKeyValueAsset        m_LocalizationAsset;        // localization asset; used to query the localized text from a localization registry
    public FyComponent                  m_Text                      = new FyComponent( typeof( Text ) );  // if a text component is set - the localized text will be set to the text component instead of received in the callback





    //------------------------------------------------------------------------
    protected virtual void Reset()
    {
        // Editor defaults: the first localization system asset found, and a Text on this object if
        // there is one.
        m_LocalizationSystem = FyTypes.FindFirstAsset<FyLocalizationSystemAsset>();
        m_Text.SetToValue( GetComponent<Text>() );
    }

    //------------------------------------------------------------------------
    private void  OnEnable()
    {
        // Without a system the component never registers, so its text is never localized.
        if ( m_LocalizationSystem == null )
            return;

        m_LocalizationSystem.Register( this );
    }

	//------------------------------------------------------------------------
    private void  OnDisable()
    {
        if ( m_LocalizationSystem == null )
            return;

        m_LocalizationSystem.Deregister( this );
    }

    //------------------------------------------------------------------------
    FyStringKeyValueAsset IFyLocalize.GetStringKeyValueAsset()
    {
        return m_LocalizationAsset;
    }

    //------------------------------------------------------------------------
    void IFyLocalize.OnLocalized( string sLocalizedText )
    {
        Text LocalizedText = m_Text.Get<Text>();
        // When a Text is assigned, the supplied text is written straight into it.
        if ( LocalizedText != null )
            LocalizedText.text = sLocalizedText;
    }

    //------------------------------------------------------------------------
    public void  SetLocalizationKey( FyStringKeyValueAsset hKey )
    {
        // Assigned before Localize, so anything reading GetStringKeyValueAsset during that call
        // sees the new key.
        m_LocalizationAsset = hKey;
        
        if ( m_LocalizationAsset == null && m_Text.Get<Text>() != null )
        {
            // A null key clears an assigned text immediately; Localize is still called afterwards
            // when a system is set.
            m_Text.Get<Text>().text = string.Empty;
        }

        if ( m_LocalizationSystem == null )
            return;

        m_LocalizationSystem.Localize( this );
    }
}
