/// <summary>
/// Maps each achievement to its id string as a compile-time constant, so callers can refer to
/// achievements by a readable field name instead of a raw literal.
/// </summary>
public static class GPGSIds
{
    public const string achievement_the_key = "ACHIEVEMENT_ID_THE_KEY";
    public const string achievement_the_bridge = "ACHIEVEMENT_ID_THE_BRIDGE";
    public const string achievement_the_prison = "ACHIEVEMENT_ID_THE_PRISON";
    public const string achievement_the_beam = "ACHIEVEMENT_ID_THE_BEAM";
    public const string achievement_the_heart = "ACHIEVEMENT_ID_THE_HEART";
    public const string achievement_the_garden = "ACHIEVEMENT_ID_THE_GARDEN";
    public const string achievement_the_portal = "ACHIEVEMENT_ID_THE_PORTAL";
}
