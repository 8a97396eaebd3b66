/*
 * Scene item that callers can move and rotate locally, show, hide or destroy, and that forwards
 * inspection start and end to events set in the Inspector.
 */
using UnityEngine;

public class PzPhysicalItem : MonoBehaviour
{
    [Tooltip("Event triggered when this item is inspected. Use for enabling/disabling interactions")]
    public FyEvent m_OnInspectStarted;
    [Tooltip("Event triggered when this item is no longer being inspected. Use for enabling/disabling interactions")]
    public FyEvent m_OnInspectEnded;
    [FyToggle]
    public bool m_OverrideInspectDistance;
    public float m_InspectDistance = 2f;

    /// <summary>
    /// Position and rotation are local, so they are relative to the parent transform.
    /// </summary>
    public void SetPosition(Vector3 vPosition)
    {
        transform.localPosition = vPosition;
    }

    public void SetRotation(Quaternion qRotation)
    {
        transform.localRotation = qRotation;
    }

    public void OnInspectStarted()
    {
        m_OnInspectStarted.Invoke(null);
    }

    public void OnInspectEnded()
    {
        m_OnInspectEnded.Invoke(null);
    }

    public void Activate()
    {
        gameObject.SetActive(true);
    }

    public void Deactivate()
    {
        gameObject.SetActive(false);
    }

    public void Destroy()
    {
        // This resolves to Unity's Object.Destroy on the whole GameObject, which takes effect
        // after the current frame's update.
        Destroy(gameObject);
    }
}
