/*
 * Translates a WasimRun concept into script that creates the run inside a WasimRunFolder of its
 * parent Wasim analysis. TranslateConstructor records the parent, checks whether the parent block
 * sets forced-oscillation simulation, and resets the per-run state. The registered line
 * translators then buffer property lines in translationStringBuilder instead of returning them.
 * FinalizeTranslation emits the folder for an analysis's first run, the run constructor, the
 * buffered lines and an optional forced-oscillation mode, or nothing when a wave component ruled
 * the run out. Translator.Workspace dictionaries keyed by the parent analysis share the run list,
 * the wave-amplitude flag and the forced mode across runs.
 */
using GALDALOR.HydroD.Analysis.Wasim;
using QuantityTypes;
using System;
using System.Linq;
using System.Text;

namespace GALDALOR.HydroD.HydroD4JsTranslate.HydroD4Concept
{
    public class WasimRun: H4ConceptBase
    {
        private const string LimitationInfoForUseLocalExecutionDirectives = @"In the new version, only length of transient, motion control spring and rudder can be set with local
                                                                        values. However, in HydroD 4.10, local settings for the motion control spring and rudder do not work, and the
                                                                        global setting will always be used. As a result, the length of transient is the only local property that will
                                                                        be transferred.";
        /// <summary>
        /// Allowed deviation, in degrees, from 90 for a wave direction in a forced-oscillation run.
        /// For example, 90.005 passes and 90.02 does not.
        /// </summary>
        private const double Tolerance = 0.01;
        /// <summary>
        /// Index of the next FrequencyList entry. It restarts at 0 for every run.
        /// </summary>
        private int frequencyCount;
        private bool isUsingLocalTransient;
        private string parentSolveActivity;
        /// <summary>
        /// Starts true when another run of the same analysis already set the parent's
        /// WaveAmplitude, so the amplitude is written once per analysis.
        /// </summary>
        private bool isAmplitudeSet;
        /// <summary>
        /// Shared by the motion-control-spring and rudder switches, so UseLocalMotionControl is
        /// emitted at most once per run.
        /// </summary>
        private bool isLocalMotionControl;
        private bool isDirectionSet;
        /// <summary>
        /// Cleared by addWaveComponent to drop the whole run. FinalizeTranslation then returns
        /// nothing and the buffered lines are discarded.
        /// </summary>
        private bool shouldTranslateWasimRun = true;
        /// <summary>
        /// Holds lines that use the run's variable until FinalizeTranslation can place them after
        /// the run's constructor.
        /// </summary>
        private readonly StringBuilder translationStringBuilder = new StringBuilder();
        private bool isSimulationTypeForcedOscillations;

        public WasimRun()
        {
            LineTranslators.Add("addWaveComponent", TranslateProperty_addWaveComponent);
            LineTranslators.Add("useLocalExecutionDirectives", TranslateProperty_useLocalExecutionDirectives);
            LineTranslators.Add("setTimeStepTransientPeriod", TranslateProperty_setTimeStepTransientPeriod);
            LineTranslators.Add("setIncludeMotionControlSprings", TranslateProperty_setIncludeMotionControlSprings);
            LineTranslators.Add("setMotionControlSprings", TranslateProperty_setMotionControlSprings);
            LineTranslators.Add("setIncludeRudder", TranslateProperty_setIncludeRudder);
            LineTranslators.Add("setRudder", TranslateProperty_setRudder);
        }

        public override string TranslateConstructor(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {


            parentSolveActivity = dataInfo;
            // dataInfo is the parent analysis's concept name, and its block is looked up among the
            // concept blocks the translator has already collected.
            var parentConceptBlock = Translator.ConceptBlocks.Find(cb => cb.ConceptName == parentSolveActivity);

            // A substring match on any line of the parent block is enough to treat this run as
            // forced oscillation.
            isSimulationTypeForcedOscillations = parentConceptBlock.BlockLines.Any(line => line.Contains(
                nameof(WasimAnalysisOptions.Properties.SimulationTypeForcedOscillations)));

            // Instance state is reset per run.
            translationStringBuilder.Clear();
            shouldTranslateWasimRun = true;
            isUsingLocalTransient = false;
            isLocalMotionControl = false;

            frequencyCount = 0;
            isDirectionSet = false;
            // Seeded from the shared flag, so a later run of the same analysis does not write
            // WaveAmplitude again.
            isAmplitudeSet = Translator.Workspace.WasimAnalysisToIsWaveAmplitudeSetDictionary.TryGetValue(parentSolveActivity, out var isSet) && isSet;
            // This line should be empty because the actual translation will be used within FinalizeTranslation
            return new StringBuilder().ToString();
        }

        public override string FinalizeTranslation(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            if (!shouldTranslateWasimRun)
            {
                return string.Empty;
            }

            // The flag is published only when the run is kept. If a run is dropped, its buffered
            // amplitude line is lost, the flag stays unset, and the next run of the analysis
            // writes the amplitude itself.
            if (isAmplitudeSet)
            {
                Translator.Workspace.WasimAnalysisToIsWaveAmplitudeSetDictionary[parentSolveActivity] = true;
            }

            var stringBuilder = new StringBuilder();

            // The first run of an analysis creates WasimRunFolder1 and registers the analysis.
            // Later runs only add their name to the list, and every run is constructed in the
            // WasimRunFolder1 variable.
            if (Translator.Workspace.WasimAnalysisToWasimRun.ContainsKey(parentSolveActivity))
            {
                if (Translator.Workspace.WasimAnalysisToWasimRun.TryGetValue(parentSolveActivity, out var solveActivity))
                {
                    solveActivity.Add(conceptName);
                }
            }
            else
            {
                stringBuilder.AppendLine($"WasimRunFolder1 = new WasimRunFolder({parentSolveActivity}, \"WasimRunFolder1\");");

                Translator.Workspace.WasimAnalysisToWasimRun.Add(parentSolveActivity, [conceptName]);
            }

            stringBuilder.AppendLine($"{conceptName} = new {nameof(WasimRun)}" +
                $"(WasimRunFolder1, \"{conceptName}\");");

            var forcedMode = "";

            // The forced mode recorded for the parent analysis is mapped to the enum by name. An
            // unrecognised name maps to None, and None adds no line.
            if (Translator.Workspace.WasimAnalysisForcedOscillationMode.TryGetValue(parentSolveActivity, out var mode))
            {
                var converted = mode switch
                {
                    nameof(WasimAnalysisOptions.ForcedOscillationMode.ForcedOscillationModeSurge) => WasimAnalysisOptions.ForcedOscillationMode.ForcedOscillationModeSurge,
                    nameof(WasimAnalysisOptions.ForcedOscillationMode.ForcedOscillationModeSway) => WasimAnalysisOptions.ForcedOscillationMode.ForcedOscillationModeSway,
                    nameof(WasimAnalysisOptions.ForcedOscillationMode.ForcedOscillationModeHeave) => WasimAnalysisOptions.ForcedOscillationMode.ForcedOscillationModeHeave,
                    nameof(WasimAnalysisOptions.ForcedOscillationMode.ForcedOscillationModeRoll) => WasimAnalysisOptions.ForcedOscillationMode.ForcedOscillationModeRoll,
                    nameof(WasimAnalysisOptions.ForcedOscillationMode.ForcedOscillationModePitch) => WasimAnalysisOptions.ForcedOscillationMode.ForcedOscillationModePitch,
                    nameof(WasimAnalysisOptions.ForcedOscillationMode.ForcedOscillationModeYaw) => WasimAnalysisOptions.ForcedOscillationMode.ForcedOscillationModeYaw,
                    _ => WasimAnalysisOptions.ForcedOscillationMode.ForcedOscillationModeNone
                };

                if (converted != WasimAnalysisOptions.ForcedOscillationMode.ForcedOscillationModeNone)
                {
                    forcedMode = $"{conceptName}.{WasimRunOptions.Properties.ForcedOscillationMode} = ForcedOscillationMode.{converted};{Environment.NewLine}";
                }
            }

            // Order matters: folder, then run constructor, then the buffered property lines and
            // the forced mode, all of which refer to the run's variable.
            return stringBuilder.Append(translationStringBuilder).Append(forcedMode).ToString();
        }

        private string TranslateProperty_useLocalExecutionDirectives(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            // The directive itself is not translated and only the limitation note is recorded. The
            // individual local settings arrive through their own line translators.
            AddLimitationInfo("WasimRun->useLocalExecutionDirectives", LimitationInfoForUseLocalExecutionDirectives);
            return string.Empty;
        }

        private string TranslateProperty_addWaveComponent(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            // Once the run has been dropped, further wave components are ignored.
            if (!shouldTranslateWasimRun) return string.Empty;
            
            // Values are read as period, an unused second value, amplitude and direction, so at
            // least four values are indexed.
            var parameters = GetParameters(dataInfo);
            var period = parameters[0].Trim();
            _ = parameters[1];
            var amplitude = parameters[2].Trim();
            var direction = parameters[3].Trim();

            // Forced-oscillation runs accept only a direction of 90 degrees within Tolerance. Any
            // other direction drops the entire run, not just this component.
            if (isSimulationTypeForcedOscillations)
            {
                var directionInDeg = UnitTranslator.ConvertToTargetUnit(direction, "deg", typeof(Angle));
                if (Math.Abs(directionInDeg - 90d) > Tolerance)
                {
                    shouldTranslateWasimRun = false;
                    return string.Empty;
                }
            }

            // Only the first component's direction is written for the run, and later directions
            // are not emitted.
            if (!isDirectionSet)
            {
                isDirectionSet = true;
                translationStringBuilder.AppendLine($"{conceptName}.WaveDirection = {direction};");
            }

            // The amplitude is set on the parent analysis, not on the run, and only once per
            // analysis.
            if (!isAmplitudeSet)
            {
                isAmplitudeSet = true;
                translationStringBuilder.AppendLine($"{parentSolveActivity}.WaveAmplitude = {amplitude};");
            }

            // Each component adds one period entry. For example, three components produce
            // FrequencyList[0], [1] and [2].
            translationStringBuilder.AppendLine(
                $"{conceptName}.{WasimRunOptions.Properties.FrequencyList}.Add(new FrequencyPeriodItem());");
            translationStringBuilder.AppendLine(
                $"{conceptName}.{WasimRunOptions.Properties.FrequencyList}[{frequencyCount}].Period = {period};");
            frequencyCount++;

            return string.Empty;
        }

        public string TranslateProperty_setTimeStepTransientPeriod(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            // The first call switches the run to a local transient length. Every call, including
            // the first, then writes another LengthOfTransient assignment.
            if (!isUsingLocalTransient)
            {
                isUsingLocalTransient = true;
                translationStringBuilder.AppendLine($"{conceptName}.{WasimRunOptions.Properties.UseLocalLengthOfTransient} = true;");
            }
            translationStringBuilder.AppendLine($"{conceptName}.{WasimRunOptions.Properties.LengthOfTransient} = {dataInfo};");
            return string.Empty;
        }
        public string TranslateProperty_setIncludeMotionControlSprings(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            // The springs switch and the rudder switch both enable UseLocalMotionControl, guarded
            // by the same flag so it appears once.
            if (!isLocalMotionControl)
            {
                isLocalMotionControl = true;
                translationStringBuilder.AppendLine($"{conceptName}.{WasimRunOptions.Properties.UseLocalMotionControl} = true;");
            }
            translationStringBuilder.AppendLine($"{conceptName}.{WasimRunOptions.Properties.EnableMotionControlSprings} = {dataInfo};");
            return string.Empty;
        }

        public string TranslateProperty_setMotionControlSprings(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            // Writes the springs value without enabling local motion control. Only the include
            // switches set that flag.
            translationStringBuilder.AppendLine($"{conceptName}.{WasimRunOptions.Properties.MotionControlSprings} = {dataInfo};");
            return string.Empty;
        }

        public string TranslateProperty_setIncludeRudder(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            if (!isLocalMotionControl)
            {
                isLocalMotionControl = true;
                translationStringBuilder.AppendLine($"{conceptName}.{WasimRunOptions.Properties.UseLocalMotionControl} = true;");
            }
            translationStringBuilder.AppendLine($"{conceptName}.{WasimRunOptions.Properties.EnableRudder} = {dataInfo};");
            return string.Empty;
        }

        public string TranslateProperty_setRudder(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            // Like the springs value, the rudder value is written without touching the local
            // motion control flag.
            translationStringBuilder.AppendLine($"{conceptName}.{WasimRunOptions.Properties.Rudder} = {dataInfo};");
            return string.Empty;
        }
    }
}
