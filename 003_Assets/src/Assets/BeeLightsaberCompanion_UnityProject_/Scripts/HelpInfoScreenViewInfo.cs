/*
 * Carries which screen opened the help screen, so its back button can return there.
 */
using UI;

public class HelpInfoScreenViewInfo : IViewInfo
{
	public HelpScreen.Origins screenOrigin;
}
