/*
 * Base asset for collectibles, with a stored ID, collected and not-collected icons, and the
 * collectible system asset that subclasses use to play their media.
 */
using UnityEngine;

public abstract class Collectible : ScriptableObject
{
	public delegate void OnPlaybackEndedDelegate();
	[SerializeField, FyReadOnly] protected PzCollectibleSystemAsset m_CollectibleSystem = null;
	[SerializeField] protected Sprite m_CollectedIcon = null;
	[SerializeField] protected Sprite m_NotCollectedIcon = null;

	/// <summary>
	/// Public multicast delegate that scene objects add to and remove from; subclasses invoke it
	/// when their playback ends.
	/// </summary>
	public OnPlaybackEndedDelegate m_OnPlayBackEnded;
	public abstract void OnSelected(Transform location);
	public abstract void OnSelectedUI(Transform location);
	public abstract void OnDeselected();

	#region Setters / Getters

	[SerializeField, FyReadOnly] string m_ID = string.Empty;
	public string ID
	{
		get
		{
			return m_ID;
		}
	}

	public Sprite CollectedIcon
	{
		get
		{
			return m_CollectedIcon;
		}
	}

	public Sprite NotCollectedIcon
	{
		get
		{
			return m_NotCollectedIcon;
		}
	}
	#endregion

	private void Reset()
	{
		// Gives a fresh GUID when the asset is reset in the editor.
		FyIdentifierHelper.RegenerateGUID(ref m_ID);
	}

	private void OnValidate()
	{
		// Relinks to the first collectible system asset on every validation.
		m_CollectibleSystem = FyTypes.FindFirstAsset<PzCollectibleSystemAsset>();
	}

	[ContextMenu("Regenerate GUID")]
	public void RegenerateGUID()
	{
		FyIdentifierHelper.RegenerateGUID(ref m_ID);
	}
}
