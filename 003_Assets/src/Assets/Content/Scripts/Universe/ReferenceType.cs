namespace Logic
{
    /// <summary>
    /// Which field of a LogicReference gives its GameObject.
    /// </summary>
    public enum ReferenceType
    {
        Actor,
        Reference,
        GameObject
    }
}
