/*
 * Tracks the blue dots among this object's children and fires a completion event when a check
 * finds every one of them collected.
 */
using System.Collections.Generic;
using UnityEngine;

public class VortexAlignmentDotController : MonoBehaviour
{
    [Tooltip("Reference to event that will be invoked when all blue dots are collected.")]
    [SerializeField] private FyEventAsset m_EventOnAllBlueDotsCollected;

    private List<VortexAlignmentDot> m_RedDots = new List<VortexAlignmentDot>();
    private List<VortexAlignmentDot> m_BlueDots = new List<VortexAlignmentDot>();


    private void Awake()
    {
        // Only dots that are children at Awake are tracked, and white dots go in neither list.
        VortexAlignmentDot[] t_AllDots = GetComponentsInChildren<VortexAlignmentDot>();

        for (int i = 0; i < t_AllDots.Length; i++)
        {
            if (t_AllDots[i].DotType == VortexAlignmentDot.EDotType.RED)
            {
                m_RedDots.Add(t_AllDots[i]);
            }
            else if (t_AllDots[i].DotType == VortexAlignmentDot.EDotType.BLUE)
            {
                m_BlueDots.Add(t_AllDots[i]);
            }
        }
    }

    public void BlueDotCollected()
    {
        bool t_AllBlueDotsHaveBeenCollected = true;

        // An empty blue list counts as all collected, and every call after completion invokes the
        // event again.
        for (int i = 0; i < m_BlueDots.Count; i++)
        {
            if (!m_BlueDots[i].Collected)
            {
                t_AllBlueDotsHaveBeenCollected = false;
                break;
            }
        }

        // When all blue dots have been collected the puzzle is finished.
        if (t_AllBlueDotsHaveBeenCollected && m_EventOnAllBlueDotsCollected != null)
        {
            m_EventOnAllBlueDotsCollected.Invoke(this);
        }
    }
}
