/*
 * Lists power-ups as a row of spawned items beside a detail panel for the selected one. Item taps
 * and the arrow buttons both go through PowerUpSelected, which keeps one item highlighted and
 * refreshes the panel. Only the arrows also scroll the row, through UpdatePosition, relative to
 * the baseVector reference that Update captures.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Localization;
using UI;

public class PowerupsPopup : View
{
	// VARIABLES ******************************************************************************
	[SerializeField] PowerUpsInfo[] powerUpsInfos;

	[SerializeField] private RawImage selectedPowerUpIcon;
	[SerializeField] private TextMeshProUGUI selectedPowerUpTitle;
	[SerializeField] private TextMeshProUGUI selectedPowerUpDescription;
	[SerializeField] private GameObjectRef powerUpItem;

	[SerializeField] private Transform container;
	[SerializeField] private ScrollRect scroll;

	/// <summary>
	/// -1 means nothing is selected yet, so the first selection has nothing to unselect.
	/// </summary>
	private int currentSelected = -1;
	private List<PowerUpItem> powerUps = new List<PowerUpItem>();
	private int totalPowerUps;
	private Vector3 baseVector = Vector3.zero;
	private Vector3 baseVectortemp = Vector3.zero;

	private bool isArrowSelectionPressed;

	// EVENTS FUNCTIONS ***********************************************************************
	public void BackPressed()
	{
		Manager<GameManager>.Instance.PlayCloseTapSound();
		UIManager.ShowView<SettingsScreen>(UI.ViewLayers.Main);
	}

	public void PreviousPressed()
	{
		if (currentSelected == 0)
			return;

		PowerUpSelected(currentSelected - 1);
		UpdatePosition();
	}

	public void NextPressed()
	{
		if (currentSelected == powerUpsInfos.Length - 1)
			return;

		PowerUpSelected(currentSelected + 1);
		UpdatePosition();
	}
	
	// METHODS ********************************************************************************
	public override void Init(IViewInfo viewInfo)
	{
		base.Init(viewInfo);

		for (int i = 0; i < powerUpsInfos.Length; i++) {
			GameObject go = Instantiate((GameObject)powerUpItem, container, false);
			PowerUpItem item = go.GetComponent<PowerUpItem>();
			item.Init(i, powerUpsInfos[i].iconNormal, powerUpsInfos[i].iconSelected);
			item.OnPowerUpSelected += PowerUpSelected;
			powerUps.Add(item);
		}

		PowerUpSelected(0);
		// The container is pushed far right and its position snapshotted; Update compares against
		// this snapshot to find the first frame the scroll view is at rest.
		container.transform.Translate(Vector3.right * 9999);
		baseVectortemp = container.transform.localPosition;
		baseVector = baseVectortemp;
	}

	private void PowerUpSelected(int id) {
		// Reselecting the current item does nothing, so repeated taps neither replay Selected nor
		// reset the panel.
		if (currentSelected == id)
			return;

		if (currentSelected != -1)
			powerUps[currentSelected].UnSelect();
		currentSelected = id;
		powerUps[currentSelected].Selected();

		ShowPowerInfo();
	}

	private void Update() {
		// Holds only while baseVector still equals the Init snapshot. On the first frame with zero
		// scroll velocity it stores the container position plus 360 on x, after which the test no
		// longer matches.
		if (baseVector == baseVectortemp && scroll.velocity == Vector2.zero) {
			baseVector = container.transform.localPosition;
			baseVector.x += 360f;
		}
	}

	private void UpdatePosition()
	{
		// Cases 0 and 1 take precedence over the end checks. With Screen.width 1080 and eight
		// items, index 0 or 1 gives baseVector.x - 360, index 3 gives - 540, index 6 gives - 720
		// and index 7 gives - 790; y and z become 0.
		switch (currentSelected) {
			case 0:
				container.transform.localPosition = new Vector3(baseVector.x - Screen.width / 2f + ((currentSelected + 1) * 180), 0, 0);
				break;
			case 1:
				container.transform.localPosition = new Vector3(baseVector.x - Screen.width / 2f + ((currentSelected) * 180), 0, 0);
				break;
			default:
				if (currentSelected == powerUps.Count - 2) {
					container.transform.localPosition = new Vector3(baseVector.x + Screen.width / 2f - ((currentSelected + 1) * 180), 0, 0);
				} else if (currentSelected == powerUps.Count - 1) {
					container.transform.localPosition = new Vector3(baseVector.x + Screen.width / 2f - ((currentSelected) * 180) - 70, 0, 0);
				} 
				else {
					container.transform.localPosition = new Vector3(baseVector.x - ((currentSelected) * 180), 0, 0);
				}
				break;
		}
	}

	private void ShowPowerInfo() {
		selectedPowerUpIcon.texture = powerUpsInfos[currentSelected].iconSelected;
		selectedPowerUpTitle.text = powerUpsInfos[currentSelected].powerUpName;
		selectedPowerUpDescription.text = powerUpsInfos[currentSelected].powerUpDescription;
	}

	// SERIALIZED CLASSES *********************************************************************
	[System.Serializable]
	public class PowerUpsInfo
	{
		public TextID powerUpName;
		public TextID powerUpDescription;
		public Texture iconNormal;
		public Texture iconSelected;
	}
}
