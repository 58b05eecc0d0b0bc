using UnityEngine;

/// <summary>
/// Global Actor avalable to all actions and conditions.
/// </summary>
public class GlobalActor : Logic.LogicActor
{
    /// <summary>
    /// Enable does not reset this value, so an assigned instance survives between logic runs.
    /// </summary>
    protected GameObject instance;

    public override GameObject Instance
    {
        get
        {
            return instance;
        }
        set
        {
            instance = value;
        }
    }

    public override void Enable()
    {
        // Do not reset, since you don't want to lose reference between Logic starting point
    }
}
