/*
 * Counts distinct outer petal ids reported through OnOuterPetalOpened. When the count reaches the
 * configured number, it plays the reveal audio, raises the reveal event and activates the opener
 * object that Awake hid. The list of ids is the only state, and nothing here clears it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class FlowerCoreController : MonoBehaviour
{
    [Tooltip("Reference to the collider gameobject that will make it possible to open the inner flower.")]
    [SerializeField] GameObject m_InnerFlowerOpener;

    [Tooltip("Reference to event that will be triggered when the inner flower is revealed.")]
    [SerializeField] FyEventAsset m_OnInnerFlowerRevealedEvent;

    [Header("Audio")]
    [Tooltip("Audio to play when the inner flower is revealed.")]
    [SerializeField] FyAudioPlayer m_RevealInnerFlowerAudio;

    [Tooltip("The amount of outer petals required to be opened before the inner flower fades in.")]
    [SerializeField] int m_OuterPetalsCount = 6;

    private List<int> m_OuterPetalsOpened = new List<int>();

    void Awake()
    {
        m_InnerFlowerOpener.SetActive(false);
    }

    public void OnOuterPetalOpened(int id)
    {
        // A repeated report of the same id is ignored, so a petal opened twice still counts once.
        if (!m_OuterPetalsOpened.Contains(id))
        {
            m_OuterPetalsOpened.Add(id);

            // Equality means the reveal fires only on the report that brings the count to
            // m_OuterPetalsCount. With 6, the sixth distinct id triggers it and a seventh does
            // nothing. A count of zero or less is never reached, because the list holds at least
            // one id at this point.
            if (m_OuterPetalsOpened.Count == m_OuterPetalsCount)
            {
                ShowInnerFlower();
            }
        }
    }

    /// <summary>
    /// The context menu entry runs the reveal directly, without any petals being counted.
    /// </summary>
    [ContextMenu("On Flower Opened")]
    void ShowInnerFlower()
    {
        if (m_RevealInnerFlowerAudio != null) { m_RevealInnerFlowerAudio.Play(); }
        if (m_OnInnerFlowerRevealedEvent != null) { m_OnInnerFlowerRevealedEvent.Invoke(this); }

        m_InnerFlowerOpener.SetActive(true);
    }
}
