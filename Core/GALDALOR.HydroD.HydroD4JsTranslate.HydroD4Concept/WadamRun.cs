/*
 * Turns each call made on a WadamRun object in a source JavaScript into lines of a target script
 * that build and configure a WadamAnalysis. The constructor registers one handler per js method
 * name in the inherited LineTranslators table, and TranslateConstructor emits the creation lines.
 * Every handler receives the concept (variable) name, the call's argument text dataInfo and two
 * path strings that no handler here reads, and returns the script text for that call, which may be
 * empty. Many handlers read or write shared dictionaries on Translator.Workspace, so output
 * depends on call order: useSeaState must precede setSeaState, setModelFileType must precede
 * structuralLoadStatic, structuralLoadInertia and includeStaticGravity, and setHydroModel or
 * setMultiBodyModel must precede setAnalysisType.
 */
using GALDALOR.HydroD.Analysis.Wadam;
using Prop = GALDALOR.HydroD.Analysis.Wadam.WadamAnalysis.Properties;
using Type = GALDALOR.HydroD.Analysis.Wadam.WadamAnalysis.Types;
using System.Text;

namespace GALDALOR.HydroD.HydroD4JsTranslate.HydroD4Concept;

/// <summary>
/// Represents the translation data structure for a Wadam run concept within the HydroD4 JavaScript translation process.
/// This class manages the mapping between js methods and their corresponding C# translation handlers.
/// </summary>
public class WadamRun : H4ConceptBase
{
    /// <summary>
    /// Each string key is the exact js method name the paired handler answers to, so a new js
    /// method needs both an entry here and a TranslateMethod_ handler with the same four-string
    /// signature that returns the script text for one call.
    /// </summary>
    public WadamRun()
    {
        // setHydroModel, setMultiBodyModel and setLoadingCondition consult workspace dictionaries
        // filled while other concepts were translated, so those concepts must already have been
        // processed for the lookups to find anything.
        LineTranslators.Add("setHydroModel", TranslateMethod_setHydroModel);
        LineTranslators.Add("setMultiBodyModel", TranslateMethod_setMultiBodyModel);
        LineTranslators.Add("setLoadingCondition", TranslateMethod_setLoadingCondition);
        LineTranslators.Add("setEnvironmentData", TranslateMethod_setEnvironmentData);
        LineTranslators.Add("useSeaState", TranslateMethod_useSeaState);
        LineTranslators.Add("useFreeSurfaceIntegral", TranslateMethod_useFreeSurfaceIntegral);
        LineTranslators.Add("useThreeLayerFreeSurfaceModel", TranslateMethod_useThreeLayerFreeSurfaceModel);
        LineTranslators.Add("setFreeSurfaceAnnulusSize", TranslateMethod_setFreeSurfaceAnnulusSize);
        LineTranslators.Add("setSeaState", TranslateMethod_setSeaState);
        // dataCheck and wadamLite are the only boolean setters in this class that trim their
        // argument before emitting it.
        LineTranslators.Add("dataCheck", TranslateMethod_dataCheck);
        LineTranslators.Add("wadamLite", TranslateMethod_wadamLite);
        LineTranslators.Add("setAnalysisType", TranslateMethod_setAnalysisType);
        LineTranslators.Add("setDragType", TranslateMethod_setDragType);
        LineTranslators.Add("setDragTranslationalConvergenceCriteria",
            TranslateMethod_setDragTranslationalConvergenceCriteria);
        LineTranslators.Add("setDragRotationalConvergenceCriteria", TranslateMethod_setDragRotationalConvergenceCriteria);
        // setDragMaxNoIterations and setRollMaxNoIterations both write MaxLinearizationIterations,
        // so whichever call comes later in the script decides the value.
        LineTranslators.Add("setDragMaxNoIterations", TranslateMethod_setDragMaxNoIterations);
        LineTranslators.Add("setWaveType", TranslateMethod_setWaveType);
        LineTranslators.Add("calculateDrift", TranslateMethod_calculateDrift);
        LineTranslators.Add("setDriftForceType", TranslateMethod_setDriftForceType);
        LineTranslators.Add("driftByFarFieldIntegration", TranslateMethod_driftByFarFieldIntegration);
        LineTranslators.Add("waveDriftDamping", TranslateMethod_waveDriftDamping);
        LineTranslators.Add("setSolverType", TranslateMethod_setSolverType);
        LineTranslators.Add("setLoadTransferFileType", TranslateMethod_setLoadTransferFileType);
        LineTranslators.Add("setMaxMatrixDimension", TranslateMethod_setMaxMatrixDimension);
        LineTranslators.Add("setSingularityType", TranslateMethod_setSingularityType);
        LineTranslators.Add("setIntegrationType", TranslateMethod_setIntegrationType);
        LineTranslators.Add("setPanelDimensionType", TranslateMethod_setPanelDimensionType);
        LineTranslators.Add("removeIrrFrequencies", TranslateMethod_removeIrrFrequencies);
        // setForwardSpeedX, setForwardSpeedY and several other length or angle setters pass their
        // argument through UnitTranslator.Translate instead of copying it verbatim.
        LineTranslators.Add("setForwardSpeedX", TranslateMethod_setForwardSpeedX);
        LineTranslators.Add("setForwardSpeedY", TranslateMethod_setForwardSpeedY);
        LineTranslators.Add("saveTempWamitFiles", TranslateMethod_saveTempWamitFiles);
        LineTranslators.Add("stopBeforePotenExecution", TranslateMethod_stopBeforePotenExecution);
        LineTranslators.Add("bypassPotenExecution", TranslateMethod_bypassPotenExecution);
        LineTranslators.Add("stopBeforeFirstForceExecution", TranslateMethod_stopBeforeFirstForceExecution);
        LineTranslators.Add("bypassFirstForceExecution", TranslateMethod_bypassFirstForceExecution);
        // useWadamMassCalculation, structuralLoadHydroDynamic,
        // setSecondOrderForceCalculationMethod and setAddedMassType only record not-supported
        // notes and never return script text.
        LineTranslators.Add("useWadamMassCalculation", TranslateMethod_useWadamMassCalculation);
        LineTranslators.Add("stopBeforeSecondForceExecution", TranslateMethod_stopBeforeSecondForceExecution);
        LineTranslators.Add("bypassSecondForceExecution", TranslateMethod_bypassSecondForceExecution);
        LineTranslators.Add("useSaveRestart", TranslateMethod_useSaveRestart);
        LineTranslators.Add("setPrintType", TranslateMethod_setPrintType);
        LineTranslators.Add("setResponseFileType", TranslateMethod_setResponseFileType);
        LineTranslators.Add("calculateEigenvalues", TranslateMethod_calculateEigenvalues);
        LineTranslators.Add("defineGlobalResponseReferencePoint", TranslateMethod_defineGlobalResponseReferencePoint);
        LineTranslators.Add("setGlobalResponseReferencePoint", TranslateMethod_setGlobalResponseReferencePoint);
        LineTranslators.Add("setWaterlinePanelMethod", TranslateMethod_setWaterlinePanelMethod);
        LineTranslators.Add("setLoadTransferLinearInterpolationXmin",
            TranslateMethod_setLoadTransferLinearInterpolationXmin);
        LineTranslators.Add("setLoadTransferLinearInterpolationXmax",
            TranslateMethod_setLoadTransferLinearInterpolationXmax);
        LineTranslators.Add("sumFrequencyResults", TranslateMethod_sumFrequencyResults);
        LineTranslators.Add("differenceFrequencyResults", TranslateMethod_differenceFrequencyResults);
        LineTranslators.Add("setToleranceWaterLine", TranslateMethod_setToleranceWaterLine);
        LineTranslators.Add("setToleranceCOG", TranslateMethod_setToleranceCOG);
        LineTranslators.Add("setCharacteristicLength", TranslateMethod_setCharacteristicLength);
        LineTranslators.Add("calculateRollDamping", TranslateMethod_calculateRollDamping);
        // specifyOutputDirectory fills two directory properties at once, while setOutputDirectory
        // writes a single Directory property after rewriting path separators.
        LineTranslators.Add("specifyOutputDirectory", TranslateMethod_specifyOutputDirectory);
        LineTranslators.Add("setOutputDirectory", TranslateMethod_setOutputDirectory);
        LineTranslators.Add("setOutputPrefix", TranslateMethod_setOutputPrefix);
        LineTranslators.Add("moveResultFiles", TranslateMethod_moveResultFiles);
        LineTranslators.Add("useRunNameAsPrefix", TranslateMethod_useRunNameAsPrefix);
        LineTranslators.Add("setModelFileType", TranslateMethod_setModelFileType);
        LineTranslators.Add("structuralLoadStatic", TranslateMethod_structuralLoadStatic);
        LineTranslators.Add("structuralLoadHydroDynamic", TranslateMethod_structuralLoadHydroDynamic);
        LineTranslators.Add("structuralLoadInertia", TranslateMethod_structuralLoadInertia);
        // includeStaticGravity and structuralLoadInertia are skipped for a run once
        // setModelFileType or structuralLoadStatic has forced the same property, using the
        // auto-set bookkeeping kept in AddAutoSetPropertyDict.
        LineTranslators.Add("includeStaticGravity", TranslateMethod_includeStaticGravity);
        LineTranslators.Add("includeFluctuatingGravity", TranslateMethod_includeFluctuatingGravity);
        LineTranslators.Add("structuralLoadDynamicRestoring", TranslateMethod_structuralLoadDynamicRestoring);
        LineTranslators.Add("specifyLoadcaseOffset", TranslateMethod_specifyLoadcaseOffset);
        LineTranslators.Add("setLoadCaseNumberOffset", TranslateMethod_setLoadCaseNumberOffset);
        LineTranslators.Add("setLoadTransferLinearInterpolationLimit", TranslateMethod_setLoadTransferLinearInterpolationLimit);
        LineTranslators.Add("setDragVelocity", TranslateMethod_setDragVelocity);
        LineTranslators.Add("setFlowType", TranslateMethod_setFlowType);
        LineTranslators.Add("useStochasticMethodRollDamping", TranslateMethod_useStochasticMethodRollDamping);
        LineTranslators.Add("setMaxRollAngleCurve", TranslateMethod_setMaxRollAngleCurve);
        LineTranslators.Add("useStochasticRollDampingGlobalQuadraticCoefficient", TranslateMethod_useStochasticRollDampingGlobalQuadraticCoefficient);
        // setRollConvergenceCriteria writes the same RotationalConvergenceCriteria property as
        // setDragRotationalConvergenceCriteria, so the later call wins.
        LineTranslators.Add("setRollConvergenceCriteria", TranslateMethod_setRollConvergenceCriteria);
        LineTranslators.Add("setRollMaxNoIterations", TranslateMethod_setRollMaxNoIterations);
        LineTranslators.Add("setSecondOrderForceCalculationMethod", TranslateMethod_setSecondOrderForceCalculationMethod);
        LineTranslators.Add("computeSecondOrderPressureOnBody", TranslateMethod_computeSecondOrderPressureOnBody);
        LineTranslators.Add("computeSecondOrderPressureInFluid", TranslateMethod_computeSecondOrderPressureInFluid);
        LineTranslators.Add("computeSecondOrderWaveElevation", TranslateMethod_computeSecondOrderWaveElevation);
        LineTranslators.Add("setAddedMassType", TranslateMethod_setAddedMassType);
        LineTranslators.Add("structuralLoadMooring", TranslateMethod_structuralLoadMooring);
        LineTranslators.Add("structuralLoadWaveStretching", TranslateMethod_structuralLoadWaveStretching);
        LineTranslators.Add("setAllSecondOrderSumCombinations", TranslateMethod_setAllSecondOrderSumCombinations);
        LineTranslators.Add("setAllSecondOrderDiffCombinations", TranslateMethod_setAllSecondOrderDiffCombinations);
        LineTranslators.Add("setPanelPlateDistance", TranslateMethod_setPanelPlateDistance);
        LineTranslators.Add("setPanelPlateAngle", TranslateMethod_setPanelPlateAngle);
        LineTranslators.Add("setSaveRestartType", TranslateMethod_setSaveRestartType);
        LineTranslators.Add("setSurfaceType", TranslateMethod_setSurfaceType);
        LineTranslators.Add("setSaveRestartFileName", TranslateMethod_setSaveRestartFileName);
        // The Selected-combination handlers look up thresholds in
        // SecondOrderCombinationsDictionary by composite keys, so the combination objects must
        // have been translated first.
        LineTranslators.Add("setSecondOrderSumCombination", TranslateMethod_setSecondOrderSumCombination);
        LineTranslators.Add("setSecondOrderDiffCombination", TranslateMethod_setSecondOrderDiffCombination);
        LineTranslators.Add("computeSecondOrderForce", TranslateMethod_computeSecondOrderForce);
        LineTranslators.Add("setIncludeForwardSpeedEffect", TranslateMethod_setIncludeForwardSpeedEffect);
        LineTranslators.Add("setLoadTransferLinearInterpolation", TranslateMethod_setLoadTransferLinearInterpolation);
        LineTranslators.Add("setLoadTransferLinearInterpolationRange", TranslateMethod_setLoadTransferLinearInterpolationRange);
        LineTranslators.Add("driftByPressureIntegration", TranslateMethod_driftByPressureIntegration);

    }

    /// <summary>
    /// Emits five lines: the WadamAnalysis is created under Analyses with the concept name used
    /// both as the script variable and as the quoted analysis name, then data preparation,
    /// execution and the detailed static and dynamic load transfer options are switched on. For
    /// conceptName "WadamRun1" the first line is WadamRun1 = new WadamAnalysis(Analyses,
    /// "WadamRun1");. The dataInfo and path arguments are not used here.
    /// </summary>
    public override string TranslateConstructor(string conceptName, string dataInfo, string cleanJsFilePath,
        string workspaceFolderPath)
    {
        StringBuilder constructorScript = new();
        constructorScript.AppendLine($"{conceptName} = new WadamAnalysis(Analyses, \"{conceptName}\");");
        // Prop members are string constants naming WadamAnalysis properties, so each emitted line
        // refers to the property by its text name.
        constructorScript.AppendLine($"{conceptName}.{Prop.DataPreparation} = true;");
        constructorScript.AppendLine($"{conceptName}.{Prop.ExecuteAnalysis} = true;");
        // The detailed load transfer options are turned on here regardless of whether a later
        // setAnalysisType call turns LoadTransfer on or off.
        constructorScript.AppendLine($"{conceptName}.{Prop.LoadTransferStaticShowDetailedOptions} = true;");
        constructorScript.AppendLine($"{conceptName}.{Prop.LoadTransferDynamicShowDetailedOptions} = true;");
        return constructorScript.ToString();
    }

    #region js LineTranslators

    /// <summary>
    /// dataInfo is the name of the hydro model concept and is emitted unchanged as the right-hand
    /// side. The mapping from run to hydro model is stored with the indexer, so a repeated call for
    /// the same run replaces the earlier entry; setAnalysisType reads it later to find the
    /// structure model. The remaining lines are driven by four workspace lookups keyed by the hydro
    /// model name: fixed-structure flag, roll damping velocity, bilge keel method and Morison model
    /// presence.
    /// </summary>
    public string TranslateMethod_setHydroModel(string conceptName, string dataInfo, string cleanJsFilePath,
        string workspaceFolderPath)
    {
        // No trimming or unit translation is applied, so the argument text is used as is both in
        // the emitted line and as the key for every dictionary lookup below.
        var hydroModelPropName = dataInfo; // for example "HydrostaticsHydrodynamics1
        StringBuilder translatedScript = new();
        // The boundary type line is always emitted: only a hydro model recorded as fixed with
        // value true yields BoundaryType.Fixed, while a missing entry or a false value both yield
        // BoundaryType.Floating.
        translatedScript.AppendLine($"{conceptName}.{Prop.HydroModel} = {hydroModelPropName};");
        // add dictionary: WadamRunPropName => HydroModel
        Translator.Workspace.WadamRunToHydroModelDict[conceptName] = hydroModelPropName;
        //need to distinguish the floating and fixed structure, otherwise the mass won't be available
        if (Translator.Workspace.HydroModelToIsFixedStructureDict.TryGetValue(hydroModelPropName, out var isFixedStructure) && isFixedStructure)
            translatedScript.AppendLine($"{conceptName}.{Prop.HydroModelBoundaryType} = BoundaryType.Fixed;");
        else
            translatedScript.AppendLine($"{conceptName}.{Prop.HydroModelBoundaryType} = BoundaryType.Floating;");

        // The roll damping velocity line appears only when a velocity reference was recorded for
        // this hydro model; otherwise VelocityForRollDamping is left untouched, and the stored
        // reference text is emitted verbatim.
        if (Translator.Workspace.HydroModelToRollDampingVelocityDict.TryGetValue(hydroModelPropName,
            out var velDefinedReferencedProp))
            translatedScript.AppendLine($"{conceptName}.{Prop.VelocityForRollDamping} = {velDefinedReferencedProp};");
        // No bilge keel line is emitted when the hydro model has no recorded method, so
        // WadamAnalysis keeps its own default in that case.
        if (Translator.Workspace.HydroModelToBilgeKeelMethodDict.TryGetValue(hydroModelPropName, out var bilgeKeelApproach))
        {
            // string.Equals compares ordinally and case-sensitively, so only the exact text
            // "SimplifiedMethod" selects Simplified; any other recorded value, including a
            // differently cased one, selects IntegrationAlongHull.
            if (bilgeKeelApproach.Equals("SimplifiedMethod"))
                translatedScript.AppendLine($"{conceptName}.{Prop.BilgeKeelMethod} = BilgeKeelMethod.Simplified;");
            else
                translatedScript.AppendLine($"{conceptName}.{Prop.BilgeKeelMethod} = BilgeKeelMethod.IntegrationAlongHull;");
        }

        // Only the presence of a key matters; UseMorisonModel is written explicitly in both cases,
        // so a hydro model without a Morison entry gets an explicit false rather than a default.
        if (Translator.Workspace.HydroModelToMorisonModelDictionary.ContainsKey(hydroModelPropName))
            translatedScript.AppendLine($"{conceptName}.{Prop.UseMorisonModel} = true;");
        else
            translatedScript.AppendLine($"{conceptName}.{Prop.UseMorisonModel} = false;");
        return translatedScript.ToString();
    }

    /// <summary>
    /// The branch depends on the workspace count of multibody bodies. With exactly one body the
    /// multibody model is replaced by its single hydro model and that model's default loading
    /// condition; in that path no run-to-model mapping is stored, so setAnalysisType can only
    /// resolve a structure model if another call recorded one. With any other count the multibody
    /// reference itself is emitted as HydroModel and the run-to-multibody mapping is stored for
    /// setAnalysisType.
    /// </summary>
    public string TranslateMethod_setMultiBodyModel(string conceptName, string dataInfo, string cleanJsFilePath,
        string workspaceFolderPath)
    {
        StringBuilder translatedScript = new();
        // The comparison is exact, so a count of zero also falls into the else branch and is
        // treated like a true multibody model.
        if (Translator.Workspace.NumberOfMultiBodyBodies == 1)
        {
            // If the multibody model name is not in the mapping, nothing at all is emitted for
            // this call in the single-body case.
            if (Translator.Workspace.MultiBodyModelToHydroModelDict.TryGetValue(dataInfo, out var hydroModel))
            {
                translatedScript.AppendLine($"{conceptName}.{Prop.HydroModel} = {hydroModel};");
                // The loading condition line is added only when a default loading condition was
                // recorded for that hydro model; a later setLoadingCondition call for the same run
                // would emit a second LoadingCondition line.
                if (Translator.Workspace.MultiBodyModelHydroModelToLoadingConditionDict.TryGetValue(hydroModel, out var defaultLoadingCondition))
                    translatedScript.AppendLine($"{conceptName}.{Prop.LoadingCondition} = {defaultLoadingCondition};");
            }
        }
        else
        {
            // Just translate the referenced properties as it is
            translatedScript.AppendLine($"{conceptName}.{Prop.HydroModel} = {dataInfo};");
            // add dictionary: WadamRunPropName => MultibodyModelPropName
            Translator.Workspace.WadamRunToMultibodyModelDict.Add(conceptName, dataInfo);
        }

        // May return an empty string when the single-body lookup fails.
        return translatedScript.ToString();
    }

    /// <summary>
    /// Emits the loading condition reference and then derives two flags from workspace data
    /// recorded for that loading condition name. IncludeDynamicsOfInternalFluid is written only
    /// when a tank dynamics entry exists, with its stored value; UseRollGZCurve is only ever
    /// written as true, when the loading condition is in the GZ-curve set, and is otherwise left
    /// alone.
    /// </summary>
    public string TranslateMethod_setLoadingCondition(string conceptName, string dataInfo, string cleanJsFilePath,
        string workspaceFolderPath)
    {
        StringBuilder translatedScript = new();
        translatedScript.AppendLine($"{conceptName}.{Prop.LoadingCondition} = {dataInfo};");
        if (Translator.Workspace.LoadingConditionToTankDynamicsDict.TryGetValue(dataInfo, out var includeTankDynamics))
        {
            // The stored boolean is mapped to a literal true or false so the emitted line never
            // depends on how the value would format as text.
            if (includeTankDynamics)
                translatedScript.AppendLine($"{conceptName}.{Prop.IncludeDynamicsOfInternalFluid} = true;");
            else
                translatedScript.AppendLine($"{conceptName}.{Prop.IncludeDynamicsOfInternalFluid} = false;");
        }
        // Membership is checked with the raw argument text, so the name must match the set entry
        // exactly.
        if (Translator.Workspace.LoadingConditionWithGzCurveSet.Contains(dataInfo))
            translatedScript.AppendLine($"{conceptName}.{Prop.UseRollGZCurve} = true;");
        return translatedScript.ToString();
    }

    /// <summary>
    /// The environment condition concept name is copied verbatim as a reference; no workspace state
    /// is read or written.
    /// </summary>
    public string TranslateMethod_setEnvironmentData(string conceptName, string dataInfo, string cleanJsFilePath,
        string workspaceFolderPath)
    {
        StringBuilder translatedScript = new();
        // With this version of translator, we have to use original schema to translate this method, because we have
        // element model properties converted to element relevant concept names
        translatedScript.AppendLine($"{conceptName}.{Prop.EnvironmentCondition} = {dataInfo};");
        return translatedScript.ToString();
    }

    /// <summary>
    /// Produces no script text; it only records whether setSeaState for this run should be
    /// honoured. The flag is true only for the exact text "true", and the indexer overwrites any
    /// earlier value, so a later useSeaState(false) silences every following setSeaState call for
    /// the same run.
    /// </summary>
    public string TranslateMethod_useSeaState(string conceptName, string dataInfo, string cleanJsFilePath,
        string workspaceFolderPath)
    {
        Translator.Workspace.WadamRunToUseSeaStateDict[conceptName] = dataInfo.Equals("true");
        // Returning an empty string means this js call contributes no line to the target script.
        return string.Empty;
    }

    public string TranslateMethod_useFreeSurfaceIntegral(string conceptName, string dataInfo,
        string cleanJsFilePath, string workspaceFolderPath)
    {
        StringBuilder translatedScript = new();
        // The argument is expected to be a boolean literal in the source script and is emitted
        // untouched.
        translatedScript.AppendLine($"{conceptName}.{Prop.UseFreeSurfaceIntegral} = {dataInfo};");
        return translatedScript.ToString();
    }

    public string TranslateMethod_useThreeLayerFreeSurfaceModel(string conceptName, string dataInfo,
        string cleanJsFilePath, string workspaceFolderPath)
    {
        StringBuilder translatedScript = new();
        translatedScript.AppendLine($"{conceptName}.{Prop.UseThreeLayerFreeSurface} = {dataInfo};");
        return translatedScript.ToString();
    }

    public string TranslateMethod_setFreeSurfaceAnnulusSize(string conceptName, string dataInfo,
        string cleanJsFilePath, string workspaceFolderPath)
    {
        StringBuilder translatedScript = new();
        // AnnulusSize takes the argument after UnitTranslator.Translate rather than the raw text.
        translatedScript.AppendLine($"{conceptName}.{Prop.AnnulusSize} = {UnitTranslator.Translate(dataInfo)};");
        return translatedScript.ToString();
    }

    /// <summary>
    /// Emits SeaState only when useSeaState(true) was translated earlier for the same concept name.
    /// </summary>
    public string TranslateMethod_setSeaState(string conceptName, string dataInfo, string cleanJsFilePath,
        string workspaceFolderPath)
    {
        // TryGetValue leaves toUseSeaState false when no entry exists, so setSeaState called
        // before useSeaState, or without it, yields an empty string.
        Translator.Workspace.WadamRunToUseSeaStateDict.TryGetValue(conceptName, out var toUseSeaState);
        StringBuilder translatedScript = new();
        if (toUseSeaState)
            translatedScript.AppendLine($"{conceptName}.{Prop.SeaState} = {UnitTranslator.Translate(dataInfo)};");
        return translatedScript.ToString();
    }

    public string TranslateMethod_dataCheck(string conceptName, string dataInfo, string cleanJsFilePath,
        string workspaceFolderPath)
    {
        StringBuilder translatedScript = new();
        // Trim removes surrounding whitespace, so an argument such as " true " is emitted as true.
        translatedScript.AppendLine($"{conceptName}.{Prop.DataCheckOnly} = {dataInfo.Trim()};");
        return translatedScript.ToString();
    }

    public string TranslateMethod_wadamLite(string conceptName, string dataInfo, string cleanJsFilePath,
        string workspaceFolderPath)
    {
        StringBuilder translatedScript = new();
        // Trimmed in the same way as dataCheck.
        translatedScript.AppendLine($"{conceptName}.{Prop.UseWadamLite} = {dataInfo.Trim()};");
        return translatedScript.ToString();
    }

    /// <summary>
    /// Only the exact value "WadamRunGlobalResponse" turns LoadTransfer off; every other value
    /// turns it on and then tries to resolve a structure model along the chain run to hydro model
    /// to structure model to element model. The hydro model comes from WadamRunToHydroModelDict, or
    /// failing that from the multibody model recorded by setMultiBodyModel. If any link is missing,
    /// LoadTransfer is still set to true but no StructureModel line is emitted.
    /// </summary>
    public string TranslateMethod_setAnalysisType(string conceptName, string dataInfo, string cleanJsFilePath,
        string workspaceFolderPath)
    {
        StringBuilder translatedScript = new();
        // An analysis type that is neither global response nor a known load transfer value still
        // enables LoadTransfer, since every non-matching value takes the else branch.
        if (dataInfo.Equals("WadamRunGlobalResponse"))
            translatedScript.AppendLine($"{conceptName}.{Prop.LoadTransfer} = false;");
        else
        {
            // Get model files to setup Structure Model
            // Multibody could have multiple hydro models, however, it's hard to have the mapping between structure model and hydro model
            // Thus still use this mapping, assume all based on the last hydro model
            translatedScript.AppendLine($"{conceptName}.{Prop.LoadTransfer} = true;");
            // When no multibody mapping exists the out variable stays null, and the null check
            // below keeps that null from being used as a dictionary key.
            Translator.Workspace.WadamRunToMultibodyModelDict.TryGetValue(conceptName, out var
                multiBodyModelPropName);
            // The || short-circuits: a direct hydro model mapping from setHydroModel wins, and the
            // multibody route is tried only when it is absent, reusing the same hydroModel
            // variable.
            if (Translator.Workspace.WadamRunToHydroModelDict.TryGetValue(conceptName, out var hydroModel) ||
                (multiBodyModelPropName != null &&
                 Translator.Workspace.MultiBodyModelToHydroModelDict.TryGetValue(multiBodyModelPropName, out hydroModel)))
            {
                // Both lookups must succeed; a structure model without a recorded element model
                // emits no StructureModel line at all.
                if (Translator.Workspace.HydroModelToStructureModelDict.TryGetValue(hydroModel, out var structureModel) &&
                    Translator.Workspace.StructureModelToElementModelDict.TryGetValue(structureModel, out var elementModel))
                {
                    // A recorded translation for the structure model selects the combined element
                    // model route; without one the plain element model is assigned directly in the
                    // else branch.
                    if (Translator.Workspace.StructureModelToItsTranslationDictionary.TryGetValue(structureModel,
                        out var translation))
                    {
                        // This dictionary is shared workspace state acting as a cache: the
                        // combined element model is created once per structure model, and later
                        // runs on the same structure model only emit the StructureModel
                        // assignment. For example, if WadamRun1 and WadamRun2 both lead to the
                        // same structure model, WadamRun1 emits the creation and re-pointing lines
                        // and WadamRun2 emits just the final assignment.
                        var multipleElementModels = Translator.Workspace.StructureModelToCombinedElementModelDict;
                        if (!multipleElementModels.ContainsKey(structureModel))
                        {
                            // The helper appends its creation lines into translatedScript and
                            // returns the name of the combined element model; the name is stored
                            // immediately so the cache check above stops later runs from
                            // recreating it.
                            var combinedEmPropName = H4ConceptBase.AppendCombinedElementModelCreateScripts(
                                translatedScript, conceptName, elementModel, translation);
                            multipleElementModels[structureModel] = combinedEmPropName;
                            // The compartment model of the original element model is re-pointed by
                            // path, so a combined name of CEM1 produces
                            // DeferredReference("/Workspace/Models/CEM1").
                            if (Translator.Workspace.ElementModelToCompartmentModelDict.TryGetValue(elementModel,
                                out var compartmentModelPropName))
                            {
                                translatedScript.AppendLine(
                                    $"{compartmentModelPropName}.ElementModel = DeferredReference(\"/Workspace/Models/{combinedEmPropName}\");");
                                //If use CEM, the translation is not necessary, will cause problem if not removed
                                translatedScript.AppendLine(
                                    $"{compartmentModelPropName}.Translation = null;");
                            }

                            // Use locally defined panel model if possible
                            if (!string.IsNullOrEmpty(multiBodyModelPropName))
                            {
                                // Only multibody runs reach this block. The reverse lookup picks
                                // the first panel model mapped to this hydro model; if several
                                // panel models map to it, only that first one is re-pointed. The
                                // ContainsValue check ensures First finds a match and does not
                                // throw.
                                if (Translator.HydroModel.PanelModelToHydroModelDict.ContainsValue(hydroModel))
                                {
                                    // First returns a key-value pair, and its Key is the panel
                                    // model concept name used on the emitted lines.
                                    var panelModelPropName = Translator.HydroModel.PanelModelToHydroModelDict
                                        .First(x => x.Value == hydroModel).Key;
                                    translatedScript.AppendLine(
                                        $"{panelModelPropName}.ElementModel = DeferredReference(\"/Workspace/Models/{combinedEmPropName}\");");
                                    //If use CEM, the translation is not necessary, will cause problem if not removed
                                    translatedScript.AppendLine(
                                        $"{panelModelPropName}.Translation = null;");
                                }

                                // Every loading condition mapped to this hydro model is visited,
                                // and for each one every mass model using it is re-pointed, so the
                                // emitted line count grows with the number of matching mass
                                // models.
                                if (Translator.Workspace.LoadingConditionToHydroModelDictionary.ContainsValue(hydroModel))
                                {
                                    foreach (var lc in Translator.Workspace.LoadingConditionToHydroModelDictionary
                                        .Where(x => x.Value == hydroModel))
                                    {
                                        if (Translator.Workspace.MassModelToLoadingConditionDict.ContainsValue(
                                            lc.Key))
                                        {
                                            //Multple mass model could use same loading condition, need to check all mass model
                                            foreach (var massModelConceptName in Translator.Workspace
                                                .MassModelToLoadingConditionDict
                                                .Where(x => x.Value == lc.Key))
                                            {
                                                // Each matching mass model gets two lines: its
                                                // element model is switched to the combined element
                                                // model by path and its translation is cleared.
                                                translatedScript.AppendLine(
                                                    $"{massModelConceptName.Key}.ElementModel = DeferredReference(\"/Workspace/Models/{combinedEmPropName}\");");
                                                translatedScript.AppendLine(
                                                    $"{massModelConceptName.Key}.Translation = null;");
                                            }
                                        }
                                    }
                                }
                            }
                        }


                        // The indexer cannot miss here: the entry either existed before this call
                        // or was stored a few lines above.
                        translatedScript.AppendLine(
                            $"{conceptName}.{Prop.StructureModel} = {multipleElementModels[structureModel]};");
                    }
                    else
                        translatedScript.AppendLine(
                            $"{conceptName}.{Prop.StructureModel} = {elementModel};");
                }
            }
        }

        return translatedScript.ToString();
    }

    /// <summary>
    /// The mapping table is rebuilt on every call. The source keys must match the js enumeration
    /// text exactly as written, including the spelling of "WadamRunWaveHeigtsDrag".
    /// </summary>
    public string TranslateMethod_setDragType(string conceptName, string dataInfo, string cleanJsFilePath,
        string workspaceFolderPath)
    {
        Dictionary<string, string> translatedMethods = new()
        {
            ["WadamRunNonLinearDrag"] = nameof(DragMethod.NonLinearDrag),
            ["WadamRunSpecifiedVelocityDrag"] = nameof(DragMethod.DragVelocity),
            ["WadamRunStochasticDrag"] = nameof(DragMethod.Stochastic),
            ["WadamRunWaveHeigtsDrag"] = nameof(DragMethod.WaveHeight)
        };

        StringBuilder translatedScript = new();
        // An unmapped value leaves dm null, and the empty check below then suppresses the line, so
        // unknown drag types emit nothing.
        translatedMethods.TryGetValue(dataInfo, out var dm);
        if (!string.IsNullOrEmpty(dm))
            translatedScript.AppendLine($"{conceptName}.{Prop.DragMethod} = {nameof(DragMethod)}.{dm};");
        return translatedScript.ToString();
    }

    /// <summary>
    /// The criterion passes through the inherited TranslatePercentage rather than being emitted
    /// raw.
    /// </summary>
    public string TranslateMethod_setDragTranslationalConvergenceCriteria(string conceptName, string dataInfo,
        string cleanJsFilePath, string workspaceFolderPath)
    {
        StringBuilder translatedScript = new();
        translatedScript.AppendLine(
            $"{conceptName}.{Prop.TranslationalConvergenceCriteria} = {TranslatePercentage(dataInfo)};");
        return translatedScript.ToString();
    }

    /// <summary>
    /// Shares RotationalConvergenceCriteria with setRollConvergenceCriteria, so the last of the two
    /// calls in the script determines the value.
    /// </summary>
    public string TranslateMethod_setDragRotationalConvergenceCriteria(string conceptName, string dataInfo,
        string cleanJsFilePath, string workspaceFolderPath)
    {
        StringBuilder translatedScript = new();
        translatedScript.AppendLine(
            $"{conceptName}.{Prop.RotationalConvergenceCriteria} = {TranslatePercentage(dataInfo)};");
        return translatedScript.ToString();
    }

    public string TranslateMethod_setDragMaxNoIterations(string conceptName, string dataInfo,
        string cleanJsFilePath, string workspaceFolderPath)
    {
        StringBuilder translatedScript = new();
        // The iteration count is emitted verbatim, with no parsing or range check.
        translatedScript.AppendLine($"{conceptName}.{Prop.MaxLinearizationIterations} = {dataInfo};");
        return translatedScript.ToString();
    }

    public string TranslateMethod_setWaveType(string conceptName, string dataInfo, string cleanJsFilePath,
        string workspaceFolderPath)
    {
        StringBuilder translatedScript = new();
        // Only the exact value "WadamRunIncidentWave" selects IncidentWave; any other text,
        // including an unknown one, emits an explicit DiffractedWave line.
        if (dataInfo.Equals("WadamRunIncidentWave"))
            translatedScript.AppendLine($"{conceptName}.{Prop.WaveType} = {nameof(WaveType)}.{nameof(GALDALOR.HydroD.Analysis.Wadam.WaveType.IncidentWave)};");
        // WaveType is DiffractedWave by default.
        else
            translatedScript.AppendLine($"{conceptName}.{Prop.WaveType} = {nameof(WaveType)}.{nameof(GALDALOR.HydroD.Analysis.Wadam.WaveType.DiffractedWave)};");
        return translatedScript.ToString();
    }

    public string TranslateMethod_calculateDrift(string conceptName, string dataInfo, string cleanJsFilePath,
        string workspaceFolderPath)
    {
        StringBuilder translatedScript = new();
        translatedScript.AppendLine($"{conceptName}.{Prop.CalculateDriftForces} = {dataInfo};");
        return translatedScript.ToString();
    }

    /// <summary>
    /// Two independent checks: "WadamRunAllWaveDirectionCombinations" gives true,
    /// "WadamRunUnidirectionalWaves" gives false, and any other value emits nothing.
    /// </summary>
    public string TranslateMethod_setDriftForceType(string conceptName, string dataInfo, string cleanJsFilePath,
        string workspaceFolderPath)
    {
        StringBuilder translatedScript = new();
        if (dataInfo.Equals("WadamRunAllWaveDirectionCombinations"))
            translatedScript.AppendLine($"{conceptName}.{Prop.IncludeBiDirectionalWaves} = true;");
        if (dataInfo.Equals("WadamRunUnidirectionalWaves"))
            translatedScript.AppendLine($"{conceptName}.{Prop.IncludeBiDirectionalWaves} = false;");
        return translatedScript.ToString();
    }

    /// <summary>
    /// The far-field and pressure integration drift flags are separate properties, each set
    /// verbatim from its own js call.
    /// </summary>
    public string TranslateMethod_driftByFarFieldIntegration(string conceptName, string dataInfo, string cleanJsFilePath,
        string workspaceFolderPath)
    {
        StringBuilder translatedScript = new();
        translatedScript.AppendLine($"{conceptName}.{Prop.FarFieldIntegration} = {dataInfo};");
        return translatedScript.ToString();
    }
    public string TranslateMethod_driftByPressureIntegration(string conceptName, string dataInfo, string cleanJsFilePath,
        string workspaceFolderPath)
    {
        StringBuilder translatedScript = new();
        translatedScript.AppendLine($"{conceptName}.{Prop.PressureOrControlSurfaceIntegration} = {dataInfo};");
        return translatedScript.ToString();
    }
    
    public string TranslateMethod_waveDriftDamping(string conceptName, string dataInfo, string cleanJsFilePath,
        string workspaceFolderPath)
    {
        StringBuilder translatedScript = new();
        translatedScript.AppendLine($"{conceptName}.{Prop.WaveDriftDamping} = {dataInfo};");
        return translatedScript.ToString();
    }

    /// <summary>
    /// Only "WadamRunDirectSolver" selects the direct solver; every other value, including an
    /// unknown one, emits IterativeMatrixSolver.
    /// </summary>
    public string TranslateMethod_setSolverType(string conceptName, string dataInfo, string cleanJsFilePath,
        string workspaceFolderPath)
    {
        StringBuilder translatedScript = new();
        if (dataInfo.Equals("WadamRunDirectSolver"))
            // setSolverType(WadamRunIterativeSolver); also exists in WadamRun
            translatedScript.AppendLine($"{conceptName}.{Prop.SolverType} = {nameof(SolverType)}.{nameof(SolverType.DirectMatrixSolver)};");
        else
            // default
            translatedScript.AppendLine($"{conceptName}.{Prop.SolverType} = {nameof(SolverType)}.{nameof(SolverType.IterativeMatrixSolver)};");
        return translatedScript.ToString();
    }

    /// <summary>
    /// The matrix size is copied verbatim from the argument.
    /// </summary>
    public string TranslateMethod_setMaxMatrixDimension(string conceptName, string dataInfo,
        string cleanJsFilePath, string workspaceFolderPath)
    {
        StringBuilder translatedScript = new();
        translatedScript.AppendLine($"{conceptName}.{Prop.MaxMatrixSize} = {dataInfo};");
        return translatedScript.ToString();
    }

    /// <summary>
    /// The source singularity type is mapped onto LogarithmSingularityType:
    /// "WadamRunNumericalSingularity" gives Numerical and any other value gives Analytical.
    /// </summary>
    public string TranslateMethod_setSingularityType(string conceptName, string dataInfo,
        string cleanJsFilePath, string workspaceFolderPath)
    {
        StringBuilder translatedScript = new();
        if (dataInfo.Equals("WadamRunNumericalSingularity"))
            // either setSIngularityType (this one) or setLogarithmicSingularityType, it's the same property in HydroD
            // WadamAnalysis only has LogarithmSingularityType, original schema has Singularity type, need translate
            translatedScript.AppendLine($"{conceptName}.{Prop.LogarithmSingularityType} = {nameof(LogarithmSingularityType)}.{nameof(LogarithmSingularityType.Numerical)};");
        else
            // default option in HydroD
            translatedScript.AppendLine($"{conceptName}.{Prop.LogarithmSingularityType} = {nameof(LogarithmSingularityType)}.{nameof(LogarithmSingularityType.Analytical)};");
        return translatedScript.ToString();

    }

    /// <summary>
    /// "WadamRunOneNodeGauss" gives OneNodeGauss; all other values give FourNodeGauss.
    /// </summary>
    public string TranslateMethod_setIntegrationType(string conceptName, string dataInfo, string cleanJsFilePath,
        string workspaceFolderPath)
    {
        StringBuilder translatedScript = new();
        if (dataInfo.Equals("WadamRunOneNodeGauss"))
            translatedScript.AppendLine($"{conceptName}.{Prop.NumericalIntegrationType} = {nameof(NumericalIntegrationType)}.{nameof(NumericalIntegrationType.OneNodeGauss)};");
        else
            translatedScript.AppendLine($"{conceptName}.{Prop.NumericalIntegrationType} = {nameof(NumericalIntegrationType)}.{nameof(NumericalIntegrationType.FourNodeGauss)};");
        return translatedScript.ToString();
    }

    /// <summary>
    /// "WadamRunAreaPanelDimension" gives Area; all other values give MaximumDiagonal.
    /// </summary>
    public string TranslateMethod_setPanelDimensionType(string conceptName, string dataInfo, string cleanJsFilePath,
        string workspaceFolderPath)
    {
        StringBuilder translatedScript = new();
        if (dataInfo.Equals("WadamRunAreaPanelDimension"))
            translatedScript.AppendLine(
                $"{conceptName}.{Prop.PanelDimensionType} = {nameof(PanelDimensionType)}.{nameof(PanelDimensionType.Area)};");
        else
            translatedScript.AppendLine(
                $"{conceptName}.{Prop.PanelDimensionType} = {nameof(PanelDimensionType)}.{nameof(PanelDimensionType.MaximumDiagonal)};");
        return translatedScript.ToString();
    }

    public string TranslateMethod_removeIrrFrequencies(string conceptName, string dataInfo,
        string cleanJsFilePath, string workspaceFolderPath)
    {
        StringBuilder translatedScript = new();
        translatedScript.AppendLine($"{conceptName}.{Prop.RemoveIrregularFrequencies} = {dataInfo};");
        return translatedScript.ToString();
    }

    /// <summary>
    /// Both speed components run through UnitTranslator.Translate, so the argument may carry a unit
    /// that the translator converts.
    /// </summary>
    public string TranslateMethod_setForwardSpeedX(string conceptName, string dataInfo, string cleanJsFilePath,
        string workspaceFolderPath)
    {
        // Vx is part of WadamAnalysis.ThreedgfFile.Vessel.Speed property in schema, translate as original schema
        StringBuilder translatedScript = new();
        translatedScript.AppendLine($"{conceptName}.{Prop.Vx} = {UnitTranslator.Translate(dataInfo)};");
        return translatedScript.ToString();
    }

    public string TranslateMethod_setForwardSpeedY(string conceptName, string dataInfo, string cleanJsFilePath,
        string workspaceFolderPath)
    {
        // Vy is part of WadamAnalysis.ThreedgfFile.Vessel.Speed property in schema, translate as original schema
        StringBuilder translatedScript = new();
        translatedScript.AppendLine($"{conceptName}.{Prop.Vy} = {UnitTranslator.Translate(dataInfo)};");
        return translatedScript.ToString();
    }

    /// <summary>
    /// The remaining stop and bypass setters copy their boolean argument verbatim, each to its own
    /// property.
    /// </summary>
    public string TranslateMethod_saveTempWamitFiles(string conceptName, string dataInfo, string cleanJsFilePath,
        string workspaceFolderPath)
    {
        StringBuilder translatedScript = new();
        translatedScript.AppendLine($"{conceptName}.{Prop.SaveWamitFiles} = {dataInfo};");
        return translatedScript.ToString();
    }
    public string TranslateMethod_stopBeforePotenExecution(string conceptName, string dataInfo,
        string cleanJsFilePath, string workspaceFolderPath)
    {
        StringBuilder translatedScript = new();
        translatedScript.AppendLine($"{conceptName}.{Prop.StopBeforePoten} = {dataInfo};");
        return translatedScript.ToString();
    }

    public string TranslateMethod_bypassPotenExecution(string conceptName, string dataInfo, string cleanJsFilePath,
        string workspaceFolderPath)
    {
        StringBuilder translatedScript = new();
        translatedScript.AppendLine($"{conceptName}.{Prop.BypassPoten} = {dataInfo};");
        return translatedScript.ToString();
    }

    public string TranslateMethod_stopBeforeFirstForceExecution(string conceptName, string dataInfo,
        string cleanJsFilePath, string workspaceFolderPath)
    {
        StringBuilder translatedScript = new();
        translatedScript.AppendLine($"{conceptName}.{Prop.StopBeforeFirstForce} = {dataInfo};");
        return translatedScript.ToString();
    }

    public string TranslateMethod_bypassFirstForceExecution(string conceptName, string dataInfo, string cleanJsFilePath,
        string workspaceFolderPath)
    {
        StringBuilder translatedScript = new();
        translatedScript.AppendLine($"{conceptName}.{Prop.BypassFirstForce} = {dataInfo};");
        return translatedScript.ToString();
    }

    /// <summary>
    /// Returns an empty string in every case. Only the exact text "true" records a not-supported
    /// note; "false" and any other value are ignored without a note.
    /// </summary>
    public string TranslateMethod_useWadamMassCalculation(string conceptName, string dataInfo, string cleanJsFilePath, string workspaceFolderPath)
    {
        // Keep mass to nastran always
        StringBuilder translatedScript = new();
        if (dataInfo.Equals("true"))
            AddNotSupportedInfo("WadamRun->useWadamMassCalculation(true)",
                    "Calculating mass matrices in Wadam is not supported. Calculation of mass matrices will be done in HydroD.");
        return translatedScript.ToString();
    }

    /// <summary>
    /// Second-force stop and bypass mirror the first-force pair with their own properties.
    /// </summary>
    public string TranslateMethod_stopBeforeSecondForceExecution(string conceptName, string dataInfo,
        string cleanJsFilePath, string workspaceFolderPath)
    {
        StringBuilder translatedScript = new();
        translatedScript.AppendLine($"{conceptName}.{Prop.StopBeforeSecondForce} = {dataInfo};");
        return translatedScript.ToString();
    }

    public string TranslateMethod_bypassSecondForceExecution(string conceptName, string dataInfo,
        string cleanJsFilePath, string workspaceFolderPath)
    {
        StringBuilder translatedScript = new();
        translatedScript.AppendLine($"{conceptName}.{Prop.BypassSecondForce} = {dataInfo};");
        return translatedScript.ToString();
    }

    public string TranslateMethod_useSaveRestart(string conceptName, string dataInfo,
        string cleanJsFilePath, string workspaceFolderPath)
    {
        StringBuilder translatedScript = new();
        translatedScript.AppendLine($"{conceptName}.{Prop.UseSaveRestart} = {dataInfo};");
        return translatedScript.ToString();
    }

    /// <summary>
    /// An unmapped print type emits nothing, leaving PrintType at its current value.
    /// </summary>
    public string TranslateMethod_setPrintType(string conceptName, string dataInfo, string cleanJsFilePath,
        string workspaceFolderPath)
    {
        Dictionary<string, string> translatedMethods = new()
        {
            ["WadamRunMinPrint"] = nameof(PrintType.MinPrint),
            ["WadamRunNormalPrint"] = nameof(PrintType.NormalPrint),
            ["WadamRunModelDataPrint"] = nameof(PrintType.ModelData),
            ["WadamRunLoadDistributionPrint"] = nameof(PrintType.LoadDistribution),
            ["WadamRunLoadTransferPrint"] = nameof(PrintType.LoadTransfer),
            ["WadamRunMaxPrint"] = nameof(PrintType.MaxPrint),
        };

        StringBuilder translatedScript = new();
        if (translatedMethods.TryGetValue(dataInfo, out var pt))
            translatedScript.AppendLine($"{conceptName}.{Prop.PrintType} = {nameof(PrintType)}.{pt};");
        return translatedScript.ToString();
    }

    /// <summary>
    /// Only the three formatted response file types are mapped; any other value emits nothing.
    /// </summary>
    public string TranslateMethod_setResponseFileType(string conceptName, string dataInfo, string cleanJsFilePath,
        string workspaceFolderPath)
    {
        Dictionary<string, string> translatedMethods = new()
        {
            ["WadamRunSIFFormatted"] = nameof(GlobalResponseFileType.SIF),
            ["WadamRunSIUFormatted"] = nameof(GlobalResponseFileType.SIU),
            ["WadamRunSINFormatted"] = nameof(GlobalResponseFileType.SIN),
        };

        StringBuilder translatedScript = new();
        if (translatedMethods.TryGetValue(dataInfo, out var ft))
            translatedScript.AppendLine($"{conceptName}.{Prop.GlobalResponseFileType} = {nameof(GlobalResponseFileType)}.{ft};");
        return translatedScript.ToString();
    }
    /// <summary>
    /// The eigenvalue flag is emitted verbatim.
    /// </summary>
    public string TranslateMethod_calculateEigenvalues(string conceptName, string dataInfo, string cleanJsFilePath,
        string workspaceFolderPath)
    {
        StringBuilder translatedScript = new();
        translatedScript.AppendLine($"{conceptName}.{Prop.CalculateEigenvalues} = {dataInfo};");
        return translatedScript.ToString();
    }
    /// <summary>
    /// Only the exact text "false" selects UseGlobalOrigin; "true" and any other value select
    /// InputSystemCoordinates, so the point set by setGlobalResponseReferencePoint is used.
    /// </summary>
    public string TranslateMethod_defineGlobalResponseReferencePoint(string conceptName, string dataInfo,
        string cleanJsFilePath, string workspaceFolderPath)
    {
        StringBuilder translatedScript = new();
        if (dataInfo.Equals("false"))
            translatedScript.AppendLine($"{conceptName}.{Prop.MotionReferencePointType} = MotionReferencePointType.UseGlobalOrigin;");
        else
            translatedScript.AppendLine($"{conceptName}.{Prop.MotionReferencePointType} = MotionReferencePointType.InputSystemCoordinates;");
        return translatedScript.ToString();
    }

    public string TranslateMethod_setGlobalResponseReferencePoint(string conceptName, string dataInfo,
        string cleanJsFilePath, string workspaceFolderPath)
    {
        StringBuilder translatedScript = new();
        // PointTranslator.Parse yields three components that are placed in order into a Position3D
        // constructor on the emitted line.
        var (x, y, z) = PointTranslator.Parse(dataInfo);
        translatedScript.AppendLine($"{conceptName}.{Prop.MotionReferencePoint} = new Position3D({x}, {y}, {z});");
        return translatedScript.ToString();
    }

    /// <summary>
    /// The binary source type maps to Unformatted and the ASCII source type to Formatted; any other
    /// value emits nothing.
    /// </summary>
    public string TranslateMethod_setLoadTransferFileType(string conceptName, string dataInfo,
        string cleanJsFilePath, string workspaceFolderPath)
    {
        Dictionary<string, string> translatedMethods = new()
        {
            ["WadamRunBinaryLoadFile"] = nameof(LoadTransferFileType.Unformatted),
            ["WadamRunAsciiLoadFile"] = nameof(LoadTransferFileType.Formatted)
        };

        StringBuilder translatedScript = new();
        if (translatedMethods.TryGetValue(dataInfo, out var ft))
            translatedScript.AppendLine($"{conceptName}.{Prop.LoadTransferFileType} = {nameof(LoadTransferFileType)}.{ft};");
        return translatedScript.ToString();
    }

    /// <summary>
    /// Records, per run, the names of properties this class set on its own so that later user calls
    /// do not overwrite them. The set for a run is created on first use, and because it is a
    /// HashSet, recording the same property twice has no effect. Entries are only ever added in
    /// this class, so once a property is marked for a run it stays skipped for the rest of the
    /// translation, even if a later setModelFileType selects Shell.
    /// </summary>
    private static void AddAutoSetPropertyDict(string conceptName, string propertyName)
    {
        // Checking before Add keeps the dictionary from receiving a second set for the same run
        // name.
        if (!Translator.Workspace.WadamRunToAutoSetPropertiesDict.ContainsKey(conceptName))
            Translator.Workspace.WadamRunToAutoSetPropertiesDict.Add(conceptName, new HashSet<string>());

        Translator.Workspace.WadamRunToAutoSetPropertiesDict[conceptName].Add(propertyName);
    }

    /// <summary>
    /// Maps the source structural model type to LoadTransferStructuralModelType and stores it per
    /// run for structuralLoadStatic. For Beam and Composite it also forces
    /// LoadTransferIncludeInertia to true and marks it auto-set, so any later structuralLoadInertia
    /// call for this run emits nothing. An unknown value stores nothing and emits nothing.
    /// </summary>
    public string TranslateMethod_setModelFileType(string conceptName, string dataInfo, string cleanJsFilePath,
        string workspaceFolderPath)
    {
        Dictionary<string, LoadTransferStructuralModelType> translatedMethods = new()
        {
            ["WadamRunBeamStructuralModel"] = LoadTransferStructuralModelType.Beam,
            ["WadamRunCompositeStructuralModel"] = LoadTransferStructuralModelType.Composite,
            ["WadamRunShellSolidStructuralModel"] = LoadTransferStructuralModelType.Shell,
        };
        StringBuilder translatedScript = new();
        if (translatedMethods.TryGetValue(dataInfo, out var lt))
        {
            // The indexer overwrites, so the last setModelFileType call for a run decides what
            // structuralLoadStatic sees.
            Translator.Workspace.WadamRunToStructuralModelTypeDict[conceptName] = lt;

            translatedScript.AppendLine($"{conceptName}.{Prop.LoadTransferStructuralModelType} = {nameof(LoadTransferStructuralModelType)}.{lt};");

            // Shell is the only mapped type that does not force inertia on.
            if (lt != LoadTransferStructuralModelType.Shell)
            {
                // Inertia load always need to be included for non-shell model
                // Need to set it before user defined property get set
                translatedScript.AppendLine($"{conceptName}.{Prop.LoadTransferIncludeInertia} = true;");
                // Marking must follow the forced line so that structuralLoadInertia, which checks
                // this mark, skips a user value that would undo it.
                AddAutoSetPropertyDict(conceptName, Prop.LoadTransferIncludeInertia);
            }
        }

        return translatedScript.ToString();
    }

    /// <summary>
    /// The static load flag is always emitted from the argument. When the run has a recorded
    /// non-shell model type and the argument is exactly "true", static gravity and inertia are also
    /// forced to true and both marked auto-set. For example, Beam followed by
    /// structuralLoadStatic(true) and then includeStaticGravity(false) leaves static gravity true,
    /// because includeStaticGravity then returns nothing.
    /// </summary>
    public string TranslateMethod_structuralLoadStatic(string conceptName, string dataInfo,
        string cleanJsFilePath, string workspaceFolderPath)
    {
        StringBuilder translatedScript = new();
        translatedScript.AppendLine($"{conceptName}.{Prop.LoadTransferIncludeStaticLoad} = {dataInfo};");

        // If setModelFileType has not been translated yet for this run, TryGetValue fails and no
        // extra lines are added, so the order of the js calls matters here.
        if (Translator.Workspace.WadamRunToStructuralModelTypeDict.TryGetValue(conceptName, out var models) &&
            dataInfo.Equals("true") && models != LoadTransferStructuralModelType.Shell)
        {
            translatedScript.AppendLine($"{conceptName}.{Prop.LoadTransferIncludeStaticGravity} = true;");
            translatedScript.AppendLine($"{conceptName}.{Prop.LoadTransferIncludeInertia} = true;");
            AddAutoSetPropertyDict(conceptName, Prop.LoadTransferIncludeStaticGravity);
            AddAutoSetPropertyDict(conceptName, Prop.LoadTransferIncludeInertia);
        }

        return translatedScript.ToString();
    }

    /// <summary>
    /// Never produces script text; only the exact value "false" records a not-supported note, and
    /// "true" or anything else is silently accepted.
    /// </summary>
    public string TranslateMethod_structuralLoadHydroDynamic(string conceptName, string dataInfo,
        string cleanJsFilePath, string workspaceFolderPath)
    {
        // Not handling it now
        if (dataInfo.Equals("false")) 
            AddNotSupportedInfo("WadamRun->structuralLoadHydroDynamic(false)", "Hydrodynamic load is always included");
        return string.Empty;
    }

    /// <summary>
    /// Emits the user value only when inertia was not already forced for this run by
    /// setModelFileType or structuralLoadStatic; otherwise returns an empty string so the forced
    /// true stands.
    /// </summary>
    public string TranslateMethod_structuralLoadInertia(string conceptName, string dataInfo, string cleanJsFilePath,
        string workspaceFolderPath)
    {
        const string propName = Prop.LoadTransferIncludeInertia;
        if (Translator.Workspace.WadamRunToAutoSetPropertiesDict.TryGetValue(conceptName, out var setProps) &&
            setProps.Contains(propName))
            return string.Empty;

        StringBuilder translatedScript = new();
        translatedScript.AppendLine($"{conceptName}.{propName} = {dataInfo};");
        return translatedScript.ToString();
    }

    /// <summary>
    /// Same skip rule as structuralLoadInertia, applied to static gravity, which only
    /// structuralLoadStatic forces.
    /// </summary>
    public string TranslateMethod_includeStaticGravity(string conceptName, string dataInfo, string cleanJsFilePath,
        string workspaceFolderPath)
    {
        const string propName = Prop.LoadTransferIncludeStaticGravity;
        if (Translator.Workspace.WadamRunToAutoSetPropertiesDict.TryGetValue(conceptName, out var setProps) &&
            setProps.Contains(propName))
            return string.Empty;

        StringBuilder translatedScript = new();
        translatedScript.AppendLine($"{conceptName}.{propName} = {dataInfo};");
        return translatedScript.ToString();
    }

    /// <summary>
    /// Fluctuating gravity has no auto-set handling and is always emitted verbatim.
    /// </summary>
    public string TranslateMethod_includeFluctuatingGravity(string conceptName, string dataInfo,
        string cleanJsFilePath, string workspaceFolderPath)
    {
        StringBuilder translatedScript = new();
        translatedScript.AppendLine($"{conceptName}.{Prop.LoadTransferIncludeFluctuatingGravity} = {dataInfo};");
        return translatedScript.ToString();
    }

    /// <summary>
    /// The dynamic restoring flag is written to LoadTransferIncludeFluctuatingPressure.
    /// </summary>
    public string TranslateMethod_structuralLoadDynamicRestoring(string conceptName, string dataInfo,
        string cleanJsFilePath, string workspaceFolderPath)
    {
        StringBuilder translatedScript = new();
        translatedScript.AppendLine($"{conceptName}.{Prop.LoadTransferIncludeFluctuatingPressure} = {dataInfo};");
        return translatedScript.ToString();
    }

    /// <summary>
    /// specifyLoadcaseOffset toggles use of a first load case number, while setLoadCaseNumberOffset
    /// supplies that number; both are emitted verbatim.
    /// </summary>
    public string TranslateMethod_specifyLoadcaseOffset(string conceptName, string dataInfo,
        string cleanJsFilePath, string workspaceFolderPath)
    {
        StringBuilder translatedScript = new();
        translatedScript.AppendLine($"{conceptName}.{Prop.LoadTransferSpecifyFirstLoadCase} = {dataInfo};");
        return translatedScript.ToString();
    }

    public string TranslateMethod_setLoadCaseNumberOffset(string conceptName, string dataInfo, string cleanJsFilePath,
        string workspaceFolderPath)
    {
        StringBuilder translatedScript = new();
        translatedScript.AppendLine($"{conceptName}.{Prop.LoadTransferFirstLoadCase} = {dataInfo};");
        return translatedScript.ToString();
    }

    /// <summary>
    /// Only "WadamRunPanelPressureAreaAdjustment" selects pressure area adjustment; all other
    /// values select NoPanelPressureAdjustment.
    /// </summary>
    public string TranslateMethod_setWaterlinePanelMethod(string conceptName, string dataInfo,
        string cleanJsFilePath, string workspaceFolderPath)
    {
        StringBuilder translatedScript = new();
        if (dataInfo.Equals("WadamRunPanelPressureAreaAdjustment"))
            translatedScript.AppendLine($"{conceptName}.{Prop.PanelInWaterlineMethod} = {nameof(PanelInWaterlineMethod)}.{nameof(PanelInWaterlineMethod.PanelPressureAreaAdjustment)};");
        else
            // this method in GALDALOR.HydroD.HydroModeling is setPanelInWaterlineMethod, because default there.
            translatedScript.AppendLine($"{conceptName}.{Prop.PanelInWaterlineMethod} = {nameof(PanelInWaterlineMethod)}.{nameof(PanelInWaterlineMethod.NoPanelPressureAdjustment)};");
        return translatedScript.ToString();
    }

    /// <summary>
    /// A literal " m" unit is appended to the raw argument instead of using UnitTranslator, so an
    /// argument of 2.5 is emitted as 2.5 m; the Xmin and Xmax setters below do the same.
    /// </summary>
    public string TranslateMethod_setLoadTransferLinearInterpolationLimit(string conceptName, string dataInfo,
        string cleanJsFilePath, string workspaceFolderPath)
    {
        StringBuilder translatedScript = new();
        translatedScript.AppendLine($"{conceptName}.{Prop.LoadTransferPressureReductionZoneExtension} = {dataInfo} m;");
        return translatedScript.ToString();
    }

    public string TranslateMethod_setLoadTransferLinearInterpolationXmin(string conceptName, string dataInfo,
        string cleanJsFilePath, string workspaceFolderPath)
    {
        StringBuilder translatedScript = new();
        translatedScript.AppendLine($"{conceptName}.{Prop.LoadTransferPressureReductionXmin} = {dataInfo} m;");
        return translatedScript.ToString();
    }

    public string TranslateMethod_setLoadTransferLinearInterpolationXmax(string conceptName, string dataInfo,
        string cleanJsFilePath, string workspaceFolderPath)
    {
        StringBuilder translatedScript = new();
        translatedScript.AppendLine($"{conceptName}.{Prop.LoadTransferPressureReductionXmax} = {dataInfo} m;");
        return translatedScript.ToString();
    }

    /// <summary>
    /// Sum and difference frequency flags are emitted verbatim, each to its own property.
    /// </summary>
    public string TranslateMethod_sumFrequencyResults(string conceptName, string dataInfo,
        string cleanJsFilePath, string workspaceFolderPath)
    {
        StringBuilder translatedScript = new();
        translatedScript.AppendLine($"{conceptName}.{Prop.SumFrequencies} = {dataInfo};");
        return translatedScript.ToString();
    }

    public string TranslateMethod_differenceFrequencyResults(string conceptName, string dataInfo,
        string cleanJsFilePath, string workspaceFolderPath)
    {
        StringBuilder translatedScript = new();
        translatedScript.AppendLine($"{conceptName}.{Prop.DifferenceFrequencies} = {dataInfo};");
        return translatedScript.ToString();
    }

    /// <summary>
    /// Both tolerances pass through TranslatePercentage, like the drag convergence criteria.
    /// </summary>
    public string TranslateMethod_setToleranceWaterLine(string conceptName, string dataInfo, string cleanJsFilePath,
        string workspaceFolderPath)
    {
        StringBuilder translatedScript = new();
        translatedScript.AppendLine($"{conceptName}.{Prop.ToleranceWaterline} = {TranslatePercentage(dataInfo)};");
        return translatedScript.ToString();
    }

    public string TranslateMethod_setToleranceCOG(string conceptName, string dataInfo, string cleanJsFilePath,
        string workspaceFolderPath)
    {
        StringBuilder translatedScript = new();
        translatedScript.AppendLine($"{conceptName}.{Prop.ToleranceCOG} = {TranslatePercentage(dataInfo)};");
        return translatedScript.ToString();
    }

    /// <summary>
    /// The characteristic length passes through UnitTranslator.Translate.
    /// </summary>
    public string TranslateMethod_setCharacteristicLength(string conceptName, string dataInfo, string cleanJsFilePath,
        string workspaceFolderPath)
    {
        StringBuilder translatedScript = new();
        translatedScript.AppendLine($"{conceptName}.{Prop.CharacteristicLength} = {UnitTranslator.Translate(dataInfo)};");
        return translatedScript.ToString();
    }

    public string TranslateMethod_calculateRollDamping(string conceptName, string dataInfo, string cleanJsFilePath,
        string workspaceFolderPath)
    {
        StringBuilder translatedScript = new();
        translatedScript.AppendLine($"{conceptName}.{Prop.UseRollDamping} = {dataInfo};");
        return translatedScript.ToString();
    }

    /// <summary>
    /// GetParameters splits the argument into separate values. One value sets both the global
    /// response and load transfer directories; two values set them in that order; any other count
    /// emits nothing.
    /// </summary>
    public string TranslateMethod_specifyOutputDirectory(string conceptName, string dataInfo, string cleanJsFilePath,
        string workspaceFolderPath)
    {
        // Linear assumption: OutputGridResults output folder (Global response)
        // LoadTransferFiles output folder (Load Transfer)
        var parameters = GetParameters(dataInfo);
        StringBuilder translatedScript = new();
        if (parameters.Length == 1)
        {
            translatedScript.AppendLine($"{conceptName}.{Prop.GlobalResponseFiles} = {parameters[0]};");
            translatedScript.AppendLine($"{conceptName}.{Prop.LoadTransferFiles} = {parameters[0]};");
        }
        else if (parameters.Length == 2)
        {
            translatedScript.AppendLine($"{conceptName}.{Prop.GlobalResponseFiles} = {parameters[0]};");
            translatedScript.AppendLine($"{conceptName}.{Prop.LoadTransferFiles} = {parameters[1]};");
        }

        return translatedScript.ToString();
    }

    public string TranslateMethod_setOutputDirectory(string conceptName, string dataInfo, string cleanJsFilePath,
        string workspaceFolderPath)
    {
        StringBuilder translatedScript = new();
        // The C# literal "\\\\" is two backslash characters, so every forward slash becomes two
        // backslashes in the emitted text; C:/out/run is emitted as C:\\out\\run.
        translatedScript.AppendLine($"{conceptName}.{Prop.Directory} = {dataInfo.Replace("/", "\\\\")};");
        return translatedScript.ToString();
    }

    /// <summary>
    /// The prefix text is emitted verbatim.
    /// </summary>
    public string TranslateMethod_setOutputPrefix(string conceptName, string dataInfo, string cleanJsFilePath,
        string workspaceFolderPath)
    {
        StringBuilder translatedScript = new();
        translatedScript.AppendLine($"{conceptName}.{Prop.Prefix} = {dataInfo};");
        return translatedScript.ToString();
    }

    public string TranslateMethod_moveResultFiles(string conceptName, string dataInfo, string cleanJsFilePath,
        string workspaceFolderPath)
    {
        StringBuilder translatedScript = new();
        // Only the exact text "true" selects Move; "false" and any other value select Copy.
        if (dataInfo.Equals("true"))
            translatedScript.AppendLine($"{conceptName}.{Prop.OutputFileOperationType} = OutputFileOperationType.Move;");
        else
            translatedScript.AppendLine($"{conceptName}.{Prop.OutputFileOperationType} = OutputFileOperationType.Copy;");
        return translatedScript.ToString();
    }

    /// <summary>
    /// The source run-name prefix option is written to UseAnalysisNameAsPrefix.
    /// </summary>
    public string TranslateMethod_useRunNameAsPrefix(string conceptName, string dataInfo, string cleanJsFilePath,
        string workspaceFolderPath)
    {
        StringBuilder translatedScript = new();
        // note: getUseRunNameAsPrefix, getUseAnalysisNameAsPrefix, getWadamRunNameAsPrefix
        // Here translate AnalysisNameAsPrefix
        translatedScript.AppendLine($"{conceptName}.{Prop.UseAnalysisNameAsPrefix} = {dataInfo};");

        return translatedScript.ToString();
    }

    /// <summary>
    /// The drag velocity passes through UnitTranslator.Translate.
    /// </summary>
    public string TranslateMethod_setDragVelocity(string conceptName, string dataInfo, string cleanJsFilePath,
        string workspaceFolderPath)
    {
        StringBuilder translatedScript = new();
        translatedScript.AppendLine($"{conceptName}.{Prop.DragVelocity} = {UnitTranslator.Translate(dataInfo)};");
        return translatedScript.ToString();
    }

    public string TranslateMethod_setFlowType(string conceptName, string dataInfo, string cleanJsFilePath,
        string workspaceFolderPath)
    {
        StringBuilder translatedScript = new();
        // Only "WadamRunTurbulentFlow" selects Turbulent; all other values select Laminar.
        if (dataInfo.Equals("WadamRunTurbulentFlow"))
            translatedScript.AppendLine($"{conceptName}.{Prop.FlowType} = {nameof(FlowType)}.{nameof(FlowType.Turbulent)};");
        else
            translatedScript.AppendLine($"{conceptName}.{Prop.FlowType} = {nameof(FlowType)}.{nameof(FlowType.Laminar)};");
        return translatedScript.ToString();
    }

    public string TranslateMethod_useStochasticMethodRollDamping(string conceptName, string dataInfo,
        string cleanJsFilePath, string workspaceFolderPath)
    {
        StringBuilder translatedScript = new();
        translatedScript.AppendLine($"{conceptName}.{Prop.UseStochasticLinearization} = {dataInfo};");
        return translatedScript.ToString();
    }

    /// <summary>
    /// Every "Array(" and every ")" is removed from the argument, after which GetParameters gives a
    /// flat list read as heading and maximum roll angle pairs. The target list is cleared first, so
    /// each call replaces rather than extends the curve. With four values p0..p3 two items are
    /// built: item 0 gets heading p0 and angle p1, item 1 gets heading p2 and angle p3.
    /// </summary>
    public string TranslateMethod_setMaxRollAngleCurve(string conceptName, string dataInfo, string cleanJsFilePath,
        string workspaceFolderPath)
    {
        // Schema translation
        dataInfo = dataInfo.Replace("Array(", string.Empty).Replace(")", string.Empty);
        var parameters = GetParameters(dataInfo);
        StringBuilder translatedScript = new();
        translatedScript.AppendLine($"{conceptName}.{Prop.MaximumRollAngleItems}.Clear();");
        // Integer division drops an unpaired last value: five values give 5 / 2 = 2 items and the
        // fifth is ignored, while zero values leave only the Clear line.
        for (var i = 0; i < parameters.Length / 2; i++)
        {
            // Each item is added before its fields are set, so index i always refers to the item
            // just added.
            translatedScript.AppendLine($"{conceptName}.{Prop.MaximumRollAngleItems}.Add(new {Type.MaximumRollAngleItem}());");
            // Even indices supply headings and odd indices supply maximum roll angles, both
            // through UnitTranslator.Translate.
            translatedScript.AppendLine($"{conceptName}.{Prop.MaximumRollAngleItems}[{i}].{Prop.Heading} = {UnitTranslator.Translate(parameters[2 * i])};");
            translatedScript.AppendLine($"{conceptName}.{Prop.MaximumRollAngleItems}[{i}].{Prop.MaxRollAngle} = {UnitTranslator.Translate(parameters[2 * i + 1])};");
        }
        return translatedScript.ToString();
    }

    // WadamRun only method, no script in RollDamping. Need to set WadamRun.RollDamping = UseGlobalQuadraticCoefficients;
    public string TranslateMethod_useStochasticRollDampingGlobalQuadraticCoefficient(string conceptName, string dataInfo, string cleanJsFilePath,
        string workspaceFolderPath)
    {
        StringBuilder translatedScript = new();
        // The flag is copied verbatim to UseGlobalQuadraticCoefficients.
        translatedScript.AppendLine($"{conceptName}.{Prop.UseGlobalQuadraticCoefficients} = {dataInfo};");
        return translatedScript.ToString();
    }

    public string TranslateMethod_setRollConvergenceCriteria(string conceptName, string dataInfo, string cleanJsFilePath,
        string workspaceFolderPath)
    {
        StringBuilder translatedScript = new();
        // Writes the same property as setDragRotationalConvergenceCriteria.
        translatedScript.AppendLine($"{conceptName}.{Prop.RotationalConvergenceCriteria} = {TranslatePercentage(dataInfo)};");
        return translatedScript.ToString();
    }
    
    // WadamRun only method, no script in RollDamping. Need to set WadamRun.RollDamping = MaxLinearizationIterations;
    public string TranslateMethod_setRollMaxNoIterations(string conceptName, string dataInfo, string cleanJsFilePath,
        string workspaceFolderPath)
    {
        StringBuilder translatedScript = new();
        // Writes the same MaxLinearizationIterations property as setDragMaxNoIterations.
        translatedScript.AppendLine($"{conceptName}.{Prop.MaxLinearizationIterations} = {dataInfo};");
        return translatedScript.ToString();
    }

    /// <summary>
    /// Never emits script text; only the exact value "WadamRunInDirectSecondOrderForce" records a
    /// not-supported note, and other values are ignored.
    /// </summary>
    public string TranslateMethod_setSecondOrderForceCalculationMethod(string conceptName, string dataInfo, string cleanJsFilePath,
        string workspaceFolderPath)
    {
        StringBuilder translatedScript = new();
        if (dataInfo.Equals("WadamRunInDirectSecondOrderForce"))
            AddNotSupportedInfo("WadamRun->setSecondOrderForceCalculationMethod(WadamRunInDirectSecondOrderForce)", 
                    "The second order force is calculated with the direct method always");
        return translatedScript.ToString();
    }

    /// <summary>
    /// The three second-order output flags below are each emitted verbatim to their own property.
    /// </summary>
    public string TranslateMethod_computeSecondOrderPressureOnBody(string conceptName, string dataInfo, string cleanJsFilePath,
        string workspaceFolderPath)
    {
        StringBuilder translatedScript = new();
        translatedScript.AppendLine($"{conceptName}.{Prop.SecondOrderPressureOnBody} = {dataInfo};");
        return translatedScript.ToString();
    }

    public string TranslateMethod_computeSecondOrderPressureInFluid(string conceptName, string dataInfo, string cleanJsFilePath,
        string workspaceFolderPath)
    {
        StringBuilder translatedScript = new();
        translatedScript.AppendLine($"{conceptName}.{Prop.SecondOrderPressureInFluid} = {dataInfo};");
        return translatedScript.ToString();
    }

    public string TranslateMethod_computeSecondOrderWaveElevation(string conceptName, string dataInfo, string cleanJsFilePath,
        string workspaceFolderPath)
    {
        StringBuilder translatedScript = new();
        translatedScript.AppendLine($"{conceptName}.{Prop.SecondOrderWaveElevation} = {dataInfo};");
        return translatedScript.ToString();
    }

    public string TranslateMethod_setAddedMassType(string conceptName, string dataInfo, string cleanJsFilePath,
        string workspaceFolderPath)
    {
        // Always returns an empty string; only the exact value "WadamRunMass" records a
        // not-supported note, and the distributed option needs no line.
        StringBuilder translatedScript = new();
        // WadamRunMass is not supported
        if (dataInfo.Equals("WadamRunMass"))
            AddNotSupportedInfo("WadamRun->setAddedMassType(WadamRunMass)", "HydroD only support the option to include added mass as distributed beam loads for beam structural models");
        // Default: distributed => WadamRunDistributed is added mass as load. 
        return translatedScript.ToString();
    }

    /// <summary>
    /// Mooring and wave stretching flags are emitted verbatim.
    /// </summary>
    public string TranslateMethod_structuralLoadMooring(string conceptName, string dataInfo,
        string cleanJsFilePath, string workspaceFolderPath)
    {
        StringBuilder translatedScript = new();
        translatedScript.AppendLine($"{conceptName}.{Prop.LoadTransferIncludeMooringLoad} = {dataInfo};");
        return translatedScript.ToString();
    }

    public string TranslateMethod_structuralLoadWaveStretching(string conceptName, string dataInfo,
        string cleanJsFilePath, string workspaceFolderPath)
    {
        StringBuilder translatedScript = new();
        translatedScript.AppendLine($"{conceptName}.{Prop.LoadTransferIncludeWaveStretching} = {dataInfo};");
        return translatedScript.ToString();
    }

    /// <summary>
    /// The argument is ignored: any call sets CombiSumType to All.
    /// </summary>
    public string TranslateMethod_setAllSecondOrderSumCombinations(string conceptName, string dataInfo,
        string cleanJsFilePath, string workspaceFolderPath)
    {
        StringBuilder translatedScript = new();
        translatedScript.AppendLine($"{conceptName}.{Prop.CombiSumType} = {nameof(CombinationSumType)}.{nameof(CombinationSumType.All)};");
        return translatedScript.ToString();
    }

    /// <summary>
    /// Likewise ignores its argument and sets CombiDiffType to All.
    /// </summary>
    public string TranslateMethod_setAllSecondOrderDiffCombinations(string conceptName, string dataInfo,
        string cleanJsFilePath, string workspaceFolderPath)
    {
        StringBuilder translatedScript = new();
        translatedScript.AppendLine($"{conceptName}.{Prop.CombiDiffType} = {nameof(CombinationDiffType)}.{nameof(CombinationDiffType.All)};");
        return translatedScript.ToString();
    }

    /// <summary>
    /// The out-of-plane tolerance passes through TranslatePercentage, while the angular difference
    /// below goes through UnitTranslator.Translate.
    /// </summary>
    public string TranslateMethod_setPanelPlateDistance(string conceptName, string dataInfo,
        string cleanJsFilePath, string workspaceFolderPath)
    {
        StringBuilder translatedScript = new();
        translatedScript.AppendLine($"{conceptName}.{Prop.PanelPlateOutOfPlaneTolerance} = {TranslatePercentage(dataInfo)};");
        return translatedScript.ToString();
    }

    public string TranslateMethod_setPanelPlateAngle(string conceptName, string dataInfo, string cleanJsFilePath,
        string workspaceFolderPath)
    {
        StringBuilder translatedScript = new();
        translatedScript.AppendLine($"{conceptName}.{Prop.PanelToPlateAngularDifference} = {UnitTranslator.Translate(dataInfo)};");
        return translatedScript.ToString();
    }

    /// <summary>
    /// Unmapped restart types emit nothing.
    /// </summary>
    public string TranslateMethod_setSaveRestartType(string conceptName, string dataInfo, string cleanJsFilePath,
        string workspaceFolderPath)
    {
        Dictionary<string, string> translatedMethods = new()
        {
            ["WadamRunAutoSaveRestart"] = nameof(RestartType.Automatic),
            ["WadamRunRestorePotential"] = nameof(RestartType.RestoreSolution),
            ["WadamRunSavePotential"] = nameof(RestartType.SaveSolution)
        };
        StringBuilder translatedScript = new();
        if (translatedMethods.TryGetValue(dataInfo, out var st))
            translatedScript.AppendLine($"{conceptName}.{Prop.SaveRestartType} = {nameof(SaveRestartType)}.{st};");
        return translatedScript.ToString();
    }

    public string TranslateMethod_setSurfaceType(string conceptName, string dataInfo, string cleanJsFilePath,
        string workspaceFolderPath)
    {
        StringBuilder translatedScript = new();
        // Only "WadamRunStillWaterDrag" selects the still-water method; all other values select
        // ToLinearizedSurface.
        if (dataInfo.Equals("WadamRunStillWaterDrag"))
            translatedScript.AppendLine($"{conceptName}.{Prop.NonlinearDragMethod} = {nameof(NonlinearDragMethod)}.{NonlinearDragMethod.ToStillWater};");
        else
            translatedScript.AppendLine($"{conceptName}.{Prop.NonlinearDragMethod} = {nameof(NonlinearDragMethod)}.{nameof(NonlinearDragMethod.ToLinearizedSurface)};");
        return translatedScript.ToString();
    }

    /// <summary>
    /// The restart file name is emitted verbatim.
    /// </summary>
    public string TranslateMethod_setSaveRestartFileName(string conceptName, string dataInfo, string cleanJsFilePath,
        string workspaceFolderPath)
    {
        StringBuilder translatedScript = new();
        translatedScript.AppendLine($"{conceptName}.{Prop.SaveRestartFileName} = {dataInfo};");
        return translatedScript.ToString();
    }

    /// <summary>
    /// The quadratic second-order force flag is emitted verbatim.
    /// </summary>
    public string TranslateMethod_computeSecondOrderForce(string conceptName, string dataInfo, string cleanJsFilePath,
        string workspaceFolderPath)
    {
        StringBuilder translatedScript = new();
        translatedScript.AppendLine($"{conceptName}.{Prop.SecondOrderQuadraticForce} = {dataInfo};");
        return translatedScript.ToString();
    }

    public string TranslateMethod_setIncludeForwardSpeedEffect(string conceptName, string dataInfo,
        string cleanJsFilePath, string workspaceFolderPath)
    {
        StringBuilder translatedScript = new();
        translatedScript.AppendLine($"{conceptName}.{Prop.IncludeForwardSpeed} = {dataInfo};");
        return translatedScript.ToString();
    }

    /// <summary>
    /// The interpolation flag and range setters copy their argument verbatim, without the " m" unit
    /// the limit setters append.
    /// </summary>
    public string TranslateMethod_setLoadTransferLinearInterpolation(string conceptName, string dataInfo,
        string cleanJsFilePath, string workspaceFolderPath)
    {
        StringBuilder translatedScript = new();
        translatedScript.AppendLine($"{conceptName}.{Prop.PressureReductionZone} = {dataInfo};");
        return translatedScript.ToString();
    }

    public string TranslateMethod_setLoadTransferLinearInterpolationRange(string conceptName, string dataInfo,
        string cleanJsFilePath, string workspaceFolderPath)
    {
        StringBuilder translatedScript = new();
        translatedScript.AppendLine($"{conceptName}.{Prop.LoadTransferPressureReduction} = {dataInfo};");
        return translatedScript.ToString();
    }

    /// <summary>
    /// Sets CombiSumType to Selected, then reads the thresholds of the named combination object
    /// from workspace keys built by suffixing the name. For an argument Comb1 the keys are
    /// Comb1.waveFrequencySum and Comb1.waveDirectionDifference; each missing key simply omits its
    /// line.
    /// </summary>
    public string TranslateMethod_setSecondOrderSumCombination(string conceptName, string dataInfo,
        string cleanJsFilePath, string workspaceFolderPath)
    {
        StringBuilder translatedScript = new();
        translatedScript.AppendLine($"{conceptName}.{Prop.CombiSumType} = {nameof(CombinationSumType)}.{nameof(CombinationSumType.Selected)};");
        if (Translator.Workspace.SecondOrderCombinationsDictionary.TryGetValue(dataInfo +
        ".waveFrequencySum", out var minFreqSum))
            translatedScript.AppendLine($"{conceptName}.{Prop.MinFreqSum} = {minFreqSum};");
        // The sum handler reads the direction threshold from the waveDirectionDifference key, the
        // same suffix the difference handler uses.
        if (Translator.Workspace.SecondOrderCombinationsDictionary.TryGetValue(dataInfo +
        ".waveDirectionDifference", out var maxDirSum))
            translatedScript.AppendLine($"{conceptName}.{Prop.MaxDirSum} = {maxDirSum};");

        return translatedScript.ToString();
    }

    /// <summary>
    /// Mirrors the sum handler: CombiDiffType becomes Selected, and the frequency and direction
    /// thresholds come from the waveFrequencyDifference and waveDirectionDifference keys of the
    /// named combination, each emitted only if present.
    /// </summary>
    public string TranslateMethod_setSecondOrderDiffCombination(string conceptName, string dataInfo,
        string cleanJsFilePath, string workspaceFolderPath)
    {
        StringBuilder translatedScript = new();
        translatedScript.AppendLine($"{conceptName}.{Prop.CombiDiffType} = {nameof(CombinationDiffType)}.{nameof(CombinationDiffType.Selected)};");
        if (Translator.Workspace.SecondOrderCombinationsDictionary.TryGetValue(dataInfo +
        ".waveFrequencyDifference", out var maxFreqDiff))
            translatedScript.AppendLine($"{conceptName}.{Prop.MaxFreqDiff} = {maxFreqDiff};");
        if (Translator.Workspace.SecondOrderCombinationsDictionary.TryGetValue(dataInfo +
        ".waveDirectionDifference", out var maxDirDiff))
            translatedScript.AppendLine($"{conceptName}.{Prop.MaxDirDiff} = {maxDirDiff};");

        return translatedScript.ToString();
    }

    #endregion
}
