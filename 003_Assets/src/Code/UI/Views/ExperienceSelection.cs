/*
 * Builds one selectable slot per progression id, numbered from 1, and forwards a chosen slot to
 * GameManager after a tap sound. A delete request from a slot opens a confirmation prompt naming
 * the slot's id. Confirming deletes that slot's progression and cancelling just closes the prompt;
 * both hide it 0.2 s later. Selection and delete requests share the waitMash delay that Update
 * counts down.
 */
using System.Collections;
using System.Collections.Generic;
using HeroVisionCore.Engine.Progression;
using UI;
using UnityEngine;
using TMPro;

public class ExperienceSelection : View
{
	[SerializeField] private GameObject experienceEntryPrefab;
	[SerializeField] private GameObject deleteEntryPrompt;
	[SerializeField] private TMPro.TextMeshProUGUI deleteText;
	[SerializeField] private Transform experienceSlotContainer;
	[SerializeField] private Audio.AudioItem deleteSound;
	
	private ProgressionId[] allProgressionId;
	private IProgressionModule progressionModule;
	private List<ExperienceSelectionSlot> slotList;
	private ExperienceSelectionSlot slotToDelete;

	/// <summary>
	/// Starts true so confirm and cancel do nothing until Delete opens the prompt and arms them;
	/// each arming allows one press.
	/// </summary>
	private bool isDeleteButtonPressed = true;
	
	float waitMash = 0.1f;
	public Localization.TextID textDelete = new Localization.TextID();

	private void Awake()
	{
		progressionModule = HeroCore.ProgressionModule;
		slotList = new List<ExperienceSelectionSlot>();
	}

	public override void OnDestroy()
	{
		base.OnDestroy();
		// Unsubscribes onSelect from each slot before destroying its GameObject, then drops the
		// references this view holds.
		foreach (var slot in slotList)
		{
			slot.onSelect -= OnSelect;
			Destroy(slot.gameObject);
		}

		slotList.Clear();
		slotList = null;
		progressionModule = null;
		experienceEntryPrefab = null;
		experienceSlotContainer = null;
	}

	public override void Init(IViewInfo viewInfo)
	{
		bool allSlotIsEmpty = true;
        //send the language used to analytics
        if(Preference.ActiveProfile.HasKey("LOCALE"))
        {
            // Runs only when the active profile stores a LOCALE, and tags the language under the
            // attribute key language.
            string language =  Preference.ActiveProfile.GetValue<string>("LOCALE");
            Dictionary<string,string> attributes = new Dictionary<string, string>();
            attributes.Add("language",language);
            Manager<AnalyticManager>.Instance.tagEventWithAttributes("experience-language-played",attributes);
        }

		deleteEntryPrompt.SetActive(false);
		allProgressionId = progressionModule.AllProgressionIds;
		for (int i = 0; i < allProgressionId.Length; i++)
		{
			GameObject entry = Instantiate(experienceEntryPrefab, experienceSlotContainer, false);
			ExperienceSelectionSlot slot = entry.GetComponent<ExperienceSelectionSlot>();
			slot.onSelect += OnSelect;
			slot.OnDelete += Delete;
			// Slot numbers are 1-based, so the first progression id gets slot 1.
			slot.Init(allProgressionId[i], i + 1);
			slotList.Add(slot);
			if (!slot.SlotIsEmpty) allSlotIsEmpty = false;
		}
		
		//at this point we confirm that the application is properly configured and the user has selected a language
		//so we can remove the bumbleBee menu scene if is still being used
		Manager<GameManager>.Instance.RemoveMenuScene();
	}

	public void EndWait()
	{
		// Needs Init to have filled allProgressionId; it selects the first progression id with
		// slot number 0, whereas slots pass numbers from 1.
		Manager<GameManager>.Instance.OnProgressionSelected(allProgressionId[0], 0);
	}

	public void OnDeletePressed()
	{
		if (isDeleteButtonPressed)
			return;

		Audio.AudioManager.Play(deleteSound);

		// Disarmed before deleting so a second tap cannot delete again; slotToDelete is then
		// cleared until the next Delete.
		isDeleteButtonPressed = true;
		slotToDelete.DeleteProgression();
		slotToDelete = null;
		StartCoroutine(WaitEndAnim());
	}

	public void OnCancelDeletePressed()
	{
		if (isDeleteButtonPressed)
			return;

		isDeleteButtonPressed = true;
		Manager<GameManager>.Instance.PlayCloseTapSound();
		StartCoroutine(WaitEndAnim());
	}

	IEnumerator WaitEndAnim()
	{
		yield return Yielders.WaitForSeconds(.2f);
		deleteEntryPrompt.SetActive(false);
	}
	
	private void Update()
	{
		if (waitMash > 0f)
		{
			waitMash -= Time.deltaTime;
		}
	}

	void OnSelect(ProgressionId progressionId, int slotNumber)
	{
		// After an accepted selection or delete request, both kinds are ignored for 1 s.
		if (waitMash > 0f)
			return;
		waitMash = 1f;

		Manager<GameManager>.Instance.PlayTapSound();
		Manager<GameManager>.Instance.OnProgressionSelected(progressionId, slotNumber);
	}

	private void Delete(ExperienceSelectionSlot selectionSlot, string id)
	{
		if (waitMash > 0f)
			return;
		waitMash = 1f;

		Manager<GameManager>.Instance.PlayTapSound();
		slotToDelete = selectionSlot;
		// Fills the textDelete pattern with the slot's id.
		deleteText.text = string.Format(textDelete, id);
		isDeleteButtonPressed = false;
		deleteEntryPrompt.SetActive(true);
	}
}
