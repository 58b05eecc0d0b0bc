/*
 * Opens the cheat panel after a burst of quick inputs. Update passes every key or mouse-button
 * press to OnTouch. OnTouch counts presses that each come within clickDelay seconds of the
 * previous one, and on reaching triggerTouchCount it instantiates the panel prefab as a child
 * while listenTouch is set. CheatPopup turns listenTouch off while it is shown and back on when
 * hidden. On Start the object destroys itself when CheatManager has cheats disabled.
 */
using UnityEngine;

public class CheatMode : MonoBehaviour {

    int touchCount;
    float lastInputTime = -1;

    [SerializeField]
    int triggerTouchCount = 3;
    [SerializeField]
    float clickDelay = 0.5f;

    CheatPopup cheatPopup;

    [DefaultPrefab("Framework5/Prefabs/Cheat/CheatPanel")]
    public GameObject cheatPanelPrefab;
    GameObject cheatPanelInstance;
    public bool listenTouch = true;

    void Start()
    {
        if (!Manager<CheatManager>.Instance.cheatManagerEnabled)
            Destroy(transform.gameObject);
        
    }

    void Update () {
        if (Input.anyKeyDown) OnTouch();
    }

    void OnTouch()
    {
        // With clickDelay 0.5 and triggerTouchCount 3, presses at 0.0, 0.3 and 0.6 count 1, 2, 3
        // and open the panel; a press at 1.2 instead of 0.6 would reset the count to 1 and start a
        // new burst.
        if (lastInputTime != -1)
        {
            if (Time.time - lastInputTime < clickDelay)
            {
                touchCount += 1;
                lastInputTime = Time.time;
                if (touchCount >= triggerTouchCount)
                {
                    if (listenTouch)
                    {
                        ToggleCheatPanel();
                    }
                    // The count is reset even when listenTouch is off, so a suppressed burst does
                    // not carry over.
                    touchCount = 0; 
                }
            }

            else
            {
                lastInputTime = Time.time;
                touchCount = 1; 
            }
        }
        else
        {
            lastInputTime = Time.time;
            touchCount += 1;
        }
    }

    public void StopTouchListener()
    {
        listenTouch = false;
    }

    public  void StartTouchListener()
    {
        listenTouch = true;
    }

    void ToggleCheatPopup()
    {
        if (!cheatPopup.IsEnabled)
            cheatPopup.ShowPopup();

        else
            cheatPopup.HidePopup();

    }

    public void ToggleCheatPanel()
    {
        if (cheatPanelPrefab == null)
            return;

        // Creates the panel only once; while it exists further calls do nothing, and
        // DestroyCheatPanel clears the reference so the next burst can create it again.
        if (cheatPanelInstance == null)
        {
            cheatPanelInstance = Instantiate(cheatPanelPrefab);
            cheatPanelInstance.transform.parent = transform;
        }
    }

    public void DestroyCheatPanel()
    {
        Destroy(cheatPanelInstance);
        cheatPanelInstance = null;
    }
}
