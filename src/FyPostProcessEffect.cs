/*
 * Base for keyword-driven effects. It owns a private settings copy and switches a global shader
 * keyword to match an m_Enabled flag. On each Blend it first syncs that flag from the target,
 * before subclasses interpolate.
 */
using UnityEngine;

public abstract class FyPostProcessEffect<T> where T : FyPostProcessSetting, new()
{
    protected T m_Settings;
    protected bool m_Enabled;
    protected string m_Keyword;
    public T Settings { get { return m_Settings; } set { m_Settings = value; } }
    public abstract void Apply();

    public void EnableEffect()
    {
        Shader.EnableKeyword(m_Keyword);
        m_Enabled = true;
    }

    public void DisableEffect()
    {
        Shader.DisableKeyword(m_Keyword);
        m_Enabled = false;
    }

    protected FyPostProcessEffect(T settings, string sKeyword)
    {
        // This is a fresh instance, not the caller's object. settings must be non-null, because
        // its m_Enabled is read below.
        m_Settings = new T();
        m_Keyword = sKeyword;

        if (settings.m_Enabled)
            EnableEffect();
        else
            DisableEffect();
    }

    public void ValidateState(T setting)
    {
        if (m_Enabled == setting.m_Enabled)
            return;

        m_Settings.m_Enabled = setting.m_Enabled;

        if (setting.m_Enabled)
            EnableEffect();
        else
            DisableEffect();
    }

    public virtual void Blend(T fromSettings, T toSettings, float fAtTime)
    {
        ValidateState(toSettings);
    }
}
