namespace MELVENIX.Sesam.RecTool.RecTool1.SimulationReaders
{
    public static class HydrodynamicSimulationFactory
    {
        public static MELVENIX.Sesam.RecTool.HydSim.Interfaces.IHydrodynamicSimulation Create(RecToolInput input, RecToolInputFiles inputFiles, Microsoft.Extensions.Logging.ILogger logger)
        {
            // A non-null, non-empty Bladed run path takes precedence; any other input, including
            // an empty path, falls through to the SIMA reader.
            if (!string.IsNullOrEmpty(inputFiles.BladedRunPath))
            {
#if HYDSIM_BLADED
                return new HydSim.Bladed.BladedHydrodynamicSimulation(input, inputFiles, logger);
#else
                throw new NotSupportedException("Bladed runs are read by part 080 (through 055's results library), which is not in this build.");
#endif
            }

            // Unlike the Bladed reader, SIMA needs Initialize before it is returned.
            HydSim.Sima.SimaHydrodynamicSimulation aSimaHydrodynamicSimulation = new HydSim.Sima.SimaHydrodynamicSimulation();
            aSimaHydrodynamicSimulation.Initialize(input, inputFiles);

            return aSimaHydrodynamicSimulation;
        }
    }
}
