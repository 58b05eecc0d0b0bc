/*
 * Turns up to eight typed digits into a DD/MM/YYYY date, showing the slashes and the rest of the
 * mask while the user types. The done button is enabled only for a real calendar date. The user
 * counts as old enough when that date lies more than 13 average years before today, and this
 * decides what the done button does.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UI;

public class AgeGatePopup : UI.View
{
    [SerializeField] private TMP_InputField text;
    [SerializeField] private TextMeshProUGUI placeholder;
    [SerializeField] private TextMeshProUGUI viewText;
    [SerializeField] private UButton done;

    private TouchScreenKeyboard keyboard;
    private string date;
    private int dateLenght;
    private bool isOldEnough;
    public void OnValueChanged()
    {
        // When the text grows past eight characters, the newest one is dropped.
        if (dateLenght < text.text.Length)
        {
            if (dateLenght == 8)
            {
                text.text = text.text.Remove(text.text.Length - 1);
            }
        }

        dateLenght = text.text.Length;
        done.Interactable = false;
        viewText.text = text.text;
        // Inserting at 4 before 2 keeps the second index unshifted: 01022010 becomes 0102/2010,
        // then 01/02/2010.
        if (text.text.Length >= 4)
        {
            viewText.text = viewText.text.Insert(4, "/");
        }
        if (text.text.Length >= 2)
        {
            viewText.text = viewText.text.Insert(2, "/");
        }
        placeholder.text = viewText.text;
       // The mask fills the untyped part: 010 shows as 01/0, so the placeholder reads 01/0M/YYYY.
       if (dateLenght < 8)
            placeholder.text = placeholder.text.Insert(viewText.text.Length, "DD/MM/YYYY".Remove(0, viewText.text.Length));
        else if (dateLenght == 8)
        {
            // int.Parse throws on anything but digits, so the field must hold digits only.
            int day = int.Parse(viewText.text.Substring(0,2));
            if (day > 31)
                return;

            int month = int.Parse(viewText.text.Substring(3, 2));
            if (month > 12)
                return;


            int year = int.Parse(viewText.text.Substring(6, 4));


            if (day == 0 || month == 0 || year == 0)
                return;

            if (day > DateTime.DaysInMonth(year, month))
                return;

            DateTime resultDate = new DateTime(year, month, day);
            // 13 years of 365.25 days is 4748.25 days; a date that recent or later means not old
            // enough.
            if (DateTime.Today - resultDate <= TimeSpan.FromDays(365.25f * 13f))
                isOldEnough = false;
            else
                isOldEnough = true;

            done.Interactable = true;
        }
    }

    public void DoneClicked()
    {
        if (isOldEnough)
        {
            Application.OpenURL("https://shop.example/en/store/item");
        }
        else
        {
            Manager<GameManager>.Instance.BlockAgeGate(true);
        }
        UI.UIManager.CloseView(this);
    }
    public void CancelClicked()
    {
        UI.UIManager.CloseView(this);
    }
}
