/*
 * Swaps which podium figure is visible: each switch hides the one in currentPodium, then shows and
 * records the next.
 */
using UnityEngine;

public class ChangeFigures : MonoBehaviour
{
    [SerializeField]
    private GameObject bumblebee;

    [SerializeField]
    private GameObject hand;

    [SerializeField]
    private GameObject repairToken;

    [SerializeField]
    private GameObject damageToken;

    private GameObject currentPodium;

    private void Start()
    {
        // Bumblebee becomes the default only if no switch or InitLab call has already set a
        // figure.
        if (currentPodium != null)
        {
            return;
        }
        currentPodium = bumblebee;
    }

    public void ChangeToIronMan()
    {
        if (currentPodium != null)
        {
            currentPodium.SetActive(false);
        }
        bumblebee.SetActive(true);

        // Resets the figure's rotation to Euler(-90, -180, 0) each time it is shown.
        bumblebee.transform.rotation = Quaternion.Euler(-90, -180, 0);
        currentPodium = bumblebee;
    }

    public void ChangeToHand()
    {
        // Assumes currentPodium is already set by Start, InitLab or an earlier switch.
        currentPodium.SetActive(false);
        hand.SetActive(true);
        currentPodium = hand;
    }

    public void ChangeToRepairToken()
    {
        currentPodium.SetActive(false);
        repairToken.SetActive(true);
        currentPodium = repairToken;
    }

    public void ChangeToDamageToken()
    {
        currentPodium.SetActive(false);
        damageToken.SetActive(true);
        currentPodium = damageToken;
    }

    public void InitLab()
    {
        // Starts the lab with the hand shown; only bumblebee is hidden, not whatever else was
        // active.
        bumblebee.SetActive(false);
        hand.SetActive(true);
        currentPodium = hand;
    }
}
