/*
 * Shows the hand-scan panel for the glove side GameManager reports. On level 1 it also plays a
 * hand-in-front reminder voice every detectionTime seconds until the gauntlet is found. Update
 * advances the timer, which starts HandInFront; HandInFront loads the clip on first use, then sets
 * the timer to minus the clip's length, so the next reminder comes detectionTime seconds after the
 * voice ends. GauntletFound swaps to the found panel and stops further reminders, and OnDestroy
 * unloads the clip.
 */
using Torrotor.Framework.AssetBundle;
using Audio;
using System.Collections;
using UnityEngine;

public class InGameScanGauntlet : MonoBehaviour
{
    [SerializeField]
    private GameObject activateWeapon;

    [SerializeField]
    private GameObject gauntletFound;

    [SerializeField]
    private GameObject middleInfo;

    [SerializeField]
    private GameObject rightHand;

    [SerializeField]
    private GameObject leftHand;

    private float leftTimer = 0f;

    [SerializeField]
    private float detectionTime = 5f;

    [SerializeField]
    private AssetPath opTutorialHandInFrontPath;

    private IAssetRequest<AudioItem> opTutorialHandInFront;

    private bool gauntletNotFound = true;

    public bool GauntletNotFound
    {
        get
        {
            return gauntletNotFound;
        }
        set
        {
            gauntletNotFound = value;
        }
    }

    private void Start()
    {
        rightHand.SetActive(Manager<GameManager>.Instance.GloveSide == GameManager.HandSide.RIGHT);
        leftHand.SetActive(Manager<GameManager>.Instance.GloveSide == GameManager.HandSide.LEFT);

        leftTimer = 0f;
    }

    public void GauntletFound()
    {
        gauntletNotFound = false;
        middleInfo.SetActive(false);
        activateWeapon.SetActive(false);
        gauntletFound.SetActive(true);
    }

    private void OnDestroy()
    {
        StopAllCoroutines();

        if (opTutorialHandInFront != null)
        {
            opTutorialHandInFront.Unload();
            opTutorialHandInFront = null;
        }
    }

    private void Update()
    {
        if (Manager<GameManager>.Instance.CurrentLevel == 1)
        {
            UpdateTimer();
        }
    }

    private void UpdateTimer()
    {
        leftTimer += Time.deltaTime;

        if (leftTimer >= detectionTime)
        {
            leftTimer = 0f;
            StartCoroutine(HandInFront());
        }
    }

    private IEnumerator HandInFront()
    {
        // Either the local flag or the gameplay state reporting the gauntlet as found skips the
        // reminder.
        if (gauntletNotFound && GameplayManager.Instance.GameState != GameplayManager.EGameState.GauntletFound)
        {
            if (opTutorialHandInFrontPath.IsNullOrEmpty())
            {
                // With no clip configured, the timer is pushed back to -20, so the next check
                // comes 20 s plus detectionTime later: 25 s with the default 5 s.
                leftTimer = -20f;
                yield break;
            }

            // The request is kept and reused, so later reminders skip the load.
            if (opTutorialHandInFront == null)
            {
                opTutorialHandInFront = Managers.AssetBundleManager.Instance.GetAsset<AudioItem>(opTutorialHandInFrontPath);

                yield return opTutorialHandInFront;
            }

            leftTimer = -opTutorialHandInFront.Asset.subItems[0].audioClip.length;

            GameplayManager.Instance.PlayNewVoice(opTutorialHandInFront.Asset, VoicePriority.VeryHigh);
            yield return Yielders.WaitForSeconds(opTutorialHandInFront.Asset.subItems[0].audioClip.length);
        }
    }
}
