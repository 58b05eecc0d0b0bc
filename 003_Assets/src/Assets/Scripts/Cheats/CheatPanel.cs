/*
 * Holds cheat row prefabs and declares the LeftAlt+C "Toggle Cheat Panel" cheat for CheatManager's
 * scan.
 */
using UnityEngine;

public class CheatPanel : MonoBehaviour {


    public GameObject cheatContentPrefab;
    public GameObject cheatContent;


    [Cheat("Toggle Cheat Panel", KeyCode.C, KeyCode.LeftAlt)]
    public static void ToggleCheatPanel()
    {
    }
}
