using System;
using UI;

// Data for VideoTutorialScreen: what to run when it closes, and whether it was opened from Settings.
public class VideoTutorialScreenInfo : IViewInfo
{
    public Action closeScreenCallback;
    public bool settingOrigin;
}
