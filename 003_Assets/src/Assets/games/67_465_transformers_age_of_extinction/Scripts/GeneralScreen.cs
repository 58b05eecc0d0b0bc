/*
 * Shows the panel with either the portrait at the general's index, clearing the quote, or the
 * quote with every portrait hidden. Deactivate hides the whole panel.
 */
using TMPro;
using UnityEngine;

/// <summary>
/// HUD panel of a Transformers general: shows the general's portrait, or a quote.
/// </summary>
public class GeneralScreen : MonoBehaviour
{
    [SerializeField]
    private GameObject[] portraits; // in GameplayManager.EGenerals order

    [SerializeField]
    private TextMeshProUGUI quoteText;

    public void Activate(GameplayManager.EGenerals general)
    {
        gameObject.SetActive(true);
        for (int i = 0; i < portraits.Length; i++)
        {
            // Null slots are skipped, so a general whose slot is empty or past the array's end
            // shows no portrait.
            if (portraits[i] != null)
                portraits[i].SetActive(i == (int)general);
        }
        quoteText.text = string.Empty;
    }

    public void Activate(string quote)
    {
        gameObject.SetActive(true);
        for (int i = 0; i < portraits.Length; i++)
        {
            if (portraits[i] != null)
                portraits[i].SetActive(false);
        }
        quoteText.text = quote;
    }

    public void Deactivate()
    {
        gameObject.SetActive(false);
    }
}
