/*
 * Defines an FMOD parameter's name, input range, sign handling and dampening. A per-instance
 * struct maps a float asset's value into 0 to 1 and eases toward it.
 */
using UnityEngine;
using System;

[Serializable]
public class FyAudioParameter
{
    [FyReadOnly]
    public string m_Name;
    [Range(0.0f, 1.0f)]
    public float m_Dampening;
    public Vector2 m_Range = new Vector2(0, 1);
    [FyToggle("Signed", "Unsigned")]
    public bool m_Signed;
}

public struct FyAudioParameterInstance
{
    private FyAudioParameter m_AudioParameter;
    private float m_LatestValue;
    private FyFloatAsset m_FloatAsset;
    private float m_Dampening;

    public float Value
    {
        get
        {
            return m_LatestValue;
        }
    }

    public string Name
    {
        get
        {
            return m_AudioParameter.m_Name;
        }
    }

    public FyAudioParameterInstance(FyAudioParameter parameter, FyFloatAsset floatAsset)
    {
        // 0 means no smoothing; otherwise this gives a rate from 20 down to 1, so dampening 0.5
        // gives 10.5.
        m_Dampening = parameter.m_Dampening == 0 ? 0 : Mathf.Lerp(20, 1, parameter.m_Dampening);
        m_LatestValue = 0;
        m_AudioParameter = parameter;
        // All fields are set before UpdateValue, which C# requires before a struct constructor
        // calls an instance method.
        m_FloatAsset = floatAsset;
        UpdateValue(0);// gets a new value right away, starting from 0
    }

    public void UpdateValue(float fFrom)
    {
        if (m_FloatAsset == null)
        {
            return;
        }

        m_LatestValue = fFrom;
        float val = m_FloatAsset.Get();

        if (!m_AudioParameter.m_Signed)
        {
            val = Mathf.Abs(val);
        }

        // Range (2, 4) and value 3 give 0.5; values outside the range clamp to 0 or 1.
        float targetVal = Mathf.Clamp01(Mathf.InverseLerp( m_AudioParameter.m_Range.x, m_AudioParameter.m_Range.y, val));

        // A rate of 10.5 and a 0.02 s frame give t = 0.21, so moving from 0 toward 1 the value
        // reaches 0.21.
        m_LatestValue = m_Dampening == 0 ? targetVal : Mathf.Lerp(Value, targetVal, m_Dampening * Time.deltaTime);

    }
}
