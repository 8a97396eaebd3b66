/*
 * Mouse and touch-screen providers feed input samples through RequestInput, one sample in the Data
 * record per call that returns true, so a caller keeps calling until false ends the pass. Each
 * keeps a stage counter across calls, so successive calls resume with the next button, wheel or
 * finger, and the counter returns to zero on the false return. The mouse and remote providers hold
 * cursor visibility as a hide count that HideCursor raises and ShowCursor lowers. Their Update
 * applies the result: the mouse to the system cursor, the remote to the active state of the
 * objects in a cursor collection.
 */
using UnityEngine;

public class FyInputProviderMouse : FyInputProvider
{
    //--------------------------------------------------------------------
    // INSPECTOR PROPERTIES

    public Texture2D m_CursorTexture;

    [FyToggle]
    public bool m_CursorStartsVisible = true;
    public Vector2 m_CursorHotspot = Vector2.zero;

    //--------------------------------------------------------------------
    // CONSTANTS

    public const int ID_FIRST  = 100;
    /// <summary>
    /// The button ids are ID_FIRST plus the mouse button index 0, 1 or 2, which is how RequestInput
    /// builds them.
    /// </summary>
    public const int ID_LEFT   = 100;
    public const int ID_RIGHT  = 101;
    public const int ID_MIDDLE = 102;
    public const int ID_WHEEL  = 110;

    //--------------------------------------------------------------------
    // PRIVATE VARIABLES

    private Vector3  m_vPositionDelta               = Vector3.zero;
    private Vector3  m_vPositionPrevious            = Vector3.zero;

    /// <summary>
    /// Number of outstanding HideCursor calls; zero means the cursor is wanted visible.
    /// </summary>
    private int      m_nCursorVisibilityReferenceCount = 0;
    private bool     m_bCursorOverWindow            = false;
    private bool     m_bCursorVisible               = false;
    /// <summary>
    /// Set by SetImage so that the next Update over the window reapplies the cursor texture.
    /// </summary>
    private bool     m_bCursorImageNeedsRefresh     = false;

    /// <summary>
    /// Position within one polling pass: stages 0 to 2 are the three mouse buttons and 3 is the
    /// wheel. It persists between RequestInput calls so each call resumes after the last sample it
    /// returned.
    /// </summary>
    private int      m_nRequestInputStage           = 0;

    //--------------------------------------------------------------------
    // EDITOR CALLBACKS

    private void OnEnable()
    {
        // Starting hidden is expressed as one hide already held, so a single ShowCursor makes the
        // cursor visible.
        m_nCursorVisibilityReferenceCount = (m_CursorStartsVisible) ? 0 : 1;
        // Outside play mode the cursor stays visible whatever the count.
        Cursor.visible                    = (m_nCursorVisibilityReferenceCount == 0 || !Application.isPlaying);
    }

    private void Update()
    {
        bool bWasOverWindow = m_bCursorOverWindow;
        // Inclusive bounds on the window; cursor image and visibility are only managed while the
        // pointer is inside.
        m_bCursorOverWindow = Input.mousePosition.x >= 0 && Input.mousePosition.x <= Screen.width && Input.mousePosition.y >= 0 && Input.mousePosition.y <= Screen.height;

        if (m_bCursorOverWindow)
        {
            bool bWasCursorVisible = m_bCursorVisible;
            m_bCursorVisible = IsVisible();

            // The texture is applied on entering the window or after SetImage; otherwise only a
            // visibility change is pushed, so SetCursor is not called every frame.
            if (!bWasOverWindow || m_bCursorImageNeedsRefresh)
            {
                // A null texture restores the default cursor, and its hotspot is forced to zero.
                Cursor.SetCursor(m_CursorTexture, (m_CursorTexture == null) ? Vector2.zero : m_CursorHotspot, CursorMode.Auto);
                Cursor.visible = m_bCursorVisible;
                m_bCursorImageNeedsRefresh = false;
            }
            else if (bWasCursorVisible != m_bCursorVisible)
                Cursor.visible = m_bCursorVisible;
        }
        else if (bWasOverWindow && !m_bCursorOverWindow)
        {
            // On leaving the window the default cursor is restored and shown, so the pointer
            // outside is not left hidden or custom.
            Cursor.SetCursor(null, Vector2.zero, CursorMode.Auto);
            Cursor.visible = true;
        }
    }

    //--------------------------------------------------------------------
    // CURSOR OPERATIONS

    public bool        ShowCursor()
    {
        // At zero there is no hide to undo, so the count is not taken below zero; true is returned
        // because the cursor is already wanted visible.
        if (m_nCursorVisibilityReferenceCount == 0)
        {
            Debug.LogError("Cursor reference count is going out of range!");
            return true; // already visible, don't need to change
        }

        m_nCursorVisibilityReferenceCount--;
        // True only when this call released the last hide: after two HideCursor calls the first
        // ShowCursor returns false and the second true.
        return m_nCursorVisibilityReferenceCount == 0;
    }

    public void        HideCursor()
    {
        m_nCursorVisibilityReferenceCount++;
    
        // Only logs; the count is still incremented.
        if (m_nCursorVisibilityReferenceCount > 10)
            Debug.LogError("Cursor reference count is very high! Are you calling this function unnecessarily?");
    }

    public bool        IsVisible()
    {
        // Needs a present mouse, this component enabled and no outstanding hides.
        return Input.mousePresent && enabled && m_nCursorVisibilityReferenceCount == 0;
    }

    // mouse only
    public void            SetImage(Texture2D hImage, Vector2 vHotspot)
    {
        // A texture equal to the current one is ignored together with its hotspot, so no refresh
        // is flagged.
        if (hImage != m_CursorTexture)
        {
            m_CursorTexture = hImage;
            m_CursorHotspot = vHotspot;
            m_bCursorImageNeedsRefresh = true;
        }
    }

    //--------------------------------------------------------------------
    // FYINPUTPROVIDER INTERFACE

    public override bool RequestInput(Data iData)
    {
        // Also yields nothing while IsInteractingUI() returns true.
        if (!enabled || !Input.mousePresent || IsInteractingUI()) return false;

        if (m_nRequestInputStage == 0)
        {
            // The movement delta is computed once, at the start of a pass, so every button sample
            // in that pass carries the same delta.
            m_vPositionDelta = Input.mousePosition - m_vPositionPrevious;
            m_vPositionPrevious = Input.mousePosition;
        }

        while (m_nRequestInputStage < 4)
        {
            iData.m_vPosition = Input.mousePosition;

            if (m_nRequestInputStage < 3) // buttons
            {
                // A button yields a sample on every frame it is held, not only the frame it goes
                // down.
                if (Input.GetMouseButtonDown(m_nRequestInputStage) || Input.GetMouseButton(m_nRequestInputStage))
                {
                    iData.m_nId        = ID_FIRST + m_nRequestInputStage;
                    // The category is the button index cast to the enum, so left, right and middle
                    // map to its values 0, 1 and 2.
                    iData.m_eCateogry  = (FyInputController.InputCategory)m_nRequestInputStage;
                    iData.m_vDelta     = m_vPositionDelta;
                    m_nRequestInputStage++;
                    return true;
                }
            }
            else if (m_nRequestInputStage == 3 && Input.mouseScrollDelta != Vector2.zero) // mouse wheel
            {
                iData.m_nId       = ID_WHEEL;
                iData.m_eCateogry = FyInputController.InputCategory.AUXILIARY;
                // For the wheel, the delta carries the scroll amount rather than the pointer
                // movement.
                iData.m_vDelta    = Input.mouseScrollDelta;
                m_nRequestInputStage++;
                return true;
            }

            // Stages with nothing to report are skipped within the same call.
            m_nRequestInputStage++;
        }

        // End of pass: the next call starts a new pass and recomputes the delta.
        m_nRequestInputStage = 0;
        return false;
    }
}
public class FyInputProviderSiriRemote : FyInputProvider
{
    //--------------------------------------------------------------------
    // DEFINITIONS

    public enum Behavior
    {
        ABSOLUTE = 0,
        DELTA,
        TILT,
        ACCELERATION
    };

    //--------------------------------------------------------------------
    // INSPECTOR PROPERTIES

    public Behavior                  m_InputBehavior        = Behavior.ABSOLUTE;

    [FyToggle]
    public bool                      m_CursorStartsVisible = true;
    public FyCollectionAsset         m_CursorCollection     = null;
    public Vector2                   m_DeltaSensitivity     = Vector2.one;

    //--------------------------------------------------------------------
    // PRIVATE VARIABLES

    private int      m_nCursorVisibilityReferenceCount = 0;
    private bool     m_bCursorVisible                  = false;
    private bool     m_bCursorNeedsRefresh             = true;

    //--------------------------------------------------------------------
    // EDITOR CALLBACKS

    private void OnEnable()
    {
        // The cursor starts visible only with DELTA behavior and m_CursorStartsVisible set; any
        // other setup begins with one hide held.
        m_nCursorVisibilityReferenceCount = (m_CursorStartsVisible && m_InputBehavior == Behavior.DELTA) ? 0 : 1;
        m_bCursorVisible                  = m_nCursorVisibilityReferenceCount == 0;

        // Subscribes so that changes to the collection flag the cursor objects for refresh;
        // OnDisable removes the same callback.
        if (m_CursorCollection != null)
            m_CursorCollection.Register(OnCollectionChanged);
    }

    private void OnDisable()
    {
        if (m_CursorCollection != null)
            m_CursorCollection.Deregister(OnCollectionChanged);
    }

    //--------------------------------------------------------------------
    // PUBLIC FUNCTIONS

    private void OnCollectionChanged()
    {
        // The refresh is deferred to Update, which reapplies the active state to every object in
        // the collection.
        m_bCursorNeedsRefresh = true;
    }

    private void Update()
    {
        bool bWasCursorVisible = m_bCursorVisible;
        m_bCursorVisible = IsVisible();

        // Cursor objects are toggled only when visibility changes or the collection has changed,
        // not every frame.
        if (m_CursorCollection != null && (m_bCursorVisible != bWasCursorVisible || m_bCursorNeedsRefresh))
        {
            m_bCursorNeedsRefresh = false;

            foreach (Transform hCursor in m_CursorCollection)
                hCursor.gameObject.SetActive(m_bCursorVisible);
        }
    }

    //--------------------------------------------------------------------
    // CURSOR OPERATIONS

    public bool        ShowCursor()
    {
        // As with the mouse provider, the count is not taken below zero.
        if (m_nCursorVisibilityReferenceCount == 0)
        {
            Debug.LogError("Cursor reference count is going out of range!");
            return true; // already visible, don't need to change
        }

        m_nCursorVisibilityReferenceCount--;
        // True only when this call released the last hide.
        return m_nCursorVisibilityReferenceCount == 0;
    }

    public void        HideCursor()
    {
        m_nCursorVisibilityReferenceCount++;
    
        if (m_nCursorVisibilityReferenceCount > 10)
            Debug.LogError("Cursor reference count is very high! Are you calling this function unnecessarily?");
    }

    public bool        IsVisible()
    {
        return false;
    }

    //--------------------------------------------------------------------
    // FYINPUTPROVIDER INTERFACE

    public override bool RequestInput(Data iData)
    {
        if (!enabled || Input.touchCount != 1) return false;

        return false;
    }
}
//================================================================================================================================
// Concrete Provider Classes
//================================================================================================================================

public class FyInputProviderTouchScreen : FyInputProvider
{
    /// <summary>
    /// Index of the next touch to report in the current pass; reset to 0 once every touch has been
    /// returned.
    /// </summary>
    private int m_nRequestInputStage = 0;

    //--------------------------------------------------------------------
    // EDITOR CALLBACKS

    private void OnEnable()
    {
    }

    //--------------------------------------------------------------------
    // FYINPUTPROVIDER INTERFACE

    public override bool RequestInput(Data iData)
    {
        if (!enabled || Input.touchCount == 0 || IsInteractingUI()) return false;

        while (m_nRequestInputStage < Input.touchCount)
        {
            // Post-increment so the next call reads the following touch.
            Touch hTouch = Input.GetTouch(m_nRequestInputStage++);

            // Each finger becomes its own PRIMARY sample, identified by its fingerId, so several
            // touches arrive as separate samples in one pass.
            iData.m_nId             = hTouch.fingerId;
            iData.m_eCateogry       = FyInputController.InputCategory.PRIMARY;
            iData.m_vPosition       = hTouch.position;
            iData.m_vDelta          = hTouch.deltaPosition;

            return true;
        }

        // All touches reported; the next call starts again from the first touch.
        m_nRequestInputStage = 0;
        return false;
    }
}
