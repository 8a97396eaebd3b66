/*
 * Holds a tile's world rotation still and, one frame late, raises an enter or leave event when its
 * slot status changes.
 */
using System.Collections;
using UnityEngine;
public class HungarianHexTile : MonoBehaviour {

    private Quaternion m_originalRotation;

    [FyToggle ("Yes", "No")]
    public bool m_IsSolution;

    [FyToggle ("Yes", "No")]
    public bool m_IsStartingPosition;

    [Header ("Public events")]

    public FyEvent m_OnEnterCorrectSlot;
    public FyEvent m_OnLeaveCorrectSlot;

    public FyEvent m_OnSolved;

    private bool wasSet;

    private bool status;

    private Coroutine statusCO;
    void Awake () {
        m_originalRotation = transform.rotation;
    }

    /// <summary>
    /// Runs only while the component is enabled, which the manager switches on during a turn.
    /// </summary>
    void LateUpdate () {
        transform.rotation = m_originalRotation;
    }

    public void SetConnectionStatus (bool connected) {
        // wasSet makes the very first call fire, even when it matches the default false.
        if (status == connected && wasSet) {
            return;
        }
        wasSet = true;
        status = connected;
        if (statusCO != null) {
            StopCoroutine (statusCO);
        }
        statusCO = StartCoroutine (ExecuteConnectionFeedback ());
    }

    private IEnumerator ExecuteConnectionFeedback () {
        // Status is read after the wait, so when several calls land in one frame only the last
        // value raises an event.
        yield return 0;
        if (status) {
            m_OnEnterCorrectSlot.Invoke ();
        } else {
            m_OnLeaveCorrectSlot.Invoke ();
        }
    }

    public void ShowReward () {
        this.enabled = false;
        m_OnSolved.Invoke ();
    }
}
