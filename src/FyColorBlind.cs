/*
 * Switches a global colour-blindness simulation for all shaders: a hook that runs before the first
 * scene loads resets it to no simulation, and SetColorBlindMode turns the _COLORDEFECT keyword on
 * or off and publishes the mode index.
 */
using UnityEngine;

public static class FyColorBlind
{
    const string c_ColorDefectKeyword = "_COLORDEFECT";
    const string c_DefectModeProperty = "_ColorDefectIndex";

    public enum ColorBlindMode { NoColorBlind, Protanopia, Protanomaly, Deuteranopia, Deuteranomaly, Tritanopia, Tritanomaly, Achromatopia, Achromatomaly }

    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
    static void Init()
    {
        SetColorBlindMode((int)ColorBlindMode.NoColorBlind);
    }

    public static void SetColorBlindMode(int iMode)
    {
        if (iMode == (int)ColorBlindMode.NoColorBlind)
        {
            Shader.DisableKeyword(c_ColorDefectKeyword);
        }
        else
        {
            Shader.EnableKeyword(c_ColorDefectKeyword);
        }

        // The index is sent for every mode, including 0, with no range check.
        Shader.SetGlobalInt(c_DefectModeProperty, iMode);
    }
}
