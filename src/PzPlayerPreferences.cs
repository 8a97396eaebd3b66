/*
 * Awake pushes any stored values into the localization system and the subtitle and volume assets,
 * then registers callbacks that write each later change back to PlayerPrefs and save it at once;
 * OnDestroy removes those callbacks. Because registration comes after loading, the values set
 * while loading are not written back.
 */
using UnityEngine;

/// <summary>
/// This class keeps the language, subtitle and volume settings in the player preferences
/// </summary>
public class PzPlayerPreferences : MonoBehaviour
{
  #region Editor Variables
  [SerializeField] private FyLocalizationSystemAsset m_LocalizationSystemAsset;

  [SerializeField] private FyStringAsset m_LanguageAsset;
  [SerializeField] private FyStringKeyValueAsset m_LanguagesAsset;

  [SerializeField] private FyBooleanAsset m_SubtitlesEnabledAsset;
  
  [SerializeField] private FyFloatAsset m_VolumeAsset;
  #endregion

  #region Private Variables
  private const string k_LanguageKey = "Language";
  private const string k_SubtitlesKey = "Subtitles";
  private const string k_VolumeKey = "Volume";
  #endregion

  #region Private Methods
  /// <summary>
  /// Fills empty references by asset lookup; m_LanguagesAsset is never filled here.
  /// </summary>
  void OnValidate()
  {
    if( m_LocalizationSystemAsset == null )
    {
      m_LocalizationSystemAsset = FyTypes.FindFirstAsset< FyLocalizationSystemAsset >();
    }

    if( m_LanguageAsset == null )
    {
      m_LanguageAsset = FyTypes.FindAssetWithName< FyStringAsset >( "Language" );
    }

    if( m_SubtitlesEnabledAsset == null )
    {
      m_SubtitlesEnabledAsset = FyTypes.FindAssetWithName< FyBooleanAsset >( "SubtitlesEnabled" );
    }

    if( m_VolumeAsset == null )
    {
      m_VolumeAsset = FyTypes.FindAssetWithName< FyFloatAsset >( "VolumeMaster" );
    }
  }

  void Awake()
  {
    if( PlayerPrefs.HasKey( k_LanguageKey ) )
    {
      string language = PlayerPrefs.GetString( k_LanguageKey );
      // The stored language goes to the localization system rather than to m_LanguageAsset
      // directly.
      m_LocalizationSystemAsset.SetLanguage( language );
    }
    else
    {
      // With no stored language, the system language's enum name is upper-cased, e.g. French gives
      // "FRENCH", and compared with each listed language; if none matches, the language is left
      // unchanged.
      string systemLang = Application.systemLanguage.ToString().ToUpper();
      for( int i = 0; i < m_LanguagesAsset.Count; i++ )
      {
        string lang = m_LanguagesAsset.Get( i );
        if( lang == systemLang )
        {
          m_LocalizationSystemAsset.SetLanguage( lang );
          break;
        }
      }
    }

    if( PlayerPrefs.HasKey( k_SubtitlesKey ) )
    {
      // Stored as an int; any nonzero value counts as enabled.
      bool subtitles = PlayerPrefs.GetInt( k_SubtitlesKey ) != 0;
      m_SubtitlesEnabledAsset.Set( subtitles, true, this );
    }

    if( PlayerPrefs.HasKey( k_VolumeKey ) )
    {
      float volume = PlayerPrefs.GetFloat( k_VolumeKey );
      m_VolumeAsset.Set( volume, true, this );
    }

    m_LanguageAsset.Register( SaveLanguage );
    m_SubtitlesEnabledAsset.Register( SaveSubtitles );
    m_VolumeAsset.Register( SaveVolume );
  }

  void OnDestroy()
  {
    m_LanguageAsset.Deregister( SaveLanguage );
    m_SubtitlesEnabledAsset.Deregister( SaveSubtitles );
    m_VolumeAsset.Deregister( SaveVolume );
  }

  /// <summary>
  /// Each change is flushed to disk right away through PlayerPrefs.Save.
  /// </summary>
  void SaveLanguage( object newValue, object oldValue, Object changedBy )
  {
    string language = (string)newValue;
    PlayerPrefs.SetString( k_LanguageKey, language );
    PlayerPrefs.Save();
  }

  void SaveSubtitles( object newValue, object oldValue, Object changedBy )
  {
    int subtitles = (bool)newValue ? 1 : 0;
    PlayerPrefs.SetInt( k_SubtitlesKey, subtitles );
    PlayerPrefs.Save();
  }

  void SaveVolume( object newValue, object oldValue, Object changedBy )
  {
    var volume = (float)newValue;
    PlayerPrefs.SetFloat( k_VolumeKey, volume );
    PlayerPrefs.Save();
  }
  #endregion
}
