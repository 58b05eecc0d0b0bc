// One entry of an enemy's action table: the chance of taking this action next.
[System.Serializable]
public class ProbabilityInfo
{
    /// <summary>
    /// This entry's chance of being chosen as the next action.
    /// </summary>
    public float probability;
    public Enemy.ProbabilityType type;
}
