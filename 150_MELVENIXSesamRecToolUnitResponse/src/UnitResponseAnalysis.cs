using System.ComponentModel.Composition;
using System.Linq;

using MELVENIX.Sesam.RecTool.UnitResponseGenerator.Execution;
using MELVENIX.Sesam.RecTool.UnitResponseGenerator.Options;

using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;


namespace MELVENIX.Sesam.RecTool.UnitResponseGenerator
{
    [Export(typeof(IUnitResponseAnalysisFactory))]
    public class UnitResponseAnalysisFactory : IUnitResponseAnalysisFactory
    {
        private ILogger? logger;

        [Import(AllowDefault = true)]
        private ILogger? Logger
        {
            get => logger;
            set
            {
                logger = value ?? NullLogger.Instance;
            }
        }

        public IUnitResponseAnalysis CreateAnalysisWorkspace(string femFilePath,
            string? inputFolder,
            string? executionFolder,
            string? outputFolder,
            bool excludeTanks,
            Host host,
            bool formatted = false,
            bool isSequential = true,
            bool removeLoads = false)
        {
            // Each call creates a new workspace that shares the imported logger.
            return
            new AnalysisWorkspace(logger, femFilePath, inputFolder, executionFolder, outputFolder, host, excludeTanks, formatted, isSequential, removeLoads);
        }
    }

    /// <summary>
    /// Control the Unit response generation analysis
    /// </summary>
    public interface IUnitResponseAnalysis
    {
        public string InputFolder { get; }

        public string OutputFolder { get; }

        public PressureLoadContext CreatePressureLoadsContext(int idofId);
        public (NodalLoadContext nodalLoadContext, MELVENIX.Sesam.RecTool.Sif.Transformation3D? transform) CreateNodalLoadsContext(int[] externalNodeNumbers, string simaPath, string bladedPosPath, int[] crossSectionTypes);
        public LineLoadsContext CreateLineLoadsContext(int[] crossSectionTypes);


        /// <summary>
        /// Read waterdepth and gravity from fem file
        /// </summary>
        /// <returns></returns>
        (double waterDepth, double gravity)? ReadWaterDepthAndGravity();


        /// <summary>
        /// Read using SIF BODY card.
        /// </summary>
        /// <returns></returns>
        Sif.Transformation3D? ReadCoordinateSystemTransformation();

        /// <summary>
        /// Convert i loop counter to the RunOption enum.
        /// </summary>
        /// <param name="i"></param>
        /// <returns></returns>
        public static RunOptions GetRunOption(int? i = null)
        {
            // Maps loop index 0..6 to the pressure run options; any other value, including null,
            // maps to DYNAMIC.
            return i switch
            {
                0 => RunOptions.AP,
                1 => RunOptions.AP_SINGLE_DOF,
                2 => RunOptions.DL,
                3 => RunOptions.FD,
                4 => RunOptions.REP,
                5 => RunOptions.RESI,
                6 => RunOptions.IX_SINGLE_DOF,
                _ => RunOptions.DYNAMIC,
            };
        }

    }
}
