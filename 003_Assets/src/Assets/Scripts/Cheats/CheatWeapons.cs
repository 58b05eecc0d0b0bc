/*
 * Cheat buttons for weapon power-ups. UseWeapon maps a button index to a power-up id and creates
 * an instance of that template. UseAllInfinityStones toggles the hand-map listener's role-play
 * mode and mirrors the result in a flag that starts false. GetTextFromState maps a state to a
 * caption the opposite way from CheatPopup's buttons: true gives Deactivate.
 */
using HeroVisionCore.Engine;
using HeroVisionCore.Engine.Manager;
using HeroVisionCore.Engine.PowerUp;
using UnityEngine;
using UnityEngine.UI;

public class CheatWeapons : MonoBehaviour
{
    bool isUsingAllInfinityStones;
    
    public bool IsUsingAllInfinityStones => isUsingAllInfinityStones;

    void OnEnable()
    {
    }

    public void UseAllInfinityStones()
    {
        HandMapTargetListener.instance.ToggleRolePlay();
        // The flag is flipped locally rather than read back from the listener.
        isUsingAllInfinityStones = !isUsingAllInfinityStones;
        Debug.Log("RolePlay");
    }

    private string GetTextFromState(bool state)
    {
        return state ? CheatPopup.TXT_DISABLE : CheatPopup.TXT_ENABLE;
    }

    public void UseWeapon(int type)
    {
        string powerUpName;

        // Indices 0 to 5 each pick a level-0 power-up; any other value falls back to "auto0", the
        // same as 1.
        switch(type)
        {
            case 0:
                powerUpName = "allSpark0";
                break;
            case 1:
                powerUpName = "auto0";
                break;
            case 2:
                powerUpName = "beam0";
                break;
            case 3:
                powerUpName = "black0";
                break;
            case 4:
                powerUpName = "energon0";
                break;
            case 5:
                powerUpName = "super0";
                break;
            default:
                powerUpName = "auto0";
                break;
        }

        IPowerUp powerUpTemplate = HeroCore.PowerUpModule.GetPowerUpTemplate<PowerUpTemplate>(new PowerUpId(powerUpName));
        // The instance is created with true and not kept here.
        var powerUp = new PowerUpGroup.PowerUpInstance(powerUpTemplate, true);
    }
}
