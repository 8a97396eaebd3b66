/*
 * Runs a tile-matching puzzle in which the player toggles tiles and then submits the selection for
 * checking. ShowInitial and Activate reveal the correct tiles. Each press goes through
 * OnTilePressed, which toggles the tile's index in m_Pressed and tells the tile whether it is now
 * on. EvaluatePuzzle compares the selection with m_CorrectTileIndexes. A match plays completion on
 * the correct tiles and raises m_CompleteEvent; a mismatch reverts the tiles and clears the
 * selection.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

public class MirroredPattern : MonoBehaviour 
{
    public MirroredTile[] m_Tiles;
    public int[] m_CorrectTileIndexes;

    public FyEventAsset m_CompleteEvent;

    /// <summary>
    /// Indexes of the currently selected tiles. Toggling in OnTilePressed keeps each index at most
    /// once.
    /// </summary>
    private List<int> m_Pressed;

    public FyAudioPlayer m_AudioAnyTileShown;
    public FyAudioPlayer m_AudioAnyTileHidden;
    public FyAudioPlayer m_AudioCorrect;
    public FyAudioPlayer m_AudioIncorrect;

    private void Awake()
    {
        m_Pressed = new List<int>(m_Tiles.Length);
    }

    public void ShowInitial()
    {
        for (int i = 0; i < m_CorrectTileIndexes.Length; i++)
        {
            m_Tiles[m_CorrectTileIndexes[i]].Revert(true);
        }
    }

    public void Activate()
    {
        m_AudioAnyTileShown.Play();

        for (int i = 0; i < m_Tiles.Length; i++)
        {
            m_Tiles[i].Activate(m_CorrectTileIndexes.Contains(i));
        }
    }

    public void Deactivate()
    {
        for (int i = 0; i < m_Tiles.Length; i++)
        {
            m_Tiles[i].Deactivate();
        }
    }

    public bool OnTilePressed(MirroredTile tile)
    {
        int iTileIndex = IndexOfTile(tile);

        if (iTileIndex == -1)
        {
            return false;
        }

        // A second press on the same tile deselects it, and the return value of false tells the
        // tile to play its off sequence.
        if (m_Pressed.Contains(iTileIndex))
        {
            m_AudioAnyTileHidden.Play();
            m_Pressed.Remove(iTileIndex);
            return false;
        }
        else
        {
            m_AudioAnyTileShown.Play();
            m_Pressed.Add(iTileIndex);
            return true;
        }
    }

    public void EvaluatePuzzle()
    {
        if (IsComplete())
        {
            for (int i = 0; i < m_CorrectTileIndexes.Length; i++)
            {
                m_Tiles[m_CorrectTileIndexes[i]].Completed();
            }

            m_AudioCorrect.Play();

            m_CompleteEvent.Invoke(this);
        }
        else
        {
            Revert();
        }
    }

    /// <summary>
    /// Pressed tiles show whether each was right or wrong, unpressed correct tiles are shown again,
    /// and clearing m_Pressed starts the next attempt empty.
    /// </summary>
    private void Revert()
    {
        m_AudioIncorrect.Play();

        for (int i = 0; i < m_Tiles.Length; i++)
        {
            if (m_Pressed.Contains(i))
            {
                m_Tiles[i].Revert(m_CorrectTileIndexes.Contains(i));
            }
            else
            {
                if (m_CorrectTileIndexes.Contains(i))
                {
                    m_Tiles[i].Revert(true);
                }
            }
        }

        m_Pressed.Clear();
    }

    private bool IsComplete()
    {
        // For example, with correct {1,4}, a selection of {4,1} passes and {1,4,6} fails here on
        // count.
        if (m_Pressed.Count != m_CorrectTileIndexes.Length)
        {
            return false;
        }

        for (int i = 0; i < m_CorrectTileIndexes.Length; i++)
        {
            if (!m_Pressed.Contains(m_CorrectTileIndexes[i]))
            {
                return false;
            }
        }

        return true;
    }

    private int IndexOfTile(MirroredTile tile)
    {
        for (int i = 0; i < m_Tiles.Length; i++)
        {
            if (object.ReferenceEquals(tile, m_Tiles[i]))
            {
                return i;
            }
        }

        return -1;
    }
}
