/*
 * Keeps track of the active quality category and applies it to Unity's QualitySettings, using the
 * category's integer value as the quality level index. Awake applies defaultCategory and counts
 * the configured levels. Start then initializes the optional selector. Later SetQualityLevel calls
 * switch the level and notify OnQualityChanged listeners.
 */
using System;

public class QualityManager : Manager<QualityManager>
{
    public enum Category
    {
        Fastest = 0,
        Fast = 1,
        Simple = 2,
        Good = 3, 
        Beautiful = 4, 
        Fantastic = 5,
    }

    public enum Device
    {
        iPad2Gen,
        iPhone4S,
        iPad3Gen,
        iPhone5,
        iPodTouch5Gen,
        iPadMini1Gen,
        iPad4Gen,
        iPhone5C,
        iPhone5S,
        iPadAir1,
        iPadMini2Gen,
        iPhone6,
        iPhone6Plus,
        iPadMini3Gen,
        iPadAir2,
        iPhone6S,
        iPhone6SPlus,
        iPadMini4Gen,
        iPadPro1Gen,
        iPhoneUnknown,
        iPadUnknown,
        iPodTouchUnknown,
        iOSUnknown,
        AndroidS3,
        AndroidS4,
        AndroidS5,
        AndroidS6,
        AndroidS7,
        AndroidUnknown,
        Windows,
        Mac,
        PS4,
        XboxOne,
        DeviceUnknown
    }

    public Category defaultCategory;

    Category currentCategory;
    public Category CurrentCategory { get { return currentCategory; } }

    [Inspector.CreateDerived]
    public QualitySelector qualitySelector;

    public event Action OnQualityChanged; 

    public bool overrideEditorCategory;
    public Category overridedEditorCategory; 

    int maxQualityLevel;

    #region Unity Lifecycle

    void Awake()
    {
        // The count of configured level names is the upper bound that SetQualityLevel checks
        // requests against.
        maxQualityLevel = UnityEngine.QualitySettings.names.Length;
        currentCategory = defaultCategory;
        UnityEngine.QualitySettings.SetQualityLevel((int)currentCategory);
    }

    void Start()
    {
        // The selector is optional. Its Init runs in Start, after Awake has already applied the
        // default level.
        if(qualitySelector != null)
        {
            qualitySelector.Init();
        }
    }

    #endregion

    public void SetQualityLevel(Category category)
    {
        // Requests outside 0..maxQualityLevel-1 are ignored, and so are requests for the current
        // category, so listeners only hear about a real change; with four levels, Good (3) is
        // accepted but Beautiful (4) is dropped.
        if((int)category >= 0 && (int)category < maxQualityLevel && category != currentCategory)
        {
            currentCategory = category;
            UnityEngine.QualitySettings.SetQualityLevel((int)currentCategory);
            if (OnQualityChanged != null)
                OnQualityChanged();
        }
    }
}
