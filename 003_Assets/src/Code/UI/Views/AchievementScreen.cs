/*
 * Fills a fixed set of achievement rows from AchievementManager's sorted list, where index i
 * selects the same row in every serialized array, and switches finished rows to a claimable or
 * claimed panel. A claim button press finds its row from the row object's name, claims the
 * matching player achievement and credits its reward. It then redraws the row and the currency,
 * and saves both player and achievement data. The back button is debounced by waitMash, which
 * Update counts down.
 */
using UnityEngine;
using TMPro;
using HeroVisionCore.Engine.Achievement;
using UnityEngine.UI;


/// <summary>
/// This class handle the entire Achievement screen.
/// </summary>
using UnityEngine.EventSystems;

public class AchievementScreen : UI.View
{
    // referenced variables
    private AchievementProgression[] playerAchievement;

    [SerializeField] private TextMeshProUGUI[] txtDescs;
    [SerializeField] private TextMeshProUGUI[] txtTitle;

    [SerializeField] private Image[] progressionBars;
    [SerializeField] private TextMeshProUGUI[] txtProgressions;
    [SerializeField] private TextMeshProUGUI[] txtNumbers;
    [SerializeField] private GameObject[] progressionBar_fulls;
    [SerializeField] private GameObject[] progressionBar_Claimeds;
    [SerializeField] private TextMeshProUGUI currency;
    [SerializeField] private Audio.AudioItem claimSound;
    /// <summary>
    /// Back presses are ignored for the first 0.3 s and for 1 s after each accepted press.
    /// </summary>
    float waitMash = 0.3f;

    /// <summary>
    /// Back Callaback method for back button
    /// </summary>
    public void BackPressed()
    {
        if (waitMash > 0f)
            return;
        waitMash = 1f;

        
        UI.UIManager.ShowView<HomeScreen>(UI.ViewLayers.Main, null);
        Manager<GameManager>.Instance.PlayCloseTapSound();
    }

    /// <summary>
    /// Initialize the Achievement screen with view informations.
    /// </summary>
    /// <param name="viewInfo">View info dictionnary.</param>
    public override void Init(UI.IViewInfo viewInfo)
    {
        base.Init(viewInfo);
        FillAchievement();
        currency.text = Manager<PlayerManager>.Instance.PlayerInformation.Currency.ToString();
    }

    /// <summary>
    /// Method that fill the ui depending on the player achievements.
    /// </summary>
    public void FillAchievement()
    {
        playerAchievement = Manager<AchievementManager>.Instance.AchievementSort();
        // The row count comes from progressionBars; every other row array and the sorted list must
        // have at least as many entries.
        for (int i = 0; i < progressionBars.Length; i++)
        {
            txtTitle[i].text = Manager<AchievementManager>.Instance.getTitle(playerAchievement[i].Order);
            txtDescs[i].text = Manager<AchievementManager>.Instance.getDescription(playerAchievement[i].Order);
            // The float cast avoids integer division: 3 of 4 gives 0.75, not 0. A TotalExpected of
            // 0 yields infinity or NaN, which never equals 1.
            progressionBars[i].fillAmount = (float) playerAchievement[i].Progression / playerAchievement[i].TotalExpected;
            txtProgressions[i].text = playerAchievement[i].Progression + " / " + playerAchievement[i].TotalExpected;
            txtNumbers[i].text = playerAchievement[i].Reward.ToString();
            // Only an exact match counts as complete: 5 of 5 gives 1, while 6 of 5 gives 1.2 and
            // takes neither branch.
            if (progressionBars[i].fillAmount == 1)
            {
                if (playerAchievement[i].Claimed)
                {
                    progressionBar_Claimeds[i].SetActive(true);
                    progressionBar_Claimeds[i].GetComponentInChildren<TextMeshProUGUI>().text = txtNumbers[i].text;
                    // Hides the bar's parent object and clears the count text, leaving only the
                    // claimed panel with its reward.
                    progressionBars[i].transform.parent.gameObject.SetActive(false);
                    txtProgressions[i].text = string.Empty;
                    progressionBar_Claimeds[i].GetComponentInChildren<UI.UButton>().gameObject
                        .GetComponentInChildren<Image>().gameObject.SetActive(false);
                }
                else
                {
                    progressionBar_fulls[i].SetActive(true);
                    // The full panel needs a child named Currency holding the reward label.
                    progressionBar_fulls[i].transform.Find("Currency").GetComponentInChildren<TextMeshProUGUI>().text
                        = txtNumbers[i].text;
                }
            }
        }
    }

    /// <summary>
    /// Claim the current Achievement reward
    /// </summary>
    public void ClaimClick()
    {
        var rowName = EventSystem.current.currentSelectedGameObject.gameObject.transform.parent.parent.name;

        // The last two characters of the row name are parsed as the index, so a name ending in 07
        // selects row 7; an ending that is not two digits throws.
        var rowIndex = int.Parse(rowName.Substring((rowName.Length - 2)));
        foreach (var achievement in Manager<AchievementManager>.Instance.AchievementsList.PlayerAchivements)
        {
            // The sorted row entry is matched to the stored achievement by Descriptif; the loop
            // stops at the first match, so only one reward is credited.
            if (achievement.Descriptif == playerAchievement[rowIndex].Descriptif)
            {
                achievement.Claim();
                Manager<PlayerManager>.Instance.PlayerInformation.AddCurrency(achievement.Reward);
                break;
            }
        }
        
        Audio.AudioManager.Play(claimSound);

        // Puts the row into the same claimed state that FillAchievement builds for achievements
        // already claimed.
        progressionBar_Claimeds[rowIndex].SetActive(true);
        progressionBar_Claimeds[rowIndex].GetComponentInChildren<UI.UButton>().gameObject.GetComponentInChildren<Image>().gameObject.SetActive(false);
        progressionBar_Claimeds[rowIndex].GetComponentInChildren<TextMeshProUGUI>().text = txtNumbers[rowIndex].text;
        progressionBar_fulls[rowIndex].SetActive(false);
        progressionBars[rowIndex].transform.parent.gameObject.SetActive(false);
        txtProgressions[rowIndex].text = string.Empty;
        currency.text = Manager<PlayerManager>.Instance.PlayerInformation.Currency.ToString();
        Manager<PlayerManager>.Instance.PlayerInformation.Save();
        Manager<AchievementManager>.Instance.SaveAchievement();
    }
    
    void Update()
    {
        if (waitMash > 0f)
        {
            waitMash -= Time.deltaTime;
        }
    }
}
