/*
 * Binds one CheatManager entry to a row of UI. Init stores the entry and builds its label. For
 * property cheats it also shows the input field, filled with the property's current value.
 * ActivateCheat then dispatches on the stored cheat type: a method cheat is called directly, and
 * for a property cheat the field's text is converted to the property's type before it is assigned.
 * Init must run before ActivateCheat, since both read the stored entry.
 */
using System;
using System.Reflection;
using TMPro;
using UI;
using UnityEngine;


public class CheatContent : MonoBehaviour
{
    CheatManager.CheatInfo cheatInfo;

    public TextMeshProUGUI text;
    public UInputField inputField;

    public void Init(CheatManager.CheatInfo cheatInfo)
    {
        this.cheatInfo = cheatInfo;
        
        string label = cheatInfo.cheatAttribute.CheatName;
        // Shortcut suffix: with CheatKey C and modifier LeftAlt the label becomes "Toggle Cheat
        // Panel(LeftAlt+C)"; a modifier without a key adds nothing.
        if (cheatInfo.cheatAttribute.CheatKey != KeyCode.None &&
            cheatInfo.cheatAttribute.CheatModifierKey != KeyCode.None)
        {
            label += $"({cheatInfo.cheatAttribute.CheatModifierKey}+{cheatInfo.cheatAttribute.CheatKey})";
        }
        else if (cheatInfo.cheatAttribute.CheatKey != KeyCode.None)
        {
            label += $"({cheatInfo.cheatAttribute.CheatKey})";
        }

        text.text = label;

        // Only property cheats activate the input field here, and its text starts as the current
        // value's ToString.
        if (cheatInfo.cheatType == CheatManager.ECheatType.Property)
        {
            inputField.gameObject.SetActive(true);
            var property = (CheatManager.PropertyCheatInfo)cheatInfo;
            inputField.Input.text = property.GetValue()
                .ToString();
        }
    }

    public void ActivateCheat()
    {
        switch (cheatInfo.cheatType)
        {
            case CheatManager.ECheatType.Method:
                ((CheatManager.MethodCheatInfo)cheatInfo).Execute();
                break;
            case CheatManager.ECheatType.Property:
                ExecutePropertyCheat();
                break;
        }
    }

    void ExecutePropertyCheat()
    {
        object param = null;
        PropertyInfo propertyInfo = ((CheatManager.PropertyCheatInfo)cheatInfo).propertyInfo;
        
        // Text is converted only for string, int, float and bool properties; any other type leaves
        // param null. Parse throws on text that is not a number, and a bool is true only for
        // "true" in any letter case.
        if (propertyInfo.PropertyType == typeof(string))
            param = inputField.Input.text;
        else if (propertyInfo.PropertyType == typeof(int))
            param = Int32.Parse(inputField.Input.text);
        else if (propertyInfo.PropertyType == typeof(float))
            param = Single.Parse(inputField.Input.text);
        else if (propertyInfo.PropertyType == typeof(bool))
            param = inputField.Input.text.ToLower() == "true";

        ((CheatManager.PropertyCheatInfo)cheatInfo).Execute(param);
    }
}
