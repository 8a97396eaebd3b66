/*
 * Mirrors a shared float asset into a CanvasGroup's alpha, copying the value on enable and again
 * on each change notification while enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class PzCanvasGroupAlphaVariable : MonoBehaviour
{
    [FyRequired]
    public CanvasGroup m_CanvasGroup;

    [FyRequired]
    public FyFloatAsset m_AlphaVariable;

    private void Reset()
    {
        m_CanvasGroup = GetComponent<CanvasGroup>();
    }

    private void OnEnable()
    {
        m_AlphaVariable.Register(OnAlphaChanged);
        m_CanvasGroup.alpha = m_AlphaVariable.Get();
    }

    private void OnDisable()
    {
        m_AlphaVariable.Deregister(OnAlphaChanged);
    }

    private void OnAlphaChanged(object hNewValue, object hOldValue, UnityEngine.Object hChangedBy)
    {
        // The unboxing cast needs a boxed float; any other type throws.
        m_CanvasGroup.alpha = (float)hNewValue;
    }
}
