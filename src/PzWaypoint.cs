using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using UnityEngine;

/// <summary>
/// A fixed viewpoint the player can stand at, with its events, interactions and outgoing paths.
/// </summary>
public class PzWaypoint : MonoBehaviour, IFyCameraPreview
{
    public const float c_PlayerHeight = 1.71f;

    [TooltipAttribute("Boolean asset to feed a value to about whether the player is located at this waypoint")]
    public FyBooleanAsset m_AtThisWaypoint;

    [FyToggle("Save", "Don't Save")]
    public bool m_SaveAtThisWaypoint = false;

    public PzWaypoint m_PinchOutTarget;

    public FyBooleanCombination m_Condition;

    [SerializeField, FyReadOnly] private string m_GUID = string.Empty;
    public string GUID { get { return m_GUID; } }

    [ContextMenu("Regenerate GUID")]
    public void RegenerateGUID()
    {
        FyIdentifierHelper.RegenerateGUID(ref m_GUID);
    }

    /// <summary>
    /// Occurs whenever the player "arrives" (in a positional sense)
    /// at this waypoint.
    /// </summary>
    public FyCollection m_ArrivedEvents = new FyCollection(typeof(FyEventAsset));

    /// <summary>
    /// Occurs when the position calculations determine it no
    /// longer is location at this waypoint. This
    /// event occurs from the perspective of the waypoint
    /// Intended use for all the events is to feed them
    /// back to some object within the game. E.g. we want
    /// the player's model to turn off or have the player
    /// teleport to the next waypoint location on the path.
    /// </summary>
    public FyCollection m_LeavingEvents = new FyCollection(typeof(FyEventAsset));

    #region Paths
    public List<PzWaypointPath> m_Paths = new List<PzWaypointPath>();
    #endregion // Paths

    #region Interactions
    /// <summary>
    /// The collection of interactions that are accessible
    /// from this waypoint.
    /// </summary>
    public FyCollection m_AccessibleInteractions = new FyCollection(typeof(PzWaypointInteraction));
    #endregion // Interactions

    void OnValidate()
    {
        if (gameObject.scene.rootCount == 0)
        {
            return;
        }
    }

    void OnDisable()
    {
        if (m_AtThisWaypoint != null)
        {
            // Clears the flag when the waypoint is disabled, so it cannot stay true after the
            // player is gone.
            m_AtThisWaypoint.Set(false, false, this);
        }
    }

    /// <summary>
    /// Sets the flag before the arrival events, so handlers see the player as already here; the
    /// events are skipped when triggerEvents is false.
    /// </summary>
    public void OnArrived(bool triggerEvents)
    {
        if (m_AtThisWaypoint != null)
        {
            m_AtThisWaypoint.Set(true, true, this);
        }

        if (triggerEvents)
        {
            foreach (FyEventAsset hEvent in m_ArrivedEvents)
            {
                hEvent.Invoke(this);
            }
        }

        // Interactions are enabled last, after the arrival events have run.
        ActivateInteractions();
    }

    public void OnLeft(bool triggerEvents)
    {
        // Interactions are turned off before the flag and the leaving events, the reverse of the
        // order in OnArrived.
        DeactivateInteractions();

        if (m_AtThisWaypoint != null)
        {
            m_AtThisWaypoint.Set(false, true, this);
        }

        if (triggerEvents)
        {
            foreach (FyEventAsset hEvent in m_LeavingEvents)
            {
                hEvent.Invoke(this);
            }
        }
    }

    public void ActivateInteractions()
    {
        foreach (PzWaypointInteraction hInteraction in m_AccessibleInteractions)
        {
            // Each interaction is enabled only when its own waypoint's condition holds, which need
            // not be this waypoint's condition.
            hInteraction.enabled = hInteraction.m_Waypoint.m_Condition.Evaluate();
        }
    }

    public void DeactivateInteractions()
    {
        foreach (PzWaypointInteraction hInteraction in m_AccessibleInteractions)
        {
            hInteraction.enabled = false;
        }
    }

    /// <summary>
    /// Finds a path from this waypoint to hWaypoint. Only paths whose A end is this waypoint count,
    /// so a path stored the other way round is not matched.
    /// </summary>
    public bool FindPath(PzWaypoint hWaypoint, out PzWaypointPath hPath)
    {
        foreach (PzWaypointPath hPath2 in m_Paths)
        {
            // This happens when prefabs are instanced in scenes directly
            // and their paths not resolved.
            if(hPath2 == null)
            {
                continue;
            }

            if(hPath2.m_WaypointA == this && hPath2.m_WaypointB == hWaypoint)
            {
                hPath = hPath2;
                return true;
            }
        }

        hPath = null;
        return false;
    }

    #region FyCameraPreview
    void IFyCameraPreview.UpdateTransform(ref Vector3 vPosition, ref Quaternion qRotation)
    {
        // Uses the first camera-parameters child if there is one, and falls back to the waypoint's
        // own transform otherwise.
        var hCameraParameters = GetComponentInChildren<PzWaypointCameraParameters>();
        if (hCameraParameters != null)
        {
            vPosition = hCameraParameters.transform.position;
            qRotation = hCameraParameters.transform.rotation;
        }
        else
        {
            vPosition = transform.position;
            qRotation = transform.rotation;
        }
    }
    #endregion // FyCameraPreview
}
