extern alias calcresults;
using Run = calcresults::Run;
using System;
using System.Collections.Generic;
using System.Linq;
using MELVENIX.Sesam.RecTool.Parsers;
using Microsoft.Extensions.Logging;

namespace MELVENIX.Sesam.RecTool.HydSim.Bladed
{
    /// <summary>
    /// Holds the signals from one run in the Bladed results
    /// </summary>
    public class ResultsFromRun
    {
        /// <summary>
        /// The Displacements. Most likely the reference displacements, but could also be the displacements of another dof in the Bladed model, for instance tower top displacements.
        /// </summary>
        public ITimeDomainSignal Displacements { get; set; }
        /// <summary>
        /// Set from a factory rather than a try/catch, so handling of a missing drift signal rests
        /// with that factory.
        /// </summary>
        public ITimeDomainSignal DriftMotion { get; set; }
        /// <summary>
        /// The Forces.
        /// </summary>
        public ITimeDomainForce Forces { get; set; }
        /// <summary>
        /// Time of first timestep in the analysis results.
        /// </summary>
        public double? StartTime { get; set; }

        /// <summary>
        /// Extract the data for this run.
        /// </summary>
        /// <param name="run">Data for this run.</param>
        public ResultsFromRun(Run run, Dictionary<string, List<(double FX, double GY, double hZ)>> posData, double? startTime, Microsoft.Extensions.Logging.ILogger logger)
        {
            // A run without motion data is logged and leaves Displacements null instead of failing
            // the whole run.
            try { Displacements = new MotionsFromRun(run); }
            catch (ApplicationException exc) { logger?.LogInformation($"No motions detected in Bladed results run folder: {exc.Message}"); }

            DriftMotion = DriftMotionsFromRun.Create(run, logger);

            try
            {
                // Forces need the position data, so without it Forces stays null and only a
                // message is logged.
                if (posData != null) Forces = new ForcesFromRun(run: run, posData: posData);
                else logger?.LogInformation("No *.POS file detected in the Bladed results run folder. ");
            }
            catch (ApplicationException exc) { logger?.LogInformation($"Could not detect forces in Bladed results run: {exc.Message}"); }

            StartTime = startTime;
        }
    }
}
