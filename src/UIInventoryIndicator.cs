/*
 * Tints one image per inventory slot. Each inventory update recolors every indicator as the base
 * color times the free or occupied tint, depending on whether that slot's item is null.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIInventoryIndicator : MonoBehaviour
{
	public PzInventoryAsset m_InventoryAsset;
	public Image[] m_Indicators;
	public Color m_BaseColor = Color.white;
	public Color m_OccupiedTint = Color.grey;
	public Color m_FreeTint = Color.white;

	void Reset()
	{
		m_InventoryAsset = FyTypes.FindFirstAsset<PzInventoryAsset>();
	}

	void Start ()
	{
		m_InventoryAsset.OnUpdated += OnInventoryUpdated;
		for( int i = 0; i < m_Indicators.Length; ++i )
		{
			// Each call repaints every indicator, so this loop sets the starting colors.
			OnInventoryUpdated( i, false );
		}
	}

	void OnDestroy()
	{
		m_InventoryAsset.OnUpdated -= OnInventoryUpdated;
	}

	void OnInventoryUpdated( int iSlot, bool bAdded )
	{
		for( int i = 0; i < m_Indicators.Length; ++i )
		{
			m_Indicators[i].color = m_BaseColor * ( m_InventoryAsset.GetItem( i ) == null ? m_FreeTint : m_OccupiedTint );
		}
	}
}
