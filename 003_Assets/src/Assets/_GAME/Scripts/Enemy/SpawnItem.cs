// What a dead enemy drops: between min and max items of a type.
[System.Serializable]
public class SpawnItem
{
    /// <summary>
    /// Lower bound of the drop count; keep it no greater than max.
    /// </summary>
    public int min;
    public int max;
    public ItemsSpawnManager.SpawnItemsType type;
}
