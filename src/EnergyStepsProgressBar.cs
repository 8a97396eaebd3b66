/*
 * Drives a notched progress bar through two material modifiers: one sets the notch tiling, and its
 * first child's modifier sets the fill. CustomAwake must run before SetNotches or AdvanceChargeCO,
 * because it caches both parameter vectors and resets the fill. Each advance raises the displayed
 * charge by one, wraps past the notch count back to 1, and animates the fill from the old fraction
 * to the new one.
 */
using System.Collections;
using UnityEngine;

public class EnergyStepsProgressBar : MonoBehaviour
{
    [SerializeField] private FyMaterialModifier m_MaterialModifierNotches;
    FyMaterialModifier m_MaterialModifierProgress;

    /// <summary>
    /// The fill z runs from -10 when empty to 0 when full.
    /// </summary>
    static Vector2 m_FillBarCaps = new Vector2(-10, 0);

    public int m_displayedCharge;

    private Vector4 notchParams;
    private Vector4 fillParams;

    public float m_FillTime = 0.1f;

    int m_Notches = 1;

    [FyExecute("UpdateNotchTiling")]
    public bool update;

    [FyExecute("AdvanceChargeTest")]
    public bool advance;

    public void CustomAwake()
    {
        notchParams = m_MaterialModifierNotches.GetTextureParams();
        m_MaterialModifierProgress = m_MaterialModifierNotches.transform.GetChild(0).GetComponent<FyMaterialModifier>();
        fillParams = m_MaterialModifierProgress.GetTextureParams();
        SetProgressBarTo(0);
    }

    internal void SetNotches(int notches)
    {
        m_Notches = notches;
        UpdateNotchTiling();
    }

    public void UpdateNotchTiling()
    {
        notchParams.x = m_Notches;
        m_MaterialModifierNotches.SetTextureParams(notchParams);
    }

    public void AdvanceChargeTest()
    {
       StartCoroutine(AdvanceChargeCO());
    }
    public IEnumerator AdvanceChargeCO()
    {
        float olddisplaycharge = m_displayedCharge;
        m_displayedCharge++;

        // Wrapping from full to 1 makes the fill animate backwards across the whole bar.
        if (m_displayedCharge>m_Notches)
        {
            m_displayedCharge = 1;
        }

        float t = 0;
        while(t<m_FillTime)
        {
            yield return 0;
            t += Time.deltaTime;
            // Example: with 6 notches going from 2 to 3, halfway through the fill this passes 2.5
            // / 6 ≈ 0.417, which gives z ≈ -5.83.
            SetProgressBarTo(Mathf.Lerp(olddisplaycharge, m_displayedCharge, t / m_FillTime) / m_Notches);
        }
        yield return 0;
    }

    public bool IsFullyCharged()
    {
        return m_displayedCharge == m_Notches;
    }

    void SetProgressBarTo(float t)
    {
        // Maps 0 to -10 and 1 to 0.
        fillParams.z = t * (m_FillBarCaps.y - m_FillBarCaps.x) + m_FillBarCaps.x;
        m_MaterialModifierProgress.SetTextureParams(fillParams);
    }
}
