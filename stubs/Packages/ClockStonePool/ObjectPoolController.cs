// Stand-in for ClockStone's ObjectPoolController: Destroy deactivates pooled instances, Instantiate and Preload reuse or make them.
using System.Collections.Generic;
using UnityEngine;

public static class ObjectPoolController
{
	static readonly Dictionary<GameObject, PrefabPool> pools = new Dictionary<GameObject, PrefabPool>();
	static readonly Dictionary<GameObject, PrefabPool> owners = new Dictionary<GameObject, PrefabPool>();

	public static bool isDuringPreload { get; private set; }

	static ObjectPoolController()
	{
		Host.OnReset += () =>
		{
			pools.Clear();
			owners.Clear();
			isDuringPreload = false;
		};
	}

	static PrefabPool Pool(GameObject prefab)
	{
		PrefabPool pool;
		if (!pools.TryGetValue(prefab, out pool)) pools[prefab] = pool = new PrefabPool(prefab);
		return pool;
	}

	static GameObject Make(PrefabPool pool)
	{
		var obj = Object.Instantiate(pool.prefab);
		owners[obj] = pool;
		return obj;
	}

	/// <summary>
	/// Every prefab is pooled here, with or without a PoolableObject, whereas ClockStone
	/// instantiates a prefab lacking one as Object.Instantiate does.
	/// </summary>
	public static GameObject Instantiate(GameObject prefab)
	{
		var pool = Pool(prefab);
		pool.inactive.RemoveAll(o => o == null);
		if (pool.inactive.Count == 0) return Make(pool);
		var obj = pool.inactive[pool.inactive.Count - 1];
		pool.inactive.RemoveAt(pool.inactive.Count - 1);
		obj.SetActive(true);
		return obj;
	}

	public static void Destroy(GameObject obj)
	{
		if (obj == null) return;
		PrefabPool pool;
		if (owners.TryGetValue(obj, out pool) && pool.Keep(obj)) return;
		owners.Remove(obj);
		Object.Destroy(obj);
	}

	public static PrefabPool Preload(GameObject prefab)
	{
		var pool = Pool(prefab);
		var poolable = prefab.GetComponent<PoolableObject>();
		int count = Mathf.Max(1, poolable != null ? poolable.preloadCount : 1);
		pool.inactive.RemoveAll(o => o == null);
		isDuringPreload = true;
		try
		{
			while (pool.inactive.Count < count)
			{
				var obj = Make(pool);
				obj.SetActive(false);
				pool.inactive.Add(obj);
			}
		}
		finally
		{
			isDuringPreload = false;
		}
		return pool;
	}

	public static PrefabPool GetPool(PoolableObject prefab)
	{
		PrefabPool pool;
		return prefab != null && pools.TryGetValue(prefab.gameObject, out pool) ? pool : null;
	}

	public class PrefabPool
	{
		internal readonly GameObject prefab;
		internal readonly List<GameObject> inactive = new List<GameObject>();
		bool disposed;

		internal PrefabPool(GameObject prefab) { this.prefab = prefab; }

		internal bool Keep(GameObject obj)
		{
			if (inactive.Contains(obj)) return true;
			var poolable = prefab.GetComponent<PoolableObject>();
			// With no PoolableObject there is no size limit here, so such objects are kept,
			// whereas ClockStone destroys objects that are not poolable.
			if (disposed || (poolable != null && poolable.maxPoolSize > 0 && inactive.Count >= poolable.maxPoolSize)) return false;
			obj.SetActive(false);
			inactive.Add(obj);
			return true;
		}

		public GameObject[] GetInactiveObjects()
		{
			inactive.RemoveAll(o => o == null);
			return inactive.ToArray();
		}

		public void Dispose()
		{
			disposed = true;
			pools.Remove(prefab);
			foreach (var obj in inactive)
			{
				owners.Remove(obj);
				if (obj != null) Object.Destroy(obj);
			}
			inactive.Clear();
		}
	}
}
