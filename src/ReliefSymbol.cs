/*
 * A draggable tile that slides along a path and shows one cell of a sprite sheet five cells wide,
 * chosen by m_Symbol. Start sets its texture cell and colour, hooks the move interaction's accept
 * and release events, and fills the start and end sequences with the path's two endpoints.
 * Grabbing recolours the tile and notifies listeners. Releasing it past 95% of the path plays the
 * end sequence and reports the tile as centred; releasing it earlier sends it back through Revert.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
public class ReliefSymbol : MonoBehaviour
{
    private const float c_SymbolDimensions = 0.2f;
    private const int c_SymbolsPerRow = 5;

    public int m_Symbol;
    public FyInteractionMovePath m_MovePathInteraction;
    public FyMaterialModifier m_MaterialModifier;
    public FySequence m_GoToStart;
    public FySequence m_GoToEnd;
    public Color m_SelectedColor = Color.white;
    public Color m_NormalColor = Color.white;

    private Action<ReliefSymbol> m_OnCenterReached;
    private Action<ReliefSymbol> m_OnGrabbed;

    private void Start()
    {
        m_MaterialModifier.SetTextureParams(GetTextureParams(m_Symbol));
        m_MaterialModifier.SetColor(m_NormalColor);

        m_MovePathInteraction.m_Accepted.m_Value.AddListener(OnSelected);
        m_MovePathInteraction.m_Released.m_Value.AddListener(OnDeselected);

        // The start sequence needs at least three entries and the end sequence at least two. Entry
        // 2 moves the tile back to endpoint A and entry 1 moves it on to endpoint B.
        m_GoToStart.m_Entries[2].m_TargetValue = m_MovePathInteraction.m_StartingPath.Get<FyPath>().m_EndPointA.position;
        m_GoToEnd.m_Entries[1].m_TargetValue = m_MovePathInteraction.m_StartingPath.Get<FyPath>().m_EndPointB.position;
    }

    private void OnSelected()
    {
        m_MaterialModifier.SetColor(m_SelectedColor);
        if (m_OnGrabbed != null)
        {
            m_OnGrabbed(this);
        }
    }

    private void OnDeselected()
    {
        // A path location above 0.95 counts as reaching the far end, so a nearly finished drag
        // still snaps forward.
        if (m_MovePathInteraction.GetCurrentPathLocation() > 0.95f)
        {
            m_GoToEnd.Replay();
            OnCenter();
        }
        else
        {
            Revert();
        }
    }

    private void OnCenter()
    {
        if (m_OnCenterReached != null)
        {
            m_OnCenterReached(this);
        }
    }

    public void Revert()
    {
        // The end sequence is stopped first so it does not keep pulling the tile toward B while
        // the start sequence runs.
        m_GoToEnd.Stop();
        m_GoToStart.Replay();
        m_MaterialModifier.SetColor(m_NormalColor);
    }

    public void Activate()
    {
        m_MovePathInteraction.enabled = true;
    }

    public void Deactivate()
    {
        m_MovePathInteraction.enabled = false;
    }
    public void Register(Action<ReliefSymbol> onCenterReached, Action<ReliefSymbol> onGrabbed)
    {
        // Callbacks are added with +=, so registering the same handler twice calls it twice.
        m_OnCenterReached += onCenterReached;
        m_OnGrabbed += onGrabbed;
    }

    static Vector4 GetTextureParams(int iSymbol)
    {
        // Scale is 0.2 on both axes, and the offset picks the column and row. For example, symbol
        // 7 gives (0.2, 0.2, 0.4, 0.2), which is column 2, row 1.
        return new Vector4(
            c_SymbolDimensions,
            c_SymbolDimensions,
            ((iSymbol % c_SymbolsPerRow) * c_SymbolDimensions),
            Mathf.FloorToInt((float)iSymbol / c_SymbolsPerRow) * c_SymbolDimensions
            );
    }
}
