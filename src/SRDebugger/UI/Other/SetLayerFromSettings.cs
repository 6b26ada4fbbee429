/*
 * Puts this object on the debug layer from settings once, when it starts.
 */
using UnityEngine;
namespace SRDebugger.UI.Other
    {
    public class SetLayerFromSettings : SRMonoBehaviour
    {
        void Start()
        {
            gameObject.SetLayerRecursive(Settings.Instance.DebugLayer);
        }
    }
}
