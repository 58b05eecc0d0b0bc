/*
 * Pools are keyed by prefab, and prefabByItem maps each copy made by CreateItem back to its prefab
 * so ReturnItem can find the right pool. Copies are instantiated inactive under the pooler's
 * transform. GetItem activates a copy without reparenting it; ReturnItem deactivates it and puts
 * it back under the pooler. GetPool creates a non-expandable pool on first use, so GetItem on a
 * prefab never given to SetPoolObject returns null.
 */
using System.Collections.Generic;
using HeroVisionCore.Engine.Manager;
using UnityEngine;

// Scene pools of inactive copies of prefabs: GetItem hands out an active copy, ReturnItem takes it back.
public class ObjectPooler : AbstractScopedManager<ObjectPooler>
{
    private class Pool
    {
        public readonly List<GameObject> items = new List<GameObject>();
        public bool expandable;
    }

    private readonly Dictionary<GameObject, Pool> pools = new Dictionary<GameObject, Pool>();
    private readonly Dictionary<GameObject, GameObject> prefabByItem = new Dictionary<GameObject, GameObject>();

    protected override void Initialize()
    {
    }

    public void SetPoolObject(GameObjectRef prefab, int amount, bool expandable = true)
    {
        SetPoolObject(prefab.Object, amount, expandable);
    }

    // Fills the prefab's pool up to amount free copies; an expandable pool makes more when it runs out.
    public void SetPoolObject(GameObject prefab, int amount, bool expandable = true)
    {
        Pool pool = GetPool(prefab);
        // With |= the pool stays expandable once any call has marked it so; a later call passing
        // false does not undo that.
        pool.expandable |= expandable;
        // Drops entries whose copy has been destroyed (Unity's == null), so they are neither
        // counted toward amount nor handed out.
        pool.items.RemoveAll(item => item == null);
        while (pool.items.Count < amount)
        {
            pool.items.Add(CreateItem(prefab));
        }
    }

    public GameObject GetItem(GameObjectRef prefab)
    {
        return GetItem(prefab.Object);
    }

    public GameObject GetItem(GameObject prefab)
    {
        Pool pool = GetPool(prefab);
        pool.items.RemoveAll(item => item == null);

        GameObject result;
        if (pool.items.Count > 0)
        {
            // Taking the last entry means RemoveAt does not shift the rest of the list.
            result = pool.items[pool.items.Count - 1];
            pool.items.RemoveAt(pool.items.Count - 1);
        }
        else if (pool.expandable)
        {
            result = CreateItem(prefab);
        }
        else
        {
            return null;
        }

        result.SetActive(true);
        return result;
    }

    // An item that no pool made is destroyed.
    public void ReturnItem(GameObject item)
    {
        if (item == null)
            return;

        GameObject prefab;
        Pool pool;
        // An item whose pool RemoveItemPool dropped is also destroyed here: prefabByItem still
        // maps it, but pools no longer holds the prefab.
        if (!prefabByItem.TryGetValue(item, out prefab) || !pools.TryGetValue(prefab, out pool))
        {
            Destroy(item);
            return;
        }

        item.SetActive(false);
        item.transform.SetParent(transform);
        // Returning the same item twice adds it only once, so two GetItem calls cannot hand out
        // one object.
        if (!pool.items.Contains(item))
            pool.items.Add(item);
    }

    public void RemoveItemPool(GameObject prefab)
    {
        Pool pool;
        if (prefab == null || !pools.TryGetValue(prefab, out pool))
            return;

        // Only free copies are destroyed here; copies that are handed out stay alive until they
        // are returned, and ReturnItem then destroys them.
        foreach (GameObject item in pool.items)
        {
            if (item != null)
                Destroy(item);
        }
        pools.Remove(prefab);
    }

    private Pool GetPool(GameObject prefab)
    {
        Pool pool;
        if (!pools.TryGetValue(prefab, out pool))
        {
            pool = new Pool();
            pools.Add(prefab, pool);
        }
        return pool;
    }

    private GameObject CreateItem(GameObject prefab)
    {
        GameObject item = Instantiate(prefab, transform);
        item.SetActive(false);
        prefabByItem[item] = prefab;
        return item;
    }
}
