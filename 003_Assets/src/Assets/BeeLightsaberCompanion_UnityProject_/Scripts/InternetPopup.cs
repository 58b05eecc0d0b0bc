/*
 * Shows a popup that blocks progress until a 10-second countdown ends. Start disables the button
 * and picks title and description by system language. Update counts down, shows the whole seconds
 * left on the button, and then enables it. GotIt asks the AppLauncher in the scene to try again
 * and destroys the popup.
 */
using UI;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class InternetPopup : View
{
    [SerializeField] private TextMeshProUGUI title;
    [SerializeField] private TextMeshProUGUI description;
    /// <summary>
    /// Indexed by language: 0 is the fallback, then 1 and 3 to 7 are used by Start, so each array
    /// needs at least eight entries.
    /// </summary>
    [SerializeField] private string[] internetTitle;
    [SerializeField] private string[] internetDesc;
    [SerializeField] private UButton gotIt;
    [SerializeField] private TextMeshProUGUI buttonText;
    float coolDown = 10f;

    private void Start()
    {
        gotIt.Interactable = false;
        switch (Application.systemLanguage)
        {
            case SystemLanguage.Spanish:
                title.text = internetTitle[1];
                description.text = internetDesc[1];
                break;
            case SystemLanguage.French:
                title.text = internetTitle[3];
                description.text = internetDesc[3];
                break;
            case SystemLanguage.Italian:
                title.text = internetTitle[4];
                description.text = internetDesc[4];
                break;
            case SystemLanguage.Portuguese:
                title.text = internetTitle[5];
                description.text = internetDesc[5];
                break;
            case SystemLanguage.German:
                title.text = internetTitle[6];
                description.text = internetDesc[6];
                break;
            case SystemLanguage.Russian:
                title.text = internetTitle[7];
                description.text = internetDesc[7];
                break;
            default:
                title.text = internetTitle[0];
                description.text = internetDesc[0];
                break;
        }
    }

    public void GotIt()
    {
        FindObjectOfType<AppLauncher>().TryAgain();
        Destroy(gameObject);
    }

    private void Update()
    {
        // The text truncates the remaining time; for example, 9.7 s shows "9". The frame that
        // crosses zero shows "0" once, and the next frame clears it and enables the button.
        if(coolDown > 0)
        {
            coolDown -= Time.deltaTime;
            buttonText.text = ((int)coolDown).ToString();
        }else
        {
            buttonText.text = string.Empty;
            gotIt.Interactable = true;
        }
    }
}
