using UnityEngine;

namespace Minotia.Pool
{
    /// <summary>
    /// Spawn and despawn through Pool, called on the transform itself.
    /// </summary>
    public static class PoolExtensions
    {
        /// <summary>
        /// An instance of prefab from Pool; destroyOnLoad puts a new one in the pool emptied at
        /// each scene change.
        /// </summary>
        public static Transform Spawn(this Transform prefab, Vector3 pos, Quaternion rot, bool destroyOnLoad = true)
        {
            return Pool.Spawn(prefab, pos, rot, destroyOnLoad);
        }

        /// <summary>
        /// Hands instance back to its pool after delay seconds; with no instance (an effect whose
        /// particle was never spawned) there is nothing to hand back.
        /// </summary>
        public static void Despawn(this Transform instance, float delay = 0f)
        {
            if (instance)
                Pool.Despawn(instance, delay);
        }
    }
}
