/*
 * Variant of PuzzleSlider that runs the base Awake setup from Start and can switch every tile's
 * detection object on or off.
 */
using UnityEngine;

// ReSharper disable once CheckNamespace
public class SliderMaze : PuzzleSlider
{
	protected override void Awake()
	{

	}

	private void Start()
	{
		// Runs Initialize after the call already made from OnEnable; the one-time flags keep the
		// setup steps from repeating.
		base.Awake();
	}

    public void ActivatePuzzle()
    {
        for (int i = 0; i < m_AllSlidableTiles.Count; i++)
        {
            m_AllSlidableTiles[i].m_Interactable.m_DetectionObject.m_Value.SetActive(true);
        }
    }

    public void DeactivatePuzzle()
    {
        for (int i = 0; i < m_AllSlidableTiles.Count; i++)
        {
            m_AllSlidableTiles[i].m_Interactable.m_DetectionObject.m_Value.SetActive(false);
        }
    }

    protected override void CheckWin()
	{
		base.CheckWin();
	}
}
