/*
 * Fills in one level card from values passed by its caller, with no state of its own beyond the
 * linked widgets and the two header colors.
 */
using UnityEngine;
using UnityEngine.UI;

public class UILevelFrame : MonoBehaviour
{
	public Text m_LevelNumberText;
	public FyLocalizationRegistrar m_LevelNameText;
	public FyLocalizationRegistrar m_StatusText;
	public Image m_HeaderBackground;
	public Image m_BorderGlow;
	public Image m_LevelBackgroundImage;
	public GameObject m_LockedObject;
	public Text m_CollectiblesStatus;
	public Image m_CollectibleSprite;

	public Color m_HeaderBackgroundComplete;
	public Color m_HeaderBackgroundIncomplete;

	public void SetLook( string sLevelNumber, FyStringKeyValueAsset sLevelName, FyStringKeyValueAsset sLevelStatus, Sprite sBackgroundImage, bool bLevelCompleted, bool bLevelLocked, int nCollectibles, int nMaxCollectibles )
	{
		m_LockedObject.SetActive( bLevelLocked );
		m_LevelNumberText.text = sLevelNumber;
		m_LevelNameText.SetLocalizationKey( sLevelName );
        m_StatusText.SetLocalizationKey( sLevelStatus );
		// Completion picks the same color for both the header and the border glow.
		m_HeaderBackground.color = bLevelCompleted ? m_HeaderBackgroundComplete : m_HeaderBackgroundIncomplete;
		m_BorderGlow.color = bLevelCompleted ? m_HeaderBackgroundComplete : m_HeaderBackgroundIncomplete;
		m_LevelBackgroundImage.sprite = sBackgroundImage;
		m_CollectiblesStatus.text = string.Format("{0}/{1}", nCollectibles, nMaxCollectibles);
		// The collectible counter and its icon are hidden when the level has no collectibles: 0/0
		// hides both, while 2/5 shows them.
		m_CollectiblesStatus.enabled =  nMaxCollectibles > 0;
		m_CollectibleSprite.enabled = nMaxCollectibles > 0;
	}
}
