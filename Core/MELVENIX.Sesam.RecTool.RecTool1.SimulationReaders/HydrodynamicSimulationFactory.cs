/*
 * Chooses a hydrodynamic simulation: a Bladed one when a Bladed run path is set, otherwise a Sima
 * one.
 */
namespace MELVENIX.Sesam.RecTool.RecTool1.SimulationReaders
{
    public static class HydrodynamicSimulationFactory
    {
        public static MELVENIX.Sesam.RecTool.HydSim.Interfaces.IHydrodynamicSimulation Create(RecToolInput input, RecToolInputFiles inputFiles, Microsoft.Extensions.Logging.ILogger logger)
        {
            // A null or empty path falls through to Sima.
            if (!string.IsNullOrEmpty(inputFiles.BladedRunPath))
            {
                return new HydSim.Bladed.BladedHydrodynamicSimulation(input, inputFiles, logger);
            }

            HydSim.Sima.SimaHydrodynamicSimulation aSimaHydrodynamicSimulation = new HydSim.Sima.SimaHydrodynamicSimulation();
            // The Sima object is built empty and gets its inputs here, unlike the Bladed one,
            // which takes them in its constructor.
            aSimaHydrodynamicSimulation.Initialize(input, inputFiles);

            return aSimaHydrodynamicSimulation;
        }
    }
}
