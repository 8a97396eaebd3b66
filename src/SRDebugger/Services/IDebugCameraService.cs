using UnityEngine;

namespace SRDebugger.Services
{
    /// <summary>
    ///     Responsible for providing access to the SRDebugger camera
    /// </summary>
    public interface IDebugCameraService
    {
        /// <summary>
        ///     Gets the instance of the debug camera
        /// </summary>
        Camera Camera { get; }
    }
}
