namespace Logic
{
    /// <summary>
    /// This class defines an action that can be executed in a Logic Sequence.
    /// </summary>
    public abstract class LogicAction : LogicBlock
    {
    }
}
