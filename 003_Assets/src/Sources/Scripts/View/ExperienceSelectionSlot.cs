/*
 * Displays one save slot in a slot-picker list, switching between an empty and a filled layout
 * depending on whether progression data exists for its ProgressionId. Awake caches the progression
 * module. Init then fills the two-digit slot label, decides whether the slot is empty and, for
 * filled slots, reads the gameplay and player save files to show level, difficulty and currency.
 * Select and delete clicks are forwarded through events, and both are ignored while the waitMash
 * timer is still positive; Update counts that timer down outside screen transitions.
 * DeleteProgression resets the save and re-runs Init to refresh the slot.
 */
using System;
using HeroVisionCore.Engine.Progression;
using HeroVisionCore.Engine.Save;
using Localization;
using TMPro;
using UI;
using UnityEngine;
using Utils;

public class ExperienceSelectionSlot : MonoBehaviour
{
    [SerializeField]
    private GameObject emptySlot;
    [SerializeField]
    private GameObject activeSlot;
    [SerializeField]
    private TextMeshProUGUI slotNumberEmptyText;
    [SerializeField]
    private TextMeshProUGUI slotNumberText;
    [SerializeField]
    private TextMeshProUGUI levelText;
    [SerializeField]
    private TextMeshProUGUI levelType;
    [SerializeField]
    private TextMeshProUGUI curencyText;

    #region LOCATION

        [SerializeField]
        private TextID textLevel = new TextID();
        [SerializeField]
        private TextID textNormal = new TextID();
        [SerializeField]
        private TextID textMedium = new TextID();
        [SerializeField]
        private TextID textHard = new TextID();

    #endregion

        
    public delegate void DeleteEventHandler(ExperienceSelectionSlot selectionSlot, string id);
    public event DeleteEventHandler OnDelete;
    public event Action<ProgressionId, int> onSelect;
    private IProgressionModule progressionModule;
    private bool slotIsEmpty;
    private ProgressionId progressionId;

    private int slotNumber;

    /// <summary>
    /// Input lock timer in seconds. Clicks are ignored until Update has counted it below zero, so
    /// the slot rejects taps for the first 0.6 s on screen and for 1 s after each selection.
    /// </summary>
    private float waitMash = 0.6f;

    public bool SlotIsEmpty { get { return slotIsEmpty; } }

    private void Awake()
    {
        progressionModule = HeroCore.ProgressionModule;
    }

    /// <summary>
    /// Depends on Awake having already cached progressionModule. It can be called again to redraw
    /// the slot after the save changes, as DeleteProgression does.
    /// </summary>
    public void Init(ProgressionId progressionId, int slotNumber)
    {
        // Default difficulty label; SetSaveInfo overwrites it only for filled slots with readable
        // gameplay data.
        levelType.text = textNormal.ToString();

        this.slotNumber = slotNumber;
        // Pads to two digits, so 7 becomes "07" and 12 stays "12".
        string slotNumberLabel = slotNumber < 10 ? "0" + slotNumber.ToString() : slotNumber.ToString();
        slotNumberEmptyText.text = slotNumberLabel;
        slotNumberText.text = slotNumberLabel;

        this.progressionId = progressionId;
        // A slot counts as filled only when the progression module reports "progression" data for
        // this id.
        slotIsEmpty = !progressionModule.ProgressionDataExists(progressionId, "progression");

        SetActiveObject();
        SetSaveInfo();
    }

    private void SetActiveObject()
    {
        HideAllSubObject();
        if (slotIsEmpty)
        {
            emptySlot.SetActive(true);
        }
        else 
        {
            activeSlot.SetActive(true);
        }
    }

    /// <summary>
    /// Passes the slot number as a string id rather than the ProgressionId. Unlike selection, it
    /// does not restart the lock timer.
    /// </summary>
    public void OnDeleteClicked()
    {
        if (waitMash > 0)
            return;

        if (OnDelete != null)
            OnDelete.Invoke(this, slotNumber.ToString());
    }

    public void DeleteProgression()
    {
        progressionModule.ResetProgression(progressionId);
        // Re-running Init recomputes emptiness and redraws every label from the reset save.
        Init(progressionId, slotNumber);

        Manager<AnalyticManager>.Instance.AnalyticEvent("slot-deleted", "slot-deleted", "deleted");
    }

    public void OnSlotSelected()
    {
        if (waitMash > 0)
            return;

        // Locks the slot for one second so repeated taps don't fire onSelect more than once.
        waitMash = 1;

        if (onSelect != null)
        {
            onSelect.Invoke(progressionId, slotNumber);
        }
    }

    private void HideAllSubObject()
    {
        emptySlot.SetActive(false);
        activeSlot.SetActive(false);
    }

    private void SetSaveInfo()
    {
        if(slotIsEmpty)
            return;

        ISaveHandle saveHandle = progressionModule.GetProgressionSaveHandle(progressionId);

        GameplayData gameplayData;
        // Level defaults to "01" and currency to "0", so a filled slot whose files are missing or
        // unreadable still shows values.
        levelText.text = textLevel.ToString().Replace("{0}", "01");
        if (saveHandle.FileExists(Manager<GameManager>.Instance.GameplayDataFileName))
        {
            gameplayData = saveHandle.LoadTextFile<GameplayData>(Manager<GameManager>.Instance.GameplayDataFileName);
            if (gameplayData != null)
            {
                // Uses the same two-digit padding as the slot label, e.g. level 3 shows as "03".
                levelText.text = textLevel.ToString().Replace("{0}",gameplayData.currentLevel < 10 ? "0" + gameplayData.currentLevel.ToString() : gameplayData.currentLevel.ToString());

                // Unknown difficulty values fall back to the normal label.
                switch (gameplayData.difficulty)
                {
                    case GameManager.Difficulty.NORMAL:
                        levelType.text = textNormal.ToString();
                        break;
                    case GameManager.Difficulty.MEDIUM:
                        levelType.text = textMedium.ToString();
                        break;
                    case GameManager.Difficulty.HARD:
                        levelType.text = textHard.ToString();
                        break;
                    default:
                        levelType.text = textNormal.ToString();
                        break;
                }

            }

        }

        curencyText.text = "0";
        PlayerData playerData;
        if (saveHandle.FileExists(Manager<GameManager>.Instance.PlayerDataFileName))
        {
            playerData = saveHandle.LoadTextFile<PlayerData>(Manager<GameManager>.Instance.PlayerDataFileName);

            if (playerData != null)
                curencyText.text = playerData.numberCurency.ToString();
        }



    }

    /// <summary>
    /// The timer is frozen while the UI is transitioning, so the lock lasts its full time once the
    /// screen is visible.
    /// </summary>
    private void Update()
    {
        if (UIManager.Transitioning)
            return;

        waitMash -= Time.deltaTime;
    }

}
