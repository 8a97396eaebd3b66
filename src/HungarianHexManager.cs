/*
 * Builds a hex rotation puzzle at load and runs each turn. PrepareHexPuzzle records a slot at
 * every solution tile's authored position and marks it with an indicator. It hides the other
 * tiles, then moves solution tiles onto starting positions and the rest onto gameplay positions. A
 * button press takes the six tiles nearest a pivot, parents them under the turn sequence and
 * replays it. TurnRotationFinished hands the tiles back to the tile parent, clears the busy flag
 * and rechecks the slots; isBusy is the lock between the two steps, so input stays blocked until
 * TurnRotationFinished runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
/// <summary>
/// Rotates groups of hex tiles around fixed pivots; solved when every solution tile sits within
/// maxSqrDistance of a slot taken from the authored layout.
/// </summary>
public class HungarianHexManager : CustomPuzzle {
    [System.Serializable]
    public class HexSlot {
        [HideInInspector]
        public Vector3 m_position;
        public bool m_IsConnected;

        public HexSlot (Vector3 posiition) {
            m_position = posiition;
        }
    }


    public Transform[] m_RotatorPivots;
    public List<HungarianHexTile> m_Tiles;

    public Transform m_TileParent;

    public FySequence m_TurnSequence;

    public Transform m_InputCollidersParent;

    public GameObject m_SolutionIndicatorPrefab;

    public GameObject[] m_ButtonRenderers;

    public FySequence m_SequenceHighglightButton;

    /// <summary>
    /// The six tiles of the turn in progress, set by ExecuteHungarialRotation and read back by
    /// TurnRotationFinished.
    /// </summary>
    private List<HungarianHexTile> turningTiles;

    private bool isBusy;

    /// <summary>
    /// Squared match tolerance used by ReturnTileInSlot, derived in PrepareHexPuzzle from the first
    /// two pivots.
    /// </summary>
    private float maxSqrDistance;

    [SerializeField]
    private List<HexSlot> m_AllHexSlots;

    [Header ("Audio")]
    public FyAudioPlayer audio_Turn;

    public override void Awake () {
        base.Awake ();
        PrepareHexPuzzle ();
    }

    private void PrepareHexPuzzle () {
        m_AllHexSlots = new List<HexSlot> ();
        List<Vector3> startPositions = new List<Vector3> ();
        List<Vector3> gameplayPositions = new List<Vector3> ();
        // Slots and indicators are taken before any tile moves, so they keep the authored layout.
        // Every tile lands in exactly one of the two position lists.
        foreach (HungarianHexTile tile in m_Tiles) {
            if (tile.m_IsSolution) {
                HexSlot slot = new HexSlot (tile.transform.position);
                m_AllHexSlots.Add (slot);
                Debug.Log(slot + " added!");
                GameObject indicator = Instantiate (m_SolutionIndicatorPrefab, this.transform);
                indicator.transform.position = tile.transform.position;
                indicator.transform.rotation = tile.transform.rotation;

            } else {
                tile.GetComponent<MeshRenderer> ().enabled = false;
            }

            if (tile.m_IsStartingPosition) {
                startPositions.Add (tile.transform.position);
            } else {
                gameplayPositions.Add (tile.transform.position);
            }
        }

        // Needs at least two pivots. Example: pivots 2 units apart give 4 * 0.1 = 0.4, a match
        // radius of about 0.63 units.
        maxSqrDistance = Vector3.SqrMagnitude (m_RotatorPivots[0].transform.position - m_RotatorPivots[1].transform.position) * 0.1f;

        int startIndex = 0;
        int gameplayIndex = 0;
        // Solution tiles take starting positions in list order and the others take gameplay
        // positions. There must be at least as many starting-position tiles as solution tiles, and
        // as many other positions as non-solution tiles, or the indexing throws.
        for (int i = 0; i < m_Tiles.Count; i++) {
            if (m_Tiles[i].m_IsSolution) {
                m_Tiles[i].transform.position = startPositions[startIndex];
                Debug.Log("set position to "+ m_Tiles[i].transform.position.ToString());
                startIndex++;
            } else {
                m_Tiles[i].transform.position = gameplayPositions[gameplayIndex];
                Debug.Log ("set position to " + m_Tiles[i].transform.position.ToString ());
                gameplayIndex++;
            }

        }

        // Sets each tile's initial connection feedback.
        CheckConnectedTiles ();
    }

    public override void OnActivatePuzzle () {
        base.OnActivatePuzzle ();
        m_InputCollidersParent.gameObject.SetActive (true);
    }
    public override void OnDeactivatePuzzle () {
        base.OnDeactivatePuzzle ();
        m_InputCollidersParent.gameObject.SetActive (false);
    }
    public void PlayerPressedButton (int i) {
        if (!isBusy) {
            // The same index selects the pivot and the button renderer, so both arrays must line
            // up.
            StartCoroutine (ExecuteHungarialRotation (m_RotatorPivots[i]));

            // The highlight sequence's first entry is pointed at the pressed button before it
            // replays.
            m_SequenceHighglightButton.m_Entries[0].m_Object.m_Value = m_ButtonRenderers[i];
            m_SequenceHighglightButton.Replay ();
        }
    }

    private IEnumerator ExecuteHungarialRotation (Transform pivot) {
        // Set before the yield, so a second press in the same frame is already refused.
        isBusy = true;

        yield return 0;
        Debug.Log (pivot.gameObject.name);
        // Hidden non-solution tiles are included, so they fill out the ring of six.
        turningTiles = FindClosestTiles (pivot.position);
        m_TurnSequence.transform.position = pivot.transform.position;
        // Resetting the rotation makes each turn start from identity, wherever the last one
        // stopped.
        m_TurnSequence.transform.localRotation = Quaternion.identity;

        // Enabling the tile scripts lets their LateUpdate keep each tile's own rotation while the
        // parent turns.
        ParentTilesInList (turningTiles, m_TurnSequence.transform, true);

        m_TurnSequence.Replay ();
        audio_Turn.Play ();
    }
    public void TurnRotationFinished () {
        // Disabling the scripts again stops the rotation reset once the tiles are back under the
        // tile parent.
        ParentTilesInList (turningTiles, m_TileParent, false);
        isBusy = false;
        if (CheckConnectedTiles () && !thisPuzzleWasSolved) {
            OnSolvedByPlayer ();
        }



    }

    /// <summary>
    /// All solution tiles are reset to disconnected first, so a tile that left its slot gets its
    /// leave feedback. Returns whether every slot is filled.
    /// </summary>
    private bool CheckConnectedTiles () {
        int count = 0;
        foreach (HungarianHexTile tile in m_Tiles) {
            if (tile.m_IsSolution) {
                tile.SetConnectionStatus(false);
            }
        }
            foreach (HexSlot hexSlot in m_AllHexSlots) {
            HungarianHexTile tile = ReturnTileInSlot (hexSlot);
            if (tile == null) {
                hexSlot.m_IsConnected = false;
                continue;
            } else {
                hexSlot.m_IsConnected = true;
                tile.SetConnectionStatus (true);
                count++;
            }
        }

        Debug.Log (count + "/" + m_AllHexSlots.Count);
        // Also true with zero slots, since the count is then trivially equal.
        return count == m_AllHexSlots.Count;
    }

    /// <summary>
    /// Called once, from the first turn that fills every slot; a layout already solved at load
    /// does not count.
    /// </summary>
    public override void OnSolvedByPlayer () {
        base.OnSolvedByPlayer ();
        m_EventOnSolve.Invoke (null);
        foreach (HungarianHexTile tile in m_Tiles) {
            if (tile.m_IsSolution) {
                tile.ShowReward ();
            }
        }
    }

    /// <summary>
    /// Returns the first solution tile that is strictly closer than the tolerance; non-solution
    /// tiles never count.
    /// </summary>
    private HungarianHexTile ReturnTileInSlot (HexSlot slot) {
        foreach (HungarianHexTile tile in m_Tiles) {
            if (tile.m_IsSolution && Vector3.SqrMagnitude(tile.transform.position - slot.m_position) < maxSqrDistance ){
                return tile;
                
            }
        }
        return null;

    }

    private void ParentTilesInList (List<HungarianHexTile> tiles, Transform parent, bool setScriptTo) {
        foreach (HungarianHexTile tile in tiles) {
            tile.transform.parent = parent;
            tile.enabled = setScriptTo;
        }
    }

    private List<HungarianHexTile> FindClosestTiles (Vector3 position) {
        // OrderBy is stable, so tied tiles keep their m_Tiles order; with fewer than six tiles,
        // all of them are returned.
        return m_Tiles.OrderBy (tile => (tile.transform.position - position).sqrMagnitude).Take (6).ToList ();
    }

}
