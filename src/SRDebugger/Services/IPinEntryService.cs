/*
 * Declares a PIN prompt checked against requiredPin that reports through PinEntryCompleteCallback;
 * input blocking and cancelling both default to enabled.
 */
using System.Collections.Generic;

namespace SRDebugger.Services
{
    public interface IPinEntryService
    {
        bool IsShowingKeypad { get; }

        void ShowPinEntry(IList<int> requiredPin, string message, PinEntryCompleteCallback callback,
            bool blockInput = true, bool allowCancel = true);
    }
}
