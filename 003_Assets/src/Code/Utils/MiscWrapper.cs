using System.Linq;
using UnityEngine;


/// <summary>
/// Wrapper class to access native android methods in a safe manner.
/// </summary>
public class MiscWrapper
{
    public const string PNG_MIME_TYPE = "image/png";
    public const string MP4_MIME_TYPE = "video/mp4";

    //Java Bridge
    private static AndroidJavaClass androidBridge = new AndroidJavaClass("com.torrotor.Utils.AndroidBridge");

    //Bare Native Methods

    /// <summary>
    /// Get current clipboard content.
    /// </summary>
    /// <param name="callbackObjectName">The name of the Callback object. <br/> Will most likely be the current object name.</param>
    /// <param name="callbackMethodName">The name of the Callback method. <br/> Will most likely be the name of the method you're currently in</param>
    public static void GetClipboardText(string callbackObjectName, string callbackMethodName)
    {
        object[] arguments = { callbackObjectName, callbackMethodName };
        androidBridge.CallStatic("GetClipboard", arguments);
    }

    /// <summary>
    /// Set Clipboard content.
    /// </summary>
    /// <param name="label">Clipboard label</param>
    /// <param name="text">Text for the clipboard.</param>
    public static void SetClipBoardText(string label, string text)
    {
        object[] arguments = { label, text };
        androidBridge.CallStatic("SetCliboardText", arguments);
    }

    /// <summary>
    /// Get the device's system language.
    /// </summary>
    /// <returns>Lowercase 2-letter ISO-639-1 code</returns>
    public static string GetLanguage()
    {
        var locale = new AndroidJavaClass("java/util/Locale").CallStatic<AndroidJavaObject>("getDefault");
        return locale.Call<string>("getLanguage");
    }
    
        /// <summary>
    /// Get the device's system locale.
    /// </summary>
    /// <returns>Locale string of the default java locale</returns>
    public static string GetLocaleCode()
    {
        var locale = new AndroidJavaClass("java/util/Locale").CallStatic<AndroidJavaObject>("getDefault");
        return locale.Call<string>("toString");
    }

    /// <summary>
    /// Get the device's system country.
    /// </summary>
    /// <returns>Uppercase 2-letter ISO-3166 code</returns>
    public static string GetCountryCode()
    {
        var locale = new AndroidJavaClass("java/util/Locale").CallStatic<AndroidJavaObject>("getDefault");
        return locale.Call<string>("getCountry");
    }

    /// <summary>
    /// Get application identifier
    /// </summary>
    /// <returns>string package name</returns>
    public static string GetBundleID()
    {
        AndroidJavaObject currentActivity = new AndroidJavaClass("com.unity3d.player.UnityPlayer").GetStatic<AndroidJavaObject>("currentActivity");
        return currentActivity.Call<string>("getPackageName");
    }
    
    /// <summary>
    /// Set listener to trigger function when OnLowMemory() method is called on android.
    /// </summary>
    /// <param name="objectName">GameObject that will contain the callback</param>
    /// <param name="methodName">Callback method name</param>
    public static void SetMemoryWarningCallback(string objectName, string methodName)
    {
    }

    /// <summary>
    /// Check if current device has camera permissions. May return invalid information.
    /// </summary>
    /// <param name="objectName">GameObject that will contain the callback</param>
    /// <param name="methodName">Callback method name</param>
    public static void HasCameraAccess(string objectName, string methodName)
    {
        HasAndroidPermissions(new[] { "android.permission.CAMERA" }, objectName, methodName);
    }

    /// <summary>
    /// Transfer an image to the device's photo roll.
    /// </summary>
    /// <param name="pathToImage">Absolute path to image</param>
    /// <param name="mimeType">any MIME_TYPE</param>
    /// <param name="callbackObjectName">GameObject that will contain the callback</param>
    /// <param name="callbackMethodName">Callback method name</param>
    public static void TransferToCameraRoll(string pathToImage, string mimeType, string callbackObjectName,
        string callbackMethodName)
    {
        #if !UNITY_EDITOR
        object[] arguments = { pathToImage, mimeType, callbackObjectName, callbackMethodName };
        androidBridge.CallStatic("TransferToCameraRoll", arguments);
        #endif
    }

    /// <summary>
    /// Determine if current device is an Amazon Device.
    /// </summary>
    /// <returns>true if manufacturer matches "Amazon"</returns>
    public static bool IsAmazonDevice()
    {
#if UNITY_EDITOR
        return false;
#else
        var android = new AndroidJavaClass("android.os.Build");
        return android.GetStatic<string>("MANUFACTURER") == "Amazon";

#endif 
    }

    /// <summary>
    /// Request Android system for permission elevation.
    /// </summary>
    /// <param name="permissions">Permissions requested. <br/> Update AndroidManifest to accomodate for new permissions</param>
    /// <param name="callbackObjectName">GameObject that will contain the callback</param>
    /// <param name="callbackMethodName">Callback method name</param>
    public static void HasAndroidPermissions(string[] permissions, string callbackObjectName, string callbackMethodName)
    {
        object[] arguments = { string.Join("/", permissions), callbackObjectName, callbackMethodName };

        androidBridge.CallStatic("RequestPermission", arguments);
    }

    /// <summary>
    /// Pause or unpauses Unity.
    /// </summary>
    /// <param name="state">New state</param>
    public static void PauseUnity(bool state)
    {
        androidBridge.CallStatic("PauseUnity", state);
    }

    /// <summary>
    /// Hide popup if it is currently visible.
    /// </summary>
    public static void HidePopup()
    {
        androidBridge.CallStatic("HidePopup");
    }

    /// <summary>
    /// Shows Android popup loading <br/>
    /// While the native popup is visible, call HidePopup to hide.
    /// </summary>
    /// <param name="title">Loading Popup Title</param>
    public static void ShowLoadingPopup(string title)
    {
        androidBridge.CallStatic("ShowLoadingPopup", title);
    }

    /// <summary>
    /// Shows Android popup with 1 or 2 buttons.
    /// </summary>
    /// <param name="title">Popup Title</param>
    /// <param name="message">Popup Message</param>
    /// <param name="firstButtonText">First Button Text</param>
    /// <param name="secondButtonText">Second Button Text</param>
    /// <param name="objectName">GameObject that will contain the callback</param>
    /// <param name="methodName">Callback method name</param>
    public static void ShowPopup(string title, string message, string firstButtonText, string secondButtonText,
        string objectName, string methodName)
    {
        object[] arguments = new object[] { title, message, firstButtonText, secondButtonText, objectName, methodName };
        androidBridge.CallStatic("ShowPopup", arguments);
    }

    /// <summary>
    /// Determine if current device can access microphone.
    /// </summary>
    /// <param name="objectName">GameObject that will contain the callback</param>
    /// <param name="methodName">Callback method name</param>
    public static void HasMicrophoneAccess(string objectName, string methodName)
    {
        HasAndroidPermissions(new[] { "android.permission.RECORD_AUDIO" }, objectName, methodName);
    }

    /// <summary>
    /// Determine if current device can write to photos.
    /// </summary>
    /// <param name="objectName">GameObject that will contain the callback</param>
    /// <param name="methodName">Callback method name</param>
    public static void HasPhotosAccess(string objectName, string methodName)
    {
        HasAndroidPermissions(new[] { "android.permission.WRITE_EXTERNAL_STORAGE" }, objectName, methodName);
    }

    /// <summary>
    /// Notify native android of assets location if currently present in obb files.
    /// </summary>
    public static void SetAndroidOBB()
    {
        var arguments = new object[] { Application.dataPath.Contains(".obb"), Application.dataPath };
        androidBridge.CallStatic("SetAndroidOBB", arguments);
    }

    /// <summary>
    /// Registers gyro sensors to be used to get an increased sampling rate
    /// </summary>
    public static void RegisterGyroListener()
    {
        androidBridge.CallStatic("RegisterGyroListener");
    }

    /// <summary>
    /// Unregisters gyro sensors to be used to save battery life after native is done sampling update
    /// </summary>
    public static void UnregisterGyroListener()
    {
        androidBridge.CallStatic("UnregisterGyroListener");
    }

    /// <summary>
    /// Return current sample of gyro values
    ///
    /// Array of gyro sensor event.values
    /// </summary>
    /// <returns>array of gyro sensor event.values</returns>
    public static float[] GetGyroValues()
    {
        return androidBridge.CallStatic<float[]>("GetGyroValues");
    }
}
