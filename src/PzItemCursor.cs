/*
 * Drags a physical copy of the selected inventory item under the pointer and drops it into item
 * holders. A UI hold event, or a UI release while the pointer is still down, starts a drag. Each
 * frame the item follows the pointer on a plane in front of the camera, a raycast tracks the
 * holder under it, and the item turns toward a holder that accepts it. Releasing over an accepting
 * holder delivers the item and removes it from the inventory.
 */
using UnityEngine;

public class PzItemCursor : MonoBehaviour, IFyEventListener
{
    [Header("Data")]
    [Tooltip("The inventory asset to listen to updates from")]
    public PzInventoryAsset m_Inventory;
    [Tooltip("A component asset reference to the physical inventory")]
    public FyComponentAsset m_PhysicalInventoryAsset;
    [Tooltip("An integer asset reference to the currently selected item index")]
    public FyIntegerAsset m_SelectedItem;
    [Tooltip("The distance that items will be drawn from the camera when dragging")]
    public float m_DistanceFromCamera = 2f;
    [Tooltip("The speed at which items will rotate towards their target in case of being dragged over an item holder")]
    public float m_AlignmentDampening = 10f;
    [Tooltip("The layermask to use when filtering objects for raycasts against item holder objects")]
    public LayerMask m_ItemHolderLayer;
    [Tooltip("A camera component asset reference to the main camera")]
    public FyComponentAsset m_MainCamera;

    /// <summary>
    /// Null when the stored index is outside the inventory, because GetItem returns null there.
    /// </summary>
    public PzInventoryItem SelectedItem
    {
        get
        {
            return this.m_Inventory.GetItem(this.m_SelectedItem.GetValue());
        }
    }

    [Header("Events")]
    [Tooltip("Event to listen to for when an item is /'released/' in the UI (Also dragging item out of UI box)")]
    public FyEventAsset m_UIItemReleasedEvent;
    [Tooltip("Event to listen to for when an item is held down on for long enough in the UI that we can start dragging it")]
    public FyEventAsset m_UIItemHeldEvent;

    [Tooltip("Event invoked when dragging a physical item around the screen begins")]
    public FyEventAsset m_InvokeOnDragStart = null;
    [Tooltip("Event invoked when dragging a physical item around the screen ends")]
    public FyEventAsset m_InvokeOnDragEnd = null;

    private PzPhysicalInventory m_PhysicalInventory;
    private Camera m_Camera;
    private bool m_IsDragging;
    private RaycastHit m_ItemHit;
    private bool m_AlignedToHolder;
    private bool m_HolderValid;
    private float m_CameraDragDistance;
    private PzItemHolder m_TargetHolder;

    private void Awake()
    {
        // Starting value only; each drag replaces it with the item's inspect distance when that
        // item overrides it.
        this.m_CameraDragDistance = m_DistanceFromCamera;
        this.RegisterCameraChange(true);
    }

    private void OnDestroy()
    {
        this.RegisterCameraChange(false);
    }

    private void RegisterCameraChange(bool bRegister)
    {
        if(bRegister)
        {
            this.m_MainCamera.Register(this.OnCameraChanged);
        }
        else
        {
            this.m_MainCamera.Deregister(this.OnCameraChanged);
        }
    }

    private void OnCameraChanged(object newCamera, object oldCamera, Object changedBy)
    {
        this.m_Camera = newCamera as Camera;
    }

    private void Reset()
    {
        m_Inventory = FyTypes.FindFirstAsset<PzInventoryAsset>();
    }

    private void Start()
    {
        this.m_PhysicalInventory = this.m_PhysicalInventoryAsset.Get() as PzPhysicalInventory;
        this.m_Camera = this.m_MainCamera.Get() as Camera;
    }

    private void OnEnable()
    {
        this.m_UIItemReleasedEvent.Register(this);
        this.m_UIItemHeldEvent.Register(this);
    }

    private void OnDisable()
    {
        this.m_UIItemReleasedEvent.Deregister(this);
        this.m_UIItemHeldEvent.Deregister(this);
        // Ends an active drag, so the physical item is hidden and m_InvokeOnDragEnd still fires.
        if (this.m_IsDragging)
        {
            this.StopDrag();
        }
    }

    private void Update()
    {
        if(m_IsDragging)
        {
            // Following runs before the release check, so OnUp judges the holder under the
            // pointer's final position. On mobile, lifting the last touch also counts as a
            // release.
            FollowCursor();
            if (Input.GetMouseButtonUp(0) || (Application.isMobilePlatform && Input.touchCount == 0))
            {
                OnUp();
            }
            UpdateRotation();
        }
    }

    /// <summary>
    /// Callback for when input is released on Mouse/First touch
    /// </summary>
    private void OnUp()
    {
        // Validity is checked again at release rather than read from m_HolderValid. Deliver runs
        // before RemoveItem because SelectedItem is looked up by index, which would name a
        // different item, or none, once the item is removed.
        if (m_AlignedToHolder && m_TargetHolder.ValidateItem(SelectedItem))
        {
            m_TargetHolder.Deliver(SelectedItem);
            m_Inventory.RemoveItem(m_SelectedItem.GetValue());
        }
        StopDrag();
    }

    /// <summary>
    /// Calculates and uses projected position to travel to
    /// </summary>
    private void FollowCursor()
    {
        var ray = m_Camera.ScreenPointToRay(Input.mousePosition);
        // Plane facing the camera at m_CameraDragDistance: with the camera at the origin looking
        // along +z and a distance of 2, the item sits where the pointer ray crosses z = 2.
        Plane zPlane = new Plane(m_Camera.transform.forward, m_Camera.transform.position + m_Camera.transform.forward * m_CameraDragDistance);
        float fDistance = 0f;
        zPlane.Raycast(ray, out fDistance);
        Vector3 vPoint = ray.GetPoint(fDistance);
        m_PhysicalInventory.SetRootPosition(vPoint);
        CheckHolderOverlap(ray);
    }

    /// <summary>
    /// Does a raycast to see if there is an item holder behind the held physical item
    /// </summary>
    /// <param name="ray"></param>
    private void CheckHolderOverlap(Ray ray)
    {
        if(Physics.Raycast(ray, out m_ItemHit, float.PositiveInfinity, m_ItemHolderLayer))
        {
            OnHoverHolder();
        }
        else
        {
            if(m_AlignedToHolder)
            {
                m_TargetHolder = null;
                m_AlignedToHolder = false;
                m_HolderValid = false;
            }
        }
    }

    private void OnHoverHolder()
    {
        // The holder is chosen and validated on entering it, also when moving straight onto
        // another holder.
        PzItemHolder hHolder = m_ItemHit.transform.GetComponent<PzItemHolder>();
        if(!m_AlignedToHolder || hHolder != m_TargetHolder)
        {
            m_AlignedToHolder = true;
            m_TargetHolder = hHolder;
            Debug.Log("Hovering over Item Holder '" + m_TargetHolder.name + "'.");
            // Cached on entry, so it is not rechecked while the pointer stays on the same holder.
            m_HolderValid = m_TargetHolder.ValidateItem(SelectedItem);
        }
    }

    private void UpdateRotation()
    {
        // t = deltaTime * m_AlignmentDampening: at 60 fps with 10 that is about 0.17, covering
        // roughly a sixth of the remaining turn each frame. The target is the holder's item parent
        // while valid, otherwise the camera.
        Quaternion qLook = Quaternion.Lerp(m_PhysicalInventory.m_ItemRoot.Get().transform.rotation, m_HolderValid ? m_TargetHolder.m_ItemParent.transform.rotation : m_Camera.transform.rotation, Time.deltaTime * m_AlignmentDampening);
        m_PhysicalInventory.SetRootRotation(qLook);
    }

    private void OnDragCanceled()
    {
        // Starts a drag only if the pointer is still held, as when an item is dragged out of the
        // UI box.
        if(Input.GetMouseButton(0) || Input.touchCount > 0)
        {
            this.StartDrag();
        }
    }

    private void StartDrag()
    {
        this.m_InvokeOnDragStart.Invoke(this);
        this.m_PhysicalInventory.ShowItem(m_SelectedItem.GetValue());
        this.m_CameraDragDistance = this.m_PhysicalInventory.GetItem(m_SelectedItem.GetValue()).m_OverrideInspectDistance ? this.m_PhysicalInventory.GetItem(m_SelectedItem.GetValue()).m_InspectDistance : this.m_DistanceFromCamera;
        // Placing the item before m_IsDragging is set keeps it from showing at a stale position
        // until the next Update.
        FollowCursor();
        m_IsDragging = true;
        
    }

    private void StopDrag()
    {
        m_PhysicalInventory.HideItem(m_SelectedItem.GetValue());
        m_IsDragging = false;
        this.m_InvokeOnDragEnd.Invoke(this);
    }

    public void OnEvent(FyEventAsset hAsset, UnityEngine.Component hTriggeredBy)
    {
        // Both events are ignored while no valid item is selected, and which one fired is told
        // apart by the asset reference.
        if(this.SelectedItem != null)
        {
            if(object.ReferenceEquals(hAsset, this.m_UIItemReleasedEvent))
            {
                OnDragCanceled();
            }
            else if(object.ReferenceEquals(hAsset, this.m_UIItemHeldEvent))
            {
                StartDrag();
            }
        }
    }
}
