/*
 * Hold-to-charge button puzzle. Pressing starts a per-frame coroutine that adds elapsed time to
 * m_ChargeValue and feeds the normalized charge through m_ChargeCurve into the material's z
 * parameter and the hold audio float. Releasing before the solve resets the charge to zero and
 * stops the coroutine. Once the charge exceeds m_SecondsToCharge, the puzzle solves, disables its
 * collider and raises m_EventOnSolve. ExecutePowerDown separately fades z from 1 to 0 over three
 * seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ChargeSphereButtonCharger : CustomPuzzle
{
    [SerializeField] private float m_SecondsToCharge;
    [SerializeField] private float m_ChargeValue;
    [SerializeField] private Collider m_Collider;
    [SerializeField] private FyMaterialModifier m_materialMod;
    Vector4 materialParams;
    [SerializeField] private AnimationCurve m_ChargeCurve;

    [Header("AUDIO")]
    [SerializeField] FyAudioAsset audio_ButtonStart;
    [SerializeField] FyAudioPlayer audio_ButtonHold;
    [SerializeField] FyAudioAsset audio_ButtonRelease;
    [SerializeField] FyFloatAsset m_audio_HoldAmount;

    public override void Awake()
    {
        base.Awake();
        // Starts with the collider off, so the button can't be pressed until OnActivatePuzzle.
        OnDeactivatePuzzle();
        // Cached once; later only z is changed, and the other components are written back as read
        // here.
        materialParams = m_materialMod.GetTextureParams();
    }

    public override void OnActivatePuzzle()
    {
        base.OnActivatePuzzle();
        m_Collider.enabled = true;
    }

    public override void OnDeactivatePuzzle()
    {
        base.OnDeactivatePuzzle();
        m_Collider.enabled = false;
    }
    public void OnPlayerStartsPressing()
    {
        audio_ButtonStart.Play(this.gameObject);
        audio_ButtonHold.Play();
        StartCoroutine(PlayerIsPressingCO());
    }

    public void OnPlayerReleasesFinger()
    {
        // After a solve the charged look is kept instead of being reset.
        if (thisPuzzleWasSolved)
        {
            return;
        }

        m_ChargeValue = 0;
        UpdateMaterialParams(0);
        // Stops the charging loop, and also a PowerDownCo if one is running.
        StopAllCoroutines();
        audio_ButtonRelease.Play(this.gameObject);
        audio_ButtonHold.Stop();
    }

    private IEnumerator PlayerIsPressingCO()
    {
        while (true)
        {
            yield return 0;
            m_ChargeValue += Time.deltaTime;
            // Example: with m_SecondsToCharge 2 and one second held, the curve is evaluated at
            // 0.5.
            UpdateMaterialParams(m_ChargeValue / m_SecondsToCharge);
            if (m_ChargeValue > m_SecondsToCharge)
            {
                // OnSolvedByPlayer calls StopAllCoroutines, which ends this loop at its next
                // yield.
                OnSolvedByPlayer();
            }
        }
    }

    void UpdateMaterialParams(float t)
    {
        materialParams.z = m_ChargeCurve.Evaluate(t);
        m_materialMod.SetTextureParams(materialParams);
        m_audio_HoldAmount.SetValue(materialParams.z);
    }

    public override void OnSolvedByPlayer()
    {
        base.OnSolvedByPlayer();
        audio_ButtonHold.Stop();
        OnDeactivatePuzzle();
        StopAllCoroutines();     
        m_EventOnSolve.Invoke(null);
    }

    [FyExecute("ExecutePowerDown")]
    public bool PowerDown;

    public void ExecutePowerDown()
    {
        StartCoroutine(PowerDownCo());
    }

    private IEnumerator PowerDownCo()
    {
        float totalTime = 3;
        float t = 0;
        while (t<totalTime)
        {
            yield return 0;
            t += Time.deltaTime;
            // Linear fade that bypasses m_ChargeCurve and leaves the audio float unchanged; at t =
            // 1.5 it writes z = 0.5.
            materialParams.z = 1 - t / totalTime;
            m_materialMod.SetTextureParams(materialParams);
        }
    }
}
