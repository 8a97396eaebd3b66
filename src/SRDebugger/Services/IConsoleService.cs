#region

using UnityEngine;

#endregion

namespace SRDebugger.Services
{
    /// <summary>
    ///     Event handler delegate for console updated events
    /// </summary>
    /// <param name="console"></param>
    public delegate void ConsoleUpdatedEventHandler(IConsoleService console);
}
