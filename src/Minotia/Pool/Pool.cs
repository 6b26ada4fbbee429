/*
 * Keeps two PathologicalGames spawn pools under one root object that survives scene loads. One
 * pool holds objects that persist across scenes. The other is a temporary pool that is destroyed
 * and rebuilt under a new name each time the scene controller raises its cleanup event. Spawn
 * calls set up both pools on first use and send each prefab to whichever pool reports it as
 * spawned, otherwise to the pool chosen by destroyOnLoad. Despawn asks each pool in turn which one
 * owns the instance. Once a shutdown flag is set, Cleanup and Despawn do nothing.
 */
using Minotia.Controller;
using PathologicalGames;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Minotia.Pool
{
	public class Pool : MinotiaClass
	{
		private static SpawnPoolsDict pools;

		private static SpawnPool spawnPool;

		private static SpawnPool tempSpawnPool;

		/// <summary>
		/// Makes each rebuilt temporary pool's name unique, so "Temp Pool 0" becomes "Temp Pool 1"
		/// after the first cleanup.
		/// </summary>
		private static int tempCount;

		/// <summary>
		/// Set by the disable, destroy or quit callbacks of any instance, and never cleared again.
		/// </summary>
		private static bool isShuttingDownApp;

		private static bool initialized;

		private static Transform mRoot = null;

		/// <summary>
		/// Created lazily and marked DontDestroyOnLoad, so both pools parented to it outlive scene
		/// changes.
		/// </summary>
		private static Transform root
		{
			get
			{
				if (mRoot == null)
				{
					mRoot = new GameObject("_PoolRoot").transform;
					UnityEngine.Object.DontDestroyOnLoad(root);
				}
				return mRoot;
			}
		}

		private void OnDisable()
		{
			isShuttingDownApp = true;
		}

		private void OnDestroy()
		{
			isShuttingDownApp = true;
		}

		private void OnApplicationQuit()
		{
			isShuttingDownApp = true;
		}

		private static void Initialize()
		{
			pools = PoolManager.Pools;
			spawnPool = pools.Create("Pool");
			tempSpawnPool = pools.Create("Temp Pool " + tempCount);
			tempSpawnPool.transform.parent = root;
			spawnPool.transform.parent = root;
			// Ties the temporary pool's lifetime to the scene controller's cleanup event.
			SceneController.CleanUpEvent += Cleanup;
			Debug.Log("Pool Init");
			initialized = true;
		}

		public static void Cleanup()
		{
			if (isShuttingDownApp)
			{
				return;
			}
			// Destroying the pool's GameObject also removes every instance it holds. The counter
			// then gives the replacement pool a new name.
			UnityEngine.Object.Destroy(tempSpawnPool.gameObject);
			tempCount++;
			tempSpawnPool = pools.Create("Temp Pool " + tempCount);
			tempSpawnPool.transform.parent = root;
		}

		public static T Spawn<T>(T type, Vector3 pos, Quaternion rot, bool destroyOnLoad = true) where T : Component
		{
			if (!initialized)
			{
				Initialize();
			}
			if (!type)
			{
				return null;
			}
			Transform spawned = null;
			Transform prefab = type.transform;
			// A prefab already reported by one pool keeps going to that pool, and destroyOnLoad is
			// ignored.
			if (!spawnPool.IsSpawned(prefab) && !tempSpawnPool.IsSpawned(prefab))
			{
				if (destroyOnLoad)
				{
					spawned = tempSpawnPool.Spawn(prefab, pos, rot);
				}
				else
				{
					spawned = spawnPool.Spawn(prefab, pos, rot);
				}
			}
			else if (spawnPool.IsSpawned(prefab))
			{
				spawned = spawnPool.Spawn(prefab, pos, rot);
			}
			else
			{
				spawned = tempSpawnPool.Spawn(prefab, pos, rot);
			}
			return spawned.GetComponent<T>();
		}

		public static ParticleSystem SpawnParticles(ParticleSystem particle, Vector3 pos, Quaternion rot, bool destroyOnLoad = true)
		{
			if (!initialized)
			{
				Initialize();
			}
			if (!particle)
			{
				return null;
			}
			ParticleSystem result = null;
			if (!spawnPool.IsSpawned(particle.transform) && !tempSpawnPool.IsSpawned(particle.transform))
			{
				if (destroyOnLoad)
				{
					result = tempSpawnPool.Spawn(particle, pos, rot);
				}
				else
				{
					result = spawnPool.Spawn(particle, pos, rot);
				}
			}
			else if (spawnPool.IsSpawned(particle.transform))
			{
				result = spawnPool.Spawn(particle, pos, rot);
			}
			else
			{
				result = tempSpawnPool.Spawn(particle, pos, rot);
			}
			return result;
		}

		public static void Despawn<T>(T type, float delay = 0f) where T : Component
		{
			if (!isShuttingDownApp)
			{
				Transform transform = type.transform;
				// Inactive objects are skipped silently, and so are calls made during shutdown.
				if (transform.gameObject.activeSelf)
				{
					if (spawnPool.IsSpawned(transform))
					{
						spawnPool.Despawn(transform, delay);
					}
					else if (tempSpawnPool.IsSpawned(transform))
					{
						tempSpawnPool.Despawn(transform, delay);
					}
					else
					{
						Debug.LogError("Couldn't find pool for " + transform);
					}
				}
			}
		}

		public static void DespawnList<T>(List<T> t, float delay = 0f) where T : Component
		{
			for (int i = 0; i < t.Count; i++)
			{
				Despawn(t[i], delay);
			}
		}

		public static void CreatePool<T>(T type, int size = 1, bool destroyOnLoad = true) where T : Component
		{
			if (!initialized)
			{
				Initialize();
			}
			List<T> list = new List<T>();
			// Mathf.Max means a size of zero or less still creates one instance.
			for (int i = 0; i < Mathf.Max(size, 1); i++)
			{
				// Every instance stays spawned and inactive until the loop ends, so each Spawn
				// call makes a new object instead of reusing one just returned.
				T item = Spawn(type, Vector3.zero, Quaternion.identity, destroyOnLoad);
				item.gameObject.SetActive(false);
				list.Add(item);
			}
			for (int j = 0; j < list.Count; j++)
			{
				// Reactivated first because Despawn ignores inactive objects.
				list[j].gameObject.SetActive(true);
				Despawn(list[j]);
			}
		}
	}
}
