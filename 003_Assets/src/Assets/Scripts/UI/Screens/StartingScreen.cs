/*
 * Offers settings or the AppLauncher scene. Presses are gated by a waitMash cooldown that starts
 * at 0.3 s, resets to 1.0 per press and pauses during transitions.
 */
using UnityEngine;

public class StartingScreen : UI.View
{
	private float waitMash = 0.3f;
	
	public override void Init(UI.IViewInfo viewInfo)
	{
		base.Init(viewInfo);
	}
	
	#region BUTTONS PROCESS
	public void SettingsPressed()
	{
		if(waitMash > 0)
		{
			return;
		}
		
		waitMash = 1.0f;

		Manager<GameManager>.Instance.PlayTapSound ();
		UI.UIManager.ShowView<SettingsScreen>(UI.ViewLayers.Main);
	}

	public void DownloadPressed()
	{
		if(waitMash > 0)
		{
			return;
		}
		
		waitMash = 1.0f;

		Manager<GameManager>.Instance.PlayTapSound ();
		UnityEngine.SceneManagement.SceneManager.LoadScene("AppLauncher");
		// The view is closed right after requesting the AppLauncher scene load.
		UI.UIManager.CloseView(this);
	}
	#endregion

	private void Update()
	{
		if (UI.UIManager.Transitioning)
			return;
		
		if(waitMash > 0)
			waitMash -= Time.deltaTime;
	}
}
