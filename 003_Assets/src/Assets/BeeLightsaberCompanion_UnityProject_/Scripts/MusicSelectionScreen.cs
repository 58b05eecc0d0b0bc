/*
 * Lets the player choose a music track from radio-style toggles before moving on. Init subscribes
 * to the view-shown event to make the toggles interactive and starts a random preselection one
 * frame later. SelectRadio is the single path that updates the selected index, the toggle state,
 * the title, the preview playback and the needle position. ButtonNextClicked reports whether the
 * final choice was random or user-made, then commits the track.
 */
using System.Collections;
using System.Collections.Generic;
using Audio;
using DG.Tweening;
using Managers;
using UI;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.SceneManagement;

public class MusicSelectionScreen : View
{
    /// <summary>
    /// Ties one toggle to a track id and to the spot the needle moves to when it is selected.
    /// </summary>
    [System.Serializable]
    public class ToggleRadioInfo
    {
        public int radioId;
        public UToggleButton toggleList;
        public Transform needlePosition;
    }

    [SerializeField] private UToggleButtonGroup toggleGroup;
    [SerializeField] private List<ToggleRadioInfo> radioInfoList;
    [SerializeField] private TextMeshProUGUI titleMusic;
    [SerializeField] private GameObject needle;
    private const string defaultSelected = "BY_RANDOM";
    private const string userSelected = "BY_USER";

    /// <summary>
    /// Index into radioInfoList, not a track id; radioId is looked up from it when the track is
    /// previewed or committed.
    /// </summary>
    private int selectedRadio;

    /// <summary>
    /// Stays true unless the player taps a toggle, so analytics reports BY_RANDOM for an untouched
    /// preselection.
    /// </summary>
    private bool isRandomSelected = true;
    
    public override void Init(IViewInfo viewInfo)
    {
        base.Init(viewInfo);
        UIManager.OnShowedView += ViewShowing;
        StartCoroutine(InitToggle());
    }

    public void ButtonBackClicked()
    {
        UIManager.ShowView<BumbleBeeMaskSetupScreen>(ViewLayers.Main);
        RadioMusicManager.Instance.StopPreview();
    }

    public void ButtonNextClicked()
    {
        var attributes = new Dictionary<string, string>
        {
            { "selection-type", isRandomSelected ? defaultSelected : userSelected},
            { "track", RadioMusicManager.Instance.MusicTitle(radioInfoList[selectedRadio].radioId).id}
        };
        Manager<AnalyticManager>.Instance.tagEventWithAttributes("music-track-selected",attributes);
        RadioMusicManager.Instance.SetSelectedRadioMusic(radioInfoList[selectedRadio].radioId);
        Manager<GameManager>.Instance.IsAirPlaneMode();
    }

    public void ChangeMusic(int index)
    {
        isRandomSelected = false;
        SelectRadio(index);
    }

    private void ViewShowing(IView screen, IViewInfo viewInfo)
    {
        UIManager.OnShowedView -= ViewShowing;
        for (int i = 0; i < radioInfoList.Count; i++)
        {
            radioInfoList[i].toggleList.Interactable = true;
        }
    }
    
    private IEnumerator InitToggle()
    {
        yield return new WaitForEndOfFrame();
        // The integer Random.Range excludes the upper bound, so the index is always a valid entry
        // when the list isn't empty.
        int rdmMusicIndex = Random.Range(0, radioInfoList.Count);
        toggleGroup.SetAllTogglesOff();
        SelectRadio(rdmMusicIndex);
    }

    private void SelectRadio(int selectedId)
    {
        selectedRadio = selectedId;
        // An index past the list end still becomes selectedRadio, but updates nothing on screen.
        if (selectedRadio < radioInfoList.Count  && radioInfoList[selectedRadio]  != null)
        {
            radioInfoList[selectedRadio].toggleList.ToggleState = true;
            titleMusic.text =  RadioMusicManager.Instance.MusicTitle(radioInfoList[selectedRadio].radioId);
            RadioMusicManager.Instance.PlayPreview(radioInfoList[selectedRadio].radioId);
            // Moves the needle to the toggle's marker over 0.2 s with quadratic ease-in.
            needle.transform.DOMove(radioInfoList[selectedRadio].needlePosition.position, .2f).SetEase(Ease.InQuad);
        }
    }
}
