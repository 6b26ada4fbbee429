/*
 * Declares a single read-only flag that tells whether a tab is enabled.
 */
namespace SRDebugger.UI.Other
{
    public interface IEnableTab
    {
        bool IsEnabled { get; }
    }
}
