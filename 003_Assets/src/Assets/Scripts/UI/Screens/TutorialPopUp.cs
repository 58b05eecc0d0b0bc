/*
 * Shows a tutorial card whose title and description are chosen by the public step value, and hides
 * it again when the got-it button plays its tap sound.
 */
using Localization;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class TutorialPopUp : MonoBehaviour {

	[SerializeField] private TextMeshProUGUI description;
	[SerializeField] private TextMeshProUGUI title;

	public int step;

	public TextID weaponDesc = new TextID();
	public TextID armorDesc = new TextID();
	public TextID token1Desc = new TextID();
	public TextID token2Desc = new TextID();
	public TextID upgradeDesc = new TextID();
	public TextID labDesc = new TextID();

	public TextID weaponTitle = new TextID();
	public TextID armorTitle = new TextID();
	public TextID token1Title = new TextID();
	public TextID token2Title = new TextID ();
	public TextID upgradeTitle = new TextID();
	public TextID labTitle = new TextID ();

	public void NextStep() {
		// Only the odd steps 1 to 9 and step 0 have texts, from lab down to weapon and then
		// upgrade. Any other step keeps the previous texts but still shows the popup.
		switch (step)
		{
			case 1:
				title.text = labTitle;
				description.text = labDesc;
				break;
			case 3:
				title.text = token2Title;
				description.text = token2Desc;
				break;
			case 5:
				title.text = token1Title;
				description.text = token1Desc;
				break;
			case 7:
				title.text = armorTitle;
				description.text = armorDesc;
				break;
			case 9:
				title.text = weaponTitle;
				description.text = weaponDesc;
				break;
			case 0:
				title.text = upgradeTitle;
				description.text = upgradeDesc;
				break;
		}
		
		gameObject.SetActive (true);
	}

	public void GotItPresses () {
		Manager<GameManager>.Instance.PlayTapSound ();
		gameObject.SetActive (false);
	}

}
