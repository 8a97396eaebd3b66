using UnityEngine;

public class AchievementTrigger : MonoBehaviour, IFyInvoke
{
	// Assign these strings in the inspector.
	// They should match what you have set up on app store connect (apple), play services (google) and in themes (steam).
	public string m_AppleID;
	public string m_GoogleID;
	public string m_SteamID;

	public void Trigger()
	{
		Achievement.TriggerAchivement( this );
	}

	public void OnInvoke( Component hFrom )
	{
		Trigger();
	}
}
