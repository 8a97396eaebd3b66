/*
 * Shows the selected inventory item in front of the camera while inspecting. Start and end events
 * are listened to only while enabled, and OnEvent routes them to StartInspect and StopInspect.
 * Starting activates the item's physical instance, places the shared item root ahead of the camera
 * and fills in the item's name and description text. The camera is tracked by a change callback
 * kept for the object's whole lifetime, while the physical inventory is fetched once in Start.
 */
using UnityEngine;

public class PzItemInspector : MonoBehaviour, IFyEventListener
{
    [Header("Data")]
    [Tooltip("A component asset reference to the physical inventory component")]
    public FyComponentAsset m_PhysicalInventoryAsset;
    [Tooltip("An integer asset reference to the currently selected item index")]
    public FyIntegerAsset m_SelectedItem;
    [Tooltip("A component asset reference to the main camera")]
    public FyComponentAsset m_MainCamera;
    public FyFloat m_InspectDistance;

    [Header("Events")]
    [Tooltip("Inspect will attempt start on this event")]
    public FyEventAsset m_StartOnEvent;
    [Tooltip("Inspect will be ended on this event")]
    public FyEventAsset m_EndOnEvent;
    [Tooltip("This event will be invoked when inspect has successfully started")]
    public FyEventAsset m_InvokeOnInspectStart;
    [Tooltip("This event will be invoked when inspect has been ended")]
    public FyEventAsset m_InvokeOnInspectEnd;

    public UITextTicker m_ItemDescription;
    public FyLocalizationRegistrar m_ItemName;


    private Camera m_Camera;
    private PzPhysicalInventory m_PhysicalInventory;
    private bool m_IsInspecting;
    private PzPhysicalItem m_CurrentlyInspecting;

    /// <summary>
    /// Looks up the item at the selected index in the inventory behind the physical inventory; it
    /// is read again on each use, so it follows later changes to the selection.
    /// </summary>
    private PzInventoryItem SelectedItem
    {
        get { return m_PhysicalInventory.m_Inventory.GetItem(m_SelectedItem.GetValue()); }
    }

    private void Awake()
    {
        RegisterCameraChange(true);
    }

    private void OnDestroy()
    {
        RegisterCameraChange(false);
    }

    private void RegisterCameraChange(bool bRegister)
    {
        if (bRegister)
            m_MainCamera.Register(OnCameraChanged);
        else
            m_MainCamera.Deregister(OnCameraChanged);
    }

    private void OnCameraChanged(object newCamera, object oldCamera, Object changedBy)
    {
        m_Camera = newCamera as Camera;
    }

    private void OnEnable()
    {
        m_StartOnEvent.Register(this);
        m_EndOnEvent.Register(this);
    }

    private void OnDisable()
    {
        m_StartOnEvent.Deregister(this);
        m_EndOnEvent.Deregister(this);
    }

    private void Start()
    {
        m_PhysicalInventory = m_PhysicalInventoryAsset.Get() as PzPhysicalInventory;
        m_Camera = m_MainCamera.Get() as Camera;
    }

    /// <summary>
    /// Events are told apart by reference, so an asset used as both the start and the end event
    /// only ever starts inspection.
    /// </summary>
    public void OnEvent(FyEventAsset hAsset, Component hTriggeredBy)
    {
        if (ReferenceEquals(hAsset, m_StartOnEvent))
        {
            StartInspect();
        }
        else if (ReferenceEquals(hAsset, m_EndOnEvent))
        {
            StopInspect();
        }
    }

    private void StartInspect()
    {
        if (SelectedItem == null)
            return;

        // When switching while already inspecting, nothing happens if the selected item is the one
        // already shown. Otherwise the old item is told its inspection ended and every instance is
        // hidden before the new one is shown.
        if (m_IsInspecting)
        {
            if (ReferenceEquals(m_CurrentlyInspecting, m_PhysicalInventory.GetItem(m_SelectedItem.Get())))
                return;

            m_CurrentlyInspecting.OnInspectEnded();
            m_PhysicalInventory.HideAll();
        }

        m_IsInspecting = true;
        m_CurrentlyInspecting = m_PhysicalInventory.GetItem(m_SelectedItem.GetValue());
        m_CurrentlyInspecting.Activate();

        // A per-item override wins over the shared distance; e.g. with a shared distance of 0.5
        // and an item overriding to 1.2, the root is placed 1.2 units along the camera's forward
        // axis.
        float distance = m_CurrentlyInspecting.m_OverrideInspectDistance ? m_CurrentlyInspecting.m_InspectDistance : m_InspectDistance.Get();

        m_PhysicalInventory.SetRootPosition(m_Camera.transform.position + m_Camera.transform.forward * distance);
        m_PhysicalInventory.SetRootRotation(m_Camera.transform.rotation);

        m_CurrentlyInspecting.OnInspectStarted();

        m_InvokeOnInspectStart.Invoke(this);

        UpdateItemText();
    }

    private void StopInspect()
    {
        // Rotations are reset only when an inspection was running, but hiding, ending the current
        // item and the end event still run on every stop.
        if (m_IsInspecting)
        {
            ResetAllRotations();
        }

        m_IsInspecting = false;
        m_PhysicalInventory.HideAll();
        
        if (m_CurrentlyInspecting != null)
            m_CurrentlyInspecting.OnInspectEnded();

        m_InvokeOnInspectEnd.Invoke(this);
    }

    private void ResetAllRotations()
    {
        for (int i = 0; i < m_PhysicalInventory.ItemCount; i++)
        {
            m_PhysicalInventory.SetChildRotation(i, Quaternion.identity);
        }
    }

    private void UpdateItemText()
    {
        m_ItemName.SetLocalizationKey(SelectedItem.NameLocalizationAsset);
        m_ItemDescription.SetLocalizationAsset(SelectedItem.DescriptionLocalizationAsset);
        m_ItemDescription.Begin();
    }
}
