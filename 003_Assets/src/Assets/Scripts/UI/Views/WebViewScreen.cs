/*
 * Shows a localized HTML page: Init looks up a page name by the LOCALE preference, and CopyFile
 * reads it from StreamingAssets and passes the text to WebModule.OpenHtml. Back closes the web
 * view and returns to Settings.
 */
using System;
using UI;
using UnityEngine;
using System.Collections;
using System.IO;
using Inspector;
using UnityEngine.Networking;

public class WebViewScreen : View
{
    [Serializable]
    private class LanguagePolicyName : UDictionary<string, string> { }

    [SerializeField] private LanguagePolicyName languagePolicyName;
    /// <summary>
    /// Debounce countdown reduced in Update outside transitions; Back is ignored until it reaches
    /// 0, then resets it to 1 s.
    /// </summary>
    private float waitMash = .1f;

    public void BackPressed()
    {
        if (waitMash >0)
        {
            return;
        }
        waitMash = 1;

        Manager<GameManager>.Instance.PlayCloseTapSound();
        Manager<Modules.Web.WebModule>.Instance.CloseWebView();
        UIManager.ShowView<SettingsScreen>(ViewLayers.Main);
    }

    public override void Init(IViewInfo viewInfo)
    {
        base.Init(viewInfo);

        string localeCode = Preference.ActiveProfile.GetValue<string>("LOCALE");

        string pageName;
        // On a miss TryGetValue leaves pageName null, so only the folder path is requested.
        if (languagePolicyName.TryGetValue(localeCode, out pageName))
        {
        }

        StartCoroutine(CopyFile("ShortHTML/" + pageName));
    }

    private void Update()
    {
        if (UIManager.Transitioning)
        {
            return;
        }
        waitMash -= Time.deltaTime;
    }

    private IEnumerator CopyFile(string fileURL)
    {
        var filePath = Path.Combine(Application.streamingAssetsPath, fileURL);

        string result = string.Empty;

        // Android can only read streaming assets through a web request
        if (filePath.Contains("://"))
        {
            UnityWebRequest www = UnityWebRequest.Get(filePath);
            yield return www.SendWebRequest();
            result = www.downloadHandler.text;
            www.Dispose();
        }
        else
        {
            result = File.ReadAllText(filePath);
        }
        // Runs only after the read completes, with the whole file as a string.
        Manager<Modules.Web.WebModule>.Instance.OpenHtml(result);
    }
}
