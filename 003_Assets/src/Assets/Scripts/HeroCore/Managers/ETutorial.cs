// The tutorials a TutorialConfig can describe; None is no tutorial.
public enum ETutorial
{
    None,
    BUMBLEBEE_LEVEL1,
    LAB
}
