/*
 * On a tap or left click, toggles short exposure when it lands in the lower half of the screen and
 * triggers auto focus when it lands in the upper half.
 */
using ZapparNative;
using UnityEngine;

public class TriggerAutoFocus : MonoBehaviour
{
    void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            if (Input.mousePosition.y < Screen.height * 0.5)
            {
                Debug.Log("Toggling short exposure");
                ZS.zs_toggleShortExposure();
            }
            else
            {
                Debug.Log("Triggering auto focus");
                ZS.zs_triggerAutoFocus();
            }
        }
    }
}
