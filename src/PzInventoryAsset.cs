using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runtime list of items.
/// </summary>
[CreateAssetMenu(fileName = "Inventory", menuName = "Weldalia/Pz Framework/Inventory/Inventory Asset", order = 1020)]
public class PzInventoryAsset : ScriptableObject
{
    public delegate void OnInventoryUpdated(int iSlot, bool bAdded);

    private List<PzInventoryItem> m_Items = new List<PzInventoryItem>();
    [Tooltip("The number of items that the inventory should be capable of holding")]
    public int m_Capacity;

    public OnInventoryUpdated OnUpdated;

    /// <summary>
    /// Whether or not the inventory is currently at capacity
    /// </summary>
    public bool IsFull
    {
        get
        {
            // Uses equality, so count beyond m_Capacity is never seen as full; AddItem itself does
            // not check capacity.
            return m_Items.Count == m_Capacity;
        }
    }

    /// <summary>
    /// Initializes this asset for use in an inventory
    /// </summary>
    public void Initialize()
    {
        // Replaces any existing list, dropping its items without raising OnUpdated.
        m_Items = new List<PzInventoryItem>(m_Capacity);
    }

    /// <summary>
    /// Gets an item from this inventory
    /// </summary>
    /// <param name="iItem">The index of the item to retrieve</param>
    /// <returns></returns>
    public PzInventoryItem GetItem(int iItem)
    {
        if (m_Items == null || iItem >= m_Items.Count || iItem < 0)
        {
            return null;
        }
        return m_Items[iItem];
    }

    /// <summary>
    /// Adds an item to this inventory
    /// </summary>
    /// <param name="item">The item to add</param>
    public void AddItem(PzInventoryItem item)
    {
        if (m_Items == null)
        {
            return;
        }
        m_Items.Add(item);
        if (OnUpdated != null)
        {
            // Added items always go at the end, so the reported slot is the last index.
            OnUpdated(m_Items.Count - 1, true);
        }
    }
    

    /// <summary>
    /// Destroys an item in this inventory by index
    /// </summary>
    /// <param name="iItem">The index of the item to destroy</param>
    public void RemoveItem(int iItem)
    {
        if (m_Items == null)
        {
            return;
        }
        // Indexes after iItem shift down by one; an out-of-range index throws.
        m_Items.RemoveAt(iItem);
        if (OnUpdated != null)
        {
            OnUpdated(iItem, false);
        }
    }

    /// <summary>
    /// Destroys an item in this inventory
    /// </summary>
    /// <param name="item">The item to destroy</param>
    public void RemoveItem(PzInventoryItem item)
    {
        if (m_Items == null)
        {
            return;
        }
        int iItem = m_Items.IndexOf(item);
        if (iItem != -1)
        {
            m_Items.RemoveAt(iItem);
            if (OnUpdated != null)
            {
                OnUpdated(iItem, false);
            }
        }
    }


    /// <summary>
    /// Destroys all items in the inventory
    /// </summary>
    public void RemoveAllItems()
    {
        if (m_Items == null)
        {
            return;
        }
        // i-- makes each pass remove index 0, so items are removed front to back and each removal
        // reports slot 0.
        for (int i = 0; i < m_Items.Count; ++i)
        {
            this.RemoveItem(i--);
        }
    }
}
