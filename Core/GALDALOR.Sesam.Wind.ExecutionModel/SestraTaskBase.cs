using System.Reflection;
using GALDALOR.Sesam.Wind.ExecutionModel.Helpers;
using MELVENIX.Sesam.Wind.InputCreator.Sestra.SFile;
using MELVENIX.Sesam.Wind.Logger;
using OBBEBEX.One.TaskExecution.ExecutionModel;

namespace GALDALOR.Sesam.Wind.ExecutionModel
{
    /// <summary>
    /// Base of the solver steps: Sestra solves the load case's structure under the loads files the
    /// earlier steps wrote. The input is prepared as the Splice step prepares it for Sestra (BSEL
    /// cards from the wave-load discretization, SESTRA.INP from its template, gravity loads), without
    /// running Splice itself.
    /// </summary>
    public abstract class SestraTaskBase : SpliceTask
    {
        private static readonly ISWiMLog Log = LoggerFactory.CreateLogger(MethodBase.GetCurrentMethod()?.DeclaringType);

        public const string SestraInputFileName = "SESTRA.INP";

        protected SestraTaskBase()
        {
            Application = "Sestra";
            DefaultExecutableName = "sestra";
            ApplicationHasNoStandardErrorStream = false;
            Name = "Run Sestra";
        }

        protected override string GetDisplayApplicationName() => "Sestra";

        protected override void PreExecute(IScope scope, object context)
        {
            var lc = ExecutionFileHelper.GetLc(context);
            try
            {
                SetJobStatus(lc, scope);
                CheckUpdateInputData(lc);
                WriteApplicationVersionUsedToDisk(lc, lc.WorkingDirectory, GetDisplayApplicationName());
                WriteSelectedAnalysisStepForTheRunToDisk(lc);
                PrepareSestraInput(lc);
                lc.Arguments = "/interface=line /input=" + SestraInputFileName;
            }
            catch (Exception exception)
            {
                LogAndThrowException(exception, lc.WorkingDirectory, GetDisplayApplicationName(), nameof(PreExecute));
            }
        }

        /// <summary>The structure file beside the loads, and SESTRA.INP for them.</summary>
        protected virtual void PrepareSestraInput(SesamWindLoadcase lc)
        {
            if (!ExecutionFileHelper.CopyStructureFileToWaveWindCombinationDirectory(lc))
                LogAndThrowException($"Unable to copy structure file to {lc.WorkingDirectory}", lc.WorkingDirectory, GetDisplayApplicationName(), nameof(PrepareSestraInput));
            PrepareForSestra(lc);
        }

        protected override void PostExecute(IScope scope, object context)
        {
            var lc = ExecutionFileHelper.GetLc(context);
            WriteApplicationVersionUsedEndDateTimeToDisk(lc.WorkingDirectory, GetDisplayApplicationName());
            var error = ExecutionFileHelper.LisFileContainsErrorText(lc, "SESTRA.LIS", "*** ERROR");
            if (!string.IsNullOrEmpty(error))
                LogAndThrowException("Error reported in SESTRA.LIS: " + error, lc.WorkingDirectory, GetDisplayApplicationName(), nameof(PostExecute));
            Log.Info($"Sestra done in {lc.WorkingDirectory}");
        }

        /// <summary>
        /// The load history starts with a ramp up where the project asks for one, written into the
        /// model S-file the solver reads.
        /// </summary>
        public static void HandleRampUpTime(SesamWindLoadcase lc, string sFilePath)
        {
            var settings = lc.Model.ProjectSettings;
            SFileHelper.ModifySfileForRampUpTime(sFilePath, settings.IncludeRampUpTime, settings.RampUpTime, settings.RampUpType);
        }
    }
}
