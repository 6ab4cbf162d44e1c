namespace gh.CalcResults
{
    /// <summary>
    /// enumeration to mirror the values present in gh::ghbladedlib::ContinuousRun::CompletionState
    /// </summary>
    public enum CompletionState : int
    {
        /// <summary>
        /// Negative values act as query filters across several states; the values from 0 upwards
        /// are the actual run states.
        /// </summary>
        AllCompletionStates = -3,
        UnsuccessfulRunsOnly = -2,
        Unknown = -1,
        /// <summary>
        /// 0 is used for a run that has not finished yet.
        /// </summary>
        InProgress = 0,
        CompletedNormally = 1,
        Terminated = 2,
        Errored = 3,
        Aborted = 4
    };
}
