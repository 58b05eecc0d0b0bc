/*
 * Asset holding an upgrade's cost and upgrade amount; both are set in the Inspector and exposed
 * read-only.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Upgrade", menuName = "Upgrades/Upgrade")]
public class UpgradeTemplate : ScriptableObject
{
    [SerializeField]
    private int cost;
    public int Cost { get { return this.cost; } }

    [SerializeField]
    private int upgrade;
    public int Upgrade { get { return this.upgrade; } }
}
