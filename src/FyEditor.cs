/// <summary>
/// Holds the HierarchyState levels and four static flags named after actions, conditions, events
/// and sequences, all on by default.
/// </summary>
public static class FyEditor
{
	public enum HierarchyState
	{
		EMPTY = 0,
		INFO,
		WARNING,
		ERROR
	}

    public static bool MESSAGES_ACTIONS = true;
    public static bool MESSAGES_CONDITIONS = true;
    public static bool MESSAGES_EVENTS = true;
    public static bool MESSAGES_SEQUENCES = true;
};
