// The parts keep process-wide state (the scripting type resolver and dependency service, the
// licensing translation provider, the unit provider, Console and Trace redirection): test classes
// run one after another so that no class sees another's state change under it.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
