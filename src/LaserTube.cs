/*
 * Models one puzzle cell with eight direction slots. m_Tubes marks which sides have an opening;
 * Awake reads it from the flags and Rotate shifts it. m_HasInput marks which openings the beam
 * reached during the current trace. The puzzle clears inputs with InputLost, feeds beams in
 * through ReceiveInput, asks IsOutgoing where to send them and calls UpdateFeedback to show the
 * result. The type decides the role: START only emits, BLOCKER never takes input and has no
 * openings, and END is judged by whether every opening is lit.
 */
using UnityEngine;

public class LaserTube : PzSquare {
    public enum ReflectorType {
        START,
        NORMAL,
        BLOCKER,
        END,
    }

    //  Members
    public ReflectorType m_Type = ReflectorType.NORMAL;

    public PzSocketableObject m_SocketableObject;

    public FyFlags m_TubesFlags = new FyFlags (typeof (PzSquare.Direction), bStartEnabled: false);
    public GameObject[] m_OutputGroups = new GameObject[8];
    public GameObject[] m_FeedbackObjects = new GameObject[8];
    public Transform[] m_TubePivots = new Transform[8];

    public GameObject m_CenterFeedbackObject;
    public GameObject m_EmitterObject;
    public GameObject m_ReflectorObject;

    public GameObject m_StartPointFeedbackObject;
    public GameObject m_EndPointFeedbackObject;

    public InteractionDragSurface m_DragInteraction;

    public FyInteractionPress m_RotateInteraction;

    /// <summary>
    /// Indexed by side, like m_Tubes; true where a beam entered during this trace.
    /// </summary>
    bool[] m_HasInput = new bool[8];
    bool[] m_Tubes = new bool[8];

    /// <summary>
    /// Number of one-step turns applied, kept in 0..7 for GetLaserPoint.
    /// </summary>
    int m_RotationState;

    bool m_Blocking;

    //  Interface
    public bool Blocking {
        get => m_Blocking;
        // Only hides feedback. Inputs stay as they are, and the puzzle skips blocking tubes on its
        // next trace.
        set {
            m_Blocking = value;
            if (m_Blocking) {
                TurnOffAllReflectors ();
            }
        }
    }

    protected override void Awake () {
        base.Awake ();

        // Blockers skip flag reading, so all their openings stay false and they never emit.
        if (m_Type == ReflectorType.BLOCKER) {
            return;
        }

        if (m_Type == ReflectorType.START) {
            m_EmitterObject.SetActive (true);
            m_StartPointFeedbackObject.SetActive (true);
            m_ReflectorObject.SetActive (false);
        } else if (m_Type == ReflectorType.END) {
            m_EmitterObject.SetActive (true);
            m_EndPointFeedbackObject.SetActive (true);
            m_ReflectorObject.SetActive (false);
        }

        // Every non-blocker needs eight non-null output groups.
        for (int i = 0; i < m_Tubes.Length; ++i) {
            // reading flags
            m_Tubes[i] = m_TubesFlags.IsOn (i);
            m_OutputGroups[i].SetActive (m_Tubes[i]);
        }
    }

    public void TurnOffAllReflectors () {
        for (int i = 0; i < m_FeedbackObjects.Length; ++i) {
            m_FeedbackObjects[i].SetActive (false);
        }
        m_CenterFeedbackObject.SetActive (false);
    }

    public void TurnOnAllReflectors () {
        for (int i = 0; i < m_FeedbackObjects.Length; ++i) {
            m_FeedbackObjects[i].SetActive (true);
        }
        m_CenterFeedbackObject.SetActive (true);
    }

    public void TurnOffReflectorsForDirection (Direction dir) {
        m_FeedbackObjects[(int) dir].SetActive (false);
    }

    public void TurnOnReflectorsForDirection (Direction dir) {
        m_FeedbackObjects[(int) dir].SetActive (true);
    }

    public bool ReceiveInput (Direction from) {
        if (m_Type == ReflectorType.BLOCKER || m_Type == ReflectorType.START) {
            return false;
        }

        // A beam travelling in a direction enters through the opposite side, so that side needs an
        // opening.
        int dirIndex = (int) PzSquare.OppositeDirection (from);

        // Refusing a side that is already lit lets each opening take one beam per trace; this is
        // what ends the puzzle's propagation loop.
        if (m_HasInput[dirIndex] || !m_Tubes[dirIndex]) {
            return false;
        }

        m_HasInput[dirIndex] = true;

        return true;
    }

    public void UpdateFeedback () {
        if (m_Type == ReflectorType.START) {
            return;
        }

        // A normal tube lights all its feedback as soon as any one side is reached.
        if (m_Type == ReflectorType.NORMAL) {
            bool hasAnyInput = false;
            for (int i = 0; i < m_HasInput.Length; ++i) {
                if (m_HasInput[i] == true) {
                    hasAnyInput = true;
                }
            }
            if (hasAnyInput) {
                TurnOnAllReflectors ();
            } else {
                TurnOffAllReflectors ();
            }
        } else if (m_Type == ReflectorType.END) {
            // An end tube lights only the sides actually reached. It then swaps between its start
            // and end feedback objects depending on whether every opening was lit.
            TurnOffAllReflectors ();
            bool inputsValid = true;
            for (int i = 0; i < m_HasInput.Length; ++i) {
                if (m_HasInput[i]) {
                    TurnOnReflectorsForDirection ((Direction) i);
                }
                if (m_Tubes[i] && !m_HasInput[i]) {
                    inputsValid = false;
                }
            }
            if (inputsValid) {
                m_StartPointFeedbackObject.SetActive (true);
                m_EndPointFeedbackObject.SetActive (false);
            } else {
                m_StartPointFeedbackObject.SetActive (false);
                m_EndPointFeedbackObject.SetActive (true);
            }
        }
    }

    /// <summary>
    /// True for a tube with no openings at all.
    /// </summary>
    public bool AllInputOccupied () {
        for (int i = 0; i < m_Tubes.Length; ++i) {
            if (m_Tubes[i] && !m_HasInput[i]) {
                return false;
            }
        }
        return true;
    }

    public bool IsOutgoing (Direction direction) {
        int i = (int) direction;

        // A lit opening is an entry, so the beam never leaves back through the side it came in.
        return m_Tubes[i] && !m_HasInput[i];
    }

    public void Rotate () {
        // Clears inputs first, since the lit sides no longer match the turned openings.
        InputLost ();

        m_RotationState = (m_RotationState + 1) % 8;

        bool[] oldArray = new bool[8];
        m_Tubes.CopyTo (oldArray, 0);

        // Each opening moves one index up and wraps: an opening at 7 moves to 0.
        for (int i = 0; i < 8; i++) {
            m_Tubes[(i + 1) % 8] = oldArray[i];
        }
    }

    public void InputLost () {
        if (m_Type == ReflectorType.BLOCKER) {
            return;
        }

        for (int i = 0; i < m_HasInput.Length; ++i) {
            m_HasInput[i] = false;
        }

        // An END tube goes back to showing its end-point feedback.
        if (m_Type != ReflectorType.START) {
            TurnOffAllReflectors ();
            if (m_Type == ReflectorType.END) {
                m_EndPointFeedbackObject.SetActive (true);
                m_StartPointFeedbackObject.SetActive (false);
            }
        }
    }

    public void Disable () {
        Unregister ();
        InputLost ();
    }

    public void Enable () {
        Register ();
    }

    public Vector3 GetLaserPoint (Direction direction) {
        // Maps a current direction back to the pivot index of the unturned layout. Example:
        // rotation state 3 and direction 1 give -2, which wraps to 6.
        int inputIndex = ((int) direction - m_RotationState);
        if (inputIndex < 0) {
            inputIndex = 8 + inputIndex;
        }

        return m_TubePivots[inputIndex].position;
    }

    public void ChangeCenterFeedbackMaterial (Material newMaterial) {
        // When both checks pass, the start and end feedback objects must also have Renderers.
        if (newMaterial != null && m_CenterFeedbackObject != null) {

            Renderer renderer = m_CenterFeedbackObject.GetComponent<Renderer> ();

            renderer.sharedMaterial = newMaterial;

            renderer = m_StartPointFeedbackObject.GetComponent<Renderer> ();

            renderer.sharedMaterial = newMaterial;

            renderer = m_EndPointFeedbackObject.GetComponent<Renderer> ();

            renderer.sharedMaterial = newMaterial;
        }

    }
}
