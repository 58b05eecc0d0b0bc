using System;

// One step of a tutorial in its TutorialConfig.
[Serializable]
public class TutorialStep
{
}
