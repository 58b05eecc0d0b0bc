/*
 * Loads the prefabs for an energy pickup and two currency pickups, registers them with the object
 * pool and spawns pooled pickups on request. Initialize starts one loading coroutine per type, and
 * a type becomes spawnable only once its request finishes and its index is recorded. Spawned items
 * are tracked until their destroy event, which returns them to the pool. OnDestroy unloads every
 * request and clears both lookups.
 */
using Torrotor.Framework.AssetBundle;
using HeroVisionCore.Engine.Manager;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ItemsSpawnManager : AbstractScopedManager<ItemsSpawnManager>
{
    public enum SpawnItemsType
    {
        ENERGY = 0,
        CURENCY,
        CURENCY_LARGE
    }
    [SerializeField]
    private AssetPath energyAsset;
    [SerializeField]
    private AssetPath curencyAsset;
    [SerializeField]
    private AssetPath curencyLargeAsset;
    [SerializeField]
    private int currencySpawnForBase;
    [SerializeField]
    private int currencySpawnForMegatron;

    /// <summary>
    /// Requests in the order their loads were started; itemsAssetRequestIndex maps each type to its
    /// slot here.
    /// </summary>
    private List<IAssetRequest<GameObject>> itemsAssetRequest = new List<IAssetRequest<GameObject>>();
    private Dictionary<SpawnItemsType, int> itemsAssetRequestIndex = new Dictionary<SpawnItemsType, int>();
    private List<AutoCollectItem> spawnedItems = new List<AutoCollectItem>();

    public int CurrencySpawnForBase
    {
        get
        {
            return currencySpawnForBase;
        }
    }
    public int CurrencySpawnForMegatron
    {
        get
        {
            return currencySpawnForMegatron;
        }
    }

    public GameObject SpawnItem(SpawnItemsType itemType)
    {
        // Throws KeyNotFoundException if the type's load has not finished, because its index is
        // added only after the request completes.
        var item = ObjectPooler.Instance.GetItem(itemsAssetRequest[itemsAssetRequestIndex[itemType]].Asset);
        var autoCollect = item.GetComponent<AutoCollectItem>();
        // Subscribed on every spawn and removed in ItemsDestroyed, so a reused pooled object
        // carries one handler at a time.
        autoCollect.OnItemDestroy += ItemsDestroyed;
        spawnedItems.Add(autoCollect);
        return item;
    }
    public IEnumerator SpawnItemsAroundObject(Vector3 position, SpawnItemsType spawnItemType,int amount, float radius = 0.2f)
    {
        var waitForSeconds = Yielders.WaitForSeconds(0.1f);
        for (int i = 0; i < amount; i++)
        {
            // Random polar and azimuth angles give a point on a sphere of the given radius; theta
            // = π/2 and phi = 0 give (0.2, 0, 0) with the default radius.
            float rdmTheta = Random.Range(0, Mathf.PI);
            float rdmPhi = Random.Range(0, 2 * Mathf.PI);

            Vector3 rdmOffset = new Vector3(radius * Mathf.Sin(rdmTheta) * Mathf.Cos(rdmPhi), radius * Mathf.Sin(rdmTheta) * Mathf.Sin(rdmPhi), radius * Mathf.Cos(rdmTheta));
            var spawnedItem = SpawnItem(spawnItemType);

            // Each item appears at the centre and is handed the offset point through Init.
            spawnedItem.transform.position = position;
            spawnedItem.GetComponent<AutoCollectItem>().Init(position + rdmOffset);
            // One item per 0.1 s, reusing the cached wait object; an amount of 0 spawns nothing.
            yield return waitForSeconds;
        }

    }

    protected override void Initialize()
    {
        StartCoroutine(LoadItemAssetRequest(SpawnItemsType.ENERGY,energyAsset));
        StartCoroutine(LoadItemAssetRequest(SpawnItemsType.CURENCY, curencyAsset));
        StartCoroutine(LoadItemAssetRequest(SpawnItemsType.CURENCY_LARGE, curencyLargeAsset));
    }
    protected override void OnDestroy()
    {
        base.OnDestroy();
        // Null slots are skipped, and each request is unloaded before both lookups are cleared.
        for(int i = 0; i < itemsAssetRequest.Count; i++)
        {
            if(itemsAssetRequest[i] != null)
            {
                itemsAssetRequest[i].Unload();
                itemsAssetRequest[i] = null;
            }
           
        }
        itemsAssetRequest.Clear();
        itemsAssetRequestIndex.Clear();
    }
    private IEnumerator LoadItemAssetRequest(SpawnItemsType itemType, AssetPath assetPath)
    {
        // A type that already has an index is not requested again.
        if(!itemsAssetRequestIndex.ContainsKey(itemType))
        {
            var assetRequest = Managers.AssetBundleManager.Instance.GetAsset<GameObject>(assetPath);
            itemsAssetRequest.Add(assetRequest);
            yield return assetRequest;
            // IndexOf finds the request's slot in the shared list once loading is done.
            itemsAssetRequestIndex.Add(itemType, itemsAssetRequest.IndexOf(assetRequest));
            if (ObjectPooler.Instance != null)
            {
                // Registers the prefab with the pool using a count of 10, but only when a pool
                // exists.
                ObjectPooler.Instance.SetPoolObject(assetRequest.Asset, 10, true);
            }
        }
        yield return null;
    }

    /// <summary>
    /// The sender is cast to AutoCollectItem; unsubscribing before returning it means SpawnItem can
    /// hand the same object out again with no stale handler.
    /// </summary>
    private void ItemsDestroyed(object sender)
    {
        ((AutoCollectItem)sender).OnItemDestroy -= ItemsDestroyed;
        ObjectPooler.Instance.ReturnItem(((AutoCollectItem)sender).gameObject);
        spawnedItems.Remove((AutoCollectItem)sender);
    }
}
