/*
 * Indexes a collection of paths by their end transforms and a collection of path events by
 * transform or by path, and rebuilds those lookups lazily after the collections report a change
 * through callbacks hooked in OnEnable. A route query seeds an open set with nodes at the
 * destination. TraverseConnections then runs a best-first search back toward the source point,
 * stepping between paths through shared end transforms and refusing ends whose clip radius is
 * above zero. The node pool, the open set and the visited set are fields reused by every query, so
 * one query must finish before the next starts; each search empties them before returning.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "NewPathNetwork", menuName = "Example Studio/Paths/Path Network", order = 1020)]
public class FyPathNetworkAsset : ScriptableObject
{
    #region Public, Static and Constant Variables

    public FyCollectionAsset m_PathCollection;
    public FyCollectionAsset m_EventCollection;

    #endregion
    #region Private, Protected or Internal Variables

    /// <summary>
    /// One search step. It holds the path being crossed, the end it leads out through, the step it
    /// came from, the distance walked so far, that distance plus the straight-line distance to the
    /// source point (the sort key), and how many paths the chain holds.
    /// </summary>
    private class NodeData
    {
        public FyPath          hPath;
        public Transform       hConnector;
        public NodeData        hPrevious;
        public float           fHeuristic;
        public float           fLength;
        public int             nDepth;

        public void Reset()
        {
            hPath       = null;
            hConnector  = null;
            hPrevious   = null;
            fHeuristic  = 0f;
            fLength     = 0f;
            nDepth      = 0;
        }
    }

    /// <summary>
    /// Maps each end transform to every valid path touching it. It is rebuilt whenever
    /// m_bRebuildPathSets is set, and the flag starts true so the first lookup builds it.
    /// </summary>
    private Dictionary<Transform, HashSet<FyPath>> m_aTransformToPathSet = new Dictionary<Transform, HashSet<FyPath>>();
    private bool                                   m_bRebuildPathSets = true;

    /// <summary>
    /// Connection-triggered events sitting exactly at a path end are keyed by that end transform;
    /// all other events are keyed by their path.
    /// </summary>
    private Dictionary<Transform, HashSet<FyPathEvent>> m_aTransformToEventSet = new Dictionary<Transform, HashSet<FyPathEvent>>();
    private Dictionary<FyPath, HashSet<FyPathEvent>>    m_aPathToEventSet = new Dictionary<FyPath, HashSet<FyPathEvent>>();
    private bool                                        m_bRebuildEventSets = true;

    /// <summary>
    /// Scratch state for the search. m_aNodeDataPool recycles nodes between searches, m_aConsider
    /// is the open set, and m_aVisited marks paths already queued so each path enters a search at
    /// most once.
    /// </summary>
    private HashSet<NodeData> m_aNodeDataPool = new HashSet<NodeData>();
    private HashSet<NodeData> m_aConsider = new HashSet<NodeData>();
    private HashSet<FyPath>   m_aVisited = new HashSet<FyPath>();

    #endregion
    #region Public and Protected Methods

    /// <summary>
    /// Returns the stored set itself, or null when the transform ends no valid path.
    /// </summary>
    public HashSet<FyPath> GetConnections(Transform hTransform)
    {
        if(m_bRebuildPathSets == true)
        {
            BuildPathSets();    m_bRebuildPathSets = false;
        }

        HashSet<FyPath> pathSet;
        return !m_aTransformToPathSet.TryGetValue(hTransform, out pathSet) ? null : pathSet;
    }
    /// <summary>
    /// Searches backward from hToPath to hFromPath. On success aConnections[0] is hFromPath and
    /// aConnections[nConnections - 1] is hToPath. It returns false with nConnections 0 when both
    /// points are identical or no route exists.
    /// </summary>
    public bool GetConnections(FyPath hFromPath, float fFromPathLocation, FyPath hToPath, float fToPathLocation, FyPath[] aConnections, out int nConnections)
    {
        nConnections = 0;
        if(hFromPath == hToPath && (fFromPathLocation == fToPathLocation))
            return false;

        Vector3   vTarget = hFromPath.GetPoint(fFromPathLocation);
        NodeData hSeedA = null;
        NodeData hSeedB = null;

        // The destination path is marked visited before seeding so that expansion never queues it
        // again.
        m_aVisited.Add(hToPath);

        // Setup seeds...
        hSeedA = TakeNodeData();
        hSeedA.hPath      = hToPath;
        hSeedA.hConnector = hToPath.m_EndPointA;
        hSeedA.hPrevious  = null;
        // Each seed starts with the distance from the location to its own end: with length 10 and
        // fToPathLocation 0.3, seed A starts at 3 and seed B at 7.
        hSeedA.fLength    = hToPath.GetLength() * fToPathLocation;
        // Adding the straight-line distance from the exit end to the source point ranks seeds by
        // an estimate of the whole route.
        hSeedA.fHeuristic = hSeedA.fLength + Vector3.Distance(hSeedA.hConnector.position, vTarget);
        hSeedA.nDepth     = 1;
        m_aConsider.Add(hSeedA);

        hSeedB = TakeNodeData();
        hSeedB.hPath      = hToPath;
        hSeedB.hConnector = hToPath.m_EndPointB;
        hSeedB.hPrevious  = null;
        hSeedB.fLength    = hToPath.GetLength() * (1f - fToPathLocation);
        hSeedB.fHeuristic = hSeedB.fLength + Vector3.Distance(hSeedB.hConnector.position, vTarget);
        hSeedB.nDepth     = 1;
        m_aConsider.Add(hSeedB);

        // If hFromPath equals hToPath at a different location, a seed is chosen at once and the
        // result is that single path with nConnections 1.
        return TraverseConnections(hFromPath, fFromPathLocation, aConnections, ref nConnections);
    }
    /// <summary>
    /// Routes from a point on hFromPath to the end transform hToTransform. It fails if the source
    /// already sits at that transform or if the transform ends no valid path.
    /// </summary>
    public bool GetConnections(FyPath hFromPath, float fFromPathLocation, Transform hToTransform, FyPath[] aConnections, out int nConnections)
    {
        nConnections = 0;
        if((hFromPath.m_EndPointA == hToTransform) && (fFromPathLocation == 0f))
            return false;
        if((hFromPath.m_EndPointB == hToTransform) && (fFromPathLocation == 1f))
            return false;

        Vector3          vTarget = hFromPath.GetPoint(fFromPathLocation);
        HashSet<FyPath> pathSet = GetConnections(hToTransform);

        if(pathSet == null)
        {
            Debug.LogErrorFormat("Transform '{0}' is not part of path collection '{1}'", hToTransform, m_PathCollection);
            return false;
        }

        foreach(FyPath hPath in pathSet)
        {
            NodeData hNodeData = TakeNodeData();
            hNodeData.hPath      = hPath;
            // Every path touching the target becomes a seed that leads out through its far end.
            hNodeData.hConnector = (hToTransform == hPath.m_EndPointA) ? hPath.m_EndPointB : hPath.m_EndPointA;
            hNodeData.hPrevious  = null;
            hNodeData.nDepth     = 1;

            if(hPath == hFromPath)
            {
                // When a seed path is the source path, only the stretch from the target end to the
                // source counts. For example, a target at EndPointB, location 0.25 and length 8
                // give 6, and no estimate is added because the source is already reached.
                hNodeData.fLength    = hPath.GetLength() * ((hToTransform == hPath.m_EndPointA) ? fFromPathLocation : (1f - fFromPathLocation));
                hNodeData.fHeuristic = hNodeData.fLength;
            }
            else
            {
                hNodeData.fLength    = hPath.GetLength();
                hNodeData.fHeuristic = hNodeData.fLength + Vector3.Distance(hNodeData.hConnector.position, vTarget);
            }

            m_aConsider.Add(hNodeData);
            // Every seed path is marked visited so that expansion cannot queue it a second time.
            m_aVisited.Add(hPath);
        }

        return TraverseConnections(hFromPath, fFromPathLocation, aConnections, ref nConnections);
    }
    /// <summary>
    /// Events are rebuilt lazily like the path sets; null means nothing is keyed to this transform.
    /// </summary>
    public HashSet<FyPathEvent> GetEvents(Transform hTransform)
    {
        if(m_bRebuildEventSets == true)
        {
            BuildEventSets();    m_bRebuildEventSets = false;
        }

        HashSet<FyPathEvent> hashSet;
        return !m_aTransformToEventSet.TryGetValue(hTransform, out hashSet) ? null : hashSet;
    }
    public HashSet<FyPathEvent> GetEvents(FyPath hPath)
    {
        if(m_bRebuildEventSets == true)
        {
            BuildEventSets(); m_bRebuildEventSets = false;
        }

        HashSet<FyPathEvent> hashSet;
        return !m_aPathToEventSet.TryGetValue(hPath, out hashSet) ? null : hashSet;
    }
    /// <summary>
    /// Linear scan that keeps the path with the smallest squared distance and takes the square root
    /// once at the end. With no paths, hPath stays null and the result is the square root of
    /// float.MaxValue.
    /// </summary>
    public float GetPathClosestTo(out FyPath hPath, out float fT, Vector3 vSource)
    {
        hPath = null; fT = 0f;

        float fDistanceSquared = float.MaxValue;
        foreach(FyPath p in m_PathCollection)
        {
            float candidateT = 0f;
            float candidateDistanceSquared = p.PointDistanceSquared(ref candidateT, vSource);

            if(candidateDistanceSquared < fDistanceSquared)
            {
                fDistanceSquared = candidateDistanceSquared;
                hPath = p;  fT = candidateT;
            }
        }

        return Mathf.Sqrt(fDistanceSquared);
    }
    /// <summary>
    /// Same scan as the point overload, but measured against a ray.
    /// </summary>
    public float GetPathClosestTo(out FyPath hPath, out float fT, Ray hRay)
    {
        hPath = null; fT = 0f;

        float fDistanceSquared = float.MaxValue;
        foreach(FyPath p in m_PathCollection)
        {
            float candidateT = 0f;
            float candidateDistanceSquared = p.RayDistanceSquared(ref candidateT, hRay);

            if(candidateDistanceSquared < fDistanceSquared)
            {
                fDistanceSquared = candidateDistanceSquared;
                hPath = p; fT = candidateT;
            }
        }

        return Mathf.Sqrt(fDistanceSquared);
    }
    /// <summary>
    /// Force a full rebuild of the fast lookup pathset
    /// </summary>
    public void ForceBuildPathSets()
    {
        BuildPathSets();
    }

    #endregion
    #region Private, Protected or Internal Classes, Structs, Delegates and Enumerations

    #endregion
    #region Private, Protected or Internal Methods

    /// <summary>
    /// Registered with the path collection in OnEnable. It only marks the lookup dirty, so several
    /// changes cost a single rebuild at the next query.
    /// </summary>
    private void OnPathsChanged()
    {
        m_bRebuildPathSets = true;
    }
    private void BuildPathSets()
    {
        if(m_PathCollection == null)
        {
            Debug.LogErrorFormat("FyPathNetwork '{0}' does not have a path collection assigned!", name);
            return;
        }

        m_aTransformToPathSet.Clear();
        foreach(FyPath p in m_PathCollection)
        {
            // Paths whose route is INVALID are logged and left out, so neither of their ends is
            // reachable through the lookup.
            if(p.GetRoute() == FyPath.Route.INVALID)
            {
                Debug.LogError("Incomplete path detected: " + FyTypes.GetPath(p));
                continue;
            }

            HashSet<FyPath> set;
            // Each valid path is stored under both end transforms, and this is what lets the
            // search step from one path onto another.
            if(m_aTransformToPathSet.TryGetValue(p.m_EndPointA, out set) == false)
            {
                set = new HashSet<FyPath>();
                m_aTransformToPathSet.Add(p.m_EndPointA, set);
            }
            set.Add(p);

            if(m_aTransformToPathSet.TryGetValue(p.m_EndPointB, out set) == false)
            {
                set = new HashSet<FyPath>();
                m_aTransformToPathSet.Add(p.m_EndPointB, set);
            }
            set.Add(p);
        }
    }
    private void OnEventsChanged()
    {
        m_bRebuildEventSets = true;
    }
    private void BuildEventSets()
    {
        if(m_EventCollection == null)
            return;

        m_aTransformToEventSet.Clear();
        m_aPathToEventSet.Clear();
        foreach(FyPathEvent e in m_EventCollection)
        {
            if(e.m_Path == null)
            {
                Debug.LogError("Path event with no path detected: " + FyTypes.GetPath(e));
                continue;
            }

            if (e.m_TriggerFromConnections == true)
            {
                // Only an exact 0 or 1 counts as a connection, with 0 mapping to EndPointA and 1
                // to EndPointB. A connection-triggered event at any other location falls through
                // to the per-path set.
                if (e.m_PathLocation  == 0f || e.m_PathLocation == 1f)
                {
                    Transform connectedTransform = (e.m_PathLocation == 0f) ? e.m_Path.m_EndPointA : e.m_Path.m_EndPointB;

                    HashSet<FyPathEvent> set;
                    if (m_aTransformToEventSet.TryGetValue(connectedTransform, out set) == false)
                    {
                        set = new HashSet<FyPathEvent>();
                        m_aTransformToEventSet.Add(connectedTransform, set);
                    }
                    set.Add(e);

                    continue;
                }
            }

            HashSet<FyPathEvent> _set;
            if(m_aPathToEventSet.TryGetValue(e.m_Path, out _set) == false)
            {
                _set = new HashSet<FyPathEvent>();
                m_aPathToEventSet.Add(e.m_Path, _set);
            }
            _set.Add(e);
        }
    }

    /// <summary>
    /// Takes a node out of the pool, or makes a new one when the pool is empty.
    /// </summary>
    private NodeData TakeNodeData()
    {
        // Returning right after Remove means the enumerator is never advanced once the set has
        // changed.
        foreach(NodeData hNodeData in m_aNodeDataPool)
        {
            m_aNodeDataPool.Remove(hNodeData);
            return hNodeData;
        }

        return new NodeData();
    }
    /// <summary>
    /// Resets each node while walking hPrevious, reading the link before Reset clears it. A shared
    /// ancestor already reset by an earlier chain has no hPrevious, so the walk stops there, and
    /// the Contains check keeps any node from entering the pool twice.
    /// </summary>
    private void PoolNodeDataChain(NodeData hNodeData)
    {
        while(hNodeData != null)
        {
            NodeData hNext = hNodeData.hPrevious;

            hNodeData.Reset();

            if(m_aNodeDataPool.Contains(hNodeData) == false)
                m_aNodeDataPool.Add(hNodeData);

            hNodeData = hNext;
        }
    }
    /// <summary>
    /// Best-first loop over m_aConsider. It repeatedly takes the open node with the lowest
    /// fHeuristic, succeeds when that node lies on hFromPath, and otherwise expands through the
    /// node's exit transform.
    /// </summary>
    private bool TraverseConnections(FyPath hFromPath, float fFromPathLocation, FyPath[] aConnections, ref int nConnections)
    {
        // A*…
        bool                success = false;
        HashSet<FyPath>     connectedPaths = null;
        Vector3             vTarget = hFromPath.GetPoint(fFromPathLocation);

        while (m_aConsider.Count > 0)
        {
            float   fChosenHeuristic = float.MaxValue;
            NodeData  hChosenNode = null;

            // Linear scan for the minimum; on a tie, the first node in set order is kept.
            foreach(NodeData hNodeData in m_aConsider)
            {
                if(hNodeData.fHeuristic < fChosenHeuristic)
                {
                    fChosenHeuristic = hNodeData.fHeuristic;
                    hChosenNode      = hNodeData;
                }
            }

            if(hChosenNode.hPath == hFromPath)
            {
                NodeData hCurrent = hChosenNode;
                // The winner's depth is the path count, and walking hPrevious from it fills the
                // array from the source path back to the destination. When the chain is longer
                // than aConnections, nConnections still reports the depth, nothing is written, and
                // true is returned.
                nConnections = hCurrent.nDepth;
                if (nConnections <= aConnections.Length)
                {
                    for (int i = 0; i < nConnections; ++i)
                    {
                        aConnections[i] = hCurrent.hPath;
                        hCurrent = hCurrent.hPrevious;
                    }
                }

                success = true;
                break;
            }

            // The node is removed only after the goal test, so a winning node stays in m_aConsider
            // and is pooled by the cleanup loop below.
            m_aConsider.Remove(hChosenNode);

            // If this is a locked path...
            if((hChosenNode.hPath.m_EndPointA == hChosenNode.hConnector && hChosenNode.hPath.m_ClipRadii.x > 0f) ||
               (hChosenNode.hPath.m_EndPointB == hChosenNode.hConnector && hChosenNode.hPath.m_ClipRadii.y > 0f))
            {
                hChosenNode.hPrevious = null;   // the chain may still be shared by other open nodes
                PoolNodeDataChain(hChosenNode);
                continue;
            }

            bool addedNewLinks = false;
            connectedPaths = GetConnections(hChosenNode.hConnector);
            foreach(FyPath hPath in connectedPaths)
            {
                if(m_aVisited.Contains(hPath) == true)
                    continue;

                // If this path is locked, skip it
                if(hChosenNode.hConnector == hPath.m_EndPointA && hPath.m_ClipRadii.x > 0f)
                    continue;
                if(hChosenNode.hConnector == hPath.m_EndPointB && hPath.m_ClipRadii.y > 0f)
                    continue;

                NodeData hNodeData = TakeNodeData();
                hNodeData.hPath         = hPath;
                // The new node leads out through whichever end of hPath is not the shared
                // connector.
                hNodeData.hConnector    = (hChosenNode.hConnector == hPath.m_EndPointA) ? hPath.m_EndPointB : hPath.m_EndPointA;
                hNodeData.hPrevious     = hChosenNode;
                hNodeData.nDepth        = hChosenNode.nDepth + 1;

                addedNewLinks = true;

                if (hPath == hFromPath)
                {
                    // Entering the source path adds only the stretch from the entry end to the
                    // source location. For example, entering at EndPointA with location 0.4 on a
                    // path of length 5 adds 2, and no estimate is added since the target is
                    // reached.
                    hNodeData.fLength       = hChosenNode.fLength + hPath.GetLength() * ((hChosenNode.hConnector == hPath.m_EndPointA) ? fFromPathLocation : (1f - fFromPathLocation));
                    hNodeData.fHeuristic    = hNodeData.fLength;
                }
                else 
                { 
                    hNodeData.fLength       = hChosenNode.fLength + hPath.GetLength();
                    hNodeData.fHeuristic    = hNodeData.fLength + Vector3.Distance(hNodeData.hConnector.position, vTarget);
                }

                m_aConsider.Add(hNodeData);
                // Marking a path when it is queued, rather than when it is expanded, keeps it from
                // being queued twice.
                m_aVisited.Add(hPath);
            }

            // A dead end with no new neighbours goes back to the pool at once; its chain may still
            // be shared by other open nodes, so it is left to them.
            if(addedNewLinks == false)
            {
                hChosenNode.hPrevious = null;
                PoolNodeDataChain(hChosenNode);
            }
        }

        // Returns every remaining open node and its chain to the pool, the winner included, then
        // clears the open and visited sets so the next query starts empty.
        foreach(NodeData hNodeData in m_aConsider)
        {
            PoolNodeDataChain(hNodeData);
        }

        m_aConsider.Clear();
        m_aVisited.Clear();

        return success;
    }

    #endregion
    #region Unity Callbacks

    /// <summary>
    /// Hooks the change callbacks so that later edits to either collection mark the lookups for
    /// rebuild; OnDisable removes the same delegates.
    /// </summary>
    private void OnEnable()
    {
        if(m_PathCollection != null)
            m_PathCollection.Register(OnPathsChanged);
        if(m_EventCollection != null)
            m_EventCollection.Register(OnEventsChanged);
    }
    private void OnDisable()
    {
        if(m_PathCollection != null)
            m_PathCollection.Deregister(OnPathsChanged);
        if(m_EventCollection != null)
            m_EventCollection.Deregister(OnEventsChanged);
    }

    #endregion
}
