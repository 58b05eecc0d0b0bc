/*
 * Serializable save record of completed tutorials stored as strings; the getter returns the live
 * list, so callers can change it.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[Serializable]
public sealed class TutorialData
{
    [SerializeField]
    private List<string> completedTutorialList = new List<string>();
    public List<string> CompletedTutorialList { get { return completedTutorialList; } }
}
