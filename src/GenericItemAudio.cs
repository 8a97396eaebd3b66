/*
 * Plays a pickup sound on any item holder's static pick-up event and a deliver sound on its insert
 * event. It subscribes in Awake and unsubscribes in OnDestroy.
 */
using UnityEngine;

public class GenericItemAudio : MonoBehaviour
{
    public FyAudioPlayer m_PickupSound;
    public FyAudioPlayer m_DeliverSound;

    private void Awake()
    {
        PzItemHolder.OnItemPickedUp += OnItemPickedUp;
        PzItemHolder.OnItemInserted += OnItemDeliver;
    }

    private void OnDestroy()
    {
        PzItemHolder.OnItemPickedUp -= OnItemPickedUp;
        PzItemHolder.OnItemInserted -= OnItemDeliver;
    }

    private void OnItemDeliver(PzItemHolder holder)
    {
        m_DeliverSound.Play();
    }

    private void OnItemPickedUp(PzItemHolder holder)
    {
        m_PickupSound.Play();
    }
}
