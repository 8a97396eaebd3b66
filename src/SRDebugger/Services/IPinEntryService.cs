using System.Collections.Generic;

// ReSharper disable once CheckNamespace
namespace SRDebugger.Services
{
    /// <summary>
    ///     Provides access to SRDebugger's built-in pin code UI
    /// </summary>
    public interface IPinEntryService
    {
        /// <summary>
        ///     Is the pin entry keypad currently visible?
        /// </summary>
        bool IsShowingKeypad { get; }

        /// <summary>
        ///     Show the pin entry UI, requesting a specific pin, and callback to notify success / fail
        /// </summary>
        /// <param name="requiredPin">Required pin</param>
        /// <param name="message">Message to display to the user</param>
        /// <param name="callback">
        ///     Called when the user has completed the PIN code. Success = true, if the required pin was
        ///     correct.
        /// </param>
        /// <param name="allowCancel">Whether to allow cancelling the PIN entry</param>
        void ShowPinEntry(IList<int> requiredPin, string message, PinEntryCompleteCallback callback,
            bool allowCancel = true);

        /// <summary>
        /// Kept for callers that still pass blockInput, which is ignored; the attribute flags every
        /// use with a warning. Five arguments resolve here, while four resolve to the overload
        /// above, because allowCancel has a default there.
        /// </summary>
        [System.Obsolete(
            "blockInput param is deprecated (and ignored), please use overload without it."
        )]
        void ShowPinEntry(IList<int> requiredPin, string message, PinEntryCompleteCallback callback, bool blockInput,
            bool allowCancel);
    }
}
