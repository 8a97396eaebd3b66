/*
 * Picks the waypoint closest to a stored position by squared distance. PrepareClosest stores the
 * main camera position and fires that waypoint's prepare event. ExecuteClosest reuses the stored
 * position and fires the closest waypoint's main event, so calling it after PrepareClosest targets
 * the same waypoint.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class EventFromClosestWaypoint : MonoBehaviour
{
    [Serializable]
    public class WaypointTuple
    {
        public Transform m_Transform;
        public FyEvent m_Event;
        public FyEvent m_OnPrepare;
    }
    public List<WaypointTuple> m_AllTuples;
    private Vector3 m_StoredPosition;

    [FyExecute("ExecuteClosest")]
    public bool test;

    public void ExecuteClosest()
    {
        WaypointTuple closest = m_AllTuples.
            OrderBy(i => Vector3.SqrMagnitude(i.m_Transform.position - m_StoredPosition)).ToList()[0];
        closest.m_Event.Invoke(null);
    }

    public void PrepareClosest()
    {
        m_StoredPosition = Camera.main.transform.position;

        WaypointTuple closest = m_AllTuples.
            OrderBy(i => Vector3.SqrMagnitude(i.m_Transform.position - m_StoredPosition)).ToList()[0];
        closest.m_OnPrepare.Invoke(null);
    }
}
