using UnityEngine;

/// <summary>
/// Energy ball of the ladder puzzle. It runs along a LadderPath's points at m_Speed, charges each
/// ladder it uses as it reaches it, and tells the path's ending column when it arrives at the end.
/// </summary>
public class PuzzleLadderBall : MonoBehaviour
{
    [SerializeField] float m_Speed = 1f;

    private LadderPath m_Path;
    private int m_NextPoint;

    public bool IsMoving { get; private set; }
    public bool HasMoved { get; private set; }

    public void InitializeBallMovement(LadderPath path)
    {
        m_Path = path;
        m_NextPoint = 1;
        transform.position = path.PathPoints[0];
        IsMoving = true;
        HasMoved = true;
    }

    void Update()
    {
        if (!IsMoving)
            return;

        Vector3 target = m_Path.PathPoints[m_NextPoint];
        transform.position = Vector3.MoveTowards(transform.position, target, m_Speed * Time.deltaTime);
        if (transform.position != target)
            return;

        // Points run start, then an entry and an exit point per ladder used, then the end cap: ladder
        // k is entered at point 2k + 1.
        int ladder = (m_NextPoint - 1) / 2;
        if (m_NextPoint % 2 == 1 && ladder < m_Path.LaddersUsed.Count)
            m_Path.LaddersUsed[ladder].SetCharge(true);

        if (++m_NextPoint < m_Path.PathPoints.Count)
            return;

        IsMoving = false;
        m_Path.EndingColumn.BallReachedEndOfRail();
    }

    /// <summary>
    /// Stops the ball and puts it back on its pivot at the start cap, ready to run again.
    /// </summary>
    public void Reset()
    {
        IsMoving = false;
        HasMoved = false;
        transform.localPosition = Vector3.zero;
    }
}
