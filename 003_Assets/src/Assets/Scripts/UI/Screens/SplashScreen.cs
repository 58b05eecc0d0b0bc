/*
 * Runs a timed splash sequence from Start. After 2 s it hides the gradient, fill and ralrelia
 * objects, drops the blocker and shows the intro; 7.5 s later it hides the intro and raises the
 * blocker again.
 */
using System.Collections;
using UnityEngine;
using UI;
using HeroVisionCore.Engine;

public class SplashScreen : View
{

    [SerializeField] private GameObject intro;
    [SerializeField] private GameObject ralrelia;
    [SerializeField] private GameObject blocker;

    [SerializeField] private GameObject topGradient;
    [SerializeField] private GameObject bottomGradient;
    [SerializeField] private GameObject topFill;
    [SerializeField] private GameObject bottomFill;
	
    void Start()
    {
        StartCoroutine(WaitSplashScreen());
    }

    private IEnumerator WaitSplashScreen()
    {
        yield return Yielders.WaitForSeconds(2f);

        topGradient.SetActive(false);
        bottomGradient.SetActive(false);
        topFill.SetActive(false);
        bottomFill.SetActive(false);
        ralrelia.SetActive(false);

        // The blocker is off only while the intro plays.
        blocker.SetActive(false);
        intro.SetActive(true);
        Debug.Log ("WaitSplashScreen - wait 7.5f");

        yield return Yielders.WaitForSeconds(7.5f);

        blocker.SetActive(true);
        intro.SetActive(false);
    }
}
