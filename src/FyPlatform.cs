/// <summary>
/// Lists supported platforms, each pinned to an explicit, non-sequential integer value.
/// </summary>
public enum FyPlatform
{
    Windows = 2,
    MacOS = 1,
    Linux = 13,
    iOS = 8,
    tvOS = 31,
    Android = 11,
    PS4 = 25,
    Xbox1 = 27,
    Switch = 32,
    Tizen = 23,
    WebGL = 17,
    Editor = 63
}
