/*
 * Abstract base for tasks that run Wajac, holding helpers that subclasses call around the run.
 * UpdateHeightsPeriodsPeakShapesAndSigmas turns a load case's wave combination into six arrays. It
 * fills gaps with defaults and may rewrite the four sigma fields as it goes.
 * IfTheRunWasStartedFromSWiM5_2... patches combinations from older models by switching on every
 * wave control setting. Before a run, DeletePreviouslyGeneratedOutputIfExists clears wave loads
 * and timing files left from an earlier run. After a run, the load-case count check and the
 * WAJAC.LIS scan turn bad output into ApplicationException.
 */
using GALDALOR.Sesam.Commons.ExecutionModel;
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Versioning;
using System.Xml.Serialization;
using MELVENIX.Sesam.Wind.Common;
using MELVENIX.Sesam.Wind.Helpers.File;
using MELVENIX.Sesam.Wind.InputCreator;
using MELVENIX.Sesam.Wind.Logger;
using MELVENIX.Sesam.Wind.NewDataMerger.Wind;
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.Wind.Helpers.FEMFile;
using GALDALOR.Sesam.Wind.ExecutionModel;
using GALDALOR.Sesam.Wind.ExecutionModel.Contexts;
using GALDALOR.Sesam.Wind.ExecutionModel.Helpers;
using GALDALOR.Sesam.Wind.ExecutionModel.Tasks;
using OBBEBEX.One.TaskExecution.ExecutionModel;
using MELVENIX.Sesam.Sif.FatigueResultMapper;
using MELVENIX.Sesam.SifApi.CapacityModel;
using MELVENIX.Sesam.Wind.Helpers.Extensions;
using MELVENIX.Sesam.Wind.DamageResults;


namespace GALDALOR.Sesam.ExecutionModel
{
    /// <summary>
    ///     Base task for WAJAC.
    /// </summary>
    public abstract class WajacTaskBase : SesamExecutableTask<SesamWindLoadcase>
    {
        private static readonly ISWiMLog Log = LoggerFactory.CreateLogger(MethodBase.GetCurrentMethod()?.DeclaringType);

        protected const string MinimumVersionForBiSea = "7.10.0";

        /// <summary>
        /// These four sigma values are passed by ref to the defaulting helper, which may overwrite
        /// them. They are instance fields, so a value set while handling one load case is what the
        /// next call on the same task instance starts from.
        /// </summary>
        protected double SigmaA = 0.07;
        protected double SigmaB = 0.09;
        protected double SigmaA2 = 0.07;
        protected double SigmaB2 = 0.09;

        protected WajacTaskBase()
        {
            Application = "Wajac";
            ExpectedReturnCode = 0;
            Name = "Run Wajac";
        }

        /// <summary>
        ///     Determines the wave heights, wave periods, peak shape, or sigmas.
        /// </summary>
        /// <param name="lc">lc context</param>
        public (double[], double[], double[], double[], double[], double[]) UpdateHeightsPeriodsPeakShapesAndSigmas(SesamWindLoadcase lc)
        {
            // All six arrays start null, so the defaulting helper sees which arrays the conversion
            // step did not produce. That step is skipped entirely for older or unparsable
            // versions.
            var result = (waveHeights: (double[])null,
                          wavePeriods: (double[])null,
                          wavePeaks: (double[])null,
                          wavePhases: (double[])null,
                          heightOffsets: (double[])null,
                          currentDirections: (double[])null);
            try
            {
                // An unparsable version string skips the length check, leaving only the defaulting
                // step to build the arrays.
                if (Version.TryParse(lc.Model.Version, out var sesamVersion))
                {
                    // In R5.3 we put a limit of 44 favourable character in the string, but 45 characters are allowed
                    if (sesamVersion > Version.Parse("5.2.999.999") || lc.Model.Version == BackwardCompatibility.DevelopmentBuildNo)
                    {
                        result = WajacInputFileChecks.CheckLengthAndConvertWaveData(lc.Combination, out string explanation);
                        if (!string.IsNullOrEmpty(explanation))
                        {
                            throw new WindDataException(explanation);
                        }
                    }
                }

                // Each tuple element and each sigma field is passed by ref, so the helper can
                // replace any of them in place rather than returning new values.
                WajacInputFile.IfWaveInputParametersAreNullThenReturnDefaultOnes(lc.Combination,
                                                                                 ref result.waveHeights,
                                                                                 ref result.wavePeriods,
                                                                                 ref result.wavePeaks,
                                                                                 ref result.wavePhases,
                                                                                 ref result.heightOffsets,
                                                                                 ref result.currentDirections,
                                                                                 ref SigmaA,
                                                                                 ref SigmaB,
                                                                                 ref SigmaA2,
                                                                                 ref SigmaB2);
            }
            catch (Exception ex)
            {
                Log.Error("UpdateHeightsPeriodsPeakShapesAndSigmas ", ex);
                // The null-conditional lc?. matters here because a null lc makes the first line in
                // the try throw, and that exception lands in this catch as well.
                LogAndThrowException(ex, workingDirectory: lc?.WorkingDirectory, applicationName: Application);
            }

            return result;
        }

        /// <summary>
        /// Joins the working directory and FEM file name into a full path. FileNames then supplies
        /// the candidate wave loads and timing file names for that FEM file number, and each
        /// candidate is deleted only if present. Any failure is reported with this method's name as
        /// task information. The method is static, so it needs no task instance.
        /// </summary>
        internal static void DeletePreviouslyGeneratedOutputIfExists(string workingDirectory, string application, string femFileName, int femFileNumber)
        {
            if (Log.IsDebugEnabled)
                Log.Debug("DeletePreviouslyGeneratedOutputIfExists");
            try
            {
                foreach (var wajacLoadsFile in FileNames.ListOfPossibleWaveLoadsFiles(Path.Combine(workingDirectory, femFileName),
                                                                                      femFileNumber))
                {
                    FileUtils.DeleteFileIfExists(Path.Combine(workingDirectory, wajacLoadsFile));
                }

                foreach (var file in FileNames.ListOfPossibleWaveTimingsFiles(Path.Combine(workingDirectory, femFileName), femFileNumber))
                {
                    FileUtils.DeleteFileIfExists(Path.Combine(workingDirectory, file));
                }
            }
            catch (Exception ex)
            {
                LogAndThrowException(ex, workingDirectory: workingDirectory, applicationName: application, taskInformation: nameof(DeletePreviouslyGeneratedOutputIfExists));
            }
        }

        /// <summary>
        ///     Wajac used to ignore wave control parameters settings, simply assuming all to be enabled.
        ///     In version 5.2 that behavior was changed. To ensure that Wajac is still run with no wave control parameter
        ///     (like spectrum = 2) set to null, we need to set them to enabled if run from SWiM 5.2.
        /// </summary>
        /// <param name="lc"></param>
        internal static void IfTheRunWasStartedFromSWiM5_2WeNeedToEnableAllCellsInOrderNotToGetBlankValuesForSomeWajacVariables(ref SesamWindLoadcase lc)
        {
            // A load case with no model or no version string is left untouched.
            if (lc != null && lc.Model != null && lc.Model.Version != null)
            {
                // A development build counts as current, so its settings are not overridden.
                if (lc.Model.Version == BackwardCompatibility.DevelopmentBuildNo) return;

                // Only a parsable version below 5.2.9999.9999 gets patched. For example, "5.2.1"
                // is patched, while "5.3" and an unparsable string both return here unchanged.
                if (!Version.TryParse(lc.Model.Version, out var version) ||
                    version >= Version.Parse("5.2.9999.9999"))
                {
                    // File is created by newer version of FE Pre
                    return;
                }

                // Every enable flag is switched on and spectrum 2 is selected. CurrentIdEnabled is
                // a string, so it receives the text "true" rather than a bool.
                lc.Combination.SpectrumEnabled = true;
                lc.Combination.WaveSpectrum = 2;
                lc.Combination.WaveHeightEnabled = true;
                lc.Combination.WavePeriodEnabled = true;
                lc.Combination.PeakShapeEnabled = true;
                lc.Combination.SeedEnabled = true;
                lc.Combination.CurrentIdEnabled = "true";
                lc.Combination.MainWaveDirectionEnabled = true;
            }
        }

        /// <summary>
        /// With multiple loads files there is no single S-file to read, so the check is skipped.
        /// </summary>
        protected internal static void MakeSureThatWajacCreatedTheExpectedAmountOfLoadcases(SesamWindLoadcase lc, bool isPermanentLoad = false)
        {
            if (lc.UseMultipleLoadsFiles)
                return;

            // If WAJAC is not able to create load cases as expected, inaccurate results will occur.
            try
            {
                // Check equality of number of load cases, report error otherwise.
                var discretization = DiscretizationReader.Read(Path.Combine(lc.WorkingDirectory,
                                                                            ExecutionFileHelper.FindWajacOutputSFile(lc.StructureFileName,
                                                                                                                     lc.WorkingDirectory,
                                                                                                                     isPermanentLoad)));

                // The expected count covers both ends of the simulation. For example, a simulation
                // length of 600 and a time step of 0.1 give 6000 + 1 = 6001 load cases.
                var expectedLoadCases = (lc.GetSimulationLength() / lc.Model.ProjectSettings.TimeStep).ToInt() + 1;
                if (discretization.Index.End != expectedLoadCases)
                    throw new ApplicationException(
                        $"Error: Number of load cases generated by WAJAC {discretization.Index.End} is different from the expected {expectedLoadCases}.");
            }
            catch (ApplicationException)
            {
                // The count-mismatch exception is rethrown unchanged, keeping its message. Any
                // other failure, such as a missing or unreadable S-file, is replaced by the
                // generic message below.
                throw;
            }
            catch
            {
                throw new ApplicationException("Error when trying to read S-file output from WAJAC.");
            }
        }

        /// <summary>
        ///     Looks for error messages in WAJAC.LIS
        ///     Throws ApplicationException if '*** ERROR' is found.
        ///     If no error is found, it does nothing.
        /// </summary>
        /// <param name="loadCase"></param>
        /// <param name="applicationName"></param>
        protected static void CheckErrorsInWajacLisFile(SesamWindLoadcase loadCase, string applicationName)
        {
            // The helper returns the matching error text. Null or empty text means WAJAC.LIS held
            // no "*** ERROR" entry, and nothing is thrown.
            var errorsInWajacLis = ExecutionFileHelper.LisFileContainsErrorText(loadCase, "WAJAC.LIS", "*** ERROR");
            if (!string.IsNullOrEmpty(errorsInWajacLis))
            {
                LogAndThrowException("Error reported in WAJAC.LIS: " + errorsInWajacLis, workingDirectory: loadCase.WorkingDirectory, applicationName: applicationName);
            }
        }
    }
}
