/*
 * Keeps one set of inventory sockets shared by several laser puzzles. Socket callbacks keep
 * m_CurrentInventory in step with the tubes sitting in the sockets. AssignToPuzzle moves the
 * inventory to a chosen puzzle's pivot and points every held tube's drag at that puzzle's surface.
 * DeactivateAll stops dragging and plays the out animation.
 */
using UnityEngine;
using UnityEngine.Events;
public class LaserTubeSharedInventory : MonoBehaviour {
    //  Data
    [System.Serializable]
    public class SharedInventoryDefinition {
        public GameObject m_CollisionSurface;
        public Transform m_InventoryPivot;
    }

    // Members
    public PzSquareCollection m_CurrentInventory;

    public Transform m_InventoryRoot;

    public PzObjectSocket[] m_InventorySockets;

    public SharedInventoryDefinition[] m_Definitions;

    [Header ("Animation")]
    public Animator m_Animator;
    public string m_AnimateInTriggerName;
    public string m_AnimateOutTriggerName;
    public UnityEvent m_OnTeleported;
    //  Interface

    private void Awake () {
        foreach (PzObjectSocket socket in m_InventorySockets) {
            // Registered for the object's whole life and removed again in OnDestroy.
            socket.Register (OnSocketChanged);
        }
    }
    private void OnDestroy () {
        foreach (PzObjectSocket socket in m_InventorySockets) {
            socket.Unregister (OnSocketChanged);
        }
    }
    private void OnSocketChanged (PzSocketableObject socketableObject, bool bAdded) {
        if (bAdded) {
            // The stored item is the LaserTube component, not the socketable object.
            m_CurrentInventory.Add (socketableObject.GetComponent<LaserTube> ());
        } else {
            m_CurrentInventory.Remove (socketableObject.GetComponent<LaserTube> ());
        }
    }

    public void DeactivateAll () {
        foreach (LaserTube tube in m_CurrentInventory) {
            tube.m_DragInteraction.enabled = false;
        }

        if (m_Animator != null) {
            m_Animator.SetTrigger (m_AnimateOutTriggerName);
        }
    }

    /// <summary>
    /// iPuzzle indexes m_Definitions; each entry pairs a placement pivot with the surface that
    /// dragged tubes move over.
    /// </summary>
    public void AssignToPuzzle (int iPuzzle) {
        m_InventoryRoot.transform.position = m_Definitions[iPuzzle].m_InventoryPivot.position;
        m_InventoryRoot.transform.rotation = m_Definitions[iPuzzle].m_InventoryPivot.rotation;

        if (m_Animator != null) {
            m_Animator.SetTrigger (m_AnimateInTriggerName);
        }

        foreach (LaserTube tube in m_CurrentInventory) {
            // Only tubes still in the inventory are redirected; pieces already placed are not
            // touched.
            tube.m_DragInteraction.SetCollisionSurface (m_Definitions[iPuzzle].m_CollisionSurface);
            tube.m_DragInteraction.enabled = true;
        }

        if (m_OnTeleported != null) {
            m_OnTeleported.Invoke ();
        }
    }
};
