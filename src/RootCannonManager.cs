/*
 * Turns a signed rotation velocity into ring spins and a two-stage crystal charge, and drives an
 * animator blend value across three thirds. Positive velocity spins the inner ring and negative
 * velocity spins the outer ring, and both feed UpdateChargeProgress. The first charge maps the
 * blend to 0–1/3 and the second charge to 1/3–2/3. Shoot progress eases the blend through 2/3–1.
 * Update also publishes a normalised rotation speed and the mean charge to audio assets. OnEnable
 * zeroes the blend and fires the Charge-Begin trigger one frame later.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RootCannonManager : MonoBehaviour
{
    [Header("Object References"), Tooltip("Reference to the transform that makes the outer ring rotate."), SerializeField]
    Transform m_OuterRotation;
    [Tooltip("Reference to the transform that makes the inner ring rotate."), SerializeField]
    Transform m_InnerRotation;

    [Tooltip("Reference to the float asset that contains the input rotation value."), SerializeField]
    FyFloatAsset m_RotationValue;
    [Tooltip("Reference to the float asset that contains the input rotation velocity."), SerializeField]
    FyFloatAsset m_RotationVelocity;
    [Tooltip("Reference to the float asset that contains the charge progress of the first set of crystals. This value will be kept in the range [0;1]."), SerializeField]
    FyFloatAsset m_FirstChargeProgress;
    [Tooltip("Reference to the float asset that contains the charge progress of the second set of crystals. This value will be kept in the range [0;1]."), SerializeField]
    FyFloatAsset m_SecondChargeProgress;
    [Tooltip("Reference to the float asset that contains the charge progress of the shot. This value will be kept in the range [0;1]."), SerializeField]
    FyFloatAsset m_ShootProgress;
    [SerializeField]
    Animator m_Animator;

    [Header("Tweakables"), Tooltip("How fast does the outer ring rotate compared to the input rotation. A value of 1 means one-to-one mapping with rotation speed, less than 1 is slower and larger than 1 is faster."), SerializeField]
    float m_OuterRotationSpeed;
    [Tooltip("How fast does the inner ring rotate compared to the input rotation. A value of 1 means one-to-one mapping with rotation speed, less than 1 is slower and larger than 1 is faster."), SerializeField]
    float m_InnerRotationSpeed;
    [Tooltip("How fast does the crystals rotate around the cannon. This value is scaled by 'Shoot Progress'."), SerializeField]
    float m_CrystalsShootRotationSpeed;
    [Tooltip("How fast does the cannon charge."), SerializeField]
    float m_ChargeSpeed;
    [Tooltip("How fast does the cannon decharge."), SerializeField]
    float m_DechargeSpeed;

    [Header("Audio")]
    [SerializeField]
    FyFloatAsset m_AudioRotationSpeed;
    [SerializeField]
    float m_MaxAudioRotationSpeed;
    [SerializeField]
    FyFloatAsset m_AudioChargeProgress;

    int m_ChargeBeginHash;
    int m_ChargeBlendHash;
    /// <summary>
    /// The last blend sent to the animator. Both Update and UpdateChargeProgress write it, and
    /// MoveTowards steps from it.
    /// </summary>
    float m_ChargeBlendValue;

    void Start()
    {
        m_ChargeBeginHash = Animator.StringToHash("Charge-Begin");
        m_ChargeBlendHash = Animator.StringToHash("Charge-Blend");
    }

    private void OnEnable()
    {
        // The blend restarts from zero on every enable, so the shot stage eases up from the start
        // rather than resuming.
        m_ChargeBlendValue = 0;

        StartCoroutine(InitalizeAnimator());
    }

    IEnumerator InitalizeAnimator()
    {
        if (m_Animator != null)
        {
            // On the first enable, OnEnable runs before Start. Waiting one frame ensures Start has
            // already computed m_ChargeBeginHash before the trigger is set.
            yield return null;

            m_Animator.SetTrigger(m_ChargeBeginHash);
        }
    }

    void Update()
    {
        // The inner ring's Z angle drops by velocity × speed × deltaTime. For example, a velocity
        // of 30 with speed 2 at 0.02 s lowers it by 1.2 degrees. A velocity of exactly zero skips
        // both branches, so charge does not change.
        if (m_RotationVelocity.Get() > 0)
        {
            //Rotate Inner Ring
            m_InnerRotation.localRotation = Quaternion.Euler(m_InnerRotation.localEulerAngles.x, m_InnerRotation.localEulerAngles.y, m_InnerRotation.localEulerAngles.z - m_RotationVelocity.Get() * m_InnerRotationSpeed * Time.deltaTime);

            //Clockwise
            UpdateChargeProgress(false);
        }
        else if (m_RotationVelocity.Get() < 0)
        {
            //Rotate Outer Ring
            m_OuterRotation.localRotation = Quaternion.Euler(m_OuterRotation.localEulerAngles.x, m_OuterRotation.localEulerAngles.y, m_OuterRotation.localEulerAngles.z - m_RotationVelocity.Get() * m_OuterRotationSpeed * Time.deltaTime);

            //Counter-Clockwise
            UpdateChargeProgress(true);
        }

        if (m_AudioRotationSpeed != null)
        {
            // Speed is normalised against the maximum and clamped. For example, a velocity of -50
            // with a maximum of 100 gives 0.5.
            m_AudioRotationSpeed.Set(Mathf.Clamp01(Mathf.Abs(m_RotationVelocity.Get()) / m_MaxAudioRotationSpeed));
        }

        if (m_AudioChargeProgress != null)
        {
            // The audio receives the average of both charge stages, which runs from 0 to 1.
            m_AudioChargeProgress.Set((m_FirstChargeProgress.Get() + m_SecondChargeProgress.Get()) * 0.5f);
        }

        if (m_ShootProgress.Get() > 0)
        {
            // The target is 2/3 plus a third of shoot progress, and MoveTowards limits the change
            // to 1 per second. For example, a shoot progress of 0.5 targets about 0.833.
            m_ChargeBlendValue = Mathf.MoveTowards(m_ChargeBlendValue, (m_ShootProgress.Get() / 3.0f) + (2.0f / 3.0f), Time.deltaTime);
            m_Animator.SetFloat(m_ChargeBlendHash, m_ChargeBlendValue);
        }
        else if (m_SecondChargeProgress.Get() >= 1.0f)
        {
            // Once the second charge is full and no shot is in progress, the blend eases back to
            // 2/3.
            m_ChargeBlendValue = Mathf.MoveTowards(m_ChargeBlendValue, (2.0f / 3.0f), Time.deltaTime);
            m_Animator.SetFloat(m_ChargeBlendHash, m_ChargeBlendValue);
        }
    }

    /// <summary>
    /// counterClockwise is true when velocity is negative. Once the first charge is full its branch
    /// never runs again, so the stages only move forward here.
    /// </summary>
    void UpdateChargeProgress(bool counterClockwise)
    {
        float firstChargeProgress = m_FirstChargeProgress.Get();
        float secondChargeProgress = m_SecondChargeProgress.Get();

        //First set of crystals needs to get charged before we can start on the second.
        if (firstChargeProgress < 1.0f)
        {
            //Just charge up
            float chargeSpeed = counterClockwise ? m_ChargeSpeed : m_DechargeSpeed;
            // The velocity is negated, so negative (counter-clockwise) rotation raises the first
            // charge at m_ChargeSpeed and positive rotation lowers it at m_DechargeSpeed. For
            // example, a velocity of -20 with a charge speed of 0.01 at 0.02 s adds 0.004.
            float newChargeProgress = Mathf.Clamp01(firstChargeProgress + Time.deltaTime * chargeSpeed * -m_RotationVelocity.Get());
            m_FirstChargeProgress.Set(newChargeProgress);

            // Uses the progress read before this frame's change, so the blend trails the stored
            // value by one frame and stays within 0 to 1/3.
            m_ChargeBlendValue = firstChargeProgress / 3.0f;
            m_Animator.SetFloat(m_ChargeBlendHash, m_ChargeBlendValue);
        }
        //Once all crystals are charged the last charge peace needs to be charged by rotation the outer ring.
        //This is done cause we want a direct 1-1 feedback input with the inner ring cause its
        //way easier to manipulate.
        else if (secondChargeProgress < 1.0f)
        {
            //Just charge up
            float chargeSpeed = counterClockwise ? m_DechargeSpeed : m_ChargeSpeed;
            // The sign is not negated here, so positive velocity charges the second stage at
            // m_ChargeSpeed and negative velocity drains it at m_DechargeSpeed.
            float newSecondChargeProgress = Mathf.Clamp01(secondChargeProgress + Time.deltaTime * chargeSpeed * m_RotationVelocity.Get());
            m_SecondChargeProgress.Set(newSecondChargeProgress);

            // Offsets the second stage into the middle third, 1/3 to 2/3, again using the value
            // read before this frame's change.
            m_ChargeBlendValue = (secondChargeProgress / 3.0f) + (1.0f / 3.0f);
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
