using UnityEngine;

// A hexagon used in door maze puzzles - handles sequence checking and hexagon switching automatically
public class DoorMazeHexagon : PzHexagon
{
    public DoorMazeHexagon m_TeleportTo;

    public GameObject m_TeleportIndicator;

    public FyInvokable m_OnSelect;           // invoked when they hexagon is toggled as selected
    public FyInvokable m_OnDeselect;         // invoked when the hexagon is toggled as deselected

    public FyInvokable m_OnHighlight;       // invoked when this hexagon is possibly chosen next
    public FyInvokable m_OnUnhighlight;     // invoked when this hexagon is no longer a possible choice

    public FyInvokable m_OnIncorrect;       // invoked whenever this hexagon is toggled as part of an invalid solution

    [Header("DoorMaze Specific")]
    public FyFlags m_CanToggle = new FyFlags(typeof(Border), true);

    [Tooltip("Borders objects that will react to toggled borders")]
    public GameObject[] m_BorderObjects = new GameObject[6];

    protected override void Awake()
    {
        base.Awake();
        // Register this hexagon as belonging to a certain puzzle id
        Register();

        // The indicator shows only on tiles that forward the follower to another tile.
        m_TeleportIndicator.SetActive(m_TeleportTo != null);
    }

    public void UpdateBorders()
    {
        for (int i = 0; i < m_BorderObjects.Length; i++)
        {
            if (m_BorderObjects[i] != null)
            {
                // A border object is visible while the border is open (false), and each index
                // matches a Border value.
                m_BorderObjects[i].SetActive(!m_Borders[i]);
            }
        }
    }

    // Invokes the internal on-select FyEvent
    public void Select()
    {
        m_OnSelect.Invoke(null);
    }

    // Invokes the internal on-deselect FyEvent
    public void Deselect()
    {
        m_OnDeselect.Invoke(null);
    }

    // Invokes the internal on-highlighted FyEvent
    public void Highlight()
    {
        m_OnHighlight.Invoke(null);
    }

    // Invokes the internal on-unhighlighted FyEvent
    public void Unhighlight()
    {
        m_OnUnhighlight.Invoke(null);
    }

    public void OnExitedTo(DoorMazeHexagon hex)
    {
        // Calculate the difference between the hexagons and parse it into a border
        Vector3Int diff = hex.Position - this.Position;
        // diff must be one of the six neighbour offsets, otherwise the cast border is not
        // meaningful.
        PzHexagon.Border border = (PzHexagon.Border)PzHexagon.BorderByRelativeCoordinate(diff);

        if (m_CanToggle.IsOn((int)border))
        {
            SetBorder(border, false);
            UpdateBorders();
        }

        // Set the opposite border of the hexagon to false as well, since the borders are obviously shared
        int opposite = (int)PzHexagon.GetOppositeBorder(border);

        // The neighbour's own m_CanToggle decides its side, so a border can end up open on one
        // tile only.
        if (hex.m_CanToggle.IsOn(opposite))
        {
            hex.SetBorder((PzHexagon.Border)opposite, false);
            hex.UpdateBorders();
        }
    }

    public bool CanToggleBorder(PzHexagon.Border border)
    {
        return m_CanToggle.IsOn((int)border);
    }
}
