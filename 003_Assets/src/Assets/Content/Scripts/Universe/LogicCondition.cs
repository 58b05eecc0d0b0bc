namespace Logic
{
    /// <summary>
    /// This class defines a condition that can be evaluated to branch a Logic Sequence.
    /// </summary>
    public abstract class LogicCondition : LogicBlock
    {
    }
}
