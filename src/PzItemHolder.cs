using UnityEngine;

/// <summary>
/// Press interaction that holds one inventory item, lets the player pick it up into the inventory
/// and accepts listed items dragged onto it.
/// </summary>
public class PzItemHolder : FyInteractionPress
{
    public const int c_ItemHolderLayer = 13;

    public static event System.Action<PzItemHolder> OnItemInserted = null;
    public static event System.Action<PzItemHolder> OnItemPickedUp = null;

    [FyRequired("Target inventory to add object to is required")]
    public PzInventoryAsset m_TargetInventory;
    public Transform m_ItemParent;
    [Tooltip("Current item asset located in this holder. Set in inspector to define starting item")]
    public PzInventoryItem m_CurrentItem;
    [Tooltip("Items that can be inserted into this holder, by asset definition")]
    public PzInventoryItem[] m_ValidItems;
    [FyToggle("Yes", "No")]
    public bool m_DisableOnPickup;
    [FyToggle("Yes", "No")]
    public bool m_DisableOnDeliver;
    public FyEvent m_OnPickup;
    public FyEvent m_OnDeliver;
    public FyBooleanAsset m_Occupied;

    private PzPhysicalItem m_ItemInstance;
    private Collider m_Collider;
    private bool m_IsEnabled;

    [SerializeField]
    [FyReadOnly]
    private string m_GUID = string.Empty;

    public bool IsOccupied
    {
        get
        {
            return m_CurrentItem != null;
        }
    }
    public PzInventoryItem CurrentItem
    {
        get
        {
            return this.m_CurrentItem;
        }
    }
    public string GUID
    {
        get
        {
            return this.m_GUID;
        }
    }

    [ContextMenu("Regenerate GUID")]
    private void RegenerateGUID()
    {
        FyIdentifierHelper.RegenerateGUID(ref m_GUID);
    }

    private void Start()
    {
        m_Collider = m_CollisionObject.Get().GetComponent<Collider>();
        // Applies the enabled state set before the collider was cached.
        m_Collider.enabled = m_IsEnabled;
        SpawnItem();
    }

    private void OnValidate()
    {
        m_DetectionObject.m_UseValue = true;
        // Detection follows the collision object so presses register on the same object.
        m_DetectionObject.m_Value = m_CollisionObject.Get();
    }

    protected override void Reset()
    {
        base.Reset();
        m_TargetInventory = FyTypes.FindFirstAsset<PzInventoryAsset>();
        m_ItemParent = this.transform;
        m_Complete.m_UseValue = true;
    }

    /// <summary>
    /// Sets the current item and spawns instance
    /// </summary>
    /// <param name="item">Item asset</param>
    public void Deliver(PzInventoryItem item)
    {
        m_CurrentItem = item;
        SpawnItem();

        if (m_DisableOnDeliver)
        {
            Disable();
        }

        m_OnDeliver.Invoke(null);

        if(OnItemInserted != null)
        {
            OnItemInserted(this);
        }
    }

    /// <summary>
    /// Sets the current item and spawns instance, does not call any callbacks
    /// </summary>
    /// <param name="item">Item asset</param>
    public void ResumeWithItem(PzInventoryItem item)
    {
        m_CurrentItem = item;
        SpawnItem();
    }

    /// <summary>
    /// Removes reference to the item and destroys instance without calling any callbacks.
    /// </summary>
    public void ResumeWithoutItem()
    {
        if (m_ItemInstance != null)
        {
            GameObject.Destroy(m_ItemInstance.gameObject);
        }
        m_CurrentItem = null;
    }

    /// <summary>
    /// Disables interaction with this holder
    /// </summary>
    public void Disable()
    {
        if (m_Collider != null)
        {
            m_Collider.enabled = false;
        }
        m_IsEnabled = false;
    }

    /// <summary>
    /// Enables interaction with this holder
    /// </summary>
    public void Enable()
    {
        if (m_Collider != null)
        {
            m_Collider.enabled = true;
        }
        m_IsEnabled = true;
    }

    /// <summary>
    /// Picks up item and destroys the instance
    /// </summary>
    public void Pickup()
    {
        // Pickup is skipped when empty, without inventory, or when the inventory is full, so the
        // item stays in the holder.
        if(m_CurrentItem == null || m_TargetInventory == null || m_TargetInventory.IsFull)
        {
            return;
        }
        m_TargetInventory.AddItem(m_CurrentItem);
        // Throws if the item was set but never spawned.
        GameObject.Destroy(m_ItemInstance.gameObject);
        this.SetOccupied(false);
        if(m_DisableOnPickup)
        {
            // Unlike Disable, this leaves m_IsEnabled unchanged.
            m_Collider.enabled = false;
        }
        m_OnPickup.Invoke(null);
        // Cleared after the events so handlers still see the picked-up item.
        m_CurrentItem = null;
        if(OnItemPickedUp != null)
        {
            OnItemPickedUp(this);
        }
    }

    /// <summary>
    /// Instantiates the item prefab on as a child of the item parent
    /// </summary>
    private void SpawnItem()
    {
        if (m_CurrentItem != null)
        {
            if(m_ItemInstance != null)
            {
                GameObject.Destroy(m_ItemInstance.gameObject);
            }
            m_ItemInstance = m_CurrentItem.Spawn(m_ItemParent).GetComponent<PzPhysicalItem>();
            this.SetOccupied(true);
        }
        else
        {
            this.SetOccupied(false);
        }
    }

    /// <summary>
    /// Sets the status of the occupied flag.
    /// </summary>
    /// <param name="bOccupied">Whether or not the holder contains an item</param>
    private void SetOccupied(bool bOccupied)
    {
        if (this.m_Occupied != null)
        {
            this.m_Occupied.Set(bOccupied, true, this);
        }
    }

    /// <summary>
    /// Returns whether or not an item can fit in this holder
    /// </summary>
    /// <param name="item">Item to validate</param>
    /// <returns></returns>
    public bool ValidateItem(PzInventoryItem item)
    {
        if (IsOccupied)
        {
            return false;
        }
        for (int i = 0; i < m_ValidItems.Length; ++i)
        {
            // Matching is by asset reference, so an equal copy of an item is rejected.
            if (object.ReferenceEquals(m_ValidItems[i], item))
            {
                return true;
            }
        }
        return false;
    }
}
