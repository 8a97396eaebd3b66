/*
 * Ladder puzzle made of columns (rails), each with its own energy ball, joined by ladder objects
 * spawned at step points. Running a column traces a path by raycasting along the current rail.
 * Each ladder hit adds that ladder's near and far ends to the path and moves the trace to the
 * neighbouring column. Tracing stops when no ladder is hit or the hop cap is reached, and the path
 * ends at that column's end cap. The ball follows the path while the busy flag is set; once every
 * ball has moved and the ladder is not completed, the reset event is raised.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds its own energy ball under a new pivot at the start cap, using the prefab held by the
/// parent manager. It raises its output event when told the ball reached the end.
/// </summary>
public class PuzzleLadderColumn : MonoBehaviour
{
    [SerializeField] Transform m_StartCap;
    [SerializeField] Transform m_EndCap;
    [SerializeField] FyEvent m_OutputOn;
    private float m_RailLength;
    private PuzzleLadderBall m_EnergyBall;

    public float RailLength => m_RailLength;
    /// <summary>
    /// The vector is not normalized, but Unity's Ray normalizes its direction, so GeneratePath uses
    /// only its heading.
    /// </summary>
    public Vector3 RailDirection => EndCap.position - StartCap.position;
    public Transform StartCap => m_StartCap;
    public Transform EndCap => m_EndCap;
    public PuzzleLadderBall EnergyBall
    {
        get
        {
            // Falls back to searching the children when the field is unset, for example when read
            // before this column's Awake.
            if (m_EnergyBall == null)
            {
                m_EnergyBall = GetComponentInChildren<PuzzleLadderBall>();
            }
            return m_EnergyBall;
        }
    }

    void Awake()
    {
        m_RailLength = Vector3.Distance(m_StartCap.transform.position, m_EndCap.transform.position);

        // Instantiate clones the new GameObject under the start cap, and the clone becomes the
        // ball's parent.
        var ballPivotObject = Instantiate(new GameObject("ball pivot"), m_StartCap.transform);
        // A PuzzleLadderManager must exist above this column in the hierarchy.
        PuzzleLadderManager manager = GetComponentInParent<PuzzleLadderManager>();
        m_EnergyBall = Instantiate(manager.m_PuzzleLadderBallPrefab, ballPivotObject.transform);
    }

    public void BallReachedEndOfRail()
    {
        m_OutputOn.Invoke();
    }
}

public class PuzzleLadderLadder : MonoBehaviour
{
    [SerializeField] Transform m_LeftPoint;
    [SerializeField] Transform m_RightPoint;
    [SerializeField] MeshRenderer m_MeshRenderer;
    [SerializeField] Collider m_Collider;

    [Header("Sequences")]
    [SerializeField] FySequence m_GetCharge;
    [SerializeField] FySequence m_GetReady;

    private bool m_IsCharged;

    // INIT

    void Awake()
    {
        SetCharge(false);
    }

    /// <summary>
    /// Returns the two end positions, nearest first. A hit closer to the left point yields {left,
    /// right} with closestToLeft true. Equal distances count as closest to the right.
    /// </summary>
    public Vector3[] HandleCollision(Vector3 point, out bool closestToLeft)
    {
        float sDistLeft = Vector3.SqrMagnitude(point - m_LeftPoint.position);
        float sDistRight = Vector3.SqrMagnitude(point - m_RightPoint.position);

        // Closest to left
        if (sDistLeft < sDistRight)
        {
            closestToLeft = true;
            return new Vector3[] { m_LeftPoint.position, m_RightPoint.position };
        }

        closestToLeft = false;
        return new Vector3[] { m_RightPoint.position, m_LeftPoint.position };
    }

    /// <summary>
    /// A charged ladder has its collider off, so the raycasts in GeneratePath pass through it;
    /// uncharging turns the collider back on. Each state stops the other sequence before replaying
    /// its own.
    /// </summary>
    public void SetCharge(bool charged)
    {
        m_IsCharged = charged;
        if (charged)
        {
            m_GetReady.Stop();
            m_GetCharge.Replay();
            m_Collider.enabled = false;
        }
        else
        {
            m_GetCharge.Stop();
            m_GetReady.Replay();
            m_Collider.enabled = true;
        }
    }

    /// <summary>
    /// Acts only when charged, so an uncharged ladder does not replay its ready sequence.
    /// </summary>
    public void ResetLadderState()
    {
        if (m_IsCharged)
        {
            SetCharge(false);
        }
    }
}

/// <summary>
/// PathPoints run from the start cap of the starting column, through each used ladder's near and
/// far ends, to the end cap of EndingColumn.
/// </summary>
public class LadderPath
{
    public List<Vector3> PathPoints;
    public List<PuzzleLadderLadder> LaddersUsed;
    public PuzzleLadderColumn EndingColumn;
}

public class PuzzleLadderManager : MonoBehaviour
{
    [Header("Variable Assets")]
    [Tooltip("Reference to boolean asset that indicates whether the ladder is currently busy (i.e. energy ball moving).")]
    [SerializeField] FyBoolean m_AssetLadderBusy;
    [Tooltip("Reference to boolean asset that indicates whether the ladder has been completed, meaning all the crystals has been lit.")]
    [SerializeField] FyBoolean m_AssetLadderCompleted;

    [Header("Prefab References")]
    [Tooltip("Reference to the prefab of the ladder steps that will be put into the path on start.")]
    [SerializeField] PuzzleLadderLadder m_PuzzleLadderPrefab;
    [SerializeField] bool m_RotateLadderInstances;

    [Tooltip("Reference to the prefab of the energy ball.")]
    public PuzzleLadderBall m_PuzzleLadderBallPrefab;

    [Header("Hierarchy References")]
    [Tooltip("Reference to the root object that will contain the ladder path.")]
    [SerializeField] Transform m_PuzzleLadderRootObject;
    [Tooltip("List of columns in the ladder. This list should be sorted correctly, so left most column is first entry and right most colum is last entry.")]
    [SerializeField] PuzzleLadderColumn[] m_Columns;

    [Header("Debug")]
    [SerializeField] int m_DebugRailIndex;

    [FyExecute("ExecuteDebug")]
    [SerializeField] bool DebugRun;
    [FyExecute("DoDebugReset")]
    [SerializeField] bool DebugReset;

    public FyEvent OnReset;

    [Header("AUDIO")]
    [SerializeField] FyAudioAsset audio_ResetLadders;

    private LineRenderer m_DebugLineRenderer;
    private PuzzleLadderBall m_MovingBall;
    private bool m_allowResetSound; // skips the reset sound on the first reset at start
    /// <summary>
    /// Upper bound on the number of ladder hops GeneratePath follows.
    /// </summary>
    private int m_MaxRails = 20;

    // INIT

    void Awake()
    {
        m_DebugLineRenderer = GetComponent<LineRenderer>();
        CreateLadderSteps();
        OnReset.Invoke();
    }

    void OnEnable()
    {

    }

    // DEBUG

    [ContextMenu("Create Ladder Steps")]
    private void CreateLadderSteps()
    {
        // Each step point is cleared of children before a new ladder is spawned under it, so
        // running this again replaces the earlier ladders.
        var stepPoints = m_PuzzleLadderRootObject.GetComponentsInChildren<PuzzleLadderStepPoint>();

        for (int i = 0; i < stepPoints.Length; i++)
        {
            stepPoints[i].Reset();
            // When m_RotateLadderInstances is set, each ladder is turned 180° about the step
            // point's local up axis.
            Instantiate(m_PuzzleLadderPrefab, stepPoints[i].Position, stepPoints[i].Rotation * Quaternion.Euler(m_RotateLadderInstances ? Vector3.up * 180f : Vector3.zero), stepPoints[i].CachedTransform);
        }
    }

    public void DoDebugReset() => OnReset.Invoke();

    public void ExecuteDebug() => ExecuteLadderPuzzle(m_DebugRailIndex);

    /// <summary>
    /// columnID indexes m_Columns directly. The busy flag stays set until BallFollowsPathCO
    /// finishes.
    /// </summary>
    public void ExecuteLadderPuzzle(int columnID)
    {
        LadderPath path = GeneratePath(columnID);

        m_MovingBall = m_Columns[columnID].EnergyBall;
        m_AssetLadderBusy.Set(true);

        StartCoroutine(BallFollowsPathCO(path));
    }

    IEnumerator BallFollowsPathCO(LadderPath lpath)
    {
        m_MovingBall.InitializeBallMovement(lpath);

        while (m_MovingBall.IsMoving) { yield return null; }
        yield return null;

        // Reset is raised only when every column's ball has moved and the ladder is not completed.
        // The busy flag is cleared afterwards in either case.
        if (!m_AssetLadderCompleted.Get() && HasAllEnergyBallsMoved())
        {
            OnReset.Invoke();
        }
        m_AssetLadderBusy.Set(false);
    }

    public void ResetAllBalls()
    {
        PuzzleLadderBall[] balls = GetComponentsInChildren<PuzzleLadderBall>();

        for (int i = 0; i < balls.Length; i++)
        {
            balls[i].Reset();
        }

        if (m_allowResetSound)
        {
            audio_ResetLadders.Play(gameObject);
        }
        else
        {
            m_allowResetSound = true;
        }
    }

    /// <summary>
    /// On a hit, finds the ladder among the collider's parents. It stores the ladder's near end as
    /// StartPoint and its far end as EndPoint, and sets MoveRight when the near end is the left
    /// point. Any collider along a rail is expected to sit under a ladder.
    /// </summary>
    bool FindNextHit(Ray origRay, float length, out LadderHitPointInfo hitInfo)
    {
        hitInfo = new LadderHitPointInfo();

        RaycastHit hit = new RaycastHit();

        Debug.DrawLine(origRay.origin, origRay.origin + origRay.direction * length, Color.blue, 2f);

        if (Physics.Raycast(origRay, out hit, length))
        {
            var ladder = hit.collider.gameObject.GetComponentInParent<PuzzleLadderLadder>();
            bool closestToLeft;
            var stepPoints = ladder.HandleCollision(hit.point, out closestToLeft);

            hitInfo.EndPoint = stepPoints[1];
            hitInfo.StartPoint = stepPoints[0];
            hitInfo.LadderUsed = ladder;
            hitInfo.MoveRight = closestToLeft;

            return true;
        }

        return false;
    }

    public struct LadderHitPointInfo
    {
        public Vector3 StartPoint;
        public Vector3 EndPoint;
        public PuzzleLadderLadder LadderUsed;
        public bool MoveRight;
    }

    /// <summary>
    /// Generates a LadderPath based on the selected rail and the ladder steps found in between on the selected path.
    /// </summary>
    LadderPath GeneratePath(int startingColumnId)
    {
        List<Vector3> newPathPoints = new List<Vector3>();

        LadderPath path = new LadderPath();
        path.LaddersUsed = new List<PuzzleLadderLadder>();

        int currentRail = startingColumnId;
        int nbIters = 0;

        // Add first point
        Ray origray = new Ray(m_Columns[currentRail].StartCap.position, m_Columns[currentRail].RailDirection);
        newPathPoints.Add(origray.origin);

        while (nbIters < m_MaxRails)
        {
            LadderHitPointInfo hitinfo = new LadderHitPointInfo();
            // The length is the distance from the ray origin to the current column's end cap, so
            // ladders beyond the end cap are not found.
            if (FindNextHit(origray, (m_Columns[currentRail].EndCap.position - origray.origin).magnitude, out hitinfo))
            {
                newPathPoints.Add(hitinfo.StartPoint);
                newPathPoints.Add(hitinfo.EndPoint);

                // Entering a ladder at its left end moves the trace one column right, for example
                // from 2 to 3. The next ray then starts at the ladder's far end. Ladders at the
                // outermost columns must not lead outward, since currentRail is used as an index.
                path.LaddersUsed.Add(hitinfo.LadderUsed);

                // move to next rail
                if (hitinfo.MoveRight)
                    currentRail += 1;
                else
                    currentRail -= 1;

                // Cast new ray
                origray = new Ray(hitinfo.EndPoint, m_Columns[currentRail].RailDirection);
            }
            else
            {
                break;
            }
            // Only successful hops are counted, so at most m_MaxRails ladders, 20 by default, are
            // followed.
            nbIters++;
        }

        // The path ends on the column where tracing stopped.
        path.EndingColumn = m_Columns[currentRail];

        newPathPoints.Add(m_Columns[currentRail].EndCap.position);

        PrintPath(newPathPoints);
        path.PathPoints = newPathPoints;

        return path;
    }

    bool HasAllEnergyBallsMoved()
    {
        for (int i = 0; i < m_Columns.Length; i++)
        {
            // Any ball that has not moved ends the check early.
            if (!m_Columns[i].EnergyBall.HasMoved)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Does a debug print of the path
    /// </summary>
    void PrintPath(List<Vector3> newPathPoints)
    {
        // The path is drawn only when a LineRenderer is on the same object.
        if (m_DebugLineRenderer != null)
        {
            m_DebugLineRenderer.positionCount = newPathPoints.Count;
            m_DebugLineRenderer.SetPositions(newPathPoints.ToArray());
        }
    }
}

public class PuzzleLadderStepPoint : MonoBehaviour
{
    private Transform m_CachedTransform;

    public Transform CachedTransform
    {
        get
        {
            if (m_CachedTransform == null)
            {
                m_CachedTransform = GetComponent<Transform>();
            }
            return m_CachedTransform;
        }
    }

    public Vector3 Position => transform.position;
    public Quaternion Rotation => transform.rotation;

    public void Reset()
    {
        for (int i = CachedTransform.childCount - 1; i >= 0; i--)
        {
            // Destroy takes effect at the end of the frame, so these children still exist until
            // then.
            Destroy(CachedTransform.GetChild(i).gameObject);
        }
    }
}
