namespace MELVENIX.Sesam.SifApi.CapacityModel
{
    /// <summary>
    /// Method for determining the associated stress range (Delta S_2) for WSD&amp;I
    /// direction-sensitive Case B analysis.
    /// </summary>
    public enum AssociatedStressRangeMethod
    {
        /// <summary>
        /// Exclude inner cycles: pair (S24, S2ref) only when both occur simultaneously in the
        /// same outer block.
        /// </summary>
        ExcludeInner,

        /// <summary>
        /// In-cycle proportional: scale S_2 by the instantaneous S_4/S_4ref ratio at the moment
        /// S_4ref occurs within its block.
        /// </summary>
        InCycle,

        /// <summary>
        /// Per-period proportional: use the temporally-associated (nearest to the peak of S4ref) S_2/S_2ref ratio
        /// for all S4 cycles in a block.
        /// </summary>
        InPeriod,

        /// <summary>
        /// Look-ahead proportional: scale S_2 by the upcoming (nearest future)
        /// S_4/S_4ref ratio at the appearance of S_4ref.
        /// </summary>
        LookAhead,
        // the names the 4-point counters use
        Period,
        InPeriodAndLookAhead,
        BothPrincipalStressDirections,
        FlipFlop
    }
}
