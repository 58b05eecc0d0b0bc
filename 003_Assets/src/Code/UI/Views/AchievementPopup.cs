/*
 * Shows the title and description of the achievement given by an AchievementPopupInfo id, with a
 * sound, and on Claim opens the achievement screen and closes itself.
 */
using UnityEngine;
using TMPro;
public class AchievementPopup : UI.View
{
    private bool buttonPressed;
    [SerializeField] private TextMeshProUGUI txtName;
    [SerializeField] private TextMeshProUGUI txtDescs;
    [SerializeField] private Audio.AudioItem achievementSound;

    public void Claim()
    {
        buttonPressed = true;
        Manager<GameManager>.Instance.PlayTapSound();
        UI.UIManager.ShowView<AchievementScreen>(UI.ViewLayers.Main);

        UI.UIManager.CloseView(this);
    }

    public override void Init(UI.IViewInfo viewInfo)
    {
        base.Init(viewInfo);
        Audio.AudioManager.Play(achievementSound);

        // The view info must be an AchievementPopupInfo, or this cast throws.
        txtName.text = Manager<AchievementManager>.Instance.getTitle(((AchievementPopupInfo) viewInfo).id);
        txtDescs.text = Manager<AchievementManager>.Instance.getDescription(((AchievementPopupInfo) viewInfo).id);
    }
}

public class AchievementPopupInfo : UI.IViewInfo
{
    public int id;
}
