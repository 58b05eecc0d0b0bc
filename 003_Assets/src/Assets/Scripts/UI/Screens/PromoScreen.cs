/// <summary>
/// Plays a tap sound on each button, then opens experience selection to get started or the age gate
/// popup to buy.
/// </summary>
public class PromoScreen : UI.View 
{	
	// EVENTS FUNCTIONS ***********************************************************************
	public void GetStarted()
	{
		Manager<GameManager>.Instance.PlayTapSound();
		UI.UIManager.ShowView<ExperienceSelection>(UI.ViewLayers.Main);
	}

	public void BuyNow()
	{
		Manager<GameManager>.Instance.PlayTapSound();
		Manager<GameManager>.Instance.AgeGatePopUp();
	}
}
