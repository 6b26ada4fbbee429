using UnityEngine;

namespace Dalvizo
{
    public static class Utils
    {
        /// <summary>
        /// Switches go on or off; a missing object is left alone.
        /// </summary>
        public static void SetActive(GameObject go, bool state)
        {
            if (go != null)
            {
                go.SetActive(state);
            }
        }

        /// <summary>
        /// Destroys every child of go. Each child is detached first, so go has no children at once
        /// and rows built in the same frame are the only ones a layout sees.
        /// </summary>
        public static void DestroyAllChildren(GameObject go)
        {
            Transform parent = go.transform;
            while (parent.childCount > 0)
            {
                Transform child = parent.GetChild(0);
                child.parent = null;
                Object.Destroy(child.gameObject);
            }
        }
    }
}
