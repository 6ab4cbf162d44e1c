namespace gh.CalcResults
{
    /// <summary>
    /// whether a name collision should throw or be resolved by making the name unique
    /// </summary>
    public enum NameCollisionBehaviour
    {
        /// <summary>
        /// Throwing is 0 and therefore the default behaviour.
        /// </summary>
        ThrowOnCollision,
        UniquifyNameOnCollision
    };
}
