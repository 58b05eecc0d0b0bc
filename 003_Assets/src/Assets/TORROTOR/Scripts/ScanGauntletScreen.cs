using UI;

/// <summary>
/// Shown while the gauntlet is scanned; its ready button lets the scan begin.
/// </summary>
public class ScanGauntletScreen : View
{
    public event UIManager.UIEventHandler OnReadyToScan;

    public void ReadyPressed()
    {
        Manager<GameManager>.Instance.PlayTapSound();

        if (OnReadyToScan != null)
            OnReadyToScan(this);
    }
}
