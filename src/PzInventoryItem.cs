/*
 * Describes an inventory item as an asset: its prefab, UI icon, localized name and description
 * assets, and a persistent GUID. Spawn instantiates the prefab under a given parent and hands back
 * the new instance's transform.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Inventory-Item", menuName = "Weldalia/Pz Framework/Inventory/Inventory Item", order = 1020)]
public class PzInventoryItem : ScriptableObject
{
    [Tooltip("Prefab of the item to spawn, both in item holders and in physical inventory")]
    public GameObject m_ItemPrefab;
    [Tooltip("Icon for UI")]
    public Sprite m_Icon;

    [Tooltip("Reference for the asset that contains the localization of this item's name.")]
    [SerializeField]
    private FyStringKeyValueAsset m_NameLocalizationAsset;
    public FyStringKeyValueAsset NameLocalizationAsset
    {
        get
        {
            return this.m_NameLocalizationAsset;
        }
    }

    [Tooltip("Reference for the asset that contains the localization of this item's description.")]
    [SerializeField]
    private FyStringKeyValueAsset m_DescriptionLocalizationAsset;
    public FyStringKeyValueAsset DescriptionLocalizationAsset
    {
        get
        {
            return this.m_DescriptionLocalizationAsset;
        }
    }

    /// <summary>
    /// Serialized with the asset and shown read-only in the inspector; within this class only the
    /// context menu command below replaces it.
    /// </summary>
    [SerializeField]
    [FyReadOnly]
    private string m_GUID = string.Empty;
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

    private void OnValidate()
    {

    }

    /// <summary>
    /// Spawns this item's prefab under a parent
    /// </summary>
    /// <param name="parent">Transform to spawn as a child of</param>
    /// <returns></returns>
    public Transform Spawn(Transform parent)
    {
        // Each call creates a new instance, and PzItemHolder reads the PzPhysicalItem component
        // from the returned transform.
        return Instantiate(this.m_ItemPrefab, parent).transform;
    }
}
