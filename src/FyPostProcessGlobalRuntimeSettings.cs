/*
 * Holds process-wide runtime options, here one sharpening switch, in a static instance created on
 * first read. ApplyNewCurrentSettings swaps in a copy, so later edits to the passed object do not
 * reach the current settings.
 */
using System;
using UnityEngine;

[Serializable]
public class FyPostProcessGlobalRuntimeSettings
{
    [SerializeField]
    bool m_SharpeningEnabled = true;

    public FyPostProcessGlobalRuntimeSettings()
    {
        m_SharpeningEnabled = true;
    }

    /// <summary>
    /// Copies each field; source must be non-null.
    /// </summary>
    public FyPostProcessGlobalRuntimeSettings(FyPostProcessGlobalRuntimeSettings source)
    {
        m_SharpeningEnabled = source.SharpeningEnabled;
    }

    static FyPostProcessGlobalRuntimeSettings m_CurrentSettings;
    public static FyPostProcessGlobalRuntimeSettings CurrentSettings
    {
        get
        {
            // Created on first read with sharpening on.
            if (m_CurrentSettings == null)
            {
                m_CurrentSettings = new FyPostProcessGlobalRuntimeSettings();
            }
            return m_CurrentSettings;
        }
    }

    public static void ApplyNewCurrentSettings(FyPostProcessGlobalRuntimeSettings newSettings)
    {
        m_CurrentSettings = new FyPostProcessGlobalRuntimeSettings(newSettings);
    }

    public bool SharpeningEnabled { get => m_SharpeningEnabled; set => m_SharpeningEnabled = value; }
}
