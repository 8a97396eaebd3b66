/*
 * A two-point Cinemachine smooth path between two waypoints that also sets how long travel along
 * it takes and where the dolly is at a given time. TransitionTime is either the movement value
 * itself or path length divided by it as a speed; GetDollyPositionAtTime maps time through the
 * transition curve to a distance and then to a path position. Path events fire at fractions of the
 * trip and are cleared by OnTransitionStarted. Editor callbacks keep the percentages within 0 to 1
 * and the end points on the waypoints.
 */
using System;
using Cinemachine;
using UnityEngine;

public class PzWaypointPath : CinemachineSmoothPath {

    /// <summary>
    /// Duration reads m_PathMovementValue as seconds, Speed as units per second.
    /// </summary>
    public enum PathMovementType {
        Speed,
        Duration
    }

    [Serializable]
    public class PathEvent {
        /// <summary>
        /// Fraction of the total transition time at which the event fires.
        /// </summary>
        [Range(0f, 1f)]
        public float m_TriggerAt;
        public FyEvent m_Event;

        /// <summary>
        /// Set by Trigger and cleared by Reset, so an event fires once per trip.
        /// </summary>
        private bool m_IsTriggered;

        public bool IsTriggered {
            get {
                return m_IsTriggered;
            }
        }

        public void Trigger() {
            m_IsTriggered = true;
            m_Event.Invoke(null);
        }

        public void Reset() {
            m_IsTriggered = false;
        }
    }

    private static float s_DefaultTransitionInPercentage = 0.1f;
    private static float s_DefaultTransitionOutPercentage = 0.9f;
    private static float s_DefaultPathMovementValue = 3f;

    public PzWaypoint m_WaypointA;
    public PzWaypoint m_WaypointB;
    public PathMovementType m_PathMovementType;
    public FyFloat m_PathMovementValue;

    public FyFloat m_TransitionInPercentage;
    public FyFloat m_TransitionOutPercentage;

    [FyToggle]
    public bool m_FaceBackwards;

    public AnimationCurve m_TransitionCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);

    [FyToggle]
    public bool m_AlignToWaypoint = true;

    public PathEvent[] m_Events;

    /// <summary>
    /// Speed example: a 12-unit path at 3 gives 4 seconds.
    /// </summary>
    public float TransitionTime {
        get {
            if(m_PathMovementType == PathMovementType.Duration) {
                return m_PathMovementValue.Get();
            } else {
                return PathLength / m_PathMovementValue.Get();
            }
        }
    }

    private Vector3 GetPosition(PzWaypoint waypoint) {
        return waypoint.transform.position - transform.position;
    }

    /// <summary>
    /// At half the TransitionTime the default ease-in-out curve gives 0.5, so the dolly sits at
    /// half the path length.
    /// </summary>
    public float GetDollyPositionAtTime(float fTime) {
        return GetPathPositionFromDistance(PathLength * m_TransitionCurve.Evaluate(fTime / TransitionTime));
    }

    private Waypoint CreateWaypoint(PzWaypoint waypoint) {
        return new Waypoint {
            position = GetPosition(waypoint),
            roll = 0f
        };
    }

    public void OnTransitionStarted() {
        if(m_Events == null) {
            return;
        }
        foreach(PathEvent pathEvent in m_Events) {
            pathEvent.Reset();
        }
    }

    /// <summary>
    /// Rebuilds the path as exactly two points, only when both waypoints are set.
    /// </summary>
    [ContextMenu("Reset Path")]
    public void ResetPath() {
        if(m_WaypointA != null && m_WaypointB != null) {
            m_Waypoints = new Waypoint[2];
            m_Waypoints[0] = CreateWaypoint(m_WaypointA);
            m_Waypoints[1] = CreateWaypoint(m_WaypointB);
        }
    }

    private void Reset() {
        m_TransitionInPercentage.m_UseValue = true;
        m_TransitionInPercentage.Set(s_DefaultTransitionInPercentage);

        m_TransitionOutPercentage.m_UseValue = true;
        m_TransitionOutPercentage.Set(s_DefaultTransitionOutPercentage);

        m_PathMovementValue.m_UseValue = true;
        m_PathMovementValue.Set(s_DefaultPathMovementValue);
    }

    /// <summary>
    /// Clamps whichever in and out fraction source is active, and replaces a non-positive movement
    /// value with the default so TransitionTime never divides by zero.
    /// </summary>
    private void OnValidate() {
        m_TransitionInPercentage.Set(m_TransitionInPercentage.m_UseValue ? Mathf.Clamp01(m_TransitionInPercentage.m_Value) : Mathf.Clamp01(m_TransitionInPercentage.m_Asset.m_Value));
        m_TransitionOutPercentage.Set(m_TransitionOutPercentage.m_UseValue ? Mathf.Clamp01(m_TransitionOutPercentage.m_Value) : Mathf.Clamp01(m_TransitionOutPercentage.m_Asset.m_Value));

        if(m_PathMovementValue.Get() <= 0f) {
            m_PathMovementValue.Set(s_DefaultPathMovementValue);
        }

        if(m_Waypoints.Length < 2) {
            ResetPath();
        }
    }

    /// <summary>
    /// Moves the path's own transform onto waypoint A and re-pins the first and last points to both
    /// waypoints, so the path follows them while the editor draws it.
    /// </summary>
    private void OnDrawGizmos() {
        transform.position = m_WaypointA.transform.position;
        m_Waypoints[0].position = transform.InverseTransformPoint(m_WaypointA.transform.position);
        m_Waypoints[m_Waypoints.Length - 1].position = transform.InverseTransformPoint(m_WaypointB.transform.position);
    }
}
