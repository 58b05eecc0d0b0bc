/*
 * Holds one defense point's config: the prefab path to load, its total hit points, whether it is
 * player-targetable, which Base treats as an enemy base, and a voice clip path that Base loads
 * only when it is non-empty.
 */
using UnityEngine;
using Torrotor.Framework.AssetBundle;

[CreateAssetMenu(fileName = "DefensePointInfo", menuName = "HeroVision/Defense Point/Defense point info")]
public class DefensePointInfo : ScriptableObject
{
    [SerializeField]
    private AssetPath prefab;
    [SerializeField]
    private int hitPoint;
    [SerializeField]
    private bool isPlayerTargatable;
    [SerializeField]
    private AssetPath opProtectXpath;

    public AssetPath Prefab { get { return prefab; } }
    public int HitPoint { get { return hitPoint; } }
    public bool IsPlayerTargatable { get { return isPlayerTargatable; } }
    public AssetPath OpProtectXpath{ get { return opProtectXpath; } }}
