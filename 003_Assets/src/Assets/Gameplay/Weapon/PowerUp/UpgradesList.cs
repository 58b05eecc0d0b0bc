/*
 * Asset holding an Inspector-set array of upgrade templates; the getter returns the array itself.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "UpgradeList", menuName = "Upgrades/UpgradeList")]
public class UpgradesList : ScriptableObject
{
    [SerializeField]
    private UpgradeTemplate[] listUpgrades;

    public UpgradeTemplate[] ListUpgrades { get { return listUpgrades; } }
}
