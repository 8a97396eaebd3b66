/*
 * Tracks which solution socket each listed object sits in, and marks a shared boolean complete
 * once the objects fill consecutive sockets in list order, stepping either forward or backward
 * with wraparound. Awake sizes m_CurrentOrder to one slot per object, fills it with -1, and hooks
 * OnSocketUpdated to the solution sockets and a sound-only handler to every other socket. Each
 * solution-socket change plays audio, stores the object's socket index, then runs IsCompleted. On
 * success it sets the completion state and unhooks the solution sockets, and any update after
 * completion returns at once.
 */
using UnityEngine;

public class LinePatternSolutionChecker : MonoBehaviour
{
    public FyBooleanAsset m_CompletionState;

    public PzSocketableObject[] m_ObjectsOrder;
    public PzObjectSocket[] m_SocketsOrder;
    public PzObjectSocket[] m_NonSolutionSockets;

    public FyAudioPlayer m_AudioSocketed;
    public FyAudioPlayer m_AudioRemoved;

    /// <summary>
    /// Indexed by an object's position in m_ObjectsOrder; each value is that object's index in
    /// m_SocketsOrder, or -1 while it is not in a solution socket.
    /// </summary>
    public int[] m_CurrentOrder;

    private void Awake()
    {
        m_CurrentOrder = new int[m_ObjectsOrder.Length];
        for (int i = 0; i < m_CurrentOrder.Length; i++)
        {
            m_CurrentOrder[i] = -1;
        }

        foreach (var socket in m_SocketsOrder)
        {
            socket.Register(OnSocketUpdated);
        }

        foreach (var socket in m_NonSolutionSockets)
        {
            socket.Register(OnSocketUpdatedNonPuzzle);
        }
    }

    private bool IsCompleted()
    {
        // The first object's socket is the starting point, so the run may begin at any socket.
        int iCurrentPosition = m_CurrentOrder[0];

        if (iCurrentPosition == -1)
        {
            return false;
        }

        bool bCorrectDirection = true;

        for (int i = 1; i < m_CurrentOrder.Length; i++)
        {
            // Any object not yet in a solution socket fails both the forward and the backward
            // check.
            if (m_CurrentOrder[i] == -1)
            {
                return false;
            }

            // Forward step, wrapping from the last socket to 0. With 4 sockets, sockets 2,3,0,1
            // pass.
            if ((m_CurrentOrder[i] - iCurrentPosition) == 1 ||
                ((m_CurrentOrder[i] == 0) && (iCurrentPosition == m_SocketsOrder.Length - 1)))
            {
                iCurrentPosition = m_CurrentOrder[i];
            }
            else
            {
                bCorrectDirection = false;
                break;
            }
        }

        if (bCorrectDirection)
        {
            return true;
        }

        // Forward failed, so retry the same chain stepping backwards, e.g. 1,0,3,2 with 4 sockets.
        iCurrentPosition = m_CurrentOrder[0];

        for (int i = 1; i < m_CurrentOrder.Length; i++)
        {
            if (m_CurrentOrder[i] == -1)
            {
                return false;
            }

            if ((m_CurrentOrder[i] - iCurrentPosition) == -1 ||
                ((m_CurrentOrder[i] == m_SocketsOrder.Length - 1) && (iCurrentPosition == 0)))
            {
                iCurrentPosition = m_CurrentOrder[i];
            }
            else
            {
                return false;
            }
        }

        // A single object passes as soon as it is placed, because neither loop runs.
        return true;
    }

    /// <summary>
    /// Non-solution sockets only give audio feedback and never touch m_CurrentOrder.
    /// </summary>
    private void OnSocketUpdatedNonPuzzle(PzSocketableObject puzzleObject, bool bAdded)
    {
        if (bAdded)
        {
            if (m_AudioSocketed != null)
            {
                m_AudioSocketed.Play();
            }
        }
        else
        {
            if (m_AudioRemoved != null)
            {
                m_AudioRemoved.Play();
            }
        }
    }

    private void OnSocketUpdated(PzSocketableObject puzzleObject, bool bAdded)
    {
        // Once the completion state is true, further socket changes are ignored, audio included.
        if (m_CompletionState.GetValue())
        {
            return;
        }

        int iObjectIndex = IndexOfObject(puzzleObject);
        // If CurrentSocket is null or not in m_SocketsOrder, this is -1, so storing it below
        // clears the object's slot.
        int iSocketIndex = IndexOfSocket(puzzleObject.CurrentSocket);

        if (bAdded)
        {
            if (m_AudioSocketed != null)
            {
                m_AudioSocketed.Play();
            }
        }
        else
        {
            if (m_AudioRemoved != null)
            {
                m_AudioRemoved.Play();
            }
        }

        // Objects outside m_ObjectsOrder still get audio feedback but have no slot to record.
        if (iObjectIndex == -1)
        {
            return;
        }

        // For example, if object 2 goes into socket 3, then m_CurrentOrder[2] = 3.
        m_CurrentOrder[iObjectIndex] = iSocketIndex;

        if (IsCompleted())
        {
            m_CompletionState.Set(true, true, this);

            // Unhooking after success keeps later moves from changing the recorded order.
            foreach (var socket in m_SocketsOrder)
            {
                socket.Unregister(OnSocketUpdated);
            }
        }
    }

    private int IndexOfObject(PzSocketableObject puzzleObject)
    {
        if (puzzleObject == null)
        {
            return -1;
        }

        for (int i = 0; i < m_ObjectsOrder.Length; i++)
        {
            if (object.ReferenceEquals(m_ObjectsOrder[i], puzzleObject))
            {
                return i;
            }
        }

        return -1;
    }

    private int IndexOfSocket(PzObjectSocket socket)
    {
        if (socket == null)
        {
            return -1;
        }

        for (int i = 0; i < m_SocketsOrder.Length; i++)
        {
            if (object.ReferenceEquals(m_SocketsOrder[i], socket))
            {
                return i;
            }
        }

        return -1;
    }
}
