using System.Collections.Generic;
using JetBrains.Annotations;
using UnityEngine;

namespace SRDebugger.Services
{
    /// <summary>
    /// Service to pin UI "widgets" to the debug panel screen.
    /// </summary>
    public interface IPinnedUIService
    {
        /// <summary>
        /// Gets the objects currently pinned to the debug panel.
        /// </summary>
        /// <value>The pinned objects.</value>
        IList<GameObject> PinnedObjects { get; }

        /// <summary>
        /// Pin a gameobject to the debug panel.
        /// </summary>
        void Pin(GameObject obj, int order = -1);

        /// <summary>
        /// Un-pin a previously pinned gameobject.
        /// </summary>
        void Unpin([NotNull] GameObject obj);
    }
}
