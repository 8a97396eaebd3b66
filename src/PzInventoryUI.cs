/*
 * Shows an inventory asset as a fixed set of UI slots and records which slot the user presses.
 * Awake spawns one slot per unit of inventory capacity, subscribes to the inventory's update
 * callback and fills the slots, and each later update refreshes every slot. A press event whose
 * sender matches a slot's press interaction writes that slot's index into m_SelectedItem.
 */
using UnityEngine;

public class PzInventoryUI : MonoBehaviour, IFyEventListener
{
    [FyRequired("Please assign an inventory asset.")]
    public PzInventoryAsset m_Inventory;
    [Tooltip("Event to listen to for presses on UI items")]
    public FyEventAsset m_InventoryItemSelected;
    [Tooltip("Integer asset to store the currently selected item in")]
    public FyIntegerAsset m_SelectedItem;
    [Tooltip("UI item slot prefab. Must contain InteractionPress and InteractionHold on root")]
    public GameObject m_ItemSlotPrefab;
    [Tooltip("Parent to instantiate the UI item slots under")]
    public Transform m_Parent;
    private PzInventoryUISlot[] m_Slots;

    public FyComponent m_DescriptionText = new FyComponent(typeof(UITextTicker));

    private void Reset()
    {
        m_Inventory = FyTypes.FindFirstAsset<PzInventoryAsset>();
    }

    private void Awake()
    {
        // Slots must exist before UpdateUI, which iterates m_Slots.
        Initialize();
        // Subscribed for the component's whole lifetime, unlike the press event, which is only
        // listened to while enabled.
        m_Inventory.OnUpdated += OnInventoryUpdated;
        UpdateUI();
    }

    private void OnDestroy()
    {
        m_Inventory.OnUpdated -= OnInventoryUpdated;
    }

    private void OnEnable()
    {
        m_InventoryItemSelected.Register(this);
    }

    private void OnDisable()
    {
        m_InventoryItemSelected.Deregister(this);
    }

    /// <summary>
    /// Spawns the UI item slots
    /// </summary>
    private void Initialize()
    {
        m_Slots = new PzInventoryUISlot[m_Inventory.m_Capacity];
        for (int i = 0; i < m_Inventory.m_Capacity; ++i)
        {
            m_Slots[i] = Instantiate(m_ItemSlotPrefab, m_Parent).GetComponent<PzInventoryUISlot>();
        }
    }

    /// <summary>
    /// Listens for updates to the inventory in case items should be added/removed
    /// </summary>
    /// <param name="iSlot"></param>
    /// <param name="bAdded"></param>
    private void OnInventoryUpdated(int iSlot, bool bAdded)
    {
        UpdateUI();
    }

    private void UpdateUI()
    {
        // Slots past the last item receive null from GetItem and are hidden, so after a removal
        // the remaining icons shift down by one slot.
        for (int i = 0; i < m_Slots.Length; ++i)
        {
            if (m_Slots[i] != null)
            {
                m_Slots[i].UpdateSlot(this.m_Inventory.GetItem(i));
            }
        }
    }

    public void OnEvent(FyEventAsset hAsset, UnityEngine.Component hTriggeredBy)
    {
        for(int i = 0; i < m_Slots.Length; ++i)
        {
            // Matched by reference against each slot's press component, so presses from other
            // senders are ignored.
            if(object.ReferenceEquals(hTriggeredBy, m_Slots[i].PressInteraction))
            {
				this.m_SelectedItem.SetValue(i, false, null);
                return;
            }
        }
    }
}
