/*
 * Carries whether the gauntlet setup screen was opened from settings.
 */
using UI;

public class SetUpGauntletScreenViewInfo : IViewInfo
{
    public bool settingOrigin;
}
