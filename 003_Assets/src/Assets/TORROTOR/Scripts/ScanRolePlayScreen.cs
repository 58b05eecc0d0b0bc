using UI;

/// <summary>
/// Shown while the role-play item is scanned; its ready button lets the scan begin.
/// </summary>
public class ScanRolePlayScreen : View
{
    public event UIManager.UIEventHandler OnReadyToScan;

    public void ReadyPressed()
    {
        Manager<GameManager>.Instance.PlayTapSound();

        if (OnReadyToScan != null)
            OnReadyToScan(this);
    }
}
