/*
 * String variable asset that adds append, replace and search helpers, each working on the current
 * value.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "NewString", menuName = "Example Studio/String", order = 1120)]
public class FyStringAsset : FyVariableAsset<string>
{
    public void SetValue(string sValue)
    {
        Set(sValue);
    }
    public string GetValue()
    {
        return Get();
    }
    public void Append(string sText)
    {
        // A null current value concatenates as empty, so the result is just sText.
        Set(m_Value + sText);
    }
    public void Replace(string sOld, string sNew)
    {
        Set(m_Value.Replace(sOld, sNew));
    }
    public bool StartsWith(string sText, bool bCaseless)
    {
        return m_Value.StartsWith(sText, bCaseless, null);
    }
    public bool Contains(string sSubstring)
    {
        return m_Value.Contains(sSubstring);
    }
}
