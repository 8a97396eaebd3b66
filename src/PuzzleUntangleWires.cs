/*
 * Runs a tile puzzle that is solved when every tile is back at the world position it held at
 * startup. Awake lays out the columns and buttons, records those positions as targets, and then
 * scrambles the tiles by applying the configured presses instantly. A press disables every button
 * collider and parents the two nearest tiles to the button. The button's later SequenceEnded call
 * runs CheckResults, which either fires the solve event or re-enables the colliders.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class PuzzleUntangleWires : MonoBehaviour
{
    public FyEventAsset m_SolveEvent;
    public List<Transform> m_AllColumns;
    public GameObject m_TilesParent;

    public List<GameObject> m_AllTiles;
    public List<Transform> m_AllButtons;
    private List<UntangleCrystal> m_AllCrystals; 
    [Serializable]public class UntangleCrystal
    {
        public Transform m_Transform;
        public Transform targetPoint;
    }
    public Vector2Int m_GridSize;
    public float m_HorizontalGap;
    public float m_VerticalGap;
    private PuzzleUntangleButton[] m_allButtonManagers;
    /// <summary>
    /// This is compared against squared distance, so the default 0.0001 accepts a tile within 0.01
    /// units of its target.
    /// </summary>
    public float m_CorrectPlacementThreshold = 0.0001f;

    [Header ("AUDIO")]
    public FyAudioAsset audio_Rotate;
    public FyAudioAsset audio_Solve;

    [Header ("InitialSetup")]
    public List<int> m_InitialButtonsToPress;
    private Transform m_TargetTransformsHolder;
    public void ActivatePuzzle ()
    {
        for (int i = 0; i < m_allButtonManagers.Length; i++)
        {
            m_allButtonManagers[i].m_Collider.enabled = true;
        }
    }
    public void DeactivatePuzzle ()
    {
        for (int i = 0; i < m_allButtonManagers.Length; i++)
        {
            m_allButtonManagers[i].m_Collider.enabled = false;
        }
    }

    void Awake()
    {
        m_TargetTransformsHolder = new GameObject ( "TargetTransformsHolder").transform;
        m_TargetTransformsHolder.parent = this.transform;
        for (int i = 0; i < m_AllColumns.Count; i++)
        {
            // Centres the columns on this object: with m_GridSize.x 4 and gap 1, columns 0 to 3
            // sit at x -2, -1, 0 and 1.
            m_AllColumns[i].transform.localPosition = 
            Vector3.right * ( i * m_HorizontalGap) - Vector3.right * ((m_GridSize.x / 2f) * m_HorizontalGap);
        }

        int j = 0;
        // Buttons are filled column by column, so button j sits in column j / m_GridSize.y and row
        // j % m_GridSize.y, and m_AllButtons needs at least x*y entries. Each button sits halfway
        // between columns, and row 1 is at z 0, so with x 2 and gap 1 the buttons lie at x -0.5
        // and 0.5.
        for (int i = 0; i < m_GridSize.x; i++)
        {
            for (int k = 0; k < m_GridSize.y; k++)
            {
                m_AllButtons[j].transform.localPosition = 
                Vector3.right * ( (i + 0.5f) * m_HorizontalGap) - Vector3.right * ((m_GridSize.x / 2f) * m_HorizontalGap)
                + Vector3.forward * ( (k - 1) * m_VerticalGap );
                j++;
            }
        }

        // This must run before SetInitialPosition so that each target captures the solved layout
        // rather than the scrambled one.
        CreateCrystals ();

        m_allButtonManagers = GetComponentsInChildren<PuzzleUntangleButton>();
        SetInitialPosition ();
    }

    private void CreateCrystals ()
    {
        m_AllCrystals = new List<UntangleCrystal>();
        foreach (var item in m_AllTiles)
        {

            var crystal = new UntangleCrystal ();
            crystal.m_Transform = item.transform;
            crystal.targetPoint = new GameObject (item.name + "-Target").transform;
            crystal.targetPoint.position = item.transform.position;
            crystal.targetPoint.parent = m_TargetTransformsHolder;
            m_AllCrystals.Add (crystal);
        }
    }

    void SetInitialPosition ()
    {
        foreach (var buttonIndex in m_InitialButtonsToPress)
        {
            ShadowPressButton(m_allButtonManagers[buttonIndex]);
        }
    }

    /// <summary>
    /// Applies a press without animation. The two nearest tiles ride a 180-degree turn of the
    /// button's parent and are then released, keeping their new world positions. The parent turns
    /// back, so only the tiles have moved.
    /// </summary>
    void ShadowPressButton (PuzzleUntangleButton button)
    {
        ClearTileParents();
        AssingParentsCloserTo(button);
        button.transform.parent.Rotate (Vector3.forward, 180, Space.Self);
        ClearTileParents();
        button.transform.parent.Rotate (Vector3.forward, 180, Space.Self);
    }

    public void PlayerPressedButton (PuzzleUntangleButton button)
    {
        //disable button interactivity
        DeactivatePuzzle();
        audio_Rotate.Play(this.gameObject);
        //parent tiles
        ClearTileParents();
        AssingParentsCloserTo ( button );
    }

    private void AssingParentsCloserTo(PuzzleUntangleButton button)
    {
        // OrderBy is stable, so equally distant tiles keep their m_AllTiles order; there must be
        // at least two tiles.
        var ordered = m_AllTiles.OrderBy(i =>(i.transform.position - button.transform.position).sqrMagnitude).ToList();
        ordered[0].transform.parent = button.transform;
        ordered[1].transform.parent = button.transform;
        
    }

    internal void SequenceEnded()
    {
        //stop any co
        StopAllCoroutines();
        //check results 
        CheckResults();
    }

    void CheckResults ()
    {
        float dist;
        bool solved = true;
        foreach (var item in m_AllCrystals)
        {
            dist = Vector3.SqrMagnitude(item.m_Transform.position - item.targetPoint.position);
            if (dist > m_CorrectPlacementThreshold)
            {
                solved = false;
                break;
            }
        }
        // On success the colliders are left disabled, so the puzzle accepts no further presses.
        if (solved)
        {
            m_SolveEvent.Invoke (this);
            audio_Solve.Play(this.gameObject);
        }
        else ActivatePuzzle();
    }
    void ClearTileParents ()
    {
        foreach (var item in m_AllTiles)
        {
            item.transform.parent = this.transform;
        }
    }
    public void HideAllCrystals ()
    {
        m_TilesParent.SetActive (false);
        foreach (var item in m_AllTiles)
        {
            item.SetActive (false);
        }
    }
    public void ShowAllCrystals ()
    {
        m_TilesParent.SetActive (true);
        foreach (var item in m_AllTiles)
        {
            item.SetActive (true);
        }
    }

}
