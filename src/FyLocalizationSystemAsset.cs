using System.Collections.Generic;
using UnityEngine;

#if UNITY_EDITOR
using UnityEditor;
#endif

[CreateAssetMenu(fileName = "NewLocalizationSystem", menuName = "Example Studio/System Assets/Localization System", order = 1020)]
public class FyLocalizationSystemAsset : ScriptableObject
{
    #region Public, Static and Constant Variables

    public FyStringAsset m_Language;

    #endregion
    #region Private, Protected or Internal Variables

    private HashSet<IFyLocalize> m_aLocalizations = new HashSet<IFyLocalize>();
    private readonly string      m_sMissing       = "[!MISSING!]";

    #endregion
    #region Public and Protected Methods

    public void SetLanguage(string language)
    {
        m_Language.Set(language);   Localize();
    }
    private void OnValidate()
    {
        Localize();
    }
    public void Register(IFyLocalize l)
    {
        m_aLocalizations.Add(l);    Localize(l);
    }
    public void Deregister(IFyLocalize l)
    {
        m_aLocalizations.Remove(l);
    }
    public string Localize(FyStringKeyValueAsset localizationAsset)
    {
        if(localizationAsset == null)
            return null;

        return Find(localizationAsset);
    }
    public void Localize(IFyLocalize l)
    {
        FyStringKeyValueAsset stringKeyValueAsset = l.GetStringKeyValueAsset();
        if(stringKeyValueAsset == null)
            return;

        string value = Find(stringKeyValueAsset);
        l.OnLocalized(value != null ? value : m_sMissing);
    }
    public void Localize()
    {
        foreach(var l in m_aLocalizations)
        {
            Localize(l);
        }
    }

    #endregion
    #region Private, Protected or Internal Classes, Structs, Delegates and Enumerations

    #endregion
    #region Private, Protected or Internal Methods

    private string Find(FyStringKeyValueAsset stringKeyValueAsset)
    {
        if(stringKeyValueAsset == null)
            return string.Empty;

        string value = stringKeyValueAsset.Get(m_Language.Get());
        if(string.IsNullOrEmpty(value) == true)
            value = stringKeyValueAsset.Get(0);

        return (string.IsNullOrEmpty(value) == false) ? value : null;
    }

    #endregion
    #region Unity Callbacks

    #endregion
}
