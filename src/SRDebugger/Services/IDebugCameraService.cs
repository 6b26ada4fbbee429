using JetBrains.Annotations;
using UnityEngine;

namespace SRDebugger.Services
{
    /// <summary>
    /// Manages the custom debug camera if one is used.
    /// </summary>
    public interface IDebugCameraService
    {
        /// <summary>
        /// This is only meaningful when a custom debug camera is in use.
        /// </summary>
        Camera Camera { get; }
    }
}
