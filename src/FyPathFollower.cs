/*
 * Moves its transform along FyPath curves, either on a single path or across a FyPathNetworkAsset
 * that supplies connections, route queries and events. Start places the follower on the starting
 * path. Then Follow (AUTOMATIC) or a Goto overload (MANUAL) launches the FollowUpdate coroutine.
 * Each frame it ramps the speed, advances the path location, fires any events it passes, switches
 * paths at endpoints and aligns the transform. AUTOMATIC picks each next path through
 * FindConnectingPath, while MANUAL walks a route that Goto stores in m_aPathConnections. The
 * m_bFollowing flag and the m_nFollowRun counter together decide which coroutine keeps running.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FyPathFollower : MonoBehaviour
{
    [Tooltip("The path which the transform will start on. This path must exist within the path network, if the path network is used. Otherwise, it can be used by itself as the only path to move along.")]
    public FyComponent m_StartingPath = new FyComponent(typeof(FyPath));
    [Tooltip("The network of paths which we want to contrain movement to. This parameter is not necessary if you only need one path.")]
    public FyPathNetworkAsset m_PathNetwork = null;
    [Tooltip("The location along the starting path in which the transform will start.")]
    [Range(0.0f, 1.0f)]
    public float m_StartingPathLocation = 0.0f;
    [Tooltip("Speed in which the transform will move along the path, in units per second.")]
    public float m_MovementSpeed = 2.5f;
    /// <summary>
    /// Rate in units per second squared at which FollowUpdate raises the current speed toward
    /// m_MovementSpeed. m_DecelerationSpeed lowers it when it is above that speed or when braking
    /// toward a MANUAL target.
    /// </summary>
    [Tooltip("Speed in which the transform will move along the path, in units per second.")]
    public float m_AccelerationSpeed = 5.0f;
    [Tooltip("Speed in which the transform will move along the path, in units per second.")]
    public float m_DecelerationSpeed = 10.0f;
    [Tooltip(
          "This will determine how the tranform orients itself while on the path.\n\n"
        + "NONE: The transform will not rotate, and will only adjust its position along the path.\n\n"
        + "TANGENT: The transform will always be rotated to face along the tangent line at the current path location.\n\n"
        + "MOVEMENT: The transform will rotate to face the direction of movement (positive of negative tangent).\n\n"
        + "OBJECT: The transform will always face toward another object position, specified in another property."
    )]
    public FyPath.Facing m_FacingMethod = FyPath.Facing.MOVEMENT;
    [Tooltip("The object transform to look toward, if the OBJECT facing method is selected.")]
    public FyComponent m_FacingObject = new FyComponent(typeof(Transform));
    public FollowMethod m_FollowMethod = FollowMethod.AUTOMATIC;
    [Tooltip(
          "The logic used when choosing a new path, once the follower has reached the end of its current one.\n\n"
        + "FIRST: The follower will always move on to the 'first found' path.\n\n"
        + "RANDOM: The follower will randomly select one of the connecting paths to continue along.\n\n"
        + "SMOOTHEST: The follower will determine the smoothest route, for all connected paths, and automatically transition onto that one."
    )]
    public BranchMethod m_BranchMethod = BranchMethod.SMOOTHEST;
    [FyToggle]
    public bool m_AutoStart = false;
    /// <summary>
    /// True means the location increases toward endpoint B. False means it decreases toward
    /// endpoint A.
    /// </summary>
    [FyToggle]
    public bool m_ForwardMovement = true;
    /// <summary>
    /// At an endpoint with no next path, the follower reverses and keeps going when this is true,
    /// and stops when it is false. Every Goto call sets it to false.
    /// </summary>
    [FyToggle]
    public bool m_AutoReverse = true;

    /// <summary>
    /// Cached so that each frame's yield reuses one instance instead of allocating a new one.
    /// </summary>
    private WaitForEndOfFrame m_iWaitForFrame = new WaitForEndOfFrame();

    /// <summary>
    /// Route buffer that the network's GetConnections fills in Goto. Only the first
    /// m_nPathConnections slots count, and m_nPathConnectionNext indexes the path to switch to at
    /// the next endpoint.
    /// </summary>
    private FyPath[] m_aPathConnections = null;
    private int m_nPathConnections = 0;
    private int m_nPathConnectionNext = 0;
    /// <summary>
    /// Destination for MANUAL movement. FollowUpdate brakes by the distance to this point and stops
    /// on it.
    /// </summary>
    private FyPath m_hTargetPath = null;
    private float m_fTargetPathLocation = 0.0f;

    private FyPath m_hCurrentPath = null;
    private HashSet<FyPathEvent> m_aCurrentEvents = null;
    private float m_fCurrentPathLocation = 0.0f;
    private float m_fCurrentMovementSpeed = 0.0f;
    private bool m_bFollowing = false;
    /// <summary>
    /// Incremented each time FollowUpdate starts. A coroutine whose captured value no longer
    /// matches exits, so only the newest run moves the transform.
    /// </summary>
    private int m_nFollowRun = 0;

    /// <summary>
    /// AUTOMATIC serves Follow and chooses branches itself, while MANUAL serves Goto and follows
    /// the route that Goto computed. Each entry point logs an error when called in the other mode.
    /// </summary>
    public enum FollowMethod
    {
        AUTOMATIC = 0,
        MANUAL,
    }

    /// <summary>
    /// Read only by FindConnectingPath, which runs in AUTOMATIC mode.
    /// </summary>
    public enum BranchMethod
    {
        FIRST = 0,
        RANDOM,
        SMOOTHEST,
    }

    private void OnEnable()
    {
        // Subscribing lets a change of the starting path asset re-place the follower. OnDestroy
        // removes the subscription.
        if(m_StartingPath.m_Asset != null)
        {
            m_StartingPath.m_Asset.Register(OnStartingPathChanged);
        }
    }

    void OnDestroy()
    {
        if(m_StartingPath.m_Asset != null)
        {
            m_StartingPath.m_Asset.Deregister(OnStartingPathChanged);
        }
    }

    private void Start()
    {
        FyPath hStartingPath = m_StartingPath.Get<FyPath>();
        // Without a starting path, the network's first path is used. If that is missing too,
        // SetPath runs with null and the transform is not moved.
        if(hStartingPath == null && m_PathNetwork != null && m_PathNetwork.m_PathCollection.Length > 0)
        {
            hStartingPath = (FyPath)m_PathNetwork.m_PathCollection[0];
        }

        SetPath(hStartingPath, m_StartingPathLocation);
        // This sets only the target speed. The current speed starts at 0 and ramps up inside
        // FollowUpdate.
        SetSpeed(m_MovementSpeed);

        if(m_FollowMethod == FollowMethod.AUTOMATIC && m_AutoStart)
        {
            Follow();
        }
    }

    void OnValidate()
    {
        // Negative target speeds are clamped to 0 in the inspector, whereas SetSpeed at run time
        // does no clamping.
        m_MovementSpeed = Mathf.Max(0.0f, m_MovementSpeed);
    }

    private void OnStartingPathChanged(object iNewValue, object iOldValue, Object hChangedBy)
    {
        // A null new value is ignored, so clearing the asset leaves the follower where it is.
        if(iNewValue != null)
        {
            SetPath((FyPath)iNewValue, m_StartingPathLocation);
        }
    }

    public void SetPath(FyPath hPath, float fT, bool bTriggerEvents = false)
    {
        m_hCurrentPath = hPath;
        // The event set is looked up per path in the network. With no network or no path it is
        // null, and no path events fire.
        m_aCurrentEvents = m_hCurrentPath == null || m_PathNetwork == null ? null : m_PathNetwork.GetEvents(m_hCurrentPath);
        // Out-of-range locations are clamped, e.g. 1.3 becomes 1.
        m_fCurrentPathLocation = Mathf.Clamp(fT, 0.0f, 1.0f);
        if(m_hCurrentPath != null)
        {
            // TANGENT stands in for MOVEMENT, since no movement direction exists yet when placing
            // the follower.
            FyPath.Facing eFacing = (m_FacingMethod == FyPath.Facing.MOVEMENT) ? FyPath.Facing.TANGENT : m_FacingMethod;
            m_hCurrentPath.AlignTransform(
                transform,
                m_fCurrentPathLocation,
                eFacing,
                m_FacingObject.Get<Transform>()
            );
        }

        if(m_hCurrentPath != null && bTriggerEvents)
        {
            HashSet<FyPathEvent> aEvents = null;

            // A location of exactly 0 or 1 means the follower stands on endpoint A or B, so that
            // endpoint's events fire first, without any check of trigger direction.
            if(m_fCurrentPathLocation == 0.0f || m_fCurrentPathLocation == 1.0f)
            {
                if(m_PathNetwork != null)
                {
                    aEvents = m_PathNetwork.GetEvents(m_fCurrentPathLocation == 0.0f ? m_hCurrentPath.m_EndPointA : m_hCurrentPath.m_EndPointB);
                }

                if(aEvents != null)
                {
                    foreach(FyPathEvent iEvent in aEvents) { iEvent.m_Event.Invoke(this); }
                }
            }

            if(m_aCurrentEvents != null)
            {
                foreach(FyPathEvent iEvent in m_aCurrentEvents)
                {
                    // Path events fire only when the location is exactly equal, e.g. an event at
                    // 0.5 fires for fT 0.5 but not for 0.4999.
                    if(iEvent.m_PathLocation == m_fCurrentPathLocation)
                    {
                        iEvent.m_Event.Invoke(this);
                    }
                }
            }
        }
    }

    public void SetPath(Component hComponent)
    {
        // The check compares exact types, so a component of a class derived from FyPath is
        // rejected. The current location carries over, e.g. a follower at 0.4 on one path is
        // placed at 0.4 on the new path.
        if(hComponent.GetType() != typeof(FyPath))
        {
            Debug.LogErrorFormat("Invalid component type for SetPath: {0}", hComponent.GetType());
            return;
        }

        SetPath((FyPath)hComponent, m_fCurrentPathLocation);
    }

    public void SetSpeed(float fSpeed)
    {
        // Only the target speed changes. FollowUpdate then ramps the current speed toward it at
        // the acceleration or deceleration rate.
        m_MovementSpeed = fSpeed;
    }

    public void Follow()
    {
        if(m_hCurrentPath == null)
        {
            Debug.LogError("A starting path must be set before using this operation!");
            return;
        }

        if(m_FollowMethod != FollowMethod.AUTOMATIC)
        {
            Debug.LogError("::Trace() is only available in AUTOMATIC mode.");
            return;
        }

        // A second call while already following does nothing, so only one coroutine runs.
        if(m_bFollowing == false)
        {
            m_bFollowing = true;
            StartCoroutine(FollowUpdate());
        }
    }

	public void Goto(Transform hTarget)
    {
        if(m_hCurrentPath == null)
        {
            Debug.LogError("A starting path must be set before using this operation!");
            return;
        }

        if(m_FollowMethod != FollowMethod.MANUAL)
        {
            Debug.LogError("::Goto() is only available in MANUAL mode.");
            return;
        }

        // Any previous route is discarded and auto reverse is turned off, so the follower stops at
        // a destination endpoint instead of turning back. This happens even when the call then
        // returns early.
        for(int i = 0; i < m_nPathConnections; ++i)
        {
            m_aPathConnections[i] = null;
        }
        m_nPathConnections = 0;
        m_nPathConnectionNext = 0;
        m_AutoReverse = false;

        // Endpoints of the current path need no route. The follower moves backward to location 0
        // for A or forward to location 1 for B, and the call returns at once if it is already
        // there.
        if(hTarget == m_hCurrentPath.m_EndPointA)
        {
            if(m_fCurrentPathLocation == 0.0f)
            {
                return;
            }
            m_ForwardMovement = false;
            m_hTargetPath = m_hCurrentPath;
            m_fTargetPathLocation = 0.0f;
        }
        else if(hTarget == m_hCurrentPath.m_EndPointB)
        {
            if(m_fCurrentPathLocation == 1.0f)
            {
                return;
            }
            m_ForwardMovement = true;
            m_hTargetPath = m_hCurrentPath;
            m_fTargetPathLocation = 1.0f;
        }
        else
        {
            if(m_PathNetwork == null)
            {
                Debug.LogError("Invalid path network for path finding operation!");
                return;
            }

            // A 16-slot buffer is created on first use and reused by later Goto calls.
            if(m_aPathConnections == null || m_aPathConnections.Length == 0)
            {
                m_aPathConnections = new FyPath[16];
            }

            bool bSuccess = m_PathNetwork.GetConnections(m_hCurrentPath, m_fCurrentPathLocation, hTarget, m_aPathConnections, out m_nPathConnections);
            if(bSuccess == false)
            {
                Debug.LogError("Could not find a path to the target transform.");
                return;
            }

            // When the reported count reaches the buffer length, the buffer is resized to count
            // plus 16 and the query runs again, e.g. a count of 16 in 16 slots gives 32 slots.
            if(m_nPathConnections >= m_aPathConnections.Length)
            {
                m_aPathConnections = new FyPath[m_nPathConnections + 16];
                m_PathNetwork.GetConnections(m_hCurrentPath, m_fCurrentPathLocation, hTarget, m_aPathConnections, out m_nPathConnections);
            }

            // The route may begin with the current path. Skipping that entry makes the first path
            // taken at an endpoint the one after it.
            m_nPathConnectionNext = (m_aPathConnections[0] == m_hCurrentPath) ? 1 : 0;
            m_ForwardMovement = ShouldMoveForward(m_hCurrentPath, m_aPathConnections[m_nPathConnectionNext]);
            m_hTargetPath = m_aPathConnections[m_nPathConnections - 1];
            // The follower stops at the last path's endpoint that matches the target: location 0
            // for endpoint A, otherwise 1.
            m_fTargetPathLocation = hTarget == m_hTargetPath.m_EndPointA ? 0.0f : 1.0f;
        }

        if(m_bFollowing == false)
        {
            m_bFollowing = true;
            StartCoroutine(FollowUpdate());
        }
    }

    public void Goto(FyPath hPath, float fPathLocation)
    {
        if(m_hCurrentPath == null)
        {
            Debug.LogError("A starting path must be set before using this operation!");
            return;
        }

        if(m_FollowMethod != FollowMethod.MANUAL)
        {
            Debug.LogError("::Goto() is only available in MANUAL mode.");
            return;
        }

        for(int i = 0; i < m_nPathConnections; ++i)
        {
            m_aPathConnections[i] = null;
        }
        m_nPathConnections = 0;
        m_nPathConnectionNext = 0;
        m_AutoReverse = false;

        // On the same path no network is needed, and direction comes from comparing locations,
        // e.g. going from 0.3 to 0.7 moves forward. An equal location returns at once.
        if(hPath == m_hCurrentPath)
        {
            if(fPathLocation == m_fCurrentPathLocation)
            {
                return;
            }
            m_ForwardMovement = fPathLocation > m_fCurrentPathLocation;
            m_hTargetPath = hPath;
            m_fTargetPathLocation = fPathLocation;
        }
        else
        {
            if(m_PathNetwork == null)
            {
                Debug.LogError("Invalid path network for path finding operation!");
                return;
            }

            if(m_aPathConnections == null || m_aPathConnections.Length == 0)
            {
                m_aPathConnections = new FyPath[16];
            }

            bool bSuccess = m_PathNetwork.GetConnections(m_hCurrentPath, m_fCurrentPathLocation, hPath, fPathLocation, m_aPathConnections, out m_nPathConnections);
            if(bSuccess == false)
            {
                Debug.LogError("Could not find a path to the target transform.");
                return;
            }

            if(m_nPathConnections >= m_aPathConnections.Length)
            {
                m_aPathConnections = new FyPath[m_nPathConnections + 16];
                m_PathNetwork.GetConnections(m_hCurrentPath, m_fCurrentPathLocation, hPath, fPathLocation, m_aPathConnections, out m_nPathConnections);
            }

            m_nPathConnectionNext = (m_aPathConnections[0] == m_hCurrentPath) ? 1 : 0;
            m_ForwardMovement = ShouldMoveForward(m_hCurrentPath, m_aPathConnections[m_nPathConnectionNext]);
            // Unlike the Transform overload, the given location is used as is, so the follower can
            // stop mid-path.
            m_hTargetPath = hPath;
            m_fTargetPathLocation = fPathLocation;
        }

        if(m_bFollowing == false)
        {
            m_bFollowing = true;
            StartCoroutine(FollowUpdate());
        }
    }

    public void Goto(Vector3 vPosition)
    {
        FyPath hPath = null;
        float fLocation = 0.0f;

        if(m_PathNetwork != null)
        {
            // With a network, the nearest point over all its paths is chosen. Otherwise the
            // starting path is used, and the nearest location on it is written into fLocation
            // through the ref argument.
            m_PathNetwork.GetPathClosestTo(out hPath, out fLocation, vPosition);
        }
        else
        {
            hPath = m_StartingPath.Get<FyPath>();
            hPath.PointDistanceSquared(ref fLocation, vPosition);
        }

        Goto(hPath, fLocation);
    }

    public void Teleport(FyPath hPath, Transform hEndpoint)
    {
        // Any endpoint other than A counts as B, which gives location 1.
        m_StartingPathLocation = (hEndpoint == hPath.m_EndPointA) ? 0.0f : 1.0f;
        if(m_StartingPath.m_Asset != null)
        {
            m_StartingPath.m_Asset.SetValue(hPath);
        }

        // Location and position are set directly, with no coroutine and no speed change. Rotation
        // and the current event set are not touched here.
        m_hCurrentPath = hPath;
        m_fCurrentPathLocation = m_StartingPathLocation;
        transform.position = hEndpoint.transform.position;
    }

    public void Stop()
    {
        // FollowUpdate sees the cleared flag on its next frame, exits, and resets the current
        // speed to 0.
        m_bFollowing = false;
    }

    public bool IsFollowing()
    {
        return m_bFollowing;
    }

    public void Goto(GameObject hGameObject)
    {
        Goto(hGameObject.transform);
    }

    public void Goto(Component hComponent)
    {
        Goto(hComponent.transform);
    }

    public void Goto(Component hPathComponent, float fPathLocation)
    {
        // The as operator yields null for a component that is not a FyPath. The asset overload
        // below uses a cast instead, which throws on a mismatch.
        Goto(hPathComponent as FyPath, fPathLocation);
    }

    public void Goto(FyGameObjectAsset hGameObject)
    {
        Goto(hGameObject.Get().transform);
    }

    public void Goto(FyComponentAsset hComponent)
    {
        Goto(hComponent.Get().transform);
    }

    public void Goto(FyComponentAsset hPathComponent, float fPathLocation)
    {
        Goto((FyPath)hPathComponent.Get(), fPathLocation);
    }

    public void Goto(FyVector3Asset hPosition)
    {
        Goto(hPosition.Get());
    }

    public FyPath GetCurrentPath()
    {
        return m_hCurrentPath;
    }

    public float GetCurrentPathLocation()
    {
        return m_fCurrentPathLocation;
    }

    public float GetCurrentMovementSpeed()
    {
        return m_fCurrentMovementSpeed;
    }

    /// <summary>
    /// Forward heads toward endpoint B, so it is chosen unless hTo touches hFrom's endpoint A. For
    /// example, a next path joined at A means moving backward to location 0.
    /// </summary>
    private bool ShouldMoveForward(FyPath hFrom, FyPath hTo)
    {
        if(hFrom.m_EndPointA == hTo.m_EndPointA) { return false; }
        if(hFrom.m_EndPointA == hTo.m_EndPointB) { return false; }
        return true;
    }

    /// <summary>
    /// Returns null when there is no network, no connection set, or no other path at the endpoint.
    /// The current path is skipped in both loops.
    /// </summary>
    private FyPath FindConnectingPath(Transform hTransform)
    {
        if(m_PathNetwork == null)
        {
            return null;
        }

        HashSet<FyPath> iConnections = m_PathNetwork.GetConnections(hTransform);
        if(iConnections == null)
        {
            return null;
        }

        if(m_BranchMethod == BranchMethod.FIRST || m_BranchMethod == BranchMethod.RANDOM)
        {
            int iCounter = 0;
            // Choices count from 1 over the paths other than the current one. The int form of
            // Random.Range excludes its upper bound, so with 3 connections including the current
            // path, nChoice is 1 or 2. If the count is never reached, control falls through to the
            // smoothest search.
            int nChoice = m_BranchMethod == BranchMethod.FIRST ? 1 : Random.Range(1, iConnections.Count);
            foreach(FyPath hPath in iConnections)
            {
                if(hPath == m_hCurrentPath) { continue; }

                if(++iCounter == nChoice)
                {
                    return hPath;
                }
            }
        }

        FyPath hBestPath = null;
        // Both vectors point away from the shared endpoint: vTangent back into the current path
        // and vCompare into the candidate. The smallest dot product is the gentlest bend, e.g. a
        // straight continuation scores -1 and beats a right-angle turn, which scores 0.
        Vector3 vTangent = (m_hCurrentPath.m_EndPointA == hTransform ? m_hCurrentPath.GetTangent(0.0f) : -m_hCurrentPath.GetTangent(1.0f)).normalized;
        float fMinCos = float.MaxValue;
        foreach(FyPath hPath in iConnections)
        {
            if(hPath == m_hCurrentPath) { continue; }

            Vector3 vCompare = (hPath.m_EndPointA == hTransform ? hPath.GetTangent(0.0f) : -hPath.GetTangent(1.0f)).normalized;
            float fCompare = Vector3.Dot(vTangent, vCompare);

            if(fCompare < fMinCos)
            {
                fMinCos = fCompare;
                hBestPath = hPath;
            }
        }

        return hBestPath;
    }

    private IEnumerator FollowUpdate()
    {
        // Capturing the run number lets an older coroutine, still suspended after Stop and a new
        // Goto, detect that it is stale and exit.
        int nRun = ++m_nFollowRun;
        while(m_bFollowing == true && nRun == m_nFollowRun)
        {
            float fDistanceToTarget = 0.0f;
            float fDecelerationDistanceNeeded = 0.0f;
            // Only MANUAL mode brakes toward a target. In AUTOMATIC both distances stay 0, so the
            // braking branch never runs and the speed only ramps toward m_MovementSpeed.
            if(m_FollowMethod == FollowMethod.MANUAL)
            {
                fDistanceToTarget = (transform.position - m_hTargetPath.GetPoint(m_fTargetPathLocation)).magnitude;
                // Stopping distance under the deceleration rate, given the time needed to stop,
                // e.g. speed 5 and deceleration 10 give 0.5 s. The distance to the target is a
                // straight line, not the distance along the path.
                fDecelerationDistanceNeeded = FyMath.DistanceOverAcceleration (
                    m_fCurrentMovementSpeed,
                    -m_DecelerationSpeed,
                    m_fCurrentMovementSpeed / m_DecelerationSpeed
                );
            }

            if(fDistanceToTarget < fDecelerationDistanceNeeded)
            {
                // The 0.01 floor keeps the follower creeping until it crosses the target instead
                // of stalling short of it.
                m_fCurrentMovementSpeed = Mathf.Max(0.01f, m_fCurrentMovementSpeed - (m_DecelerationSpeed * Time.deltaTime));
            }
            else if(m_fCurrentMovementSpeed > m_MovementSpeed)
            {
                m_fCurrentMovementSpeed = Mathf.Max(m_MovementSpeed, m_fCurrentMovementSpeed - (m_DecelerationSpeed * Time.deltaTime));
            }
            else if(m_fCurrentMovementSpeed < m_MovementSpeed)
            {
                // For example, acceleration 5 with 0.02 s frames adds 0.1 per frame and reaches a
                // target of 2.5 after 0.5 s.
                m_fCurrentMovementSpeed = Mathf.Min(m_MovementSpeed, m_fCurrentMovementSpeed + (m_AccelerationSpeed * Time.deltaTime));
            }

            float fPreviousInterpolate = m_fCurrentPathLocation;
            // The step is the speed times the frame time, with its sign set by the direction of
            // movement.
            m_fCurrentPathLocation = m_hCurrentPath.GetMovement(m_fCurrentPathLocation, (m_fCurrentMovementSpeed * (m_ForwardMovement ? +1.0f : -1.0f) * Time.deltaTime));

            if(m_aCurrentEvents != null)
            {
                foreach(FyPathEvent iEvent in m_aCurrentEvents)
                {
                    // An event fires when its location is passed this frame, and only if its
                    // trigger direction allows it. Moving forward, that means inside (previous,
                    // current]; moving backward, inside [current, previous). For example, previous
                    // 0.48, current 0.52 and an event at 0.5 fire once when moving forward.
                    if (
                        (m_ForwardMovement && iEvent.m_TriggerDirection != FyPathEvent.Direction.BACKWARD && fPreviousInterpolate < iEvent.m_PathLocation && m_fCurrentPathLocation >= iEvent.m_PathLocation) ||
                        (m_ForwardMovement == false && iEvent.m_TriggerDirection != FyPathEvent.Direction.FORWARD && fPreviousInterpolate > iEvent.m_PathLocation && m_fCurrentPathLocation <= iEvent.m_PathLocation)
                    )
                    {
                        iEvent.m_Event.Invoke(this);
                    }
                }
            }

            // Mid-path targets are detected by crossing them. Targets at 0 or 1 go to the endpoint
            // branch below, where an exhausted route together with disabled auto reverse ends
            // following.
            if(m_FollowMethod == FollowMethod.MANUAL && m_hCurrentPath == m_hTargetPath && m_fTargetPathLocation > 0.0f && m_fTargetPathLocation < 1.0f)
            {
                if(
                    (fPreviousInterpolate < m_fTargetPathLocation && m_fCurrentPathLocation >= m_fTargetPathLocation) ||
                    (fPreviousInterpolate > m_fTargetPathLocation && m_fCurrentPathLocation <= m_fTargetPathLocation)
                )
                {
                    // Snapping to the target keeps a frame's overshoot from carrying the follower
                    // past it.
                    m_fCurrentPathLocation = m_fTargetPathLocation;
                    m_bFollowing = false;
                }
            }
            else if(m_fCurrentPathLocation >= 1.0f || m_fCurrentPathLocation <= 0.0f)
            {
                // The endpoint reached depends on direction: B when moving forward, A when moving
                // backward.
                Transform hEndpoint = m_ForwardMovement ? m_hCurrentPath.m_EndPointB : m_hCurrentPath.m_EndPointA;
                HashSet<FyPathEvent> aEvents = m_PathNetwork == null ? null : m_PathNetwork.GetEvents(hEndpoint);
                if(aEvents != null)
                {
                    foreach(FyPathEvent iEvent in aEvents)
                    {
                        if(
                            (iEvent.m_TriggerDirection != FyPathEvent.Direction.BACKWARD && m_ForwardMovement) ||
                            (iEvent.m_TriggerDirection != FyPathEvent.Direction.FORWARD && m_ForwardMovement == false)
                        )
                        {
                            iEvent.m_Event.Invoke(this);
                        }
                    }
                }

                FyPath hNextPath = null;

                if(m_FollowMethod == FollowMethod.AUTOMATIC)
                {
                    hNextPath = FindConnectingPath(hEndpoint);
                }
                else if(m_FollowMethod == FollowMethod.MANUAL && m_nPathConnectionNext < m_nPathConnections)
                {
                    // MANUAL mode consumes one route entry at each endpoint it reaches.
                    hNextPath = m_aPathConnections[m_nPathConnectionNext++];
                }

                if(hNextPath != null)
                {
                    m_hCurrentPath = hNextPath;
                    m_aCurrentEvents = m_PathNetwork != null ? m_PathNetwork.GetEvents(m_hCurrentPath) : null;
                    // Entering the new path at its endpoint A starts at 0 moving forward. Entering
                    // at B starts at 1 moving backward.
                    m_fCurrentPathLocation = hNextPath.m_EndPointA == hEndpoint ? 0.0f : 1.0f;
                    m_ForwardMovement = hNextPath.m_EndPointA == hEndpoint ? true : false;
                }
                else
                {
                    // With no next path, the location is clamped onto the path. The follower then
                    // reverses and keeps following if auto reverse is on, and stops otherwise.
                    m_fCurrentPathLocation = Mathf.Clamp(m_fCurrentPathLocation, 0.0f, 1.0f);
                    m_ForwardMovement = (m_AutoReverse ? !m_ForwardMovement : m_ForwardMovement);
                    m_bFollowing = m_AutoReverse ? true : false;
                }
            }

            if(m_hCurrentPath != null)
            {
                // The transform is aligned every frame, including the one that stops, using the
                // configured facing method.
                m_hCurrentPath.AlignTransform(transform, m_fCurrentPathLocation, m_FacingMethod, m_FacingObject.Get<Transform>());
            }
            yield return m_iWaitForFrame;
        }
        // Reached only after following stops, so the next run accelerates from rest; a run that a
        // newer one replaced leaves the speed to it.
        if(nRun == m_nFollowRun)
        {
            m_fCurrentMovementSpeed = 0.0f;
        }
    }
}
