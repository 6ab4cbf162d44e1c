namespace MELVENIX.Sesam.Wind.NewDataMerger.Wind;

/// <summary>
/// Builds the operator that puts a load case's interface (wind) loads into its Sestra loads file:
/// static loads are merged as they are, time series on the Wajac time grid.
/// </summary>
public static class WindOperatorFactory
{
    public static WindOperatorBase Build(string prefix, string workingDirectory, int externalNodeId, bool isDisplacementControlled,
        string windDataFile, string marineGrowthDataFile, double increment, double windDirection, double simulationLength,
        string structureFilePath, bool checkBnbcdForInterfacePoints, bool lcNodeIdsInWindFile, bool isStaticLoads, bool isFloatingOwt,
        bool useMultipleLoadsFiles)
    {
        var configuration = new WindOperatorConfiguration
        {
            Prefix = prefix,
            WorkingDirectory = workingDirectory,
            ExternalNodeId = externalNodeId,
            IsDisplacementControlled = isDisplacementControlled,
            WindDataFile = windDataFile,
            MarineGrowthDataFile = marineGrowthDataFile,
            Increment = increment,
            WindDirection = windDirection,
            SimulationLength = simulationLength,
            StructureFilePath = structureFilePath,
            CheckBnbcdForInterfacePoints = checkBnbcdForInterfacePoints,
            LcNodeIdsInWindFile = lcNodeIdsInWindFile,
            IsFloatingOwt = isFloatingOwt
        };
        return isStaticLoads ? new StaticLoadsMerger(configuration) : new WindMerger(configuration);
    }
}
