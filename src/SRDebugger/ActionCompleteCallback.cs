namespace SRDebugger
{
    /// <summary>
    ///     Called when an action has completed
    /// </summary>
    /// <param name="success"></param>
    public delegate void ActionCompleteCallback(bool success);
}
