/*
 * Runs a short countdown intro before play in one of three modes, each with its own GameObject and
 * Animator outro. A Set method activates the mode's object and starts its timer. Update then
 * counts the timer down each frame, refreshing the count text, playing the outro once near zero
 * and hiding the object about a second later. Once animationCompleted is set, Update does nothing
 * more.
 */
using TMPro;
using UI;
using UnityEngine;

public class GameIntroductionScreen : MonoBehaviour
{
    [SerializeField]
    private GameObject endless;

    [SerializeField]
    private GameObject simulation;

    [SerializeField]
    private GameObject stereo;

    [SerializeField]
    private TextMeshProUGUI stereoCount;

    [SerializeField]
    private TextMeshProUGUI endlessCount;

    private float simulationTime;
    private bool isInSimulation;
    private bool isInEndless;
    private bool isInStereo;

    private bool countdownCompleted;
    /// <summary>
    /// Shared countdown for both the stereo and the endless modes; it stays at -1 until one of them
    /// starts.
    /// </summary>
    private float endlessTime = -1;
    private bool animationCompleted;

    public void SetSimulation()
    {
        isInSimulation = true;
        simulation.SetActive(true);
        simulationTime = 2f;
    }

    public void SetEndless()
    {
        isInEndless = true;
        endless.SetActive(true);
        endlessTime = 4f;
    }

    public void SetStereo()
    {
        isInStereo = true;
        stereo.SetActive(true);
        stereoCount.text = "5";
        endlessTime = 6f;
    }

    void Update()
    {
        if (animationCompleted)
            return;

        // The branches are checked in this order, so if several modes were set only the first one
        // runs.
        if (isInSimulation)
        {
            simulationTime -= Time.deltaTime;

            // countdownCompleted keeps the outro to a single play. The object is hidden only after
            // the timer passes -1, which leaves about a second for the outro.
            if (simulationTime < 0 && !countdownCompleted)
            {
                countdownCompleted = true;
                simulation.GetComponent<Animator>().Play("ANIM_IntroductionSimulation-OUTRO");
            }
            else if (simulationTime < -1)
            {
                animationCompleted = true;
                simulation.SetActive(false);
            }
        }
        else if (isInStereo)
        {
            endlessTime -= Time.deltaTime;

            if (endlessTime > 1)
            {
                // The cast truncates, so 5.7 s shows "5"; starting from 6, the label counts 5 down
                // to 1.
                stereoCount.text = ((int)endlessTime).ToString();
            }
            else if (!countdownCompleted && endlessTime > 0)
            {
                countdownCompleted = true;
                stereo.GetComponent<Animator>().Play("ANIM_IntroductionEndless-OUTRO");
            }
            else if (endlessTime < -1)
            {
                animationCompleted = true;
                stereo.SetActive(false);
            }
        }
        else if (isInEndless)
        {
            endlessTime -= Time.deltaTime;

            if (endlessTime > 1)
            {
                endlessCount.text = ((int)endlessTime).ToString();
            }
            else if (endlessTime > 0)
            {
                // During the last second the count is replaced by the word FIGHT, and the outro
                // starts once the timer reaches zero.
                endlessCount.text = "FIGHT";
            }
            else if (!countdownCompleted)
            {
                countdownCompleted = true;
                endless.GetComponent<Animator>().Play("ANIM_IntroductionEndless-OUTRO");
            }
            else if (endlessTime < -1)
            {
                animationCompleted = true;
                endless.SetActive(false);
            }
        }
    }

}
