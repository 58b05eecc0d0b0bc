/*
 * Table of per-level defense point templates, which Base indexes directly by level number.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "DefensePointLevels", menuName = "HeroVision/Defense Point/Defense point levels")]
public class DefensePointLevel : ScriptableObject
{
    [SerializeField]
    private DefensePointTemplateLevel[] levels;
    public DefensePointTemplateLevel[] Levels { get { return levels; } }
}
