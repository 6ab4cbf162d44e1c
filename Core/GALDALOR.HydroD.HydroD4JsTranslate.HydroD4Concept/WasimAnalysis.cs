/*
 * Translates the script lines recorded for one Wasim activity concept into statements that build a
 * WasimSolveAnalysis, and, when the lines ask for them, a LoadTransferAnalysis and a generated
 * WasimSetupAnalysis. TranslateConstructor resets per-concept state, emits the constructor
 * statement and registers the handlers from conceptLineTranslators in the inherited
 * LineTranslators. Each handler receives a line's argument text as dataInfo and returns the
 * statements to emit, often none. Many handlers only record values in fields that later handlers
 * or FinalizeTranslation read, so line order matters: input type before wave settings, setup
 * activity before depth and patch settings, load-transfer mode before snapshot and zone settings.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using GALDALOR.Commons.ModelCore;
using GALDALOR.HydroD.Analysis;
using GALDALOR.HydroD.Analysis.Wasim;
using GALDALOR.HydroD.HydroModeling;
using GALDALOR.Sesam.Commons.ApplicationCore;

namespace GALDALOR.HydroD.HydroD4JsTranslate.HydroD4Concept
{
    
    /// <summary>
    /// Holds mutable per-concept state in instance fields. One instance must therefore carry a
    /// single concept from TranslateConstructor through its property lines to FinalizeTranslation
    /// before the next concept starts, or the recorded values of two concepts mix.
    /// </summary>
    public class WasimAnalysis: H4ConceptBase
    {
        #region Private consts
        
        /// <summary>
        /// Reported by TranslateProperty_setGlobalResponseNumberOfCycles when its value differs
        /// from the time-step cycle count already recorded. In that case the global-response value
        /// is dropped rather than emitted.
        /// </summary>
        private const string LimitationMessageForGlobalResponseNumberOfCycle =  "A separate property for the number of cycles to be used in the Fourier analysis is not supported. In the\r\n" +
                                                                                "                                                                        new version, the number of cycles specified for the time stepping will also be used when Wasim Fourier is\r\n" +
                                                                                "                                                                        executed.";
        
        /// <summary>
        /// Reported by FinalizeTranslation whenever the converted roll and pitch initial velocities
        /// differ. Both start as empty text, so a concept that sets only one of them also triggers
        /// it.
        /// </summary>
        private const string LimitationMessageForRollAndPitch = "Due to an error in HydroD 4.10, the values for \"roll\" and \"pitch\" are swapped in the clean js file. As a\r\n" +
                                                                "                                                                        result, the commands for setting initial conditions for \"roll\" and \"pitch\" in the new version of HydroD\r\n" +
                                                                "                                                                        are using incorrect values. Specifically, the command for setting \"roll\" is currently receiving the value\r\n" +
                                                                "                                                                        intended for \"pitch,\" and the command for setting \"pitch\" is receiving the value intended for \"roll.\" To\r\n" +
                                                                "                                                                        correct this, the values must be changed manually by the user.";
        
        /// <summary>
        /// Reported by TranslateProperty_setExecutionAlgorithmInfiniteDepth when the activity's own
        /// depth flag disagrees with the depth type recorded for its named setup activity.
        /// </summary>
        private const string LimitationMessageForMismatchDepthType = "A WasimAcitvity with a depth specification different from WasimSetupAcitivity->setInfiniteDepth() has been\r\n" +
                                                                     "                                                                        detected. In the new version, the depth type will align with the WasimSetupActivity specification.";
        
        #endregion

        #region Private fields

        /// <summary>
        /// True when the concept combines a time-domain activity with forced oscillations.
        /// TranslateConstructor sets it, and FinalizeTranslation reads it to emit nothing and then
        /// clears it.
        /// </summary>
        bool skipTranslation = false;
        /// <summary>
        /// Fixed variable and analysis name of the load-transfer analysis. Every load-transfer
        /// statement in this class addresses this one name, whichever concept it comes from.
        /// </summary>
        private const string LoadTransferAnalysisName = "LoadTransferAnalysis1";
        /// <summary>
        /// Roll velocity text after unit conversion. FinalizeTranslation compares it with
        /// initialVelocityPitch, and TranslateConstructor resets it to empty for each concept.
        /// </summary>
        private string initialVelocityRoll;
        private const string DefaultWasimSetupAnalysisName = "WasimSetupAnalysis1";
        /// <summary>
        /// Starts true, so IsUsingLoadTransfer reports false until a setLoadTransfer...Domain line
        /// with "true" clears it; setLoadTransferNone sets it again. TranslateConstructor does not
        /// reset it, nor the two domain flags below.
        /// </summary>
        private bool isUsingNoLoadTransfer = true;
        /// <summary>
        /// Solve type from the last setInputType line. It is reset to IrregularTime per concept, so
        /// handlers gated on the solve type that run before any setInputType line behave as for
        /// IrregularTime.
        /// </summary>
        private WasimAnalysisOptions.WasimSolveType solveType;
        /// <summary>
        /// Recorded by setGlobalResponseFourierFilter. It decides whether a later
        /// setGlobalResponseFourierFilterSteps line emits anything, so the filter flag must come
        /// first.
        /// </summary>
        private bool useFourierFilter;
        /// <summary>
        /// Index for the next AdditionalPeriods entry. It equals the number of Add statements
        /// emitted so far for this concept, which keeps each emitted index pointing at the item
        /// just added.
        /// </summary>
        private int additionalPeriodCount = 0;
        /// <summary>
        /// Concept name of the current activity, passed as the parent argument when the
        /// load-transfer analysis is constructed.
        /// </summary>
        private string wasimSolveName = null;
        /// <summary>
        /// Load-transfer flag text recorded by specifyOutputDirectory. Output handlers copy their
        /// setting onto the load-transfer analysis only when it is exactly "true" and load transfer
        /// is active.
        /// </summary>
        private string specifyLoadTransferFiles;
        /// <summary>
        /// Index for the next Snapshots entry, kept in step with the Add statements emitted by
        /// addLoadTransferSnapshotTime.
        /// </summary>
        private int snapshotsCount = 0;
        /// <summary>
        /// Setup activity named by setSetupActivity. Null means none was named, in which case
        /// CreateLoadTransferAnalysisConcept skips the structure-model lookup.
        /// </summary>
        private string wasimSetupName = null;
        /// <summary>
        /// Holds a complete emitted statement, not a bare value. It is stored because the
        /// load-transfer analysis may not exist yet, and CreateLoadTransferAnalysisConcept appends
        /// it right after construction.
        /// </summary>
        private string waterlinePressureType;
        /// <summary>
        /// Like waterlinePressureType, a complete stored statement appended by
        /// CreateLoadTransferAnalysisConcept after the load-transfer analysis is constructed.
        /// </summary>
        private string fileFormat;
        /// <summary>
        /// Accumulated extra-parameter text. Lines are joined with a literal
        /// backslash-r-backslash-n sequence so the result stays a single quoted string in the
        /// emitted script.
        /// </summary>
        private string extraParameter;
        /// <summary>
        /// True once setSetupActivity has named a setup activity. It switches patch and depth
        /// handling from recording values for a generated setup to checking against the named one.
        /// </summary>
        private bool isWasimSetupSet = false;
        /// <summary>
        /// Text "true" or "false", recorded only while no setup activity is named.
        /// FinalizeTranslation writes it into the generated setup analysis.
        /// </summary>
        private string patchContinuity;
        /// <summary>
        /// Enum member name, "Infinite" or "Finite", spliced into DepthType.{...} in
        /// FinalizeTranslation. It is empty until setExecutionAlgorithmInfiniteDepth records a
        /// value.
        /// </summary>
        private string infiniteDepth;
        /// <summary>
        /// Loading condition name. FinalizeTranslation uses it as the key into
        /// LoadingConditionToHydroModelDictionary and assigns it to the generated setup analysis.
        /// </summary>
        private string loadingCondition;
        /// <summary>
        /// Computed in TranslateConstructor from the raw block lines, before any property line
        /// runs. This lets setFrequencyDomain choose its target property whatever the line order.
        /// </summary>
        private bool isSimulationTypeForcedOscillations;
        private string initialVelocityPitch;
        /// <summary>
        /// Set or cleared together with isUsingLoadTransferTimeDomain; a "true" line for one domain
        /// clears the other, so at most one domain flag is true.
        /// </summary>
        private bool isUsingLoadTransferFrequencyDomain;
        private bool isUsingLoadTransferTimeDomain;
        /// <summary>
        /// Trimmed time-step cycle count, empty until setTimeStepNumberOfCycles runs.
        /// setGlobalResponseNumberOfCycles compares against it.
        /// </summary>
        private string timeStepNumberOfCycles;
        /// <summary>
        /// Maps the method name found in a script line to its handler. Each handler takes the
        /// concept name, the argument text, the clean js path and the workspace folder, and returns
        /// the text to emit.
        /// </summary>
        private readonly Dictionary<string, Func<string, string, string, string, string>> conceptLineTranslators;

        #endregion
        
        /// <summary>
        /// Builds the handler table once. The handlers only take effect when EnableTranslation
        /// copies them into LineTranslators, which TranslateConstructor does for each concept that
        /// is not skipped.
        /// </summary>
        public WasimAnalysis()
        {
            conceptLineTranslators = new Dictionary<string, Func<string, string, string, string, string>>()
            {
                {"setNoSetupActivity", TranslateProperty_setNoSetupActivity},
                {"setSetupActivity", TranslateProperty_setSetupActivity},
                {"setLoadingCondition", TranslateProperty_setLoadingCondition},
                {"setFrequencyDomain", TranslateProperty_setFrequencyDomain},
                {"setInputType", TranslateProperty_setInputType},
                {"setHydroLocation", TranslateProperty_setHydroLocation},
                {"setRegularWaveSet", TranslateProperty_setRegularWaveSet},
                {"streamFunctionOrders", TranslateProperty_streamFunctionOrders},
                {"setWaveModelType", TranslateProperty_setWaveModelType},
                {"setIrregularTime", TranslateProperty_setIrregularTime},
                {"setMinimumWavePeriod", TranslateProperty_setMinimumWavePeriod},
                {"setTimeStepSmoothStartup", TranslateProperty_setTimeStepSmoothStartup},
                {"setTimeSteppingStartupType", TranslateProperty_setTimeSteppingStartupType},
                {"setTimeStepRampLength", TranslateProperty_setTimeStepRampLength},
                {"setSimulationVelocity", TranslateProperty_setSimulationVelocity},
                {"setSimulationType", TranslateProperty_setSimulationType},
                {"setSimulationFreeMotionSurge", TranslateProperty_setSimulationFreeMotionSurge},
                {"setSimulationFreeMotionSway", TranslateProperty_setSimulationFreeMotionSway},
                {"setSimulationFreeMotionHeave", TranslateProperty_setSimulationFreeMotionHeave},
                {"setSimulationFreeMotionRoll", TranslateProperty_setSimulationFreeMotionRoll},
                {"setSimulationFreeMotionPitch", TranslateProperty_setSimulationFreeMotionPitch},
                {"setSimulationFreeMotionYaw", TranslateProperty_setSimulationFreeMotionYaw},
                {"setTimeStep", TranslateProperty_setTimeStep},
                {"setTimeStepDuration", TranslateProperty_setTimeStepDuration},
                {"setTimeStepNumberOfCycles", TranslateProperty_setTimeStepNumberOfCycles},
                {"setTimeStepTransientPeriod", TranslateProperty_setTimeStepTransientPeriod},
                {"generateRuns", TranslateProperty_generateRuns},
                {"GenerateRunForEachSingleWaveComponentWhenRegenerating", TranslateProperty_GenerateRunForEachSingleWaveComponentWhenRegenerating},
                {"setInitialDisplacementTranslation", TranslateProperty_setInitialDisplacementTranslation},
                {"setInitialDisplacementRoll", TranslateProperty_setInitialDisplacementRoll},
                {"setInitialDisplacementPitch", TranslateProperty_setInitialDisplacementPitch},
                {"setInitialDisplacementYaw", TranslateProperty_setInitialDisplacementYaw},
                {"setInitialVelocitySurge", TranslateProperty_setInitialVelocitySurge},
                {"setInitialVelocitySway", TranslateProperty_setInitialVelocitySway},
                {"setInitialVelocityHeave", TranslateProperty_setInitialVelocityHeave},
                {"setInitialVelocityRoll", TranslateProperty_setInitialVelocityRoll},
                {"setInitialVelocityPitch", TranslateProperty_setInitialVelocityPitch},
                {"setInitialVelocityYaw", TranslateProperty_setInitialVelocityYaw},
                {"setExecutionAlgorithmPatchContinuity", TranslateProperty_setExecutionAlgorithmPatchContinuity},
                {"setExecutionAlgorithmAutoIntegrationMethod", TranslateProperty_setExecutionAlgorithmAutoIntegrationMethod},
                {"setExecutionAlgorithmInfiniteDepth", TranslateProperty_setExecutionAlgorithmInfiniteDepth},
                {"setExecutionAlgorithmIntegrationMethod", TranslateProperty_setExecutionAlgorithmIntegrationMethod},
                {"setExecutionAlgorithmLinearizationMethod", TranslateProperty_setExecutionAlgorithmLinearizationMethod},
                {"setExecutionAlgorithmAnalysisType", TranslateProperty_setExecutionAlgorithmAnalysisType},
                {"setExecutionAlgorithmFilterInterval", TranslateProperty_setExecutionAlgorithmFilterInterval},
                {"setExecutionAlgorithmRestart", TranslateProperty_setExecutionAlgorithmRestart},
                {"setIncludeMotionControlSprings", TranslateProperty_setIncludeMotionControlSprings},
                {"setMotionControlSprings", TranslateProperty_setMotionControlSprings},
                {"setIncludeRudder", TranslateProperty_setIncludeRudder},
                {"setRudder", TranslateProperty_setRudder},
                {"setIncludeAdditionalRestoringMatrix", TranslateProperty_setIncludeAdditionalRestoringMatrix},
                {"setIncludeDampingMatrix", TranslateProperty_setIncludeDampingMatrix},
                {"setIncludeNonLinearDamping", TranslateProperty_setIncludeNonLinearDamping},
                {"setIncludeCriticalDampingMatrix", TranslateProperty_setIncludeCriticalDampingMatrix},
                {"setIncludeFreeSurfaceDamping", TranslateProperty_setIncludeFreeSurfaceDamping},
                {"clearExecutionAlgorithmExtraParameters", TranslateProperty_clearExecutionAlgorithmExtraParameters},
                {"addExecutionAlgorithmExtraParameters", TranslateProperty_addExecutionAlgorithmExtraParameters},
                {"setExecutionAlgorithmEventPreSolve", TranslateProperty_setExecutionAlgorithmEventPreSolve},
                {"setExecutionAlgorithmEventPostSolve", TranslateProperty_setExecutionAlgorithmEventPostSolve},
                {"setAnimation", TranslateProperty_setAnimation},
                {"setAnimationStart", TranslateProperty_setAnimationStart},
                {"setAnimationFrameRate", TranslateProperty_setAnimationFrameRate},
                {"setAnimationFilePrefix", TranslateProperty_setAnimationFilePrefix},
                {"setGlobalResponseGlobalMotion", TranslateProperty_setGlobalResponseGlobalMotion},
                {"setGlobalResponseTotalForce", TranslateProperty_setGlobalResponseTotalForce},
                {"defineGlobalResponseReferencePoint", TranslateProperty_defineGlobalResponseReferencePoint},
                {"setGlobalResponseReferencePoint", TranslateProperty_setGlobalResponseReferencePoint},
                {"setGlobalResponseRudderForce", TranslateProperty_setGlobalResponseRudderForce},
                {"setGlobalResponseAllPanelPressures", TranslateProperty_setGlobalResponseAllPanelPressures},
                {"specifyOutputDirectory", TranslateProperty_specifyOutputDirectory},
                {"setOutputDirectory", TranslateProperty_setOutputDirectory},
                {"setOutputPrefix", TranslateProperty_setOutputPrefix},
                {"moveResultFiles", TranslateProperty_moveResultFiles},
                {"useRunNameAsPrefix", TranslateProperty_useRunNameAsPrefix},
                {"setSimulationForcedOscillationMode", TranslateProperty_setSimulationForcedOscillationMode},
                {"setGlobalResponseNumberOfCycles", TranslateProperty_setGlobalResponseNumberOfCycles},
                {"setGlobalResponseInterpolateFrequencies", TranslateProperty_setGlobalResponseInterpolateFrequencies},
                {"setGlobalResponseNumberOfFrequencies", TranslateProperty_setGlobalResponseNumberOfFrequencies},
                {"setGlobalResponseFourierFilter", TranslateProperty_setGlobalResponseFourierFilter},
                {"setGlobalResponseFourierFilterSteps", TranslateProperty_setGlobalResponseFourierFilterSteps},
                {"setGlobalResponseUseAdditionalPeriods", TranslateProperty_setGlobalResponseUseAdditionalPeriods},
                {"addGlobalResponseAdditionalPeriod", TranslateProperty_addGlobalResponseAdditionalPeriod},
                {"setGlobalResponseNonLinearRun", TranslateProperty_setGlobalResponseNonLinearRun},
                {"setGlobalResponseIncludeMooringForces", TranslateProperty_setGlobalResponseIncludeMooringForces},
                {"setLoadTransferNone", TranslateProperty_setLoadTransferNone},
                {"setLoadTransferTimeDomain", TranslateProperty_setLoadTransferTimeDomain},
                {"setLoadTransferFrequencyDomain", TranslateProperty_setLoadTransferFrequencyDomain},
                {"setLoadTransferFileFormat", TranslateProperty_setLoadTransferFileFormat},
                {"setLoadTransferLinearInterpolationLimit", TranslateProperty_setLoadTransferLinearInterpolationLimit},
                {"setLoadTransferLinearInterpolationXmin", TranslateProperty_setLoadTransferLinearInterpolationXmin},
                {"setLoadTransferLinearInterpolationXmax", TranslateProperty_setLoadTransferLinearInterpolationXmax},
                {"setLoadTransferPanelOrientationTolerance", TranslateProperty_setLoadTransferPanelOrientationTolerance},
                {"setLoadTransferPanelAreaTolerance", TranslateProperty_setLoadTransferPanelAreaTolerance},
                {"setLoadTransferWaterlinePressureType", TranslateProperty_setLoadTransferWaterlinePressureType},
                {"setLoadTransferLinearInterpolation", TranslateProperty_setLoadTransferLinearInterpolation},
                {"setLoadTransferLinearInterpolationRange", TranslateProperty_setLoadTransferLinearInterpolationRange},
                {"clearLoadTransferSnapshotTimes", TranslateProperty_clearLoadTransferSnapshotTimes},
                {"addLoadTransferSnapshotTime", TranslateProperty_addLoadTransferSnapshotTime},
                {"setStructuralAnalysisTimeDomain", TranslateProperty_setStructuralAnalysisTimeDomain},
                {"setFirstSnapshot", TranslateProperty_setFirstSnapshot},
                {"setLastSnapshot", TranslateProperty_setLastSnapshot},
                {"setSnapshotStep", TranslateProperty_setSnapshotStep},
                {"setNonComplexLoadCases", TranslateProperty_setNonComplexLoadCases}
            };
        }
        public override string TranslateConstructor(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {

            // List.Find returns null when no block carries this name, and the next line would then
            // throw, so the concept is expected to be in Translator.ConceptBlocks.
            var concept = Translator.ConceptBlocks.Find(cb => cb.ConceptName == conceptName);
            isSimulationTypeForcedOscillations = concept.BlockLines.Any(line => line.Contains("SimulationTypeForcedOscillations"));
            // Substring checks on raw lines: "TimeDomainActivity" also matches longer names such
            // as "TimeDomainActivityRegularWave". For example, a block containing both that input
            // type and "SimulationTypeForcedOscillations" is skipped.
            skipTranslation = concept.BlockLines.Any((line) => line.Contains("TimeDomainActivity")) && isSimulationTypeForcedOscillations;
            
            if (skipTranslation)
            {
                // Removes this class's keys from LineTranslators so none of its handlers is
                // registered for the skipped concept's lines. The limitation is reported once, and
                // no constructor statement is emitted.
                DisableTranslation();
                AddLimitationInfo("WasimActivity->setSimulationType(SimulationTypeForcedOscillations)", "Forced oscillation combined with time domain is not supported.");
                return string.Empty;
            }
            // Re-adds the handlers, which an earlier skipped concept may have removed.
            EnableTranslation();
            
            // Only the fields reset here start fresh per concept. The load-transfer flags, the
            // stored load-transfer statements, the loading condition, patch continuity, the
            // Fourier filter flag and specifyLoadTransferFiles keep whatever values this object
            // already holds.
            initialVelocityPitch = string.Empty;
            initialVelocityRoll = string.Empty;
            timeStepNumberOfCycles = string.Empty;
            additionalPeriodCount = 0;
            snapshotsCount = 0;
            wasimSolveName = conceptName;
            solveType = WasimAnalysisOptions.WasimSolveType.IrregularTime;
            infiniteDepth = string.Empty;
            extraParameter = string.Empty;
            isWasimSetupSet = false;
            wasimSetupName = null;
          
            var translatedString = new StringBuilder();
            // For a concept named "WasimActivity1" this emits: WasimActivity1 = new
            // WasimSolveAnalysis(Analyses, "WasimActivity1");
            translatedString.AppendLine($"{conceptName} = new WasimSolveAnalysis(Analyses, \"{conceptName}\");");
            return translatedString.ToString();
        }

        public override string FinalizeTranslation(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            // A skipped concept emits nothing here either. Clearing the flag leaves the object
            // ready for the next concept, although TranslateConstructor recomputes it anyway.
            if (skipTranslation)
            {
                skipTranslation = false;
                return string.Empty;
            }
            var translatedString = new StringBuilder();
            // When extra parameters were collected, two statements enable them and assign the
            // joined text. Otherwise AppendLine receives an empty string and adds only a blank
            // line.
            translatedString.AppendLine(string.IsNullOrEmpty(extraParameter) ? string.Empty :
                new StringBuilder()
                    .AppendLine($"{conceptName}.EnableExtraParameters = true;")
                    .AppendLine($"{conceptName}.ExtraParameters = \"{extraParameter}\";")
                    .ToString());
            
            // Both values are converted text, so the check compares strings. For example, roll
            // "0.1" and pitch "0.1" add nothing, while a set roll with an unset pitch differs from
            // the empty default and adds the limitation.
            if (initialVelocityPitch != initialVelocityRoll)
            {
                AddLimitationInfo("WasimActivity->setInitialVelocityRoll/Pitch()", LimitationMessageForRollAndPitch);
            }

            // Without a named setup activity, a setup analysis is generated from the recorded
            // loading condition, patch continuity and depth. These come from setLoadingCondition,
            // setExecutionAlgorithmPatchContinuity and setExecutionAlgorithmInfiniteDepth, which
            // are expected to have run for this concept.
            if (!isWasimSetupSet)
            {
                // create new wasimsetup activity since it does not exist any setup associated with the wasim activity
                var hydroModelName = Translator.Workspace.LoadingConditionToHydroModelDictionary[loadingCondition];
                // For concept "WasimActivity1" the generated name is
                // "WasimSetupAnalysis1_WasimActivity1", so each activity without a setup gets its
                // own setup analysis.
                var wasimSetupActivityName = DefaultWasimSetupAnalysisName + "_" + conceptName;
                
                // Records the generated setup in the shared workspace dictionaries, as
                // setSetupActivity does for a named one, so later lookups by setup name find its
                // hydro model and loading condition.
                Translator.Workspace.WasimAnalysisToWasimSetupAnalysisConceptNameDictionary[conceptName] = wasimSetupActivityName;
                translatedString.AppendLine($"{wasimSetupActivityName} = new WasimSetupAnalysis(Analyses, \"{wasimSetupActivityName}\");");
                translatedString.AppendLine($"{conceptName}.WasimSetupAnalysis = {wasimSetupActivityName};");
                translatedString.AppendLine($"{wasimSetupActivityName}.HydroModel = {hydroModelName};");
                translatedString.AppendLine($"{wasimSetupActivityName}.ReadMeshSettingsFromSectionModel();");
                translatedString.AppendLine($"{wasimSetupActivityName}.LoadingCondition = {loadingCondition};");
                translatedString.AppendLine($"{wasimSetupActivityName}.PatchContinuity = {patchContinuity};");
                translatedString.AppendLine($"{wasimSetupActivityName}.DepthType = DepthType.{infiniteDepth};");
                Translator.Workspace.WasimSetupActivityToHydroModelDictionary[wasimSetupActivityName] = hydroModelName;
                Translator.Workspace.WasimSetupActivityToLoadingConditionDictionary[wasimSetupActivityName] = loadingCondition;
                // The hash is taken from the text "Infinite", the same text
                // setExecutionAlgorithmInfiniteDepth hashes when a setup is named. Both paths
                // therefore emit the same run-generation value, and finite depth emits none.
                if (infiniteDepth == "Infinite")
                {
                    var hash = infiniteDepth.GetHashCode(true);
                    translatedString.AppendLine(
                        $"{conceptName}.WaterDepthHashCodeUsedForRunGeneration = {hash.Int};"
                    );
                }
                return translatedString.ToString();
            }
  

            return translatedString.ToString();
        }
        
        #region WaveCondition Property
        private string TranslateProperty_setNoSetupActivity(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            return string.Empty;
        }
        
        private string TranslateProperty_setSetupActivity(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            // Marks the setup as named before any depth or patch line is seen; those handlers then
            // stop recording values for a generated setup.
            isWasimSetupSet = true;
            wasimSetupName = dataInfo;
            Translator.Workspace.WasimAnalysisToWasimSetupAnalysisConceptNameDictionary[conceptName] = dataInfo;
            var translatedString = new StringBuilder();
            // Refers to the setup through a deferred path under /Workspace/Analyses rather than a
            // variable, so the statement holds whatever order the setup concept is emitted in.
            translatedString.AppendLine($"{conceptName}.WasimSetupAnalysis = DeferredReference(\"/Workspace/Analyses/{dataInfo}\");");
            // Scans the setup activity's block, not this activity's, for an added-resistance
            // request. When one is found, a unit wave amplitude, added resistance and no calm-sea
            // analysis are emitted, and the workspace records that the amplitude was set.
            if (CheckCalculateWaveAddedResistance(dataInfo))
            {
                Translator.Workspace.WasimAnalysisToIsWaveAmplitudeSetDictionary[conceptName] = true;
                translatedString
                    .AppendLine($"{conceptName}.WaveAmplitude = 1 m;")
                    .AppendLine($"{conceptName}.AddedResistance = true;")
                    .AppendLine($"{conceptName}.IncludeCalmseaAnalysis = false;");
            }
            return translatedString.ToString();
        }
        
        private string TranslateProperty_setLoadingCondition(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            // Kept for FinalizeTranslation, which needs it only when a setup analysis is
            // generated.
            loadingCondition = dataInfo;
            // Stored under the activity's own concept name; FinalizeTranslation stores the same
            // value again under the generated setup name.
            Translator.Workspace.WasimSetupActivityToLoadingConditionDictionary[conceptName] = loadingCondition;
            return string.Empty;
        }
        
        private string TranslateProperty_setFrequencyDomain(string conceptName, string dataInfo, 
            string cleanJsFilePath, string workspaceFolderPath)
        {
            // The trimmed name is the key into the workspace's frequency-domain mapping. A name
            // missing from the mapping produces no statement at all.
            var originalFrequencySetName = dataInfo.Trim();
            
            if (!Translator.Workspace.FrequencyDomainToFrequencySetConceptName
                    .TryGetValue(originalFrequencySetName, out var translatedFrequencySetName))
            {
                return string.Empty;     
            }
            
            // FrequencySetPool is not supported by translation. Hence, we need to replace conceptname reference for
            // frequency domain concept with reference to translated FrequencySet concept.
            var translatedString = new StringBuilder();

            // Forced oscillations point at the translated frequency-set concept, while other
            // simulation types keep the original frequency-domain name. For example, "FD1" mapped
            // to "FS1" gives ForcedOscillationsFrequencySet = FS1 or FrequencyDomainCondition =
            // FD1.
            var translatedPropertyString = isSimulationTypeForcedOscillations 
                ? $"{conceptName}.ForcedOscillationsFrequencySet = {translatedFrequencySetName};"
                : $"{conceptName}.FrequencyDomainCondition = {originalFrequencySetName};";

            translatedString.AppendLine(translatedPropertyString);
            return translatedString.ToString();
        }
        
        private string TranslateProperty_setTimeStepTransientPeriod(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            var trimmedDataInfo = dataInfo.Trim();
            // The trimmed value is hashed with GetHashCode(true), and its Int is emitted next to
            // the value; simulation velocity and water depth are handled the same way.
            var hash = trimmedDataInfo.GetHashCode(true);
            var translatedString = new StringBuilder();

            translatedString.AppendLine($"{conceptName}.LengthOfTransient = {trimmedDataInfo};");
            translatedString.AppendLine($"{conceptName}.LengthOfTransientHashCodeUsedForRunGeneration = {hash.Int};");
            return translatedString.ToString();
        }

        private string TranslateProperty_setTimeStepNumberOfCycles(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            var trimmedDataInfo = dataInfo.Trim();
            // Recorded trimmed so that setGlobalResponseNumberOfCycles can compare it with its own
            // trimmed value.
            timeStepNumberOfCycles = trimmedDataInfo;
            var translatedString = new StringBuilder();

            translatedString.AppendLine($"{conceptName}.NumberOfCycles = {trimmedDataInfo};");
            return translatedString.ToString();
        }
        
        private string TranslateProperty_GenerateRunForEachSingleWaveComponentWhenRegenerating(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            var translatedString = new StringBuilder();

            translatedString.AppendLine($"{conceptName}.UseGenerateOneRunPerPeriodAlgorithm = {dataInfo};");
            return translatedString.ToString();
        }
        #endregion

        #region Analysis property
        private string TranslateProperty_setInputType(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            // Only three input types are named. Any other text, including an unknown one, falls to
            // FreeMotion, e.g. "TimeDomainActivityRegularWave" gives RegularWaves and emits
            // WasimSolveType = WasimSolveType.RegularWaves.
            var solveType = dataInfo switch
            {
                "TimeDomainActivityCalmSea" => WasimAnalysisOptions.WasimSolveType.CalmSea,
                "TimeDomainActivityRegularWave" => WasimAnalysisOptions.WasimSolveType.RegularWaves,
                "TimeDomainActivityIrregularTime" => WasimAnalysisOptions.WasimSolveType.IrregularTime,
                _ => WasimAnalysisOptions.WasimSolveType.FreeMotion
            };
            // The local variable shadows the field, so this.solveType is needed to store the
            // result for the handlers gated on the solve type.
            this.solveType = solveType;
            var translatedString = new StringBuilder();
            translatedString.AppendLine($"{conceptName}.WasimSolveType = WasimSolveType.{solveType};");
            return translatedString.ToString();
        }
        
        private string TranslateProperty_setHydroLocation(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            return string.Empty;
        }
        
        private string TranslateProperty_setRegularWaveSet(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            var translatedString = new StringBuilder();
            translatedString.AppendLine($"{conceptName}.RegularWaveSet = {dataInfo};");
            return translatedString.ToString();
        }

        private string TranslateProperty_streamFunctionOrders(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            var translatedString = new StringBuilder();
            // Only regular-wave solves take a stream-function order. Otherwise the line is
            // dropped, which relies on setInputType having run earlier.
            if (solveType == WasimAnalysisOptions.WasimSolveType.RegularWaves)
            {
                translatedString.AppendLine($"{conceptName}.NumberOfOrdersStreamFunction = {dataInfo};");
            }

            return translatedString.ToString();
        }
        
        private string TranslateProperty_setWaveModelType(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            // Wave model lines are dropped unless the solve type is RegularWaves, so the wave
            // model only applies to regular waves.
            if (solveType != WasimAnalysisOptions.WasimSolveType.RegularWaves)
            {
                return string.Empty;
            }
            // "Stokes5" and "stream_function" map to their models, and any other text maps to
            // Airy.
            var waveModel = dataInfo switch
            {
                "Stokes5" => WasimAnalysisOptions.WaveModel.Stokes5,
                "stream_function" => WasimAnalysisOptions.WaveModel.StreamFunction,
                _ => WasimAnalysisOptions.WaveModel.Airy,
            };
            var translatedString = new StringBuilder();
            translatedString.AppendLine($"{conceptName}.WaveModel = WaveModel.{waveModel};");
            return translatedString.ToString();   
        }

        private string TranslateProperty_setIrregularTime(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            var translatedString = new StringBuilder();
            // Emitted only for irregular-time solves; for the other solve types the condition name
            // is dropped.
            if (solveType == WasimAnalysisOptions.WasimSolveType.IrregularTime)
            {
                translatedString.AppendLine($"{conceptName}.IrregularTimeCondition = {dataInfo};");
            }
            return translatedString.ToString();
        }

        private string TranslateProperty_setMinimumWavePeriod(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            var translatedString = new StringBuilder();
            if (solveType == WasimAnalysisOptions.WasimSolveType.IrregularTime)
            {
                // Appends a seconds unit to the bare number, e.g. "4" becomes MinimumWavePeriod =
                // 4 s.
                translatedString.AppendLine($"{conceptName}.MinimumWavePeriod = {dataInfo} s;");
            }
            return translatedString.ToString();
        }
        
        private string TranslateProperty_setTimeStepSmoothStartup(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            var translatedString = new StringBuilder();
            // Smooth startup and ramp length apply to the two wave-driven solve types only; calm
            // sea and free motion drop them.
            if (solveType == WasimAnalysisOptions.WasimSolveType.IrregularTime || solveType == WasimAnalysisOptions.WasimSolveType.RegularWaves)
            {
                translatedString.AppendLine($"{conceptName}.UseSmoothStartup = {dataInfo};");
            }

            return translatedString.ToString();
        }
        
        private string TranslateProperty_setTimeSteppingStartupType(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            // Startup type has no counterpart here. The line is consumed and nothing is emitted.
            return string.Empty;
        }
        
        private string TranslateProperty_setTimeStepRampLength(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            var translatedString = new StringBuilder();
            if (solveType == WasimAnalysisOptions.WasimSolveType.IrregularTime || solveType == WasimAnalysisOptions.WasimSolveType.RegularWaves)
            {
                translatedString.AppendLine($"{conceptName}.RampLength = {dataInfo};");
            }
            return translatedString.ToString();
        }
        
        public string TranslateProperty_setSimulationVelocity(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            var trimmedDataInfo = dataInfo.Trim();
            // Same hashing as for the transient period; the velocity and its hash are emitted as a
            // pair from the trimmed text.
            var hash = trimmedDataInfo.GetHashCode(true);
            var translatedString = new StringBuilder();
            translatedString.AppendLine($"{conceptName}.SimulationVelocity = {trimmedDataInfo};");
            translatedString.AppendLine($"{conceptName}.SimulationVelocityHashCodeUsedForRunGeneration = {hash.Int};");
            return translatedString.ToString();  
        }
        
        public string TranslateProperty_setSimulationType(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            // The three known simulation types map one to one, and unknown text falls back to
            // FreeMotion. This handler does not change isSimulationTypeForcedOscillations, which
            // was fixed from the raw lines in TranslateConstructor.
            var simulationType = dataInfo switch
            {
                "SimulationTypeFreeMotion" => WasimAnalysisOptions.SimulationAnalysisType.FreeMotion,
                "SimulationTypeExcitationForces" => WasimAnalysisOptions.SimulationAnalysisType.ExcitationForces,
                "SimulationTypeForcedOscillations" => WasimAnalysisOptions.SimulationAnalysisType.ForcedOscillations,
                _ =>  WasimAnalysisOptions.SimulationAnalysisType.FreeMotion
            };
            var translatedString = new StringBuilder();
            translatedString.AppendLine($"{conceptName}.SimulationAnalysisType = SimulationAnalysisType.{simulationType};");
            return translatedString.ToString();                 
        }

        public string TranslateProperty_setSimulationFreeMotionSurge(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            // The free-motion flags are passed through unchanged, so their text must already be
            // valid in the target script.
            var dataValue = dataInfo;
            var translatedString = new StringBuilder();
            translatedString.AppendLine($"{conceptName}.FreeMotionSurge = {dataValue};");
            return translatedString.ToString();
        }
        
        public string TranslateProperty_setSimulationFreeMotionSway(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            var dataValue = dataInfo;
            var sb = new StringBuilder();
            sb.AppendLine($"{conceptName}.FreeMotionSway = {dataValue};");
            return sb.ToString(); 
        }

        public string TranslateProperty_setSimulationFreeMotionHeave(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            var dataValue = dataInfo;
            var sb = new StringBuilder();
            sb.AppendLine($"{conceptName}.FreeMotionHeave = {dataValue};");
            return sb.ToString(); 
        }

        public string TranslateProperty_setSimulationFreeMotionRoll(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            var dataValue = dataInfo;
            var sb = new StringBuilder();
            sb.AppendLine($"{conceptName}.FreeMotionRoll = {dataValue};");
            return sb.ToString(); 
        }
        
        public string TranslateProperty_setSimulationFreeMotionPitch(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            var dataValue = dataInfo;
            var sb = new StringBuilder();
            sb.AppendLine($"{conceptName}.FreeMotionPitch = {dataValue};");
            return sb.ToString(); 
        }
        
        public string TranslateProperty_setSimulationFreeMotionYaw(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            var dataValue = dataInfo;
            var sb = new StringBuilder();
            sb.AppendLine($"{conceptName}.FreeMotionYaw = {dataValue};");
            return sb.ToString(); 
        }

        public string TranslateProperty_setTimeStep(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            var translatedString = new StringBuilder();
            translatedString.AppendLine($"{conceptName}.TimeStep = {dataInfo};");
            return translatedString.ToString(); 
        }
        
        public string TranslateProperty_setTimeStepDuration(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            var translatedString = new StringBuilder();
            translatedString.AppendLine($"{conceptName}.Duration = {dataInfo};");
            return translatedString.ToString(); 
        }
        
        public string TranslateProperty_generateRuns(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            // Run generation is not translated; the line is consumed and emits nothing.
            return string.Empty;
        }
        
        public string TranslateProperty_setInitialDisplacementTranslation(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            // Only the type name is rewritten, e.g. "Vector3d(1, 0, 0)" becomes new Direction3D(1,
            // 0, 0); the arguments are kept as written.
            var displacement = dataInfo.Replace("Vector3d", "new Direction3D");
            var translatedString = new StringBuilder();
            translatedString.AppendLine($"{conceptName}.Translation = {displacement};");
            return translatedString.ToString(); 
        }
        
        public string TranslateProperty_setInitialDisplacementRoll(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            var translatedString = new StringBuilder();
            translatedString.AppendLine($"{conceptName}.InitialRoll = {dataInfo};");
            return translatedString.ToString(); 
        }

        public string TranslateProperty_setInitialDisplacementPitch(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            var translatedString = new StringBuilder();
            translatedString.AppendLine($"{conceptName}.InitialPitch = {dataInfo};");
            return translatedString.ToString();
        }
        
        public string TranslateProperty_setInitialDisplacementYaw(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            var translatedString = new StringBuilder();
            translatedString.AppendLine($"{conceptName}.InitialYaw = {dataInfo};");
            return translatedString.ToString(); 
        }
        
        public string TranslateProperty_setInitialVelocitySurge(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            var translatedString = new StringBuilder();
            translatedString.AppendLine($"{conceptName}.InitialSurgeVelocity = {dataInfo};");
            return translatedString.ToString(); 
        }
        
        public string TranslateProperty_setInitialVelocitySway(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            var translatedString = new StringBuilder();
            translatedString.AppendLine($"{conceptName}.InitialSwayVelocity = {dataInfo};");
            return translatedString.ToString(); 
        }
        
        public string TranslateProperty_setInitialVelocityHeave(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            var translatedString = new StringBuilder();
            translatedString.AppendLine($"{conceptName}.InitialHeaveVelocity = {dataInfo};");
            return translatedString.ToString(); 
        }
        
        public string TranslateProperty_setInitialVelocityRoll(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            // The converted text is both emitted and stored, so FinalizeTranslation compares roll
            // and pitch in the same units.
            var translatedInfo = UnitTranslator.ConvertAngularFrequencyToDegPerSecond(dataInfo);
            initialVelocityRoll = translatedInfo;
            var translatedString = new StringBuilder();
            translatedString.AppendLine($"{conceptName}.InitialRollVelocity = {translatedInfo};");
            return translatedString.ToString(); 
        }
        
        public string TranslateProperty_setInitialVelocityPitch(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            var translatedInfo = UnitTranslator.ConvertAngularFrequencyToDegPerSecond(dataInfo);
            initialVelocityPitch = translatedInfo;
            var translatedString = new StringBuilder();
            translatedString.AppendLine($"{conceptName}.InitialPitchVelocity = {translatedInfo};");
            return translatedString.ToString();
        }
        
        public string TranslateProperty_setInitialVelocityYaw(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            var translatedString = new StringBuilder();
            // Yaw is converted like roll and pitch but not stored, because only roll and pitch
            // take part in the swap check.
            var translatedInfo = UnitTranslator.ConvertAngularFrequencyToDegPerSecond(dataInfo);
            translatedString.AppendLine($"{conceptName}.InitialYawVelocity = {translatedInfo};");
            return translatedString.ToString(); 
        }

        public string TranslateProperty_setExecutionAlgorithmPatchContinuity(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            // Patch continuity is recorded only for a setup that will be generated. Once a setup
            // is named, the line is ignored, and any text other than the two known values counts
            // as "false".
            if (!isWasimSetupSet)
            {
                patchContinuity = dataInfo switch
                {
                    "PatchContinuityOn" => "true",
                    "PatchContinuityOff" => "false",
                    _ => "false"
                };
            }
            return string.Empty;   
        }
        
        public string TranslateProperty_setExecutionAlgorithmAutoIntegrationMethod(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            var translatedString = new StringBuilder();
            // Only the value "1" is handled: auto is reported as unsupported and replaced by first
            // order. Any other value emits nothing and leaves the integration method to
            // setExecutionAlgorithmIntegrationMethod.
            if (dataInfo == "1")
            {
                AddNotSupportedInfo("WasimActivity->setExecutionAlgorithmAutoIntegrationMethod", "Using Auto for integration method is not supported. Value will be set at FirstOrder.");
                translatedString.AppendLine($"{conceptName}.IntegrationMethodType = IntegrationMethodType.FirstOrder;");
                return translatedString.ToString();
            }
            return string.Empty;
        }
        
        public string TranslateProperty_setExecutionAlgorithmInfiniteDepth(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            // "1" and "0" map to Infinite and Finite, and any other text counts as Infinite.
            var depthType = dataInfo switch
            {
                "1" => WasimAnalysisOptions.DepthType.Infinite,
                "0" => WasimAnalysisOptions.DepthType.Finite,
                _ => WasimAnalysisOptions.DepthType.Infinite
            };

            // Without a named setup, the depth type is only recorded for the setup that
            // FinalizeTranslation generates, and it emits its own hash there.
            if (!isWasimSetupSet)
            {
                infiniteDepth = depthType.ToString();
                return string.Empty;
            }
            
            // report a mismatch with the wasim setup activity, and use infinite depth
            // whenever the wasim setup activity uses infinite depth
            var depthIsInfinite = depthType == WasimAnalysisOptions.DepthType.Infinite;
            // If the named setup has a recorded depth type, it governs: a mismatch is reported,
            // and an infinite setup forces infinite depth. A setup missing from the dictionary
            // leaves the activity's own value in place.
            if (Translator.HydroModel.WasimSetupActivityToIsInfiniteDepthType.
                    TryGetValue(wasimSetupName, out var isWasimSetupDepthInfinite))
            {
                if (depthIsInfinite != isWasimSetupDepthInfinite)
                {
                    AddLimitationInfo("WasimActivity->setExecutionAlgorithmInfiniteDepth()", LimitationMessageForMismatchDepthType);
                }

                if (isWasimSetupDepthInfinite)
                {
                    depthType = WasimAnalysisOptions.DepthType.Infinite;
                }
            }
            
            var translatedString = new StringBuilder();

            // Only infinite depth emits the hash. For example, activity "0" with an infinite setup
            // reports the mismatch and still emits it; activity "1" with a finite setup reports
            // the mismatch and also emits it, since only an infinite setup overrides the value.
            if (depthType == WasimAnalysisOptions.DepthType.Infinite)
            {
                var hash = WasimAnalysisOptions.DepthType.Infinite.ToString().GetHashCode(true);
                translatedString.AppendLine($"{conceptName}.WaterDepthHashCodeUsedForRunGeneration = {hash.Int};");
            }
            return translatedString.ToString();             
        }
        
        public string TranslateProperty_setExecutionAlgorithmIntegrationMethod(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            // Unknown text falls back to FirstOrder. This handler and the auto-method handler can
            // both emit an IntegrationMethodType assignment for the same concept.
            var integrationMethodType = dataInfo switch
            {
                "IntegrationMethodFirstOrder" => WasimAnalysisOptions.IntegrationMethodType.FirstOrder,
                "IntegrationMethodSecondOrder" => WasimAnalysisOptions.IntegrationMethodType.SecondOrder,
                _ => WasimAnalysisOptions.IntegrationMethodType.FirstOrder
            };
            
            var translatedString = new StringBuilder();
            translatedString.AppendLine($"{conceptName}.IntegrationMethodType =  IntegrationMethodType.{integrationMethodType.ToString()};");
            return translatedString.ToString();        
        }
        
        public string TranslateProperty_setExecutionAlgorithmLinearizationMethod(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            // Neumann is the fallback for any text other than the two known linearization methods.
            var linearizationMethod = dataInfo switch
            {
                "LinearizationMethodNeumann" => WasimAnalysisOptions.LinearizationMethod.Neumann,
                "LinearizationMethodDoubleBody" => WasimAnalysisOptions.LinearizationMethod.DoubleBody,
                _ => WasimAnalysisOptions.LinearizationMethod.Neumann
            };
            var translatedString = new StringBuilder();
            translatedString.AppendLine($"{conceptName}.LinearizationMethod = LinearizationMethod.{linearizationMethod.ToString()};");
            return translatedString.ToString();
        }
        
        public string TranslateProperty_setExecutionAlgorithmAnalysisType(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            // Linear is the fallback for any text other than the two known analysis types.
            var algoAnalysisType = dataInfo switch
            {
                "AnalysisTypeLinear" => WasimAnalysisOptions.AlgorithmAnalysisType.Linear,
                "AnalysisTypeNonLinear" => WasimAnalysisOptions.AlgorithmAnalysisType.NonLinear,
                _ => WasimAnalysisOptions.AlgorithmAnalysisType.Linear
            };
            var translatedString = new StringBuilder();
            translatedString.AppendLine($"{conceptName}.AlgorithmAnalysisType = AlgorithmAnalysisType.{algoAnalysisType.ToString()};");
            return translatedString.ToString();
        }
        
        public string TranslateProperty_setExecutionAlgorithmFilterInterval(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            var translatedString = new StringBuilder();
            // long.Parse requires whole-number text, e.g. "12" gives FilterInterval = 12; anything
            // else throws FormatException.
            translatedString.AppendLine($"{conceptName}.FilterInterval = {long.Parse(dataInfo)};");
            return translatedString.ToString();
        }
        
        public string TranslateProperty_setExecutionAlgorithmRestart(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            // Restart has no counterpart; the line is consumed and emits nothing.
            return string.Empty;
        }

        public string TranslateProperty_setIncludeMotionControlSprings(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            var translatedString = new StringBuilder();
            translatedString.AppendLine($"{conceptName}.EnableMotionControlSprings = {dataInfo};");
            return translatedString.ToString();        
        }
        
        public string TranslateProperty_setMotionControlSprings(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            var translatedString = new StringBuilder();
            translatedString.AppendLine($"{conceptName}.MotionControlSprings = {dataInfo};");
            return translatedString.ToString();         
        }
        
        public string TranslateProperty_setIncludeRudder(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            var translatedString = new StringBuilder();
            translatedString.AppendLine($"{conceptName}.EnableRudder = {dataInfo};");
            return translatedString.ToString();
        }
        
        public string TranslateProperty_setRudder(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            var translatedString = new StringBuilder();
            translatedString.AppendLine($"{conceptName}.Rudder = {dataInfo};");
            return translatedString.ToString();
        }
        
        public string TranslateProperty_setIncludeAdditionalRestoringMatrix(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            // The include flag itself is dropped. Only the limitation is reported, whatever the
            // flag value, and the same holds for the damping-matrix flags below.
            AddLimitationInfo("WasimActivity->setIncludeRestoringMatrix()", "If a restoring matrix is specified. It will always be included.");
            return string.Empty; 
        }
        
        public string TranslateProperty_setIncludeDampingMatrix(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            AddLimitationInfo("WasimActivity->setIncludeDampingMatrix()", "If a damping matrix is specified. It will always be included."); 
            return string.Empty;
        }
        
        public string TranslateProperty_setIncludeNonLinearDamping(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            AddLimitationInfo("WasimActivity->setIncludeNonLinearDamping()", "If a non linear damping matrix is specified. It will always be included."); 
            return string.Empty;   
        }
        
        public string TranslateProperty_setIncludeCriticalDampingMatrix(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            AddLimitationInfo("WasimActivity->setIncludeCriticalDampingMatrix()", "If a critical damping matrix is specified. It will always be included.");
            return string.Empty;  
        }
        
        public string TranslateProperty_setIncludeFreeSurfaceDamping(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            var translatedString = new StringBuilder();
            translatedString.AppendLine($"{conceptName}.IncludeFreeSurfaceDamping = {dataInfo};");
            return translatedString.ToString();
        }
        
        public string TranslateProperty_clearExecutionAlgorithmExtraParameters(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            // Clearing needs no statement, because extra parameters are only collected in
            // extraParameter and emitted once by FinalizeTranslation.
            return string.Empty;
        }
        
        public string TranslateProperty_addExecutionAlgorithmExtraParameters(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            // Quotes are removed before joining, so the joined text can sit inside one quoted
            // string. For example, "\"a=1\"" then "\"b=2\"" gives a=1, the literal characters
            // \r\n, then b=2.
            var parameterForJsonFile = dataInfo.Replace("\"", ""); 
            extraParameter = string.IsNullOrEmpty(extraParameter) ? parameterForJsonFile : extraParameter + "\\r\\n" + parameterForJsonFile;
            return string.Empty;   
        }
        
        public string TranslateProperty_setExecutionAlgorithmEventPreSolve(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            // Events are reported as unsupported and dropped, for both pre-solve and post-solve.
            AddNotSupportedInfo("WasimActivity->setExecutionAlgorithmEventPreSolve", "Events are not supported.");
            return string.Empty;   
        }
        
        public string TranslateProperty_setExecutionAlgorithmEventPostSolve(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            AddNotSupportedInfo("WasimActivity->setExecutionAlgorithmEventPostSolve", "Events are not supported.");
            return string.Empty;
        }
        
        public string TranslateProperty_setAnimation(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            var translatedString = new StringBuilder();
            translatedString.AppendLine($"{conceptName}.Animation = {dataInfo};");
            return translatedString.ToString();     
        }
        
        public string TranslateProperty_setAnimationStart(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            var translatedString = new StringBuilder();
            translatedString.AppendLine($"{conceptName}.AnimationStartTime = {dataInfo};");
            return translatedString.ToString();      
        }
        
        public string TranslateProperty_setAnimationFrameRate(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            var translatedString = new StringBuilder();
            translatedString.AppendLine($"{conceptName}.AnimationFrameRate = {dataInfo};");
            return translatedString.ToString();       
        }
        
        public string TranslateProperty_setAnimationFilePrefix(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            var translatedString = new StringBuilder();
            translatedString.AppendLine($"{conceptName}.AnimationFilePrefix = {dataInfo};");
            return translatedString.ToString();       
        }
        
        public string TranslateProperty_setGlobalResponseGlobalMotion(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            // Reported for any value, since the target always computes global motion; nothing is
            // emitted.
            AddLimitationInfo("WasimActivity->setGlobalResponseGlobalMotion(false)", "GlobalMotion is always true.");
            return string.Empty;     
        }
        
        public string TranslateProperty_setGlobalResponseTotalForce(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            var translatedString = new StringBuilder();
            translatedString.AppendLine($"{conceptName}.TotalForce = {dataInfo};");
            return translatedString.ToString();       
        }
        
        public string TranslateProperty_defineGlobalResponseReferencePoint(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            // Defining a reference point emits nothing; only setGlobalResponseReferencePoint
            // produces the motion reference point.
            return string.Empty;     
        }
        
        public string TranslateProperty_setGlobalResponseReferencePoint(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            var translatedString = new StringBuilder();
            // Strips the wrapper before splitting, e.g. "Point(1, 2, 3)" becomes "1, 2, 3" and
            // then new Position3D(1, 2, 3). At least three parameters are needed, because the
            // first three are indexed directly.
            dataInfo = dataInfo.Replace("Point(", string.Empty).Replace(")", string.Empty);
            var parameters = GetParameters(dataInfo);
            string x = parameters[0];
            string y = parameters[1];
            string z = parameters[2];
            translatedString.AppendLine($"{conceptName}.MotionReferencePoint = new Position3D({x}, {y}, {z});");
            return translatedString.ToString();     
        }
        
        public string TranslateProperty_setGlobalResponseRudderForce(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            var translatedString = new StringBuilder();
            translatedString.AppendLine($"{conceptName}.RudderForce = {dataInfo};");
            return translatedString.ToString();  
        }
        
        public string TranslateProperty_setGlobalResponseAllPanelPressures(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            var translatedString = new StringBuilder();
            translatedString.AppendLine($"{conceptName}.AllPanelPressures = {dataInfo};");
            return translatedString.ToString();   
        }
        
        /// <summary>
        /// The non-linear-run flag and the mooring-force flag are consumed without emitting
        /// anything.
        /// </summary>
        public string TranslateProperty_setGlobalResponseNonLinearRun(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            return string.Empty;     
        }
        
        public string TranslateProperty_setGlobalResponseIncludeMooringForces(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            return string.Empty;     
        }
        
        public string TranslateProperty_setGlobalResponseFourierFilter(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            // Exact match: only "true" turns the filter on; any other text, including "True",
            // turns it off.
            useFourierFilter = dataInfo == "true";
            return string.Empty;
        }

        private string TranslateProperty_addGlobalResponseAdditionalPeriod(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            var translatedString = new StringBuilder();
            // Adds an item and then assigns through its index. The first call writes
            // AdditionalPeriods[0], the second [1], because the counter is incremented only after
            // both statements are built.
            translatedString.AppendLine($"{conceptName}.AdditionalPeriods.Add(new AdditionalPeriodItem());");
            translatedString.AppendLine($"{conceptName}.AdditionalPeriods[{additionalPeriodCount}].Period = {dataInfo};");
            additionalPeriodCount++;
            return translatedString.ToString();        
        }
        
        private string TranslateProperty_setGlobalResponseFourierFilterSteps(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            var translatedString = new StringBuilder();
            // Filter steps are dropped unless an earlier setGlobalResponseFourierFilter line
            // turned the filter on.
            if (useFourierFilter)
            {
                translatedString.AppendLine($"{conceptName}.FourierFilter = {dataInfo};");
            }
            return translatedString.ToString();  
        }
        
        private string TranslateProperty_setGlobalResponseNumberOfFrequencies(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            var translatedString = new StringBuilder();
            translatedString.AppendLine($"{conceptName}.NumberOfFrequencies = {dataInfo};");
            return translatedString.ToString();      
        }
        
        private string TranslateProperty_setGlobalResponseInterpolateFrequencies(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            var translatedString = new StringBuilder();
            translatedString.AppendLine($"{conceptName}.UseInterpolate = {dataInfo};");
            return translatedString.ToString();  
        }
        
        private string TranslateProperty_setGlobalResponseNumberOfCycles(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            var trimmedDataInfo = dataInfo.Trim();
            // A recorded time-step cycle count takes precedence. For example, time step "10" with
            // global "12" reports the limitation and emits nothing; global "10", or any value when
            // no time-step count was recorded, emits NumberOfCycles.
            if (!string.IsNullOrEmpty(timeStepNumberOfCycles) && trimmedDataInfo != timeStepNumberOfCycles)
            {
                AddLimitationInfo("WasimActivity->setGlobalResponseNumberOfCycles", LimitationMessageForGlobalResponseNumberOfCycle);
                return string.Empty;
            }
            
            var translatedString = new StringBuilder();
            translatedString.AppendLine($"{conceptName}.NumberOfCycles = {dataInfo};");
            return translatedString.ToString();     
        }
        
        public string TranslateProperty_setGlobalResponseUseAdditionalPeriods(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            var translatedString = new StringBuilder();
            translatedString.AppendLine($"{conceptName}.EnableAdditionalPeriods = {dataInfo};");
            return translatedString.ToString();      
        }
        
        public string TranslateProperty_setLoadTransferNone(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            // Setting this flag makes IsUsingLoadTransfer false even if a domain flag is still
            // true, so later load-transfer lines emit nothing until a domain line with "true"
            // clears it again.
            isUsingNoLoadTransfer = true;
            return string.Empty;
        }

        public string TranslateProperty_setLoadTransferFrequencyDomain(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            var sb = new StringBuilder();
            // A "true" value selects frequency-domain transfer, clears the other modes and
            // constructs the load-transfer analysis at once. "false" only clears this flag and
            // emits nothing.
            if (dataInfo == "true")
            {
                isUsingLoadTransferFrequencyDomain = true;
                isUsingLoadTransferTimeDomain = false;
                isUsingNoLoadTransfer = false;
                CreateLoadTransferAnalysisConcept(sb);
            }
            else
            {
                isUsingLoadTransferFrequencyDomain = false;
            }
            return sb.ToString();
        }

        public string TranslateProperty_setLoadTransferTimeDomain(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            var sb = new StringBuilder();
            // Mirrors the frequency-domain handler: "true" selects time-domain transfer and
            // constructs the analysis, and any other value only clears this flag.
            if (dataInfo == "true")
            {
                isUsingLoadTransferTimeDomain = true;
                isUsingLoadTransferFrequencyDomain = false;
                isUsingNoLoadTransfer = false;
                CreateLoadTransferAnalysisConcept(sb);
            }
            else
            {
                isUsingLoadTransferTimeDomain = false;
            }
            return sb.ToString();
        }

        /// <summary>
        /// Emits the load-transfer construction with a quasi-static Sestra type, then any stored
        /// waterline and file-format statements, then a structure-model reference when one can be
        /// resolved. Those stored statements must therefore be recorded before the domain line that
        /// calls this.
        /// </summary>
        private void CreateLoadTransferAnalysisConcept(StringBuilder sb)
        {
            // For wasimSolveName "WasimActivity1" this emits: LoadTransferAnalysis1 = new
            // LoadTransferAnalysis(WasimActivity1, "LoadTransferAnalysis1");
            sb.AppendLine($"{LoadTransferAnalysisName} = new LoadTransferAnalysis({wasimSolveName}, \"LoadTransferAnalysis1\");");
            sb.AppendLine($"{LoadTransferAnalysisName}.SestraAnalysisType = SestraAnalysisType.QuasiStatic;");

            // The stored statements already end with a line break from AppendLine, so Append is
            // enough to keep one statement per line.
            if (!waterlinePressureType.IsNullOrEmptyOrBlank())
            {
                sb.Append(waterlinePressureType);
            }
            if (!fileFormat.IsNullOrEmptyOrBlank())
            {
                sb.Append(fileFormat);
            }
            // Without a named setup activity, no structure-model reference is emitted, even if
            // FinalizeTranslation later generates a setup.
            if (wasimSetupName == null)
            {
                return;
            }

            //add structure model reference to loadTransferAnalysis
            if (Translator.Workspace.WasimSetupActivityToHydroModelDictionary.TryGetValue(wasimSetupName,
                    out string hydroModelName) &&
                Translator.Workspace.HydroModelToStructureModelDict.TryGetValue(hydroModelName, out string structureModelName) &&
                Translator.Workspace.StructureModelToElementModelDict.TryGetValue(structureModelName, out string elementModelName))
            {
                sb.AppendLine($"{LoadTransferAnalysisName}.StructureModel = {elementModelName};");
            }
        }

        /// <summary>
        /// Set the global response files of the analysis and store whether load transfer files are specified.
        /// Not guaranteed that translation of specifyOutputDirectory comes before setOutputDirectory of postScript.
        /// Due to this specifyLoadTransferFiles is stored and translated with output with.
        /// </summary>
        public string TranslateProperty_specifyOutputDirectory(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            var translatedString = new StringBuilder();
            // One parameter serves as both the global-response value and the load-transfer flag;
            // two parameters supply them in that order. For example, parameters "true" and "false"
            // give GlobalResponseFiles = true and record "false".
            var parameters = GetParameters(dataInfo);
            var globalResponseFile = string.Empty;
            var specifyLoadTransferFiles = string.Empty;
            switch (parameters.Length)
            {
                case 1:
                    globalResponseFile = parameters[0].Trim();
                    specifyLoadTransferFiles = parameters[0].Trim();
                    break;
                case 2:
                    globalResponseFile = parameters[0].Trim();
                    specifyLoadTransferFiles = parameters[1].Trim();
                    break;
                default:
                    // Zero parameters, or more than two, end the translation with an exception
                    // instead of a guessed mapping.
                    throw new ArgumentOutOfRangeException();
            }
            translatedString.AppendLine($"{conceptName}.GlobalResponseFiles = {globalResponseFile};");
            this.specifyLoadTransferFiles = specifyLoadTransferFiles;
            // Reported on every call, whatever the load-transfer flag says.
            AddLimitationInfo("WasimActivity->specifyOutputDirectory()", "LoadTransferFile is always true.");

            return translatedString.ToString();
        }

        public string TranslateProperty_setOutputDirectory(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            var translatedString = new StringBuilder();
            
            translatedString.AppendLine($"{conceptName}.Directory = {dataInfo};");
            // The same directory is mirrored onto the load-transfer analysis only when
            // load-transfer files were requested and a load-transfer mode is active; prefix, file
            // operation and run-name prefix follow the same rule.
            if (specifyLoadTransferFiles == "true" && IsUsingLoadTransfer())
            {
                translatedString.AppendLine($"{LoadTransferAnalysisName}.Directory = {dataInfo};");
            }
            return translatedString.ToString();
        }
        
        public string TranslateProperty_setOutputPrefix(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            var translatedString = new StringBuilder();
            translatedString.AppendLine($"{conceptName}.Prefix = {dataInfo};");
            if (specifyLoadTransferFiles == "true" && IsUsingLoadTransfer())
            {
                translatedString.AppendLine($"{LoadTransferAnalysisName}.Prefix = {dataInfo};");
            }
            return translatedString.ToString();
        }
        
        /// <summary>
        /// "true" maps to Move and "false" to Copy. Any other value maps to Copy.
        /// </summary>
        public string TranslateProperty_moveResultFiles(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            var copyResults = dataInfo switch
            {
                "true" => OutputFileOperationType.Move,
                "false" => OutputFileOperationType.Copy,
                _ => OutputFileOperationType.Copy
            };

            var translatedString = new StringBuilder();
            translatedString.AppendLine($"{conceptName}.OutputFileOperationType = OutputFileOperationType.{copyResults.ToString()};");
            // Reuses the mapped operation type for the load-transfer analysis under the same
            // condition used for directory and prefix.
            if (specifyLoadTransferFiles == "true" && IsUsingLoadTransfer())
            {
                translatedString.AppendLine($"{LoadTransferAnalysisName}.OutputFileOperationType = OutputFileOperationType.{copyResults};");
            }
            return translatedString.ToString();
        }
        
        public string TranslateProperty_useRunNameAsPrefix(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            var translatedString = new StringBuilder();
            translatedString.AppendLine($"{conceptName}.UseAnalysisNameAsPrefix = {dataInfo};");
            if (specifyLoadTransferFiles == "true" && IsUsingLoadTransfer())
            {
                translatedString.AppendLine($"{LoadTransferAnalysisName}.UseAnalysisNameAsPrefix = {dataInfo};");
            }
            return translatedString.ToString();
        }

        public string TranslateProperty_setSimulationForcedOscillationMode(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            // Emits nothing here; the mode is only stored in the workspace under this concept's
            // name.
            Translator.Workspace.WasimAnalysisForcedOscillationMode[conceptName] = dataInfo;
            return string.Empty;
        }
        
        private string TranslateProperty_setSnapshotStep(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            // The snapshot step, first and last snapshot, structural type and zone settings are
            // all dropped unless IsUsingLoadTransfer is true, so the domain line must come before
            // them.
            if (!IsUsingLoadTransfer())
            {
                return string.Empty;
            }
            var translatedString = new StringBuilder();
            // Appends a seconds unit, e.g. "0.5" gives Step = 0.5 s; the start and end times below
            // use the same suffix.
            translatedString.AppendLine($"{LoadTransferAnalysisName}.Step = {dataInfo} s;");
            return translatedString.ToString();
        }
        
        private string TranslateProperty_setNonComplexLoadCases(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            // Reported as unsupported and dropped, whatever the value.
            AddNotSupportedInfo("WasimActivity->setNonComplexLoadCases()", "Non-complex load cases setting are not supported.");
            return string.Empty;   
        }
        
        private string TranslateProperty_setLastSnapshot(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            if (!IsUsingLoadTransfer())
            {
                return string.Empty;
            }
            var translatedString = new StringBuilder();
            translatedString.AppendLine($"{LoadTransferAnalysisName}.EndTime = {dataInfo} s;");
            return translatedString.ToString();
        }

        private string TranslateProperty_setFirstSnapshot(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            if (!IsUsingLoadTransfer())
            {
                return string.Empty;
            }
            var translatedString = new StringBuilder();
            translatedString.AppendLine($"{LoadTransferAnalysisName}.StartTime = {dataInfo} s;");
            return translatedString.ToString();
        }
        
        private string TranslateProperty_setStructuralAnalysisTimeDomain(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            if (!IsUsingLoadTransfer())
            {
                return string.Empty;
            }

            var translatedString = new StringBuilder();
            // "true" selects time-domain and "false" frequency-domain structural transfer. Any
            // other text throws, but only while load transfer is active, because inactive transfer
            // returns earlier.
            var timeDomain = dataInfo switch
            {
                "true" => WasimAnalysisOptions.TimeDomainLoadTransferType.TimeDomain,
                "false" => WasimAnalysisOptions.TimeDomainLoadTransferType.FrequencyDomain,
                _ => throw new ArgumentOutOfRangeException()
            };
            translatedString.AppendLine($"{LoadTransferAnalysisName}.TimeDomainLoadTransferType = TimeDomainLoadTransferType.{timeDomain};");
            return translatedString.ToString();
        }
        
        private string TranslateProperty_addLoadTransferSnapshotTime(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            if (!IsUsingLoadTransfer())
            {
                return string.Empty;
            }

            var translatedString = new StringBuilder();
            // Adds a snapshot and assigns through its index. The first call writes Snapshots[0],
            // and the counter stays in step with the Add statements because it is incremented
            // after both.
            translatedString.AppendLine($"{LoadTransferAnalysisName}.Snapshots.Add(new SnapshotItem());");
            translatedString.AppendLine($"{LoadTransferAnalysisName}.Snapshots[{snapshotsCount}].SnapshotTime = {dataInfo};");
            snapshotsCount++;
            return translatedString.ToString();

        }

        private string TranslateProperty_clearLoadTransferSnapshotTimes(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            // Clearing emits nothing, since snapshots are only ever added through this class's own
            // counter.
            var _ = IsUsingLoadTransfer();
            return string.Empty;
        }
        
        private string TranslateProperty_setLoadTransferLinearInterpolationRange(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            if (!IsUsingLoadTransfer())
            {
                return string.Empty;
            }

            var translatedString = new StringBuilder();
            translatedString.AppendLine($"{LoadTransferAnalysisName}.SpecifyRangeForZoneExtension = {dataInfo};");
            return translatedString.ToString();
        }

        private string TranslateProperty_setLoadTransferLinearInterpolation(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            if (!IsUsingLoadTransfer())
            {
                return string.Empty;
            }
            var translatedString = new StringBuilder();
            translatedString.AppendLine($"{LoadTransferAnalysisName}.UsePressureReductionZone = {dataInfo};");
            return translatedString.ToString();        
        }
 
        private string TranslateProperty_setLoadTransferWaterlinePressureType(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            var translatedString = new StringBuilder();
            // Only the two known waterline types are accepted, and any other text throws. Unlike
            // most load-transfer handlers, this runs whether or not load transfer is active.
            var waterlinePressureValue = dataInfo switch
            {
                "WaterlinePressureAreaAdjusted" => WasimAnalysisOptions.LoadTransferWaterlinePressureType.WaterlinePressureAreaAdjusted,
                "WaterlinePressureConstantPressureCentroid" => WasimAnalysisOptions.LoadTransferWaterlinePressureType.WaterlinePressureConstantPressureCentroid,
                _ => throw new ArgumentOutOfRangeException()
            };
            translatedString.AppendLine($"{LoadTransferAnalysisName}.LoadTransferWaterlinePressureType = LoadTransferWaterlinePressureType.{waterlinePressureValue};");
            // The statement is stored instead of returned, so it lands right after the
            // load-transfer construction. If no domain line with "true" follows, it is never
            // emitted.
            waterlinePressureType = translatedString.ToString();
            return string.Empty;
        }

        private string TranslateProperty_setLoadTransferPanelAreaTolerance(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            if (!IsUsingLoadTransfer())
            {
                return string.Empty;
            }
            var translatedString = new StringBuilder();

            // Converts a percentage to a fraction with invariant culture on both parse and format,
            // e.g. "5" gives 0.05 and new Fraction(0.05). A comma decimal separator in dataInfo
            // would not parse as a decimal point.
            var result = double.Parse(dataInfo, CultureInfo.InvariantCulture) / 100d;
            var toleranceString = "new Fraction(" + result.ToString(CultureInfo.InvariantCulture) + ")";
            translatedString.AppendLine($"{LoadTransferAnalysisName}.PanelPlateOutOfPlaneTolerance = {toleranceString};");
            return translatedString.ToString();
        }
       
        private string TranslateProperty_setLoadTransferPanelOrientationTolerance(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            if (!IsUsingLoadTransfer())
            {
                return string.Empty;
            }
            var translatedString = new StringBuilder();
            translatedString.AppendLine($"{LoadTransferAnalysisName}.PanelToPlateAngularDifference = {dataInfo};");
            return translatedString.ToString();
        }

        private string TranslateProperty_setLoadTransferLinearInterpolationXmax(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            if (!IsUsingLoadTransfer())
            {
                return string.Empty;
            }
            var translatedString = new StringBuilder();
            // Appends a metre unit, e.g. "12" gives ZoneExtensionXMax = 12 m; Xmin and the limit
            // use the same suffix.
            translatedString.AppendLine($"{LoadTransferAnalysisName}.ZoneExtensionXMax = {dataInfo} m;");
            return translatedString.ToString();
        }
        
        private string TranslateProperty_setLoadTransferLinearInterpolationXmin(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            if (!IsUsingLoadTransfer())
            {
                return string.Empty;
            }
            var translatedString = new StringBuilder();
            translatedString.AppendLine($"{LoadTransferAnalysisName}.ZoneExtensionXMin = {dataInfo} m;");
            return translatedString.ToString();
        }
        
        private string TranslateProperty_setLoadTransferLinearInterpolationLimit(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            if (!IsUsingLoadTransfer())
            {
                return string.Empty;
            }
            var translatedString = new StringBuilder();
            translatedString.AppendLine($"{LoadTransferAnalysisName}.ZoneExtension = {dataInfo} m;");
            return translatedString.ToString();
        }
        
        private string TranslateProperty_setLoadTransferFileFormat(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
        {
            // Only formatted and unformatted files are accepted, and other text throws. Like the
            // waterline type, the statement is stored for CreateLoadTransferAnalysisConcept rather
            // than returned.
            var outputLoadTransFileType = dataInfo switch
            {
                "LoadTransferFileFormatted" => WasimAnalysisOptions.OutputLoadInterfaceFileType.Formatted,
                "LoadTransferFileUnformatted" => WasimAnalysisOptions.OutputLoadInterfaceFileType.Unformatted,
                _ => throw new ArgumentOutOfRangeException()
            };

            var translatedString = new StringBuilder();
            translatedString.AppendLine($"{LoadTransferAnalysisName}.OutputLoadInterfaceFileType = OutputLoadInterfaceFileType.{outputLoadTransFileType.ToString()};");
            fileFormat = translatedString.ToString();
            return string.Empty;
        }

        #endregion

        #region private/internal methods

        private void EnableTranslation()
        {
            // Registers every handler of this class so the concept's lines are dispatched to it.
            AddLineTranslators(
                translatorsToAdd: conceptLineTranslators);
        }

        private void DisableTranslation()
        {
            // Removes this class's keys again, so a skipped concept's lines find none of its
            // handlers.
            RemoveLineTranslators(translatorKeysToRemove: conceptLineTranslators.Keys.ToList());
        }

        private void AddLineTranslators(Dictionary<string, Func<string, string, string, string, string>> translatorsToAdd)
        {
            foreach (var translator in translatorsToAdd)
            {
                // TryAdd leaves an existing entry in place, so a key that is already registered
                // keeps its current handler and calling this twice is harmless.
                LineTranslators.TryAdd(key: translator.Key,
                    value: translator.Value);
            }
        }

        private void RemoveLineTranslators(List<string> translatorKeysToRemove)
        {
            foreach (var translatorKey in translatorKeysToRemove)
            {
                LineTranslators.Remove(key: translatorKey);
            }
        }
        
        private bool IsUsingLoadTransfer()
        {
            // True only when a domain mode is selected and "none" is not set. Time domain on gives
            // true; a later setLoadTransferNone makes it false even though the domain flag stays
            // set.
            return (isUsingLoadTransferFrequencyDomain || isUsingLoadTransferTimeDomain) && !isUsingNoLoadTransfer;
        }
        
        private static bool CheckCalculateWaveAddedResistance(string conceptName)
        {
            // Looks at the block of the concept with the given name, typically the setup activity,
            // and parses each line as a Method. It succeeds when any valid line calls
            // CalculateWaveAddedResistance with the exact parameter text "1"; "true" or " 1" would
            // not match.
            return Translator.ConceptBlocks
                .Where(conceptBlock => conceptBlock.ConceptName == conceptName)
                .SelectMany(conceptBlock => conceptBlock.BlockLines)
                .Select(line => new Method(conceptName, line))
                .Any(method =>
                    method.IsValid 
                    && method.MethodName == "CalculateWaveAddedResistance"
                    && method.MethodParameters == "1");
        }
        
        #endregion
    }
}
