/*
 * Runs the transition from the tactile view to the puzzle. At Start it hides the puzzle root's
 * first child, and if the root asset has no value yet it defers this through a change callback.
 * DoTransitionToPuzzle shows that child, waits, then fades and deactivates the tactile root. After
 * a second wait it plays the dissolve sound, runs the screen's offset interpolation, deactivates
 * the screen and finally invokes m_TriggerOnFinished.
 */
using System.Collections;
using UnityEngine;

public class TactileToPuzzle : MonoBehaviour
{
    [SerializeField] FyGameObjectAsset m_PuzzleRoot;
    [SerializeField] FyGameObjectAsset m_TactileRoot;
    [SerializeField] FyGameObjectAsset m_ScreenRoot;
    private FyTextureOffsetInterpolator m_ScreenOffsetInterpolator;

    [SerializeField] FyEvent m_TriggerOnFinished;

    [Range(0,1)] public float m_testslider;

    public FyAudioPlayer m_DissolveSound;

    [Header("Timing")]
    [SerializeField] float m_DelayBeforeTactileDisappears;
    [SerializeField] float m_DelayBeforeScreenDisappears;

    private void Start()
    {
        DoBasicSetup();
    }

    private void OnRootChanged(object newObject, object oldObject, object changedBy)
    {
        // Deregisters first so the callback runs once; DoBasicSetup registers again if the value
        // is still null.
        m_PuzzleRoot.Deregister(new OnVariableChanged(OnRootChanged));
        DoBasicSetup();
    }

    private void DoBasicSetup()
    {
        if (m_PuzzleRoot.GetValue() == null)
        {
            m_PuzzleRoot.Register(new OnVariableChanged(OnRootChanged));
            return;
        }

        m_PuzzleRoot.GetValue().transform.GetChild(0).gameObject.SetActive(false);
    }

    [FyExecute("DoTransitionToPuzzle")]
    public bool test;

    public void DoTransitionToPuzzle()
    {
        StartCoroutine(DoTransitionCO());
    }

    IEnumerator DoTransitionCO()
    {
        m_PuzzleRoot.m_Value.transform.GetChild(0).gameObject.SetActive(true);
        yield return new WaitForSeconds(m_DelayBeforeTactileDisappears);
        yield return StartCoroutine(DoTactileFade());
        yield return new WaitForSeconds(m_DelayBeforeScreenDisappears);
        yield return StartCoroutine(DoScreenRemoval());
        m_TriggerOnFinished.Invoke(null);
    }

    IEnumerator DoTactileFade()
    {
        FyTextureColorInterpolator[] all = m_TactileRoot.m_Value.GetComponentsInChildren<FyTextureColorInterpolator>();
        foreach (var item in all)
        {
            item.Interpolate();
        }
        // A fixed one-second wait for the color interpolators before the root is deactivated; it
        // does not track how long they actually take.
        yield return new WaitForSeconds(1f);
        m_TactileRoot.m_Value.SetActive(false);
    }

    IEnumerator DoScreenRemoval()
    {
        m_ScreenOffsetInterpolator = m_ScreenRoot.m_Value.GetComponent<FyTextureOffsetInterpolator>();
        m_DissolveSound.Play();
        // Waits for the interpolation coroutine to finish before hiding the screen.
        yield return StartCoroutine(m_ScreenOffsetInterpolator.InterpolateCoroutine(false));
        m_ScreenRoot.m_Value.SetActive(false);
        yield return 0;
    }
}
