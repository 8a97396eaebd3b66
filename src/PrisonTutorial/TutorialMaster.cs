/*
 * Holds the tutorial's UI events, hint system asset, world-position UI helper and tutorial canvas.
 * ClearUI hides each direct child of that canvas by deactivating it; grandchildren keep their own
 * active flags and nothing is destroyed.
 */
using UnityEngine;

namespace PrisonTutorial
{
  public class TutorialMaster : MonoBehaviour
  {
    #region Events
    [Header( "UI EVENTS" )]
    public FyEvent m_AIForceClose;
    public FyEvent m_AIForceUpdate;
    #endregion
    #region Variables
    [Header( "HINT SYSTEM ASSET" )]
    public PzHintSystemAsset m_HintSystemAsset;

    [Header( "UI" )]
    public UIWorldPosition m_UIWorldPosition;
    
    [SerializeField]
    private Transform m_TutorialCanvas;

    #endregion
    #region Public methods
    public void ClearUI()
    {
      foreach( Transform child in m_TutorialCanvas.transform )
      {
        child.gameObject.SetActive( false );
      }
    }
    #endregion
  }
}
