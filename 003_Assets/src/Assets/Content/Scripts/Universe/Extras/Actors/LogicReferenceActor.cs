using Inspector;
using UnityEngine;

/// <summary>
/// Represents a Logic Reference as a Logic Actor.
/// </summary>
[AdvancedInspector]
[AddComponentMenu("")]
public class LogicReferenceActor : Logic.LogicActor
{
    [Inspect]
    public Logic.LogicReference reference = new Logic.LogicReference();

    /// <summary>
    /// Resolved through the reference on every read. Assignments are ignored.
    /// </summary>
    public override GameObject Instance
    {
        get
        {
            return reference;
        }
        set
        {
        }
    }

    public override void Enable()
    {
        // This prevents Universe reset from resetting the reference
    }
}
