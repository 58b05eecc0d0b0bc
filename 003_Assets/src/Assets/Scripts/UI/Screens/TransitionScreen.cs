/*
 * Starts a game when its view info asks for it: it passes the stereo choice to GameManager, waits
 * 4 s, then loads the game scene.
 */
using System.Collections;
using Localization;
using UnityEngine;
using HeroVisionCore.Engine;

public class TransitionScreen : UI.View
{
	private bool isStereo;
	
	public override void Init(UI.IViewInfo viewInfo)
	{
		base.Init(viewInfo);
		// viewInfo must be a TransitionScreenInfo; goInGame false leaves the screen idle.
		if( ((TransitionScreenInfo)viewInfo).goInGame )
		{
			isStereo = ((TransitionScreenInfo)viewInfo).isStereo;
			StartCoroutine(WaitStart());
		}
	}

	private IEnumerator WaitStart()
	{
		Manager<GameManager>.Instance.ModeSelected(isStereo);
		
		yield return Yielders.WaitForSeconds (4f);
		
		Manager<GameManager>.Instance.LoadGameScene ();
	}
}


public class TransitionScreenInfo: UI.IViewInfo
{
	public bool goInGame = false;
	public bool isStereo;
}
