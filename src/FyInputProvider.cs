using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Input providers need to derive from this class. The input class will initiate updating of the managed input providers
/// through the <i>Request Input</i> property.
/// </summary>
public abstract class FyInputProvider : MonoBehaviour
{
    //-----------------------------------------------------------------------------------------------------------------------------
    #region Public Customs

    public class Data
    {
        /// <summary>
        /// The id must stay stable across frames for the same finger or button. The controller
        /// tracks sources by this key.
        /// </summary>
        public int                      m_nId;
        public FyInputController.InputCategory   m_eCateogry;

        public Vector3                  m_vPosition;
        public Vector3                  m_vDelta;
    };

    #endregion //Public Customs

    //-----------------------------------------------------------------------------------------------------------------------------
    #region Public Functions

    public abstract bool RequestInput(Data iData);

    #endregion //Public Functions
    //-----------------------------------------------------------------------------------------------------------------------------
    #region Protected Functions

    /// <summary>
    /// Determine if there is any interaction with the GUI.
    /// </summary>
    /// 
    /// <returns> True if there is any detected Unity UI interaction, false otherwise! </returns>
    protected static bool IsInteractingUI()
    {
        //First make sure there is an active event system...
        if(EventSystem.current == null) return false;

        //Make sure that there is an active Unity UI object that is interacting before declaring it to be so...
        return EventSystem.current.currentSelectedGameObject != null;
    }

    #endregion //Protected Functions
}
