/*
 * Traces laser beams across a grid of sockets and draws a line for each hop. Activate registers
 * socket callbacks and sorts tubes into start and end lists, so it must run before a trace means
 * anything. Each UpdatePuzzleState clears every input and line, then rebuilds them outward from
 * the start tubes, wave by wave. A piece dropped on or lifted off a grid point, or any incoming
 * event, triggers a full retrace with a solution check that writes into m_SolvedState.
 * SetSolutionMaterials restyles whatever lines and glows exist when it is called.
 */
using System.Collections.Generic;
using UnityEngine;

public class LaserTubePuzzle : MonoBehaviour, IFyEventListener {
    //  Data
    class Connection {
        LaserTube m_TubeA;
        Vector3 m_PointA;
        LaserTube m_TubeB;
        Vector3 m_PointB;

        LineRenderer m_Line;

        Material m_DefaultMaterial;

        public Connection (LaserTube a, PzSquare.Direction directionA, LaserTube b, PzSquare.Direction directionB) {
            m_TubeA = a;
            m_TubeB = b;
            m_PointA = a.GetLaserPoint (directionA);
            m_PointB = b.GetLaserPoint (directionB);
        }

        public void GenerateLine (GameObject gPrefab, Transform tParent) {
            GameObject newLine = Instantiate (gPrefab, tParent);
            m_Line = newLine.GetComponent<LineRenderer> ();
            m_Line.positionCount = 2;
            m_Line.SetPositions (new Vector3[] { m_PointA, m_PointB });
            // Kept so that RevertLineRendererMaterial can undo ChangeLineRendererMaterial.
            m_DefaultMaterial = m_Line.sharedMaterial;
        }

        public void Destroy () {
            Object.Destroy (m_Line.gameObject);
        }

        public bool IsConnection (LaserTube a, LaserTube b) {
            // Order does not matter: (a, b) and (b, a) match the same hop.
            return (ReferenceEquals (a, m_TubeA) && ReferenceEquals (b, m_TubeB)) ||
                (ReferenceEquals (a, m_TubeB) && ReferenceEquals (b, m_TubeA));
        }

        public void HideLineRenderer () {
            m_Line.enabled = false;
        }

        public void ShowLineRenderer () {
            m_Line.enabled = true;
        }

        public void ChangeLineRendererMaterial (Material newMaterial) {
            Debug.Log ("Changing material of line renderer on '" + m_Line.name + "'");
            m_Line.sharedMaterial = newMaterial;
        }

        public void RevertLineRendererMaterial () {
            if (m_DefaultMaterial != null) {
                m_Line.sharedMaterial = m_DefaultMaterial;
            }

        }
    };

    // Members
    public PzSquareCollection m_LaserTubeCollection;
    public PzSquareCollection m_GridPointCollection;
    public FyBooleanAsset m_SolvedState;
    public GameObject m_LinePrefab;

    public Material m_CompletedLineMaterial;
    public Material m_CompletedGlowMaterial;

    [Space]
    [Header ("Audio")]
    public FyAudioPlayer m_LineGenerated;
    public FyAudioPlayer m_LineBroken;
    public FyAudioPlayer m_PieceRemoved;
    public FyAudioPlayer m_PieceAdded;

    List<LaserTube> m_StartTubes = new List<LaserTube>();
    List<LaserTube> m_EndTubes = new List<LaserTube>();
    List<LaserTube> m_CheckedTubes = new List<LaserTube>();

    List<LaserTube> m_NextTubes = new List<LaserTube>();
    List<Connection> m_Connections = new List<Connection>();

    /// <summary>
    /// When true, socket changes add tubes to the collection and remove them, so
    /// FindReflectionTarget sees only placed pieces.
    /// </summary>
    public bool m_RegisterPieces = true;

    //  Interface
    private void Awake () {
        // The solved state starts false at every load.
        m_SolvedState.Set (false, false, null);
    }
    public void Activate () {
        foreach (PzSquare gridPoint in m_GridPointCollection) {
            gridPoint.GetComponent<PzObjectSocket> ().Register (OnGridPointUpdated);
        }

        m_StartTubes.Clear ();
        m_EndTubes.Clear ();
        foreach (LaserTube tube in m_LaserTubeCollection) {
            if (tube.m_Type == LaserTube.ReflectorType.START) {
                m_StartTubes.Add (tube);
            } else if (tube.m_Type == LaserTube.ReflectorType.END) {
                m_EndTubes.Add (tube);
            }
            if (tube.m_DragInteraction) {
                tube.m_DragInteraction.enabled = true;
            }
            if (tube.m_RotateInteraction) {
                tube.m_RotateInteraction.enabled = true;
            }
        }

        // Runs without a solution check, so activating alone leaves m_SolvedState as it was.
        UpdatePuzzleState (false);
    }

    public void Deactivate () {
        foreach (LaserTube tube in m_LaserTubeCollection) {
            if (tube.m_DragInteraction) {
                tube.m_DragInteraction.enabled = false;
            }
            if (tube.m_RotateInteraction) {
                tube.m_RotateInteraction.enabled = false;
            }
        }

        foreach (PzSquare gridPoint in m_GridPointCollection) {
            gridPoint.GetComponent<PzObjectSocket> ().Unregister (OnGridPointUpdated);
        }
    }

    void OnGridPointUpdated (PzSocketableObject socketableObject, bool bAdded) {
        // Objects without a LaserTube are ignored.
        LaserTube tube = socketableObject.GetComponent<LaserTube> ();
        if (tube == null) {
            return;
        }

        if (bAdded) {
            if (m_RegisterPieces) {
                m_LaserTubeCollection.Add (tube);
            }
            if (m_PieceAdded != null) {
                m_PieceAdded.Play ();
            }
            tube.Blocking = false;
            // Copies the socket square's grid coordinate, so the trace finds the piece at its new
            // cell.
            tube.Position = socketableObject.CurrentSocket.GetComponent<PzSquare> ().Position;
            // Comparing line counts before and after the retrace picks the sound: 3 lines becoming
            // 5 plays m_LineGenerated, and an unchanged count plays nothing.
            int connectionCount = m_Connections.Count;
            UpdatePuzzleState (true);
            if (m_Connections.Count > connectionCount && m_LineGenerated != null) {
                m_LineGenerated.Play ();
            }
        } else {
            if (m_RegisterPieces) {
                m_LaserTubeCollection.Remove (tube);
            }
            if (m_PieceRemoved != null) {
                m_PieceRemoved.Play ();
            }
            // With m_RegisterPieces off, the lifted tube stays in the collection, and Blocking
            // makes any beam that reaches it stop there.
            tube.Blocking = true;
            int connectionCount = m_Connections.Count;
            UpdatePuzzleState (true);
            if (m_Connections.Count < connectionCount && m_LineBroken != null) {
                m_LineBroken.Play ();
            }
        }
    }

    public void ClearPuzzleState () {
        foreach (LaserTube tube in m_LaserTubeCollection) {
            tube.InputLost ();
        }
        m_CheckedTubes.Clear ();
        foreach (Connection con in m_Connections) {
            con.Destroy ();
        }
        m_Connections.Clear ();
    }

    public void UpdatePuzzleState (bool bSolutionCheck) {
        // queue gathers the next wave while m_NextTubes holds the current one.
        List<LaserTube> queue = new List<LaserTube> ();

        // Every pass starts from scratch, with all inputs cleared and all lines destroyed.
        ClearPuzzleState ();

        m_NextTubes.AddRange (m_StartTubes);

        while (m_NextTubes.Count > 0) {
            foreach (LaserTube tube in m_NextTubes) {
                LaserTube otherTube = null;
                for (int i = 0; i < 8; ++i) {
                    PzSquare.Direction direction = (PzSquare.Direction) i;
                    // Each outgoing side looks for the first tube along its line. A missing,
                    // blocking or refusing target simply ends that beam.
                    if (tube.IsOutgoing (direction)) {
                        otherTube = FindReflectionTarget (tube, direction);
                        if (otherTube == null || otherTube.Blocking) {
                            continue;
                        }

                        // ReceiveInput marks the entry side, so a side lit once refuses later
                        // beams; this limit is what lets the while loop finish.
                        if (!otherTube.ReceiveInput (direction)) {
                            continue;
                        }

                        // End tubes take the beam but are never queued, so beams stop there.
                        if (otherTube.m_Type != LaserTube.ReflectorType.END) {
                            queue.Add (otherTube);
                        }
                        // The receiver's point is its entry pivot on the opposite side; the
                        // sender's point is its exit pivot on the beam's side.
                        GenerateConnection (otherTube, tube, PzSquare.OppositeDirection (direction), direction);
                        otherTube.UpdateFeedback ();
                    }
                }
                // A tube can be queued more than once in a pass, and each visit emits only from
                // sides that are still unlit.
                tube.UpdateFeedback ();
            }
            m_NextTubes.Clear ();
            m_NextTubes.AddRange (queue);
            queue.Clear ();
        }

        if (bSolutionCheck) {
            CheckSolution ();
        }
    }

    void CheckSolution () {
        bool bSolved = true;

        // Every end tube must have all its openings lit. With no end tubes, the puzzle counts as
        // solved.
        foreach (LaserTube tube in m_EndTubes) {
            if (!tube.AllInputOccupied ()) {
                bSolved = false;
            }
        }

        if (m_SolvedState != null) {
            m_SolvedState.Set (bSolved, true, this);
        }
    }

    void GenerateConnection (LaserTube a, LaserTube b, PzSquare.Direction directionA, PzSquare.Direction directionB) {
        Connection newConnection = new Connection (a, directionA, b, directionB);
        newConnection.GenerateLine (m_LinePrefab, transform);

        m_Connections.Add (newConnection);
    }

    LaserTube FindReflectionTarget (LaserTube tube, PzSquare.Direction direction) {
        Vector2Int pos = tube.Position;
        Vector2Int offset = PzSquare.OffsetByDirection (direction);

        // Steps cell by cell while the next grid point exists. Example: from (2,3) with offset
        // (1,0) it checks (3,3), then (4,3) and so on, returns the first tube found whatever its
        // type, and returns null once it walks off the grid.
        while (m_GridPointCollection.Get (pos + offset) != null) {
            pos += offset;
            LaserTube target = m_LaserTubeCollection.Get (pos) as LaserTube;
            if (target != null) {
                return target;
            }
        }
        return null;
    }

    public void OnEvent (FyEventAsset hAsset, Component hTriggeredBy) {
        // Any event triggers a full retrace with a solution check.
        UpdatePuzzleState (true);
    }

    public void SetSolutionMaterials () {
        if (m_CompletedLineMaterial != null) {
            // Only existing lines change; lines built by a later retrace use the prefab material
            // again.
            for (int i = 0; i < m_Connections.Count; i++) {
                m_Connections[i].ChangeLineRendererMaterial (m_CompletedLineMaterial);
            }
        }
        if (m_CompletedGlowMaterial != null) {
            // Only LaserTubes under this object get the glow.
            LaserTube[] arrLasers = GetComponentsInChildren<LaserTube> ();
            for (int i = 0; i < arrLasers.Length; i++) {
                arrLasers[i].ChangeCenterFeedbackMaterial (m_CompletedGlowMaterial);
            }
        }
    }
}
