namespace SRDebugger.Services
{
    /// <summary>
    /// Manages if the on-screen debug trigger should be active.
    /// </summary>
    public interface IDebugTriggerService
    {
        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="IDebugTriggerService"/> is enabled.
        /// When false, the debug trigger is hidden and cannot be activated. 
        /// </summary>
        bool IsEnabled { get; set; }

        /// <summary>
        /// Gets or sets the position of the debug trigger.
        /// </summary>
        Settings.TriggerPositions Position { get; set; }
    }
}
