// Stand-in for ClockStone's PoolableObject: marks a prefab whose instances ObjectPoolController keeps for reuse.
using UnityEngine;

public class PoolableObject : MonoBehaviour
{
	public int maxPoolSize = 10;
	public int preloadCount = 1;
}
