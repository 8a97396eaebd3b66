/*
 * Keeps one spawned, hidden game object per inventory item under a shared root, in list order so
 * that an index can serve for both. Instances are built on enable from the items already held,
 * then follow the inventory's update event, and are destroyed on disable. Callers show or hide
 * instances by index and move or rotate the shared root or single children.
 */
using System.Collections.Generic;
using UnityEngine;

public class PzPhysicalInventory : MonoBehaviour
{
    [Tooltip("Name of the layer that physical items will be set to (For camera purposes)")]
    public string m_ItemLayer = "Item";
    [Tooltip("The inventory asset to listen to updates from")]
    public PzInventoryAsset m_Inventory;
    [Tooltip("A gameobject that will be the root of all physical items")]
    public FyGameObject m_ItemRoot;
    [Tooltip("An integer asset reference to the currently selected item index")]
    public FyIntegerAsset m_SelectedItemIndex;
    
    private List<PzPhysicalItem> m_ItemInstances;

    public int ItemCount
    {
        get { return m_ItemInstances.Count; }
    }

    private void OnEnable()
    {
        // Rebuilt on every enable from the items already held, so each slot keeps its instance.
        m_ItemInstances = new List<PzPhysicalItem>(m_Inventory.m_Capacity);
        // Stops at the first empty slot, so items after a gap are not spawned here.
        for (int i = 0; m_Inventory.GetItem(i) != null; i++)
            AddItemInstance(m_Inventory.GetItem(i));

        m_Inventory.OnUpdated += OnInventoryUpdated;
    }

    private void OnDisable()
    {
        m_Inventory.OnUpdated -= OnInventoryUpdated;
        for (int i = 0; i < m_ItemInstances.Count; i++)
            Destroy(m_ItemInstances[i].gameObject);
    }

    /// <summary>
    /// Additions are appended to the end of the list whatever their slot, while removals delete the
    /// instance at that slot's index.
    /// </summary>
    public void OnInventoryUpdated(int iSlot, bool bAdded)
    {
        if (bAdded)
            AddItemInstance(m_Inventory.GetItem(iSlot));
        else
            RemoveItemInstance(iSlot);
    }

    private void AddItemInstance(PzInventoryItem item)
    {
        m_ItemInstances.Add(item.Spawn(m_ItemRoot.Get().transform).GetComponent<PzPhysicalItem>());
        // The layer is set on the whole spawned hierarchy, since a GameObject's layer does not
        // pass down to its children.
        SetLayerRecursively(m_ItemInstances[m_ItemInstances.Count - 1].transform, LayerMask.NameToLayer(m_ItemLayer));
        HideItem(m_ItemInstances.Count - 1);
    }

    private void RemoveItemInstance(int iSlot)
    {
        Destroy(m_ItemInstances[iSlot].gameObject);
        m_ItemInstances.RemoveAt(iSlot);
    }

    public void ShowItem(int iItem)
    {
        // Out-of-range indices, whether negative or past the end, are ignored rather than
        // throwing.
        if (m_ItemInstances.Count <= iItem || iItem < 0)
            return;

        m_ItemInstances[iItem].Activate();
    }

    public void HideItem(int iItem)
    {
        if (m_ItemInstances.Count <= iItem || iItem < 0)
            return;

        m_ItemInstances[iItem].Deactivate();
    }

    public void HideAll()
    {
        for (int i = 0; i < m_ItemInstances.Count; i++)
        {
            m_ItemInstances[i].Deactivate();
        }
    }

    private void SetLayerRecursively(Transform parent, int iLayer)
    {
        parent.gameObject.layer = iLayer;

        for (int i = 0; i < parent.childCount; i++)
        {
            SetLayerRecursively(parent.GetChild(i), iLayer);
        }
    }

    /// <summary>
    /// Returns null instead of throwing for an index outside the list, which the child setters
    /// below rely on.
    /// </summary>
    public PzPhysicalItem GetItem(int iItem)
    {
        if (m_ItemInstances.Count <= iItem || iItem < 0)
            return null;

        return m_ItemInstances[iItem];
    }

    public void SetRootPosition(Vector3 vPosition)
    {
        m_ItemRoot.Get().transform.position = vPosition;
    }

    public void SetRootRotation(Quaternion qRotation)
    {
        m_ItemRoot.Get().transform.rotation = qRotation;
    }

    public void SetChildPosition(int iChild, Vector3 vPosition)
    {
        if (GetItem(iChild) != null)
            GetItem(iChild).SetPosition(vPosition);
    }

    public void SetChildRotation(int iChild, Quaternion qRotation)
    {
        if (GetItem(iChild) != null)
            GetItem(iChild).SetRotation(qRotation);
    }
}
