// Why a GenericPopup is shown; each reason picks its texts and its "got it" action.
public enum REASON_POPUP
{
    MANDATORY_BREAK,
    MUTE,
    IMPORTANT,
    AIRPLANE_MODE,
    BATTERY,
    UPDATE,
    INTERNET,
    INTERNET_VIDEO,
    SERVER_ERROR,
    SERVER_INTERRUPTED,
    BUNDLE_ERROR,
    SIMULATION,
    NEED_CAMERA,
    VIDEO_ERROR,
    TRY_AGAIN
}
