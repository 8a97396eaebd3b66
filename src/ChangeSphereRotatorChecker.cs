/*
 * Tracks the rotator flap puzzle. On Awake it collects every RotatorFlap in the scene, and
 * SetInput turns their interactions on or off together. Each flap reports a solve through the
 * static OnFlapSolved, which counts solves and fires EventSolvePuzzle when the count reaches
 * three.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


public class ChangeSphereRotatorChecker : MonoBehaviour
{
    private List<RotatorFlap> m_allRotatorFlaps;
    /// <summary>
    /// Set in Awake; the static OnFlapSolved counts on whichever instance woke last.
    /// </summary>
    static ChangeSphereRotatorChecker I;
    int currentSolvedFlaps;
    public FyEvent EventSolvePuzzle;
    int targetFlaps = 3;
   

    private void Awake()
    {
        I = this;
        m_allRotatorFlaps = FindObjectsOfType<RotatorFlap>().ToList();
    }

    public void SetInput(bool status)
    {
        foreach (var item in m_allRotatorFlaps)
        {
            if (status)
            {
                item.OnActivateFlaps();
            }
            else
            {
                item.OnDeactivateFlaps();
            }
        }
    }

    public static void OnFlapSolved()
    {
        I.currentSolvedFlaps++;

        if (I.currentSolvedFlaps == I.targetFlaps)
        {
            I.Solve();
        }
    }

    private void Solve()
    {
        EventSolvePuzzle.Invoke(null);
    }
}
