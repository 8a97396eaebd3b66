/// <summary>
/// Static relay for achievement triggers: every listener added with Register receives each
/// AchievementTrigger passed to TriggerAchivement until Deregister removes it.
/// </summary>
public static class Achievement
{
	public delegate void OnAchievement( AchievementTrigger trigger );

	private static OnAchievement OnAchievementTriggered;

	public static void TriggerAchivement( AchievementTrigger trigger )
	{
		// With no listener registered the delegate is null, so the trigger is dropped.
		if( OnAchievementTriggered != null )
		{
			OnAchievementTriggered( trigger );
		}
	}

	public static void Register( OnAchievement onAchievement )
	{
		OnAchievementTriggered += onAchievement;
	}

	public static void Deregister( OnAchievement onAchievement )
	{
		OnAchievementTriggered -= onAchievement;
	}
}
