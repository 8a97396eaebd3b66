/*
 * Stops all collectible media in m_CollectibleSystem whenever any puzzle is activated, listening
 * to the static event only while this component is enabled.
 */
using UnityEngine;

public class CollectiblesPuzzleActivationListener : MonoBehaviour
{
	[SerializeField]
	private PzCollectibleSystemAsset m_CollectibleSystem = null;
    
    private void OnEnable()
    {
        PzPuzzleAsset.OnAnyPuzzleActivated += OnPuzzleActivation;
    }

    private void OnDisable()
    {
        PzPuzzleAsset.OnAnyPuzzleActivated -= OnPuzzleActivation;
    }

    private void OnPuzzleActivation(PzPuzzleAsset pzPuzzleAsset)
    {
        m_CollectibleSystem.StopAllMedia();
    }
}
