/*
 * Holds a cutscene's timeline, boolean assets recording whether it has played and whether it is
 * playing, and a director assigned at runtime; PzCutscenePlayer updates the flags through
 * SetPlayed and SetIsPlaying.
 */
using UnityEngine;
using UnityEngine.Timeline;
using UnityEngine.Playables;

[CreateAssetMenu( menuName = "Fantastic, yes/Art/Cutscene", order = 1020)]
public class PzCutsceneAsset : ScriptableObject
{

	public TimelineAsset m_Timeline;

	public FyBooleanAsset m_HasPlayed;
	public FyBooleanAsset m_IsPlaying;

	/// <summary>
	/// Written by PzCutscenePlayer.OnEnable, so it refers to the director of the player that
	/// enabled last.
	/// </summary>
	public PlayableDirector m_Director;

	public bool HasPlayed => m_HasPlayed.Get();
	public bool IsPlaying => m_IsPlaying.Get();

	public FyEventAsset[] m_Events;

	[SerializeField, FyReadOnly]
	private string m_GUID = string.Empty;
	public string GUID { get { return m_GUID; } }

	[ContextMenu("Regenerate GUID")]
	public void RegenerateGUID()
	{
		FyIdentifierHelper.RegenerateGUID(ref m_GUID);
	}

	private void OnValidate()
	{
	}

	public void SetPlayed()
	{
		m_HasPlayed.Set( true, true, this );
	}

	public void SetIsPlaying( bool bIsPlaying )
	{
		m_IsPlaying.Set( bIsPlaying, true );
	}

}
