/*
 * Toggles join the group when enabled or when turned on. Each one turned on makes NotifyToggleOn
 * switch off every other toggle that is on.
 */
using System.Collections.Generic;
using UnityEngine;

// Keeps at most one of its toggles on.
public class UToggleButtonGroup : MonoBehaviour
{
    private readonly List<UToggleButton> toggles = new List<UToggleButton>();

    public void RegisterToggle(UToggleButton toggle)
    {
        if (!toggles.Contains(toggle))
        {
            toggles.Add(toggle);
        }
        toggle.Group = this;
    }

    public void NotifyToggleOn(UToggleButton toggle)
    {
        RegisterToggle(toggle);
        foreach (var other in toggles)
        {
            if (other != toggle && other != null && other.ToggleState)
            {
                // Setting false does not notify the group, so this loop does not recurse.
                other.ToggleState = false;
            }
        }
    }

    public void SetAllTogglesOff()
    {
        foreach (var toggle in toggles)
        {
            if (toggle != null)
            {
                toggle.ToggleState = false;
            }
        }
    }
}
