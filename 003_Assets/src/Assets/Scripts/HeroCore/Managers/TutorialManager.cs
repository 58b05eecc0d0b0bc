/*
 * Tracks which tutorials the player has completed and which one is current. Tutorial definitions
 * come from a ScriptableObject list assigned in the inspector and are looked up by type.
 * Completion is stored as a list of tutorial ids saved through GameManager. LoadTutorial must run
 * before StopTutorial, and StartTutorial only records which tutorial is current.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using Localization;
using UnityEngine;
using Torrotor.Framework.AssetBundle;
using HeroVisionCore.Engine.Manager;

[Serializable]
public class TutorialConfig
{
    public string m_TutorialID;
    public ETutorial m_TutorialType;
    public List<TutorialStep> m_TutorialStepList = new List<TutorialStep>();
}

[Serializable]
[CreateAssetMenu(fileName = "TutorialConfig")]
public class TutorialManagerConfig : ScriptableObject
{
    [SerializeField]
    public List<TutorialConfig> m_TutorialConfigList = new List<TutorialConfig>();
}
public class TutorialManager : Manager<TutorialManager>
{
    // Config Data
    private AssetPath mConfigPath;
    private IAssetRequest<TutorialManagerConfig> mAssetRequest;
    private TutorialConfig mCurrentTutorial;

    const string TUTORIAL_SAVEDATA_FILENAME = "TutorialData";
    private TutorialData tutorialSaveData;

    [SerializeField]
    private TutorialManagerConfig mTutorialModuleConfig;

    public void LoadTutorial()
    {
        
        // Falls back to empty save data when nothing has been saved yet.
        tutorialSaveData = Manager<GameManager>.Instance.Load<TutorialData>(TUTORIAL_SAVEDATA_FILENAME)?? new TutorialData();
    }
    public void StartTutorial(ETutorial aTutorialType, Boolean aForceShowTutorial = false)
    {
        if (IsTutorialCompleted(aTutorialType) && !aForceShowTutorial)
            return;

        // Only one tutorial can be current; a call made while another is current is ignored, even
        // when forced.
        if (mCurrentTutorial != null)
            return;

        mCurrentTutorial = GetTutorial(aTutorialType);
        if (mCurrentTutorial == null)
            return;


    }

    public bool IsTutorialCompleted(ETutorial aTutorialType)
    {
        // A type with no config, including None, counts as completed, so StartTutorial ignores it
        // unless forced.
        TutorialConfig _config = GetTutorial(aTutorialType);
        if(_config == null)
        {
            return true;
        }
        string activationID = _config.m_TutorialID;
        // Before LoadTutorial has run, every configured tutorial reads as not completed.
        return tutorialSaveData != null && tutorialSaveData.CompletedTutorialList.Contains(activationID);
    }

    public void StopTutorial()
    {
        // Needs a current tutorial and loaded save data; the id is saved at once, so completion
        // persists across sessions.
        tutorialSaveData.CompletedTutorialList.Add(mCurrentTutorial.m_TutorialID);
        Manager<GameManager>.Instance.Save(TUTORIAL_SAVEDATA_FILENAME, tutorialSaveData);
        mCurrentTutorial = null;
    }

    private TutorialConfig GetTutorial(ETutorial aTutorialType)
    {
        if (aTutorialType == ETutorial.None)
            return null;

        // If several entries share a type, the first one wins.
        return mTutorialModuleConfig.m_TutorialConfigList.FirstOrDefault(t => t.m_TutorialType == aTutorialType);
    }
}
