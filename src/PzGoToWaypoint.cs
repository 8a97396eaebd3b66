/*
 * Moves the player to one configured waypoint, either by a transition or an instant teleport, when
 * one of two event assets fires or when GoTo or TeleportTo is called directly. The listener
 * registers with each assigned event in Awake and deregisters in OnDestroy, and OnEvent picks the
 * action by comparing the firing asset's reference. Both actions look up the movement controller
 * and the target waypoint at call time and do nothing if either is missing.
 */
using JetBrains.Annotations;
using UnityEngine;

public class PzGoToWaypoint : MonoBehaviour, IFyEventListener
{
    public FyComponentAsset m_MovementController;

    [Space]
    [Header("Trigger on Events")]
    public FyEventAsset m_TransitionOnEvent;
    public FyEventAsset m_TeleportOnEvent;

    public FyComponent m_TargetWaypoint = new FyComponent(typeof(PzWaypoint));


    private void Reset()
    {
        // Gives a freshly added component a default controller asset, looked up by name.
        m_MovementController = FyTypes.FindAssetWithName<FyComponentAsset>("PlayerViewPointController");
    }

    void Awake()
    {
        if(m_TransitionOnEvent != null)
        {
            m_TransitionOnEvent.Register(this);
        }

        if(m_TeleportOnEvent != null)
        {
            m_TeleportOnEvent.Register(this);
        }
    }

    private void OnDestroy()
    {
        if(m_TransitionOnEvent != null)
        {
            m_TransitionOnEvent.Deregister(this);
        }

        if(m_TeleportOnEvent != null)
        {
            m_TeleportOnEvent.Deregister(this);
        }
    }

    public void GoTo()
    {
        var hWaypointMovementController = m_MovementController.Get() as PzWaypointMovementControl;
        if (hWaypointMovementController == null)
        {
            return;
        }

        var hWaypoint = m_TargetWaypoint.Get<PzWaypoint>();
        if(hWaypoint == null)
        {
            return;
        }

        hWaypointMovementController.Goto(hWaypoint);
    }

    public void TeleportTo()
    {
        var hWaypointMovementController = m_MovementController.Get() as PzWaypointMovementControl;
        if (hWaypointMovementController == null)
        {
            return;
        }

        var hWaypoint = m_TargetWaypoint.Get<PzWaypoint>();
        if (hWaypoint == null)
        {
            return;
        }

        hWaypointMovementController.TeleportTo(hWaypoint);
    }

    public void OnEvent(FyEventAsset hAsset, UnityEngine.Component hTriggeredBy)
    {
        // If both event fields hold the same asset, only GoTo runs because of the else-if.
        if (ReferenceEquals(m_TransitionOnEvent, hAsset))
        {
            GoTo();
        }
        else if (ReferenceEquals(m_TeleportOnEvent, hAsset))
        {
            TeleportTo();
        }
    }
}
