using System;
using SRDebugger.Internal;

namespace SRDebugger.Services
{
    /// <summary>
    ///     Access to the pinned on-screen UI
    /// </summary>
    public interface IPinnedUIService
    {
        /// <summary>
        ///     Called when an option is pinned or unpinned
        /// </summary>
        event Action<OptionDefinition, bool> OptionPinStateChanged;

        /// <summary>
        ///     Determines whether the profiler pin is enabled.
        /// </summary>
        bool IsProfilerPinned { get; set; }

        /// <summary>
        ///     Pin an option to the front-end UI
        /// </summary>
        /// <param name="option">OptionDefinition</param>
        /// <param name="order">Order</param>
        void Pin(OptionDefinition option, int order = -1);

        /// <summary>
        ///     Unpin an option from the front-end UI
        /// </summary>
        /// <param name="option">OptionDefinition</param>
        void Unpin(OptionDefinition option);

        /// <summary>
        ///     Unpin all pinned options
        /// </summary>
        void UnpinAll();

        /// <summary>
        ///     Determines whether a specific option is pinned
        /// </summary>
        /// <param name="option">OptionDefinition</param>
        bool HasPinned(OptionDefinition option);
    }
}
