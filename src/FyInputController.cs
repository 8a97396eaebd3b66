using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections.Generic;

/// <summary>
/// This script will be put on the same Unity game object you have your other controller scripts. The InputController
/// initiates input update of the enabled input providers in the <i>Provider Collection</i>. The input provider components
/// will provide the input data through the RequestInput function, if any input is currently available. 
/// <para>No input scripts should then Update, since all the input should be handled by the InputController!</para>
/// </summary>
public class FyInputController : MonoBehaviour
{
    //-----------------------------------------------------------------------------------------------------------------------------
    #region Public Customs

    public class EventData
    {
        /// <summary>
        /// The controller fills one shared EventData instance for every callback. Callbacks must
        /// copy any values they need to keep, because the contents are overwritten by the next
        /// dispatch.
        /// </summary>
        public int              m_nId;
        public InputCategory    m_eCategory;
        
        public InputState       m_eState;               // Current state for the associated collision!

        /// <summary>
        /// Incremented each time the source re-enters BEGAN, so a callback can tell separate
        /// presses on the same id apart.
        /// </summary>
        public uint             m_nInstance;            // Estimation on the number of begin started!
        
        public object           m_hUserData;            // This is the interactables user data supplied!

        public Ray              m_hCameraRay;
        public Vector3          m_vCameraRayLocal;
                          
        public Vector3           m_vInputPosition;      // The current input position!
        public Vector3           m_vInputDelta;         // The current input delta since last update!

        public Vector3           m_vCollisionPosition;
        public Vector3           m_vCollisionPositionLocal;
        public Vector3           m_vCollisionNormal;
        public Vector3           m_vCollisionNormalLocal;
        public float             m_fCollisionDistance;
        public bool              m_bColliding;

        public float             m_fTime;
    }

    public enum EventStatus
    {
        MAINTAIN,   //Maintain current state through callback... 
        /// <summary>
        /// On acceptance during BEGAN no cancel callbacks are sent, because CancelCollisions skips
        /// BEGAN. The other collisions are simply dropped from the stack.
        /// </summary>
        ACCEPT,     //Input has been accepted, cancellation of other underlying objects occur on 'BEGAN'
        BLOCK,      //Input has been blocked, no higher priority objects can receive input...
        CANCEL,     //Cancel all instances of the input, all underlying handles have been invalidated outside of this callback...
        COMPLETE    //Completion of input, occurs on 'ENDED', should be used when completing a target action!
    }
    public enum InputBehavior
    {
        SINGLE,                 //A Single input during its whole lifetime (Mouse, Touch; may trigger multiple times in a frame!)!
        /// <summary>
        /// Applied after every callback, whatever status it returns. The collision that triggered
        /// it is moved to slot 0 and becomes the only one left.
        /// </summary>
        EXCLUSIVE,              //Input that will cancel any other handled input not registered by the same object!
        MULTIPLE,               //Multiple input that will 'not' receive cancel input, e.g. a raycast that passes through any collider will be valid (except none of the other objects may trigger when accepted 'yet')!
        SINGLE_WHEN_ACCEPTED    //Similar to SINGLE, although the objects will only be canceled if the input gets accepted!
    }
    public enum InputCategory
    {
        PRIMARY,
        SECONDARY,
        TERTIARY,
        AUXILIARY
    }
    public enum InputState
    {
        INVALID,     //Invalid input...
        BEGAN,       //Input has began... (Only occurs for a single frame, although may occur multiple times in a frame!)
        HELD,        //Input is held but no changes in delta movement or position, i.e. (m_Delta == Vector3.zero)!
        MOVED,       //Input has moved through delta
        ENDED,
        CANCELED     //Input has been canceled by things outside of the controller, all instances probably will be canceled by invalid underlying conditions!
    }
    public delegate EventStatus InputEvent(EventData hEvent);

    #endregion //Public Customs
    //-----------------------------------------------------------------------------------------------------------------------------
    #region Public Variables

    public FyComponent          m_CameraComponent = new FyComponent(typeof(Camera));
    public FyCollection         m_ProviderCollection = new FyCollection(typeof(FyInputProvider), false);
    [FyRequired]
    public FyInteractableSystemAsset m_InteractableSystem;

    #endregion //Public Variables
    //-----------------------------------------------------------------------------------------------------------------------------
    #region Private Customs

    private struct Collision : IComparer<Collision>
    {
        public ulong        m_nInteractableHash;
        public int          m_nPriority;

        public Vector3      m_vPosition;                //Collision in world space!
        public Vector3      m_vPositionLocal;           //Collision in interactable object space!
        public Vector3      m_vNormal;
        public Vector3      m_vNormalLocal;
        public float        m_fDistance;
        public bool         m_bColliding;              //Still colliding with underlying physics...

        public string       m_DebugInfo;

        public int Compare(Collision a, Collision b)
        {
            // Higher priority sorts first. Within equal priority the nearer hit sorts first, with
            // distances scaled by 100000 before truncation. For example, 0.3 versus 0.30000001
            // gives 0 and counts as a tie. Very large distance gaps can overflow int.
            return (a.m_nPriority != b.m_nPriority) ? (b.m_nPriority - a.m_nPriority) : (int)((a.m_fDistance - b.m_fDistance) * 100000);
        }

        /// <summary>
        /// This is a shared comparer instance. The struct carries no state the comparison depends
        /// on.
        /// </summary>
        public static Collision fnCompare = new Collision();
    };

    class InputSource
    {
        public int                  m_nId;
        public InputCategory        m_eCategory;
                
        public InputState           m_eState;               // Current state for the associated collision!
        public InputState           m_eStatePrevious;       // Previous state of this input during last update!

        public uint                 m_nInstance;            // Estimation on the number of begin started!
                                   
        public Vector3              m_vPosition;            // The current input position!
        public Vector3              m_vDelta;               // The current delta since the previous update!

        public Ray                  m_hCameraRay;
        public Vector3              m_vCameraRayLocal;

        /// <summary>
        /// A fixed capacity of 16. Further hits during BEGAN are logged and dropped.
        /// </summary>
        public Collision[]          m_aCollisions = new Collision[16];  // Current collision stack, or collision stack before input event 'ENDED'
        public int                  m_nCollisions;

        /// <summary>
        /// Once set, later ACCEPT results no longer collapse the stack. It is reset when the source
        /// ends or its stack empties.
        /// </summary>
        public bool                 m_bCollisionAccepted;   // Collision has been accepted, limit underlying collision till END/CANCEL is triggered!

        public float                m_fTime;                // The last input time!

        /// <summary>
        /// Cleared at the start of every Update and set by RegisterInputSource. A source that no
        /// provider reports in a frame is treated as ENDED.
        /// </summary>
        public bool                 m_bFoundThisFrame;      // Determines whether the source has been found in the current running frame update...
    };

    #endregion //Private Customs
    #region Private Variables

    /// <summary>
    /// Entries keyed by provider id are never removed. An id that reappears reuses its state and
    /// keeps counting instances.
    /// </summary>
    private Dictionary<int, InputSource>    m_aTrackedInput = new Dictionary<int, InputSource>();
    private FyInputProvider.Data            m_ProviderData = new FyInputProvider.Data();

    private EventData                       m_hEventData = new EventData();
    private Collider2D[]                    m_aOverlapHits2D = new Collider2D[16];

    /// <summary>
    /// Counts sources that were active at the start of the frame, before providers update. It is
    /// compared against each interactable's m_MaxInputs.
    /// </summary>
    private int                             m_nCurrentRunningInput;

    #endregion //Private Variables
    //-----------------------------------------------------------------------------------------------------------------------------
    #region MonoBehaviour Functions

    private void Reset()
    {
        m_InteractableSystem = FyTypes.FindFirstAsset<FyInteractableSystemAsset>();
        m_CameraComponent.SetToValue(Camera.main);
    }

    private void OnEnable()
    {
        //Setup multiple touch...
        Input.multiTouchEnabled = true;
        // Without this, touches would also show up as mouse input, and a mouse provider would
        // report the same press a second time.
        Input.simulateMouseWithTouches = false;
    }

    private void Update()
    {
        //Update each tracked input source...
        m_nCurrentRunningInput = 0;
        // The previous state is captured before providers run. The dispatch loop uses it to skip
        // sources whose state did not change, so ENDED or CANCELED fire only once.
        foreach(KeyValuePair<int, InputSource> iTrackedInput in m_aTrackedInput)
        {
            InputSource iSource = iTrackedInput.Value;
                        
            iSource.m_eStatePrevious = iSource.m_eState;
            iSource.m_bFoundThisFrame = false;

            switch(iSource.m_eState)
            {
                case InputState.BEGAN:
                case InputState.HELD:
                case InputState.MOVED: m_nCurrentRunningInput++; break;
            }
        }

        //Begin the update to input sources...
        foreach(FyInputProvider iProvider in m_ProviderCollection)
        {
            // A provider may return several inputs per frame and signals that it is done by
            // returning false. Reusing m_ProviderData means RegisterInputSource must copy the
            // fields it needs.
            while(iProvider.RequestInput(m_ProviderData))
            {
                RegisterInputSource(m_ProviderData, iProvider);
            }            
        }

        //Update all input sources
        foreach(KeyValuePair<int, InputSource> iTrackedInput in m_aTrackedInput)
        {
            InputSource iSource = iTrackedInput.Value;

            //When not found, end 
            if((!iSource.m_bFoundThisFrame) && (iSource.m_eState != InputState.ENDED))
            {
                iSource.m_eState = InputState.ENDED;
                iSource.m_bCollisionAccepted = false;
            }

            //No interactable objects can occur...
            if((iSource.m_eState == iSource.m_eStatePrevious) && (iSource.m_eState != InputState.HELD) && (iSource.m_eState != InputState.MOVED)) continue;
            if(!UpdateInputSource(iSource)) continue;

            // The stack size before dispatch is kept, so that a stack emptied by the callbacks can
            // be told apart from one that was already empty.
            int nCollisions = iSource.m_nCollisions;
            for(int nCollision=0; nCollision<iSource.m_nCollisions; nCollision++)
            {
                EventStatus eStatus = EventStatus.CANCEL;

                FyInteractableSystemAsset.Interactable iInteractable;
                if(m_InteractableSystem.Find(iSource.m_aCollisions[nCollision].m_nInteractableHash, out iInteractable))
                {
                    // Callbacks may shrink or reorder the stack, so the loop bound is read again
                    // on each pass and nCollision can step back after a CANCEL.
                    if(iInteractable.m_fnEventCallback == null) continue;

                    m_hEventData.m_nId = iSource.m_nId; 
                    m_hEventData.m_eCategory = iSource.m_eCategory; 
                    m_hEventData.m_eState = iSource.m_eState; 
                    m_hEventData.m_nInstance = iSource.m_nInstance;
                    m_hEventData.m_hUserData = iInteractable.m_hUserData;
                    m_hEventData.m_hCameraRay = iSource.m_hCameraRay;
                    m_hEventData.m_vCameraRayLocal = iSource.m_vCameraRayLocal;
                    m_hEventData.m_vInputPosition = iSource.m_vPosition;
                    m_hEventData.m_vInputDelta = iSource.m_vDelta;
                    m_hEventData.m_vCollisionPosition = iSource.m_aCollisions[nCollision].m_vPosition;
                    m_hEventData.m_vCollisionPositionLocal = iSource.m_aCollisions[nCollision].m_vPositionLocal;
                    m_hEventData.m_vCollisionNormal = iSource.m_aCollisions[nCollision].m_vNormal;
                    m_hEventData.m_vCollisionNormalLocal = iSource.m_aCollisions[nCollision].m_vNormalLocal;
                    m_hEventData.m_fCollisionDistance = iSource.m_aCollisions[nCollision].m_fDistance;
                    m_hEventData.m_bColliding = iSource.m_aCollisions[nCollision].m_bColliding;
                    m_hEventData.m_fTime = iSource.m_fTime;

                    eStatus = iInteractable.m_fnEventCallback(m_hEventData);
                }

                //When canceled, cancel output immediately after behavior!
                if(iInteractable != null && iInteractable.m_hObject != null)
                {
                    // A SINGLE interactable truncates the stack to itself and everything above it.
                    // Lower entries get a cancel callback unless the state is BEGAN.
                    if(iInteractable.m_eBehavior == InputBehavior.SINGLE)
                    {
                        CancelCollisions(iSource, m_hEventData, nCollision + 1);
                        iSource.m_nCollisions = nCollision + 1;
                    }
                    else if(iInteractable.m_eBehavior == InputBehavior.EXCLUSIVE)
                    {
                        CancelCollisions(iSource, m_hEventData, 0, int.MaxValue, nCollision);
                        iSource.m_aCollisions[0] = iSource.m_aCollisions[nCollision];
                        iSource.m_nCollisions = 1;
                        nCollision = 0;
                    }
                }

                if(eStatus == EventStatus.ACCEPT)
                {
                    //All interaction collisions occurs on an accepted starting input, until ENDED or CANCELED!
                    if(!iSource.m_bCollisionAccepted)
                    {
                        if(iInteractable.m_eBehavior != InputBehavior.MULTIPLE) 
                        {
                            //Cancel all others after 'BEGAN':
                            int nStartIndex = (iSource.m_eState == InputState.ENDED) ? nCollision + 1 : 0;
                            CancelCollisions(iSource, m_hEventData, nStartIndex, int.MaxValue, nCollision);

                            // Overwrites slot 0 with the accepting collision, so during ENDED the
                            // entries before it are dropped without a cancel callback.
                            iSource.m_aCollisions[0] = iSource.m_aCollisions[nCollision];
                            iSource.m_nCollisions = 1;
                        }

                        iSource.m_bCollisionAccepted = true;
                    }
                }
                else if(eStatus == EventStatus.BLOCK)
                {
                    //Block, cancel all underlying objects!
                    CancelCollisions(iSource, m_hEventData, nCollision + 1);
                    iSource.m_nCollisions = nCollision + 1;
                }
                else if(eStatus == EventStatus.CANCEL)
                {
                    //Shift underlying collisions and cancel this!
                    for(int i=nCollision+1; i < iSource.m_nCollisions; i++)
                        iSource.m_aCollisions[i-1] = iSource.m_aCollisions[i];
                    
                    // Removes the current entry and steps the index back, so the entry shifted
                    // into this slot is visited next.
                    iSource.m_nCollisions--;
                    nCollision--;
                }
                else if(eStatus == EventStatus.COMPLETE)
                {
                    //Cancel all others after 'BEGAN':
                    int nStartIndex = (iSource.m_eState == InputState.ENDED) ? nCollision + 1 : 0;
                    CancelCollisions(iSource, m_hEventData, nStartIndex, int.MaxValue, nCollision);
                    // Ends delivery for this source. The check below then turns the source into
                    // CANCELED.
                    iSource.m_nCollisions = 0;  //Canceled!
                }                
            }

            if((iSource.m_nCollisions == 0) && (nCollisions != 0))
            {
                // Marks the source CANCELED once its callbacks have emptied a non-empty stack.
                // RegisterInputSource leaves CANCELED untouched, so a held press stays silent
                // until it is released and pressed again.
                iSource.m_eState = InputState.CANCELED;
                iSource.m_bCollisionAccepted = false;
            }                
        }
    }

    #endregion //MonoBehaviour Functions
    //-----------------------------------------------------------------------------------------------------------------------------
    #region Private Functions

    private void RegisterInputSource(FyInputProvider.Data iData, FyInputProvider iProvider)
    {
        InputSource iSource;
        if(!m_aTrackedInput.TryGetValue(iData.m_nId, out iSource))
        {
            iSource = new InputSource();
            m_aTrackedInput.Add(iData.m_nId, iSource);
        }
        iSource.m_nId = iData.m_nId;
        // The provider field spelling m_eCateogry is kept as it stands.
        iSource.m_eCategory = iData.m_eCateogry;

        iSource.m_bFoundThisFrame = true;

        switch(iSource.m_eState)
        {
            case InputState.INVALID: iSource.m_eState = InputState.BEGAN; break;
            // Position deltas are compared exactly. Any non-zero delta, however small, counts as
            // MOVED.
            case InputState.BEGAN: iSource.m_eState = (iData.m_vDelta == Vector3.zero) ? InputState.HELD : InputState.MOVED; break;
            case InputState.HELD: iSource.m_eState = (iData.m_vDelta == Vector3.zero) ? InputState.HELD : InputState.MOVED; break;
            case InputState.MOVED: iSource.m_eState = (iData.m_vDelta == Vector3.zero) ? InputState.HELD : InputState.MOVED; break;
            // An id seen again after ending starts a new press. Sources are never removed, so this
            // reuses the same InputSource.
            case InputState.ENDED: iSource.m_eState = InputState.BEGAN; break;
            case InputState.CANCELED: break;
        }

        if(iSource.m_eState == InputState.BEGAN) 
            iSource.m_nInstance++;

        iSource.m_vPosition = iData.m_vPosition;
        iSource.m_vDelta = iData.m_vDelta;
        // Unscaled real time is used, so timestamps keep advancing while Time.timeScale is 0.
        iSource.m_fTime = Time.realtimeSinceStartup;
    }

    private bool UpdateInputSource(InputSource ti)
    {
        float fDistance = 0; 
        Transform hTransform = null;
        Vector3 vNormal = Vector3.zero;
        RaycastHit hit3D;       
        Collider2D cHit2D;
        Collider cHit3D;

        //Update camera space ray...
        Camera iCamera = m_CameraComponent.Get<Camera>();
        if(iCamera == null)
        {
            Debug.LogWarningFormat(this, "The camera component must be valid in our to process user input!");
            return false;
        }
        // m_vPosition is treated as a screen position here. The 2D overlap tests below convert it
        // to a world point first.
        ti.m_hCameraRay = iCamera.ScreenPointToRay(ti.m_vPosition);
        ti.m_vCameraRayLocal = iCamera.transform.InverseTransformDirection(ti.m_hCameraRay.direction);

        // Only BEGAN rebuilds the collision stack. Later states only recheck the entries that were
        // picked up at the start.
        if(ti.m_eState == InputState.BEGAN)
        {
            bool bCollisions = false;
            ti.m_nCollisions = 0;

            int nCount = Physics2D.OverlapPointNonAlloc(iCamera.ScreenToWorldPoint(ti.m_vPosition), m_aOverlapHits2D);
            foreach(KeyValuePair<ulong, FyInteractableSystemAsset.Interactable> iInteractable in m_InteractableSystem.m_aRegistry)
            {
                FyInteractableSystemAsset.Interactable iObject = iInteractable.Value;
                
                //Additional limitations can occur through the maximum send inputs configured!
                if(iObject.m_MaxInputs < m_nCurrentRunningInput)
                    continue;

                hTransform = null;
                if((cHit2D = iObject.m_hObject as Collider2D) != null)
                {
                    // The overlap buffer holds 16 entries. A collider beyond that count is treated
                    // as not hit.
                    if(System.Array.IndexOf(m_aOverlapHits2D, cHit2D, 0, nCount) < 0)
                        continue;
                    
                    fDistance = 0;
                    hTransform = cHit2D.transform;
                    vNormal = Vector3.forward;
                }
                else if((cHit3D = (iObject.m_hObject as Collider)) != null && cHit3D.Raycast(ti.m_hCameraRay, out hit3D, float.MaxValue))
                {                        
                    fDistance = hit3D.distance;
                    vNormal = hit3D.normal;
                    hTransform = cHit3D.transform;
                }             
                                
                //No transform found for a *valid* tracked input occurrence...
                if(hTransform == null) continue;

                //Now when dealing with an associated interaction space, make sure we do 'NOT' override the top-level hit collision result...
                if(iObject.m_hInteractionSpace != null)
                {
                    if((cHit2D = iObject.m_hInteractionSpace as Collider2D) != null)
                    {
                        if(System.Array.IndexOf(m_aOverlapHits2D, cHit2D, 0, nCount) < 0)
                            continue;

                        // Hits from 2D colliders report distance 0. Within equal priority they
                        // therefore sort ahead of any 3D hit.
                        fDistance = 0;
                        hTransform = cHit2D.transform;
                        //vNormal not used for *valid* hits in an interaction space!
                    }
                    else if((cHit3D = (iObject.m_hInteractionSpace as Collider)) != null)
                    {
                        if(!cHit3D.Raycast(ti.m_hCameraRay, out hit3D, float.MaxValue)) continue;

                        fDistance = hit3D.distance;
                        hTransform = cHit3D.transform;
                    }
                }

                if(ti.m_nCollisions >= ti.m_aCollisions.Length)
                {
                    // The hit is dropped rather than overwriting an existing slot. This keeps all
                    // entries up to the 16-slot capacity.
                    Debug.LogError("Too many collisions for tracked input! Consider changing scene setup, or increasing the tracked collision amount.");
                    continue;
                }

                ti.m_aCollisions[ti.m_nCollisions].m_nInteractableHash = iInteractable.Key;
                ti.m_aCollisions[ti.m_nCollisions].m_nPriority = iObject.m_nPriority;
                ti.m_aCollisions[ti.m_nCollisions].m_vPosition = ti.m_hCameraRay.GetPoint(fDistance);
                ti.m_aCollisions[ti.m_nCollisions].m_vPositionLocal = hTransform.InverseTransformPoint(ti.m_aCollisions[ti.m_nCollisions].m_vPosition);
                ti.m_aCollisions[ti.m_nCollisions].m_vNormal = vNormal;
                ti.m_aCollisions[ti.m_nCollisions].m_vNormalLocal = hTransform.InverseTransformDirection(ti.m_aCollisions[ti.m_nCollisions].m_vNormal);
                ti.m_aCollisions[ti.m_nCollisions].m_fDistance = fDistance;
                ti.m_aCollisions[ti.m_nCollisions].m_bColliding = true;
                ti.m_aCollisions[ti.m_nCollisions].m_DebugInfo = hTransform.gameObject.name;

                ti.m_nCollisions++;
                bCollisions = true;
            }

            //Order top down in priority, make sure verified collisions are before unverified...
            if(ti.m_nCollisions > 1)
                System.Array.Sort(ti.m_aCollisions, 0, ti.m_nCollisions, Collision.fnCompare);

            return bCollisions;
        }
        else if((ti.m_eState == InputState.HELD) || (ti.m_eState == InputState.MOVED))
        {
            //Verify if current collision input source...
            FyInteractableSystemAsset.Interactable iInteractable;
            // Returns true whenever any entry was examined, including ones no longer colliding.
            // Callbacks therefore keep receiving HELD and MOVED with m_bColliding set to false.
            bool bCollision = false;
            for(int nCollision=0; nCollision<ti.m_nCollisions; nCollision++)
            {
                if(!m_InteractableSystem.Find(ti.m_aCollisions[nCollision].m_nInteractableHash, out iInteractable))
                {
                    //This case really cannot occur, unless the interactable has been completely deregistered...
                    Debug.LogWarningFormat("Interactable {0} not found in registry during update!", iInteractable);
                    bCollision = true;
                }
                else if(iInteractable.m_MaxInputs < m_nCurrentRunningInput)
                {
                    //A previous required penalty occurred, our limited allowed updated inputs has been exceeded, cancel everything...
                    ti.m_aCollisions[nCollision].m_bColliding = false;
                    bCollision = true;
                }
                else
                {
                    // Once a press has started it is tracked only against the interaction space
                    // when one exists, so the press may leave the object itself.
                    object iPreferred = (iInteractable.m_hInteractionSpace == null) ? iInteractable.m_hObject : iInteractable.m_hInteractionSpace;
                    if((cHit2D = iPreferred as Collider2D) != null)
                    {
                        int nCount = Physics2D.OverlapPointNonAlloc(iCamera.ScreenToWorldPoint(ti.m_vPosition), m_aOverlapHits2D);
                        int nHit = System.Array.IndexOf(m_aOverlapHits2D, cHit2D, 0, nCount);
                        if(nHit < 0)
                        {
                            ti.m_aCollisions[nCollision].m_bColliding = false;
                            bCollision = true;
                            continue;
                        }

                        fDistance = 0;
                        hTransform = cHit2D.transform;
                    }
                    else if((cHit3D = (iPreferred as Collider)) == null || !cHit3D.Raycast(ti.m_hCameraRay, out hit3D, float.MaxValue))
                    {
                        ti.m_aCollisions[nCollision].m_bColliding = false;
                        bCollision = true;
                        continue;
                    }
                    else
                    {
                        fDistance = hit3D.distance;
                        hTransform = cHit3D.transform;
                    }
                        
                    ti.m_aCollisions[nCollision].m_vPosition = ti.m_hCameraRay.GetPoint(fDistance);
                    ti.m_aCollisions[nCollision].m_vPositionLocal = hTransform.InverseTransformPoint(ti.m_aCollisions[nCollision].m_vPosition);
                    //vNormal not used for *valid* hits in an interaction space!
                    ti.m_aCollisions[nCollision].m_fDistance = fDistance;
                    ti.m_aCollisions[nCollision].m_bColliding = true; //Interactable is valid in the collider...

                    bCollision = true;
                }
            }

            //Reorder possibly depth ordered collision objects...
            if(ti.m_nCollisions > 1)
            {
                System.Array.Sort(ti.m_aCollisions, 0, ti.m_nCollisions, Collision.fnCompare);
                for(int i=0; i<ti.m_aCollisions.Length; i++)
                {
                    if((ti.m_aCollisions[i].m_fDistance > 0) && !m_InteractableSystem.Find(ti.m_aCollisions[i].m_nInteractableHash, out iInteractable))
                    {
                        //This case really cannot occur, unless the interactable has been completely deregistered...
                        Debug.LogWarningFormat("Interactable {0} not found in registry during update!", iInteractable);
                        bCollision = true;
                    }
                }
            }

            return bCollision;
        }   

        // For ENDED and CANCELED, dispatch happens only on the frame of the transition, and the
        // stack kept from the last update is used.
        return ti.m_eState != ti.m_eStatePrevious;
    }

    /// <summary>
    /// Sends CANCELED to entries in the range [nStart, nStart+nCount), skipping nIgnore. The shared
    /// EventData state is restored afterwards, so the caller's dispatch continues unchanged.
    /// </summary>
    private void CancelCollisions(InputSource ti, EventData ed, int nStart=0, int nCount=int.MaxValue, int nIgnore = -1)
    {
        //Don't cancel the first 'BEGAN' event of the input instance...
        if(ti.m_eState == InputState.BEGAN) return;

        FyInteractableSystemAsset.Interactable iInteractable;
        
        InputState ePrevious = ed.m_eState;
        // Only the state is switched. All other fields still describe the collision that triggered
        // the cancel.
        ed.m_eState = InputState.CANCELED;

        //First params start is not quite necessary, although it's more semantically correct!
        int nMax = (nCount == int.MaxValue) ? ti.m_nCollisions : System.Math.Min(nStart + nCount, ti.m_nCollisions);
        for(int nCollision = System.Math.Max(0, nStart); nCollision < nMax; nCollision++)
        {
            if(nCollision == nIgnore) continue;
            if(!m_InteractableSystem.Find(ti.m_aCollisions[nCollision].m_nInteractableHash, out iInteractable)) continue;
            if(iInteractable.m_fnEventCallback == null) continue;

            iInteractable.m_fnEventCallback(ed);
        }
        
        ed.m_eState = ePrevious;
    }

    #endregion //Private Functions
}
