/*
 * A TargetableButton that calls Reset every time it becomes enabled.
 */
using HeroVisionCore.Engine.Targetable;
using UI;
using UnityEngine;

public class VRButton : TargetableButton
{
    
	private void OnEnable()
	{
        Reset();
	}
}
