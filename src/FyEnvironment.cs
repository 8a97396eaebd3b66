/// <summary>
/// Lists the build environments as fixed integers: development, release and Steam.
/// </summary>
public enum FyEnvironment
{
    Development = 0,
    Release = 1,
    Steam = 2
}
