/*
 * Displays one inventory item's icon and exposes the slot's press interaction, so the inventory UI
 * can tell which slot was pressed.
 */
using UnityEngine;
using UnityEngine.UI;

public class PzInventoryUISlot : MonoBehaviour
{
    [SerializeField]
    private Image m_ItemImage;
    [SerializeField]
    private FyInteractionPress m_PressInteraction;

    public FyInteractionPress PressInteraction
    {
        get
        {
            return m_PressInteraction;
        }
    }

    public void UpdateSlot(PzInventoryItem item)
    {
        if(m_ItemImage == null)
        {
            return;
        }
        // A null item clears the sprite and hides the image.
        if (item == null)
        {
            m_ItemImage.sprite = null;
            m_ItemImage.gameObject.SetActive(false);
        }
        else
        {
            m_ItemImage.sprite = item.m_Icon;
            m_ItemImage.gameObject.SetActive(true);
        }
    }
}
