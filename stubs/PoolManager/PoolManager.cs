// Small working replacement for PathologicalGames PoolManager: named spawn pools that reuse
// despawned copies of a prefab (deactivated and kept under the pool) instead of instantiating anew.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
    public static class PoolManager
    {
        public static readonly SpawnPoolsDict Pools = new SpawnPoolsDict();
    }

    /// <summary>The pools by name; a destroyed pool drops out.</summary>
    public class SpawnPoolsDict : Dictionary<string, SpawnPool>
    {
        /// <summary>Makes a GameObject "<poolName>Pool" holding a new SpawnPool and registers it.</summary>
        public SpawnPool Create(string poolName)
        {
            var go = new GameObject(poolName + "Pool");
            var pool = go.AddComponent<SpawnPool>();
            pool.poolName = poolName;
            this[poolName] = pool;
            return pool;
        }
    }

    public class SpawnPool : MonoBehaviour
    {
        public string poolName = "";

        // The copies handed out, each copy's prefab, and per prefab the despawned copies ready for reuse.
        readonly Dictionary<Transform, Queue<Transform>> despawnedByPrefab = new Dictionary<Transform, Queue<Transform>>();
        readonly Dictionary<Transform, Transform> prefabOf = new Dictionary<Transform, Transform>();
        readonly HashSet<Transform> spawned = new HashSet<Transform>();

        /// <summary>Reuses a despawned copy of the prefab (placed, parented to the pool and
        /// activated), else instantiates a new one under the pool.</summary>
        public Transform Spawn(Transform prefab, Vector3 pos, Quaternion rot)
        {
            Queue<Transform> ready;
            Transform inst = null;
            if (despawnedByPrefab.TryGetValue(prefab, out ready))
                while (ready.Count > 0 && inst == null) inst = ready.Dequeue(); // skips destroyed copies
            if (inst == null)
            {
                inst = ((GameObject)Instantiate(prefab.gameObject, pos, rot)).transform;
                prefabOf[inst] = prefab;
                inst.parent = transform;
            }
            else
            {
                inst.parent = transform;
                inst.position = pos;
                inst.rotation = rot;
            }
            spawned.Add(inst);
            inst.gameObject.SetActive(true);
            return inst;
        }

        /// <summary>As Spawn(Transform), then plays the copy's particles and despawns it once
        /// they are no longer alive.</summary>
        public ParticleSystem Spawn(ParticleSystem prefab, Vector3 pos, Quaternion rot)
        {
            var ps = Spawn(prefab.transform, pos, rot).GetComponent<ParticleSystem>();
            ps.Play();
            StartCoroutine(DespawnWhenDead(ps));
            return ps;
        }

        IEnumerator DespawnWhenDead(ParticleSystem ps)
        {
            yield return null;
            while (ps != null && IsSpawned(ps.transform) && ps.gameObject.activeSelf && ps.IsAlive()) yield return null;
            if (ps != null && IsSpawned(ps.transform) && ps.gameObject.activeSelf) Despawn(ps.transform);
        }

        public bool IsSpawned(Transform instance)
        {
            return instance != null && spawned.Contains(instance);
        }

        /// <summary>After the delay (0: now): deactivates the copy and keeps it under the pool for reuse.</summary>
        public void Despawn(Transform instance, float seconds)
        {
            if (seconds > 0) StartCoroutine(DespawnLater(instance, seconds));
            else Despawn(instance);
        }

        IEnumerator DespawnLater(Transform instance, float seconds)
        {
            yield return new WaitForSeconds(seconds);
            if (IsSpawned(instance) && instance.gameObject.activeSelf) Despawn(instance);
        }

        void Despawn(Transform instance)
        {
            if (!spawned.Remove(instance))
            {
                Debug.LogError(poolName + ": " + instance + " was not spawned by this pool");
                return;
            }
            instance.gameObject.SetActive(false);
            instance.parent = transform;
            Transform prefab = prefabOf[instance];
            Queue<Transform> ready;
            if (!despawnedByPrefab.TryGetValue(prefab, out ready)) despawnedByPrefab[prefab] = ready = new Queue<Transform>();
            ready.Enqueue(instance);
        }

        void OnDestroy()
        {
            if (PoolManager.Pools.ContainsKey(poolName) && PoolManager.Pools[poolName] == this) PoolManager.Pools.Remove(poolName);
        }
    }
}
