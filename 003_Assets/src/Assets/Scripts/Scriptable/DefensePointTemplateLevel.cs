/*
 * Lists the DefensePointInfo entries for one level, which Base indexes by pointID or by enemy
 * point count.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "DefensePointTemplateLevel", menuName = "HeroVision/Defense Point/Defense point template level")]
public class DefensePointTemplateLevel : ScriptableObject
{
    [SerializeField]
    private DefensePointInfo[] defensePoints;
    public DefensePointInfo[] DefensePoints { get { return defensePoints; } }
}
