/*
 * Asset describing one weapon upgrade: its cost, target amount and damage, all set in the
 * Inspector and exposed read-only.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "UpgradeWeapon", menuName = "Upgrades/UpgradeWeapon")]
public class UpgradeWeaponTemplate : ScriptableObject
{
	[SerializeField]
	private int cost;
	public int Cost { get { return this.cost; } }

	[SerializeField]
	private int targetAmount;
	public int TargetAmount { get { return this.targetAmount; } }

	[SerializeField]
	private int damage;
	public int Damage { get { return this.damage; } }
}
