/*
 * Drives the animator blend for the shot stage only. While shoot progress is above zero, the blend
 * eases toward 2/3 plus a third of the progress; otherwise it eases back to 2/3. Each move is
 * limited to 1 per second. OnEnable zeroes the blend and fires Charge-Begin one frame later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RootCannonShooter : MonoBehaviour
{
    [SerializeField]
    FyFloatAsset m_ShootProgress;
    [SerializeField]
    Animator m_Animator;

    int m_ChargeBeginHash;
    int m_ChargeBlendHash;
    float m_ChargeBlendValue;

    void Start()
    {
        m_ChargeBeginHash = Animator.StringToHash("Charge-Begin");
        m_ChargeBlendHash = Animator.StringToHash("Charge-Blend");
    }

    private void OnEnable()
    {
        m_ChargeBlendValue = 0;

        StartCoroutine(InitalizeAnimator());
    }

    IEnumerator InitalizeAnimator()
    {
        if (m_Animator != null)
        {
            // OnEnable runs before Start on the first enable, so waiting a frame ensures the
            // trigger hash has been computed.
            yield return null;

            m_Animator.SetTrigger(m_ChargeBeginHash);
        }
    }

    void Update()
    {
        if (m_ShootProgress.Get() > 0)
        {
            m_ChargeBlendValue = Mathf.MoveTowards(m_ChargeBlendValue, (m_ShootProgress.Get() / 3.0f) + (2.0f / 3.0f), Time.deltaTime);
            m_Animator.SetFloat(m_ChargeBlendHash, m_ChargeBlendValue);
        }
        else
        {
            // Starting from 0 after enable, the blend takes about 0.67 seconds at this rate to
            // reach 2/3.
            m_ChargeBlendValue = Mathf.MoveTowards(m_ChargeBlendValue, (2.0f / 3.0f), Time.deltaTime);
            m_Animator.SetFloat(m_ChargeBlendHash, m_ChargeBlendValue);
        }
    }

    public void Activate()
    {
        //Nothing here right now 
    }

    public void Deactivate()
    {
        //Nothing here right now
    }
}
