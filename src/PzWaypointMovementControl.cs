/*
 * Moves a path-follower object between waypoints and lets the player look around by dragging.
 * OnInput turns drags into a per-event delta and an input state, and Update turns those into
 * clamped view angles and a target rotation, which it writes to the follower every frame. Goto
 * starts either FollowPath, which rides a dolly along a PzWaypointPath with eased entry and exit,
 * or Blend, which lerps straight to the target's camera parameters. Both set m_IsInMotion, which
 * holds off further moves and panning, and both finish by rebuilding view angles from the reached
 * rotation and activating the target. The level-ready event resumes at the saved or start
 * waypoint.
 */
using System;
using System.Collections;
using Cinemachine;
using UnityEngine;

public class PzWaypointMovementControl : FyInteraction, IFyEventListener {
    [SerializeField, FyRequired]
    private FyInteractionPinchZoom m_PinchZoomInteraction;
    [SerializeField, FyRequired]
    private GameObject m_PathFollower;
    [SerializeField, FyRequired]
    private CinemachineVirtualCamera m_PlayerCamera;
    [SerializeField, FyRequired]
    private FyComponentAsset m_StartWaypoint;
    [SerializeField, FyRequired]
    private FyEventAsset m_ForceUpdateTransitions;
    [SerializeField]
    private FyAudioPlayer m_AudioOnLeaveWaypoint;

    [SerializeField]
    private float m_PanThreshold = 5f;

    [SerializeField]
    private float m_PanSpeed = 50f;

    [SerializeField]
    private float m_PanDampening = 10f;

    [SerializeField]
    private float m_MinTransitionTime;

    [SerializeField]
    private float m_DefaultMovementSpeed = 2.5f;

    /// <summary>
    /// x holds negated yaw and y holds pitch, in degrees; GetViewAnglesRotation and ResetViewAngles
    /// convert to and from the follower rotation.
    /// </summary>
    private Vector2 m_ViewAngles;

    /// <summary>
    /// Used when the current waypoint has no camera parameters; the 360-degree span means yaw is
    /// only wrapped, not clamped.
    /// </summary>
    private Vector2 s_DefaultHorizontalLimits = new Vector2(-180f, 180f);
    private Vector2 s_DefaultVerticalLimits = new Vector2(-70f, 70f);

    [Space]
    public AnimationCurve m_EaseIn;
    /// <summary>
    /// m_EaseIn shapes the entry phase of FollowPath, m_EaseOut the exit phase, and m_DefaultEase
    /// the whole of Blend.
    /// </summary>
    public AnimationCurve m_EaseOut;
    public AnimationCurve m_DefaultEase;
    public AnimationCurve m_CameraAlignmentCurve;

    [Space]
    public GameObject m_FXTransform;

    [SerializeField]
    private FyComponentAsset m_CurrentWaypointAsset;
    [SerializeField]
    private FyEventAsset m_SaveEvent;
    [SerializeField]
    private FyEventAsset m_LevelReadyEvent;

    /// <summary>
    /// Where the current touch began; panning starts only once the drag from here passes the
    /// threshold.
    /// </summary>
    private Vector2 m_InputDown;
    /// <summary>
    /// Input position at the previous kept event, so m_Delta is the movement since that event
    /// rather than since touch-down.
    /// </summary>
    private Vector2 m_InputPrevious;
    private Vector2 m_Delta;
    private Vector2 m_Input;

    /// <summary>
    /// Degrees added to m_ViewAngles every frame while not in motion.
    /// </summary>
    private Vector2 m_PanVelocity;

    private PzWaypoint m_CurrentWaypoint;
    /// <summary>
    /// Set by Goto and activated when the move coroutine finishes.
    /// </summary>
    private PzWaypoint m_TargetWaypoint;

    private float m_PathLength;

    /// <summary>
    /// Created in Awake; FollowPath assigns its path and moves its path position each frame.
    /// </summary>
    private CinemachineTrackedDolly m_Dolly;

    /// <summary>
    /// One instance reused by every coroutine frame.
    /// </summary>
    private WaitForEndOfFrame m_Wait;

    /// <summary>
    /// Camera parameters of the waypoint being moved to or stood at; moves aim at its pose and pan
    /// limits and lock come from it.
    /// </summary>
    private PzWaypointCameraParameters m_CurrentCameraParameters;

    /// <summary>
    /// LOCKED blocks panning during moves or at waypoints with m_LockPan; HOLD means a drag passed
    /// the threshold; NONE lets velocity coast down.
    /// </summary>
    private enum InputState {
        LOCKED,
        HOLD,
        NONE
    }

    private InputState m_InputState;

    /// <summary>
    /// True while FollowPath or Blend runs; Goto, TeleportTo and PinchOut return early and view
    /// angles are not updated.
    /// </summary>
    private bool m_IsInMotion;

    [Space]
    public float m_ZoomFOV = 20f;
    /// <summary>
    /// Field of view DisableZoom returns to; its difference from m_ZoomFOV, 40 with the defaults,
    /// is the span that m_ZoomTime is measured against.
    /// </summary>
    private float m_DefaultFOV = 60f;

    /// <summary>
    /// Rotation written to the follower each Update; panning, moves and teleports all write here
    /// rather than to the transform.
    /// </summary>
    private Quaternion m_InternalTargetRotation;

    /// <summary>
    /// Kept so a new zoom can stop the one still running.
    /// </summary>
    private Coroutine m_ZoomRoutine;
    public float m_ZoomTime = 1f;

    /// <summary>
    /// Editor reset fills the interactable system, resume asset and save event by asset lookup.
    /// </summary>
    protected override void Reset() {
        m_InteractableSystem = FyTypes.FindFirstAsset<FyInteractableSystemAsset>();
        m_CurrentWaypointAsset = FyTypes.FindAssetWithName<FyComponentAsset>("PlayerNavigationWaypointResume");
        m_SaveEvent = FyTypes.FindAssetWithName<FyEventAsset>("SaveEvent");
    }

    /// <summary>
    /// Looks up each reference only when it is empty, keeping any set by hand.
    /// </summary>
    private void OnValidate() {
        if(m_InteractableSystem == null) {
            m_InteractableSystem = FyTypes.FindFirstAsset<FyInteractableSystemAsset>();
        }
        if(m_CurrentWaypointAsset == null) {
            m_CurrentWaypointAsset = FyTypes.FindAssetWithName<FyComponentAsset>("PlayerNavigationWaypointResume");
        }
        if(m_SaveEvent == null) {
            m_SaveEvent = FyTypes.FindAssetWithName<FyEventAsset>("SaveEvent");
        }
        if(m_LevelReadyEvent == null) {
            m_LevelReadyEvent = FyTypes.FindAssetWithName<FyEventAsset>("LevelReadyEvent");
        }
    }

    /// <summary>
    /// Listens to both events while enabled; OnEvent tells them apart by reference.
    /// </summary>
    protected override void OnEnable() {
        base.OnEnable();

        m_ForceUpdateTransitions.Register(this);
        m_LevelReadyEvent.Register(this);
    }

    protected override void OnDisable() {
        base.OnDisable();

        m_ForceUpdateTransitions.Deregister(this);
        m_LevelReadyEvent.Deregister(this);
    }

    /// <summary>
    /// The dolly is added at runtime and measures positions in path units, matching what
    /// PzWaypointPath.GetDollyPositionAtTime returns.
    /// </summary>
    private void Awake() {
        m_Wait = new WaitForEndOfFrame();
        m_Dolly = gameObject.AddComponent<CinemachineTrackedDolly>();
        m_Dolly.m_PositionUnits = CinemachinePathBase.PositionUnits.PathUnits;
    }

    /// <summary>
    /// Returns CANCEL to let go of the touch, MAINTAIN while it is still undecided, and ACCEPT once
    /// the drag passes the threshold and panning starts.
    /// </summary>
    protected override FyInputController.EventStatus OnInput(FyInputController.EventData hEvent) {
        FyInputController.EventStatus retVal = FyInputController.EventStatus.MAINTAIN;

        // Release, cancel, leaving the collider or a locked state all end the pan; a lock is kept
        // so a touch cannot unlock a move in progress.
        if(hEvent.m_eState == FyInputController.InputState.ENDED || hEvent.m_eState == FyInputController.InputState.CANCELED || !hEvent.m_bColliding || m_InputState == InputState.LOCKED) {
            if(m_InputState != InputState.LOCKED) {
                m_InputState = InputState.NONE;
            }
            m_Delta = Vector2.zero;

            return FyInputController.EventStatus.CANCEL;
        }

        // Touch-down stops any coasting and makes the previous position equal the start, so the
        // first move's delta is measured from here.
        if(hEvent.m_eState == FyInputController.InputState.BEGAN) {
            m_PanVelocity = Vector2.zero;
            m_InputDown = hEvent.m_vInputPosition;
            m_Input = m_InputDown;
            retVal = FyInputController.EventStatus.MAINTAIN;
        } else if(hEvent.m_eState == FyInputController.InputState.HELD || hEvent.m_eState == FyInputController.InputState.MOVED) {
            m_Input = hEvent.m_vInputPosition;

            Vector2 dragFromDown = m_Input - m_InputDown;
            m_Delta = m_Input - m_InputPrevious;

            // Threshold scales with screen width: 5 percent of 1920 pixels is 96 pixels.
            float fThreshold = Screen.width * (m_PanThreshold / 100f);
            // Once HOLD is reached it stays until release, even if the finger comes back inside
            // the threshold.
            if(dragFromDown.magnitude > fThreshold) {
                m_InputState = InputState.HOLD;
                retVal = FyInputController.EventStatus.ACCEPT;
            }
        }

        // Stored for every kept event so the next delta is relative to this one.
        m_InputPrevious = m_Input;

        return retVal;
    }

    /// <summary>
    /// Panning runs only after a waypoint has been reached, but the rotation is applied every
    /// frame, including while a move coroutine writes m_InternalTargetRotation.
    /// </summary>
    private void Update() {
        if(m_CurrentWaypoint != null) {
            UpdateViewAngles();
        }

        m_PathFollower.transform.rotation = m_InternalTargetRotation;
    }

    /// <summary>
    /// Skipped entirely while moving, so pan input neither accumulates nor coasts during a
    /// transition.
    /// </summary>
    private void UpdateViewAngles() {
        if(!m_IsInMotion) {
            if(m_InputState == InputState.HOLD) {
                // Velocity is the last event's movement as a fraction of screen size times
                // m_PanSpeed: 108 pixels on a 1080-wide screen at speed 50 gives 5 degrees per
                // frame.
                m_PanVelocity.x = m_Delta.x / Screen.width * m_PanSpeed;
                m_PanVelocity.y = m_Delta.y / Screen.height * m_PanSpeed;
            } else if(m_InputState == InputState.NONE) {
                m_PanVelocity = Vector2.Lerp(m_PanVelocity, Vector2.zero, Time.deltaTime * m_PanDampening);
            }

            m_ViewAngles += m_PanVelocity;

            // Yaw limits are negated and swapped because m_ViewAngles.x holds negated yaw; limits
            // of (-30, 90) become (-90, 30).
            Vector2 horizontalLimits = m_CurrentCameraParameters != null ? new Vector2(-m_CurrentCameraParameters.m_HorizontalLimits.y, -m_CurrentCameraParameters.m_HorizontalLimits.x) : s_DefaultHorizontalLimits;
            Vector2 verticalLimits = m_CurrentCameraParameters != null ? m_CurrentCameraParameters.m_VerticalLimits : s_DefaultVerticalLimits;

            // A span of 360 or more means free rotation, so yaw is wrapped without clamping.
            if(horizontalLimits.y - horizontalLimits.x < 360f) {
                m_ViewAngles.x = Mathf.Clamp(m_ViewAngles.x, horizontalLimits.x, horizontalLimits.y);
            }
            // Brings yaw back once it passes plus or minus 360, so free spinning does not pile up
            // large values.
            m_ViewAngles.x = Wrap360(m_ViewAngles.x);
            m_ViewAngles.y = Mathf.Clamp(m_ViewAngles.y, verticalLimits.x, verticalLimits.y);

            m_InternalTargetRotation = GetViewAnglesRotation();
        }
    }

    /// <summary>
    /// Resolves the asset to a waypoint in up to three ways: the stored object itself, the waypoint
    /// of a PzWaypointInteraction, or a PzWaypoint on the stored object's GameObject, then moves
    /// only if that waypoint's condition passes.
    /// </summary>
    public void Goto(FyComponentAsset hAsset) {
        if(m_IsInMotion) {
            return;
        }
        PzWaypoint waypoint = hAsset.Get() as PzWaypoint;

        if(waypoint == null) {
            var interaction = hAsset.Get() as PzWaypointInteraction;
            if(interaction != null && interaction.m_Waypoint != null) {
                waypoint = interaction.m_Waypoint;
            }
        }

        if(waypoint == null) {
            waypoint = hAsset.Get().transform.gameObject.GetComponent<PzWaypoint>();
        }

        if(waypoint == null) {
            return;
        }

        if(!waypoint.m_Condition.Evaluate()) {
            return;
        }

        if(waypoint) {
            Goto(waypoint);
        }
    }

    /// <summary>
    /// Camera parameters and target are set first because both coroutines read
    /// m_CurrentCameraParameters as the destination and activate m_TargetWaypoint at the end.
    /// </summary>
    public void Goto(PzWaypoint hWaypoint) {
        if(m_IsInMotion) {
            return;
        }
        SetCameraParameters(hWaypoint);
        SetTargetWaypoint(hWaypoint);
        // The current waypoint is left now but stays m_CurrentWaypoint until arrival, so FindPath
        // can search from it.
        DeactivateWaypoint(m_CurrentWaypoint);

        // ActivateWaypoint lifts this lock on arrival unless the destination locks panning.
        m_InputState = InputState.LOCKED;

        PzWaypointPath path;
        // A path from the current waypoint means riding the dolly; otherwise the camera blends in
        // a straight line.
        if(m_CurrentWaypoint.FindPath(m_TargetWaypoint, out path)) {
            StartCoroutine(FollowPath(path));
        } else {
            StartCoroutine(Blend());
        }
    }

    /// <summary>
    /// Same lookup and condition check as Goto(FyComponentAsset), ending in an instant move.
    /// </summary>
    public void TeleportTo(FyComponentAsset hAsset) {
        if(m_IsInMotion) {
            return;
        }
        PzWaypoint waypoint = hAsset.Get() as PzWaypoint;

        if(waypoint == null) {
            var interaction = hAsset.Get() as PzWaypointInteraction;
            if(interaction != null && interaction.m_Waypoint != null) {
                waypoint = interaction.m_Waypoint;
            }
        }

        if(waypoint == null) {
            waypoint = hAsset.Get().transform.gameObject.GetComponent<PzWaypoint>();
        }

        if(waypoint == null) {
            return;
        }

        if(!waypoint.m_Condition.Evaluate()) {
            return;
        }
        if(waypoint != null) {
            TeleportTo(waypoint);
        }
    }

    /// <summary>
    /// Jumps without a coroutine: position comes from the waypoint, rotation from its camera
    /// parameters, then view angles are rebuilt from that rotation before arrival.
    /// </summary>
    public void TeleportTo(PzWaypoint hWaypoint) {
        if(m_IsInMotion) {
            return;
        }

        // Before the first arrival there is no current waypoint to leave.
        if(m_CurrentWaypoint) {
            DeactivateWaypoint(m_CurrentWaypoint);
        }

        SetCameraParameters(hWaypoint);
        m_PathFollower.transform.position = hWaypoint.transform.position;
        m_InternalTargetRotation = m_CurrentCameraParameters.transform.rotation;
        ResetViewAngles();
        ActivateWaypoint(hWaypoint);
    }

    /// <summary>
    /// Moves to the current waypoint's pinch-out target, if it has one, through the same
    /// path-or-blend logic as Goto.
    /// </summary>
    public void PinchOut() {
        if(m_IsInMotion) {
            return;
        }

        if(m_CurrentWaypoint != null && m_CurrentWaypoint.m_PinchOutTarget) {
            Goto(m_CurrentWaypoint.m_PinchOutTarget);
        }
    }

    private void SetTargetWaypoint(PzWaypoint hWaypoint) {
        m_TargetWaypoint = hWaypoint;
    }

    /// <summary>
    /// Includes inactive children.
    /// </summary>
    private PzWaypointCameraParameters GetWaypointCameraParameters(PzWaypoint hWaypoint) {
        return hWaypoint.GetComponentInChildren<PzWaypointCameraParameters>(true);
    }

    private void SetCameraParameters(PzWaypoint hWaypoint) {
        m_CurrentCameraParameters = GetWaypointCameraParameters(hWaypoint);
    }

    /// <summary>
    /// Sets the input lock from the camera parameters, records the waypoint as current and calls
    /// its OnArrived. Save-flagged waypoints are written to the resume asset, and the save event
    /// fires unless allowSave is false, as when Resume restores a position.
    /// </summary>
    private void ActivateWaypoint(PzWaypoint hWaypoint, bool triggerEvents = true, bool allowSave = true) {
        // Reads the parameters already set for this waypoint, so SetCameraParameters must run
        // first.
        m_InputState = m_CurrentCameraParameters.m_LockPan ? InputState.LOCKED : InputState.NONE;
        m_CurrentWaypoint = hWaypoint;
        hWaypoint.OnArrived(triggerEvents);

        if(m_CurrentWaypoint.m_SaveAtThisWaypoint) {
            m_CurrentWaypointAsset.Set(m_CurrentWaypoint, true, this);
        }

        if(allowSave && hWaypoint.m_SaveAtThisWaypoint) {
            m_SaveEvent.Invoke(this);
        }
    }

    private void DeactivateWaypoint(PzWaypoint hWaypoint, bool triggerEvents = true) {
        hWaypoint.OnLeft(triggerEvents);
    }

    private void UpdateDollyPosition(PzWaypointPath hPath, float fTime) {
        m_Dolly.m_PathPosition = hPath.GetDollyPositionAtTime(fTime);
    }

    /// <summary>
    /// Runs for the path's TransitionTime in three phases split by the in and out percentages. With
    /// TransitionTime 3, in 0.1 and out 0.9, the first 0.3 seconds ease from the start pose onto
    /// the dolly, 0.3 to 2.7 follow the dolly exactly, and the rest eases from the dolly to the
    /// destination camera parameters.
    /// </summary>
    private IEnumerator FollowPath(PzWaypointPath hPath) {
        if(m_AudioOnLeaveWaypoint != null) {
            m_AudioOnLeaveWaypoint.Play();
        }
        // Clears the path's events so each can fire once on this trip.
        hPath.OnTransitionStarted();
        // start moving
        m_IsInMotion = true;

        float fElapsed = 0f;

        float fPathStartTime = hPath.m_TransitionInPercentage.Get() * hPath.TransitionTime;
        float fPathEndTime = hPath.m_TransitionOutPercentage.Get() * hPath.TransitionTime;

        // Assigned before the evaluations below so they and UpdateDollyPosition all use this path.
        m_Dolly.m_Path = hPath;
        m_Dolly.m_PathPosition = 0f;

        Vector3 vStartPosition = m_PathFollower.transform.position;
        Quaternion qStartRotation = m_InternalTargetRotation;

        // Half a turn about Y when the path is travelled facing backwards, applied to every dolly
        // orientation.
        Quaternion qBackwards = hPath.m_FaceBackwards ? Quaternion.Euler(0f, 180f, 0f) : Quaternion.identity;

        // Dolly poses at the two phase boundaries, used as intermediate targets in the nested
        // eases.
        Vector3 vPathStartPosition = m_Dolly.m_Path.EvaluatePositionAtUnit(hPath.GetDollyPositionAtTime(fPathStartTime), CinemachinePathBase.PositionUnits.PathUnits);
        Vector3 vPathEndPosition = m_Dolly.m_Path.EvaluatePositionAtUnit(hPath.GetDollyPositionAtTime(fPathEndTime), CinemachinePathBase.PositionUnits.PathUnits);

        Quaternion qPathStartRotation = qBackwards * m_Dolly.m_Path.EvaluateOrientationAtUnit(hPath.GetDollyPositionAtTime(fPathStartTime), CinemachinePathBase.PositionUnits.PathUnits);
        Quaternion qPathEndRotation = qBackwards * m_Dolly.m_Path.EvaluateOrientationAtUnit(hPath.GetDollyPositionAtTime(fPathEndTime), CinemachinePathBase.PositionUnits.PathUnits);

        // / (before P) Dolly interpolates rotation to the orientation at the beginning of the dolly path
        // / (during P) Dolly follows the path from the beginning to the end
        // / (after P) Dolly interpolates rotation to the waypoint at the end of the dolly path

        while(fElapsed <= hPath.TransitionTime) {
            UpdateDollyPosition(hPath, fElapsed);

            Quaternion qDolly = qBackwards * m_Dolly.m_Path.EvaluateOrientationAtUnit(m_Dolly.m_PathPosition, CinemachinePathBase.PositionUnits.PathUnits);
            Vector3 vDolly = m_Dolly.m_Path.EvaluatePositionAtUnit(m_Dolly.m_PathPosition, CinemachinePathBase.PositionUnits.PathUnits);
            // Fraction of the whole trip, compared against each event's m_TriggerAt.
            float fTotalElapsed = fElapsed / hPath.TransitionTime;

            if(hPath.m_Events != null) {
                foreach(PzWaypointPath.PathEvent pathEvent in hPath.m_Events) {
                    if(!pathEvent.IsTriggered && fTotalElapsed >= pathEvent.m_TriggerAt) {
                        pathEvent.Trigger();
                    }
                }
            }

            if(fElapsed < fPathStartTime) {
                // The nested lerp pulls first toward the dolly's pose at the phase boundary and
                // then toward its current pose, so it starts at the start pose and ends exactly on
                // the moving dolly.
                float fEntryT = Mathf.Clamp01(fElapsed / fPathStartTime);
                float fEase = m_EaseIn.Evaluate(fEntryT);
                m_PathFollower.transform.position = Vector3.Lerp(Vector3.Lerp(vStartPosition, vPathStartPosition, fEase), vDolly, fEase);
                m_InternalTargetRotation = Quaternion.Slerp(Quaternion.Slerp(qStartRotation, qPathStartRotation, fEase), qDolly, fEase);
            } else if(fElapsed < fPathEndTime) {
                m_PathFollower.transform.position = vDolly;
                m_InternalTargetRotation = qDolly;
            } else {
                // Fraction of the exit phase: elapsed 2.85 with end 2.7 and total 3 gives 0.5.
                float fExitT = (fElapsed - fPathEndTime) / (hPath.TransitionTime - fPathEndTime);
                float fEase = m_EaseOut.Evaluate(fExitT);
                // Mirror of the entry: leaves the dolly pose and ends at the destination camera
                // parameters' position.
                m_PathFollower.transform.position = Vector3.Lerp(vDolly, Vector3.Lerp(vPathEndPosition, m_CurrentCameraParameters.transform.position, fEase), fEase);
                // Without alignment the camera keeps the dolly's orientation through the exit
                // phase.
                if(hPath.m_AlignToWaypoint) {
                    m_InternalTargetRotation = Quaternion.Slerp(qDolly, Quaternion.Slerp(qPathEndRotation, m_CurrentCameraParameters.transform.rotation, fEase), fEase);
                } else {
                    m_InternalTargetRotation = qDolly;
                }
            }
            // Time advances after the pose is set, so the first frame uses time 0.
            fElapsed += Time.deltaTime;
            yield return m_Wait;
        }
        // View angles are rebuilt from the final rotation so panning continues from where the move
        // left the camera; m_IsInMotion clears before arrival.
        ResetViewAngles();
        m_IsInMotion = false;
        ActivateWaypoint(m_TargetWaypoint);
    }

    /// <summary>
    /// Straight-line move to the destination camera parameters. Progress is distance covered at
    /// m_DefaultMovementSpeed over the gap, floored by m_MinTransitionTime: a 5-unit gap at 2.5
    /// units per second takes 2 seconds.
    /// </summary>
    private IEnumerator Blend() {
        if(m_AudioOnLeaveWaypoint != null) {
            m_AudioOnLeaveWaypoint.Play();
        }
        m_IsInMotion = true;

        Vector3 vStartPosition = m_PathFollower.transform.position;
        Vector3 vEndPosition = m_CurrentCameraParameters.transform.position;

        Quaternion qStartRotation = m_InternalTargetRotation;
        Quaternion qEndRotation = m_CurrentCameraParameters.transform.rotation;

        float fDistance = Mathf.Max((vEndPosition - vStartPosition).magnitude, m_MinTransitionTime);
        float fPosition = 0f;

        float fT = 0f;

        while(fT < 1f) {
            float fAlpha = m_DefaultEase.Evaluate(fT);
            m_PathFollower.transform.position = Vector3.Lerp(vStartPosition, vEndPosition, fAlpha);
            // Roll is dropped from the blended rotation.
            m_InternalTargetRotation = QuaternionExcludingZ(Quaternion.Slerp(qStartRotation, qEndRotation, fAlpha));

            fPosition += m_DefaultMovementSpeed * Time.deltaTime;
            fT = Mathf.Clamp01(fPosition / fDistance);

            yield return m_Wait;
        }

        // Here arrival runs before m_IsInMotion clears, the reverse of FollowPath.
        ResetViewAngles();
        ActivateWaypoint(m_TargetWaypoint);
        m_IsInMotion = false;
    }

    /// <summary>
    /// Stops any coasting and derives view angles from the current target rotation, the inverse of
    /// GetViewAnglesRotation.
    /// </summary>
    private void ResetViewAngles() {
        m_PanVelocity = Vector2.zero;
        // Yaw and pitch are wrapped to -180..180 so they fit the clamps; yaw is negated to match
        // the sign used by pan input.
        m_ViewAngles = new Vector2(-Wrap180(m_InternalTargetRotation.eulerAngles.y), Wrap180(m_InternalTargetRotation.eulerAngles.x));
    }

    /// <summary>
    /// Pitch from y, yaw from negated x, no roll.
    /// </summary>
    private Quaternion GetViewAnglesRotation() {
        return Quaternion.Euler(m_ViewAngles.y, -m_ViewAngles.x, 0f);
    }

    private Quaternion QuaternionExcludingZ(Quaternion quaternion) {
        return Quaternion.Euler(quaternion.eulerAngles.x, quaternion.eulerAngles.y, 0f);
    }

    /// <summary>
    /// Duration scales with how far the FOV must change relative to the full zoom span: 60 to 20
    /// takes m_ZoomTime, 40 to 20 takes half. The logarithmic lerp changes FOV by a similar ratio
    /// each frame rather than a similar amount.
    /// </summary>
    private IEnumerator Zoom(float fTargetFoV) {
        float fFoVFrom = m_PlayerCamera.m_Lens.FieldOfView;
        float fNormalDist = m_DefaultFOV - m_ZoomFOV;
        float fTotalTime = Mathf.Abs(fFoVFrom - fTargetFoV) / fNormalDist * m_ZoomTime;

        float fT = 0f;
        while(fT < 1f) {
            fT += Time.deltaTime / fTotalTime;
            fT = Mathf.Clamp01(fT);
            float fFoV = LogLerp(fFoVFrom, fTargetFoV, fT);
            m_PlayerCamera.m_Lens.FieldOfView = fFoV;

            yield return null;
        }
    }

    /// <summary>
    /// Stops any running zoom first so only the latest zoom drives the FOV, then zooms from the
    /// current value.
    /// </summary>
    public void EnableZoom() {
        if(m_ZoomRoutine != null) {
            StopCoroutine(m_ZoomRoutine);
        }
        m_ZoomRoutine = StartCoroutine(Zoom(m_ZoomFOV));
    }
    public void DisableZoom() {
        if(m_ZoomRoutine != null) {
            StopCoroutine(m_ZoomRoutine);
        }

        m_ZoomRoutine = StartCoroutine(Zoom(m_DefaultFOV));
    }

    /// <summary>
    /// Geometric interpolation: a 60, b 20 and t 0.5 give 60 times the square root of 1/3, about
    /// 34.6.
    /// </summary>
    private float LogLerp(float a, float b, float t) {
        return a * Mathf.Pow(b / a, t);
    }

    /// <summary>
    /// Shifts by one turn at most; eulerAngles values lie in 0 to 360, so one shift brings them
    /// into range.
    /// </summary>
    private float Wrap180(float fValue) {
        if(fValue > 180f) {
            return fValue - 360f;
        }

        if(fValue < -180f) {
            return fValue + 360f;
        }

        return fValue;
    }

    private float Wrap360(float fValue) {
        if(fValue > 360f) {
            return fValue - 360f;
        }

        if(fValue < -360f) {
            return fValue + 360f;
        }

        return fValue;
    }

    /// <summary>
    /// Restores the saved waypoint, or the start waypoint when none is stored, placing the follower
    /// like a teleport; arrival events fire but no save is triggered.
    /// </summary>
    private void Resume() {
        PzWaypoint waypoint = m_CurrentWaypointAsset.m_Value as PzWaypoint;
        if(!waypoint) {
            waypoint = m_StartWaypoint.Get() as PzWaypoint;
        }
        SetCameraParameters(waypoint);
        m_PathFollower.transform.position = waypoint.transform.position;
        m_InternalTargetRotation = m_CurrentCameraParameters.transform.rotation;
        ResetViewAngles();
        ActivateWaypoint(waypoint, true, false);
    }

    /// <summary>
    /// Draws the player camera's frustum from the follower's pose, plus a slightly inset copy in
    /// another colour.
    /// </summary>
    private void OnDrawGizmos() {
        Gizmos.color = Color.yellow;
        Gizmos.matrix = m_PathFollower.transform.localToWorldMatrix;
        Gizmos.DrawFrustum(Vector3.zero, m_PlayerCamera.m_Lens.FieldOfView, m_PlayerCamera.m_Lens.FarClipPlane - 1f, m_PlayerCamera.m_Lens.NearClipPlane + 1f, m_PlayerCamera.m_Lens.Aspect);
        Gizmos.color = Color.red;
        Gizmos.DrawFrustum(Vector3.zero, m_PlayerCamera.m_Lens.FieldOfView, m_PlayerCamera.m_Lens.FarClipPlane, m_PlayerCamera.m_Lens.NearClipPlane, m_PlayerCamera.m_Lens.Aspect);
    }

    /// <summary>
    /// Level ready resumes; any other registered event, here the force-update event, re-runs
    /// arrival for the current waypoint without its events, refreshing the input lock and resume
    /// asset and possibly firing the save event.
    /// </summary>
    public void OnEvent(FyEventAsset hAsset, Component hTriggeredBy) {
        if(ReferenceEquals(hAsset, m_LevelReadyEvent)) {
            Resume();
        } else {
            ActivateWaypoint(m_CurrentWaypoint, false);
        }
    }

    /// <summary>
    /// Flips the effects half a turn about their forward axis and sets the pan direction by the
    /// sign of m_PanSpeed; Math.Abs makes repeated calls with the same value give the same result.
    /// </summary>
    public void SetInverted(bool newStatus) {
        m_FXTransform.transform.localRotation = Quaternion.AngleAxis(newStatus ? 180 : 0, Vector3.forward);
        m_PanSpeed = System.Math.Abs(m_PanSpeed) * (newStatus ? -1 : 1);
    }
}
