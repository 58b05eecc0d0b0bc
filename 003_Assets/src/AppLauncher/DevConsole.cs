/*
 * Developer UI that holds a selected server, environment, game version and bundle version.
 * Initialize seeds these selections and the input fields, and fills the two dropdowns. Choosing a
 * dropdown entry updates its selection and the displayed target. OnStartClick raises StartClick
 * with the selected server and environment and the current text of both input fields. It then
 * destroys the console on the next scene load; until then, DontDestroyOnLoad keeps it alive.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

// ReSharper disable once CheckNamespace

public class DevConsole : MonoBehaviour
{
    /// <summary>
    /// Arguments are server, environment, game version and bundle version, in that order.
    /// </summary>
    public event Action<string, string, string, string> StartClick;

    [SerializeField] private InputField assetBundleVersionField;

    [SerializeField] private Dropdown environmentDropdown;

    [SerializeField] private InputField gameVersionField;

    private string selectedAssetBundleVersion;
    private string selectedEnvironment;
    private string selectedGameVersion;

    private string selectedServer;
    [SerializeField] private Dropdown serverDropdown;

    [SerializeField] private Text serverUrl;

    [SerializeField] private GameObject startLocalServerBtn;

    public void Initialize(string currentUrl, string currentEnvironment, string currentGameVersion,
        string currentAssetBundleVersion, string[] availableServers, string[] availableEnvironment)
    {
        selectedServer = currentUrl;
        selectedEnvironment = currentEnvironment;
        selectedGameVersion = currentGameVersion;
        selectedAssetBundleVersion = currentAssetBundleVersion;

        // Hidden on every Initialize; nothing shown here turns it back on.
        startLocalServerBtn.SetActive(false);

        // Shows the initial target before any dropdown is touched.
        UpdateTargetUrl();

        gameVersionField.text = currentGameVersion;
        // OnStartClick reads the field text at click time, so typed edits reach StartClick through
        // the fields themselves.
        gameVersionField.onValueChanged.AddListener(a => currentGameVersion = a);

        assetBundleVersionField.text = currentAssetBundleVersion;
        assetBundleVersionField.onValueChanged.AddListener(a => currentAssetBundleVersion = a);

        // Option order follows the array, so the index passed to OnServerSelected maps straight to
        // availableServers.
        serverDropdown.options = availableServers.Select(a => new Dropdown.OptionData(a)).ToList();
        serverDropdown.onValueChanged.AddListener(OnServerSelected);

        environmentDropdown.options = availableEnvironment.Select(a => new Dropdown.OptionData(a)).ToList();
        environmentDropdown.onValueChanged.AddListener(OnEnvironmentSelected);
    }

    public void OnEnvironmentSelected(int index)
    {
        // The index must fall within the options built in Initialize.
        selectedEnvironment = environmentDropdown.options[index].text;
        UpdateTargetUrl();
    }

    public void OnServerSelected(int index)
    {
        selectedServer = serverDropdown.options[index].text;
        UpdateTargetUrl();
    }

    public void OnStartClick()
    {
        if (StartClick != null)
        {
            StartClick(selectedServer, selectedEnvironment, gameVersionField.text, assetBundleVersionField.text);
        }

        // The local handler detaches itself, so it runs once and destroys the console after the
        // next scene finishes loading.
        void OnSceneLoaded(Scene scene, LoadSceneMode mode)
        {
            SceneManager.sceneLoaded -= OnSceneLoaded;
            Destroy(gameObject);
        }

        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    private void Awake()
    {
        DontDestroyOnLoad(gameObject);
    }

    private void UpdateTargetUrl()
    {
        // For example, server "server1" and environment "qa" display as "server1/qa".
        serverUrl.text = selectedServer + "/" + selectedEnvironment;
    }
}
