namespace SRDebugger
{
    /// <summary>
    ///     Called when visibility changes
    /// </summary>
    /// <param name="isVisible"></param>
    public delegate void VisibilityChangedDelegate(bool isVisible);
}
