namespace Logic
{
    /// <summary>
    /// An owner of logic blocks: gives them their actor and the actors they may use.
    /// </summary>
    public interface ILogicOwner
    {
        LogicActor Actor { get; }

        /// <summary>
        /// The actors that blocks of this owner may use besides its own Actor.
        /// </summary>
        LogicActor[] AvailableActors { get; }
    }
}
