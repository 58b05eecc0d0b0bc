/*
 * Reports a failed gauntlet scan to analytics on Init. It then offers a rescan, a return to
 * gauntlet setup, or the age gate to buy.
 */
using System.Collections.Generic;
using UnityEngine;

public class ScanGauntletErrorPopup : UI.View
{
	private bool buttonPressed;

	public override void Init(UI.IViewInfo viewInfo)
	{
		base.Init(viewInfo);
		
		Dictionary<string, string> attributes = new Dictionary<string, string> ();
		attributes.Add ("status", "fail");
		attributes.Add ("fail-reasons", "scan cannot detect the gauntlet");
		Manager<AnalyticManager>.Instance.tagEventWithAttributes ("gauntlet-detected", attributes);
	}
	
	//buttons
	public void RescanPressed()
	{
		if (buttonPressed)
		{
			return;
		}

		buttonPressed = true;
		Manager<GameManager>.Instance.PlayTapSound ();
		Manager<GameManager>.Instance.ShowScanGauntlet(false);
	}

	public void CancelPressed()
	{
		// Marks the popup as used so a later Rescan press is ignored; Buy has no such guard.
		buttonPressed = true;
		Manager<GameManager>.Instance.PlayCloseTapSound ();
		UI.UIManager.ShowView<SetUpGauntletScreen>(UI.ViewLayers.Main);
	}

	public void BuyPressed()
	{	
		Manager<GameManager>.Instance.PlayTapSound ();
		Manager<GameManager>.Instance.AgeGatePopUp();
	}
}
