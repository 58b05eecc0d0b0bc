/*
 * Asset holding an Inspector-set array of weapon upgrade templates; the getter returns the array
 * itself.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "UpgradeWeaponList", menuName = "Upgrades/UpgradeWeaponList")]
public class UpgradeWeaponList : ScriptableObject
{
	[SerializeField]
	private UpgradeWeaponTemplate[] listUpgrades;

	public UpgradeWeaponTemplate[] ListUpgrades { get { return listUpgrades; } }
}
