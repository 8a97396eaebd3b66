/*
 * One flap of the rotator puzzle, which moves through LOCKED_ON_START, ROTABLE, ON_TARGET_POSITION
 * and SOLVED. A press while locked raises the flap and allows rotation. Releasing the rotator
 * within one degree of the rotate interaction's upper endcap snaps it there and waits for a press,
 * which lowers the flap, colors its path and reports to ChangeSphereRotatorChecker.
 * OnActivateFlaps works out the enabled interaction from the status, so it is called after each
 * status change. While rotating, a coroutine maps the flap's yaw onto the path material's fill.
 */
using System.Collections;
using UnityEngine;

public class RotatorFlap : MonoBehaviour
{
    public enum FlapStatus
    {
        LOCKED_ON_START,
        ROTABLE,
        ON_TARGET_POSITION,
        SOLVED
    }

    public FyMaterialModifier m_PathMaterialModifier;
    FyInteractionRotate m_InteractionRotate;
    FyInteractionPress m_InteractionPress;

    [SerializeField] FySequence m_SequenceRaise;
    [SerializeField] FySequence m_SequenceLower;

    [Header("Path Colors")]
    [SerializeField] Color m_SolvedColor;


    [Header("Sounds")]
    [SerializeField] FyAudioAsset audio_OnUnlock;
    [SerializeField] FyAudioAsset audio_OnLock;

  
    public FlapStatus m_flapStatus;
    private void Awake()
    {
        m_InteractionRotate = GetComponentInChildren<FyInteractionRotate>();
        m_InteractionPress = GetComponentInChildren<FyInteractionPress>();
        // Both start disabled until the checker activates the flaps.
        m_InteractionPress.enabled = false;
        m_InteractionRotate.enabled = false;
    }

    public void OnActivateFlaps()
    {
        if (m_flapStatus == FlapStatus.LOCKED_ON_START || m_flapStatus == FlapStatus.ON_TARGET_POSITION)
        {
            m_InteractionRotate.enabled = false;
            m_InteractionPress.enabled = true;
        }
        if (m_flapStatus == FlapStatus.SOLVED)
        {
            m_InteractionRotate.enabled = false;
            m_InteractionPress.enabled = false;
        }
        if (m_flapStatus == FlapStatus.ROTABLE)
        {
            m_InteractionRotate.enabled = true;
            m_InteractionPress.enabled = false;
        }
    
    }

    public void OnDeactivateFlaps()
    {
        m_InteractionRotate.enabled = false;
        m_InteractionPress.enabled = false;

    }

    public void OnFlapPressed()
    {
        Debug.Log("FLAP PRESSED");
        if (m_flapStatus == FlapStatus.LOCKED_ON_START)
        {
            m_SequenceRaise.Play();
            m_flapStatus = FlapStatus.ROTABLE;
            OnActivateFlaps();
            audio_OnUnlock.Play(this.gameObject);
        }
        // A locked flap has already become ROTABLE above, so a single press can't also run this
        // branch.
        if (m_flapStatus == FlapStatus.ON_TARGET_POSITION)
        {
            m_SequenceLower.Play();
            // Reported before the status change; the checker fires its solve event on the third
            // report.
            ChangeSphereRotatorChecker.OnFlapSolved();
            m_flapStatus = FlapStatus.SOLVED;
            OnActivateFlaps();
            m_PathMaterialModifier.SetColor(m_SolvedColor);
            audio_OnLock.Play(this.gameObject);
        }


    }

    Coroutine animPathCO;
    public void OnFlapRotatorStart()
    {
        animPathCO = StartCoroutine(AnimatePathCO());
    }
    public void OnFlapRotatorReleased()
    {
        // Example: with endcap 90, a yaw of 89.4 is within tolerance and snaps to exactly 90.
        if (Mathf.Abs(m_InteractionRotate.m_Endcaps.y - transform.localEulerAngles.y) < 1)
        {
            transform.localRotation = Quaternion.Euler(0, m_InteractionRotate.m_Endcaps.y, 0);
            m_flapStatus = FlapStatus.ON_TARGET_POSITION;
            OnActivateFlaps();
        }
        // Ends the path animation started by OnFlapRotatorStart.
        StopCoroutine(animPathCO);
    }

    IEnumerator AnimatePathCO()
    {
        float previousY = 0;
        Vector4 propValue = m_PathMaterialModifier.GetTextureParams();
        Color endColor = Color.white;
        while (true)
        {
            yield return 0;
            // Writes the material only on frames where the yaw changed.
            if (previousY != transform.localEulerAngles.y)
            {
                // Example: with endcap 90 and yaw 45, z becomes 0.5.
                propValue.z = transform.localEulerAngles.y / m_InteractionRotate.m_Endcaps.y;
                m_PathMaterialModifier.SetTextureParams(propValue);
            }

            previousY = transform.localEulerAngles.y;
        }
    }
}
