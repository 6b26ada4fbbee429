/*
 * Declares the completion callback, which reports whether a valid PIN was entered.
 */
using SRDebugger.UI.Controls;

namespace SRDebugger.Services
{
	public delegate void PinEntryCompleteCallback(bool validPinEntered);
}
