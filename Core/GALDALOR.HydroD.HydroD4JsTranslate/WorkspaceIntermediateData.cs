/*
 * Holds the state that one translation of a HydroD 4 script shares across its concept blocks:
 * name-to-name dictionaries, sets, counters, unit strings and the notes on unsupported or limited
 * features, all filled and read by the translating code through public properties. Two methods
 * write script lines into a StringBuilder the caller owns. AppendCreateScripts_Water writes the
 * Environment reference and the water folder at most once per instance, guarded by a private flag,
 * so every environment block can call it before creating its concept without duplicating the
 * folder. AppendElementModelUnits copies the length and mass units, when they were set earlier,
 * onto a named element model. The flag is never reset, so a second file translated through the
 * same instance would get no water folder lines.
 */
using System.Text;
using GALDALOR.HydroD.Analysis.Wadam;

namespace GALDALOR.HydroD.HydroD4JsTranslate;

/// <summary>
/// What the translation of one HydroD 4 clean js-file collects about the whole workspace while its
/// concept blocks are translated one after the other: names that later blocks refer to, the units,
/// counters, and the notes on features that are not supported or have limitations.
/// Translator.Translate starts every file with a new instance.
/// </summary>
public class WorkspaceIntermediateData
{
    /// <summary>The folder variable that the environment concepts (spectra, wave sets, current) are created in.</summary>
    public string WaterFolder { get; } = "Water1";

    /// <summary>
    /// False until AppendCreateScripts_Water first runs; only that method sets it, and nothing in
    /// this class clears it.
    /// </summary>
    private bool isWaterFolderCreated;

    /// <summary>
    /// Null or empty means AppendElementModelUnits writes no LengthUnit line; any other value is
    /// written verbatim between double quotes, with no escaping.
    /// </summary>
    public string LengthUnit { get; set; }

    /// <summary>
    /// Handled like LengthUnit: null or empty writes no MassUnit line, and any other text is quoted
    /// as it stands.
    /// </summary>
    public string MassUnit { get; set; }

    public string InputUnitInformation { get; set; }

    /// <summary>Set to false when the input units are a combination the new version cannot read.</summary>
    public bool IsInputUnitSupported { get; set; } = true;

    public string SectionModelName { get; set; }

    public int NumberOfMultiBodyBodies { get; set; }

    /// <summary>Concept type name to the container type it is created in and that container's default name.</summary>
    public Dictionary<string, (string ContainerTypeName, string DefaultName)> TypeToContainerMap { get; } = new()
    {
        ["Morison2DProperty"] = ("Morison2DProperties", "Morison2DProperties1"),
        ["Morison3DProperty"] = ("Morison3DProperties", "Morison3DProperties1"),
        ["AnchorProperty"] = ("AnchorProperties", "AnchorProperties1"),
        ["TLPProperty"] = ("TLPProperties", "TLPProperties1"),
        ["RudderCharacteristic"] = ("RudderCharacteristics", "RudderCharacteristics1"),
        ["Rudder"] = ("Rudders", "Rudders1"),
        ["MotionControlSprings"] = ("MotionControlSpringsProperties", "MotionControlSpringsProperties1"),
        ["MainDirection"] = ("MainDirections", "MainDirections1"),
        ["DirectionSet"] = ("DirectionSets", "DirectionSets1"),
    };

    /// <summary>
    /// A HashSet, so each folder name is held once; HashSet.Add returns false for a name already
    /// present, which lets a caller test and mark in one step.
    /// </summary>
    public HashSet<string> InitializedPropertyFolders { get; } = new();

    /// <summary>
    /// Keyed by feature; assigning through the indexer replaces an earlier note for the same key,
    /// while Dictionary.Add would throw on a duplicate key.
    /// </summary>
    public Dictionary<string, string> FeaturesNotSupported { get; } = new();
    /// <summary>
    /// Same keying rule as FeaturesNotSupported: one note per key, and the last indexer assignment
    /// wins.
    /// </summary>
    public Dictionary<string, string> FeaturesWithLimitation { get; } = new();

    public List<string> LocationNameList { get; } = new();
    public HashSet<string> LoadingConditionWithGzCurveSet { get; } = new();

    public Dictionary<string, string> CompartmentModelToItsCreateScriptsDictionary { get; } = new();
    public Dictionary<string, int> CosineSpreadingToNumberOfDirectionsDictionary { get; } = new();
    public Dictionary<string, bool> DeckTankDictionary { get; } = new();
    public Dictionary<string, string> ElementModelToCompartmentModelDict { get; } = new();
    public Dictionary<string, string> ElementModelToPanelModel { get; } = new();
    public Dictionary<string, string> FrequencyDomainToFrequencySetConceptName { get; } = new();
    public Dictionary<string, int> HydroModelPressurePanelIndex { get; } = new();
    public Dictionary<string, string> HydroModelToBilgeKeelMethodDict { get; } = new();
    public Dictionary<string, string> HydroModelToBodyMotionPoints { get; } = new();
    public Dictionary<string, bool> HydroModelToIsFixedStructureDict { get; } = new();
    public Dictionary<string, string> HydroModelToMorisonModelDictionary { get; } = new();
    public Dictionary<string, string> HydroModelToPanelModelDictionary { get; } = new();
    public Dictionary<string, List<(string X, string Y, string Z)>> HydroModelToPressurePanelList { get; } = new();
    public Dictionary<string, string> HydroModelToRollDampingVelocityDict { get; } = new();
    public Dictionary<string, string> HydroModelToSectionModelDictionary { get; } = new();
    /// <summary>
    /// Two levels: the outer key selects an inner dictionary, which must be created and stored
    /// before any entry can be added under that outer key.
    /// </summary>
    public Dictionary<string, Dictionary<string, LoadCrossSectionsNameNumber>> HydroModelToSectionalLoadInfoToLoadCrossSectionsNameDictionary { get; } = new();
    public Dictionary<string, string> HydroModelToStructureModelDict { get; } = new();
    public Dictionary<string, Dictionary<string, string>> HydroStaticAnalysisToItsHeelAnglesDictionary { get; } = new();
    public Dictionary<string, string> HydroStaticAnalysisToLoadingConditionDictionary { get; } = new();
    public Dictionary<string, string> LoadingConditionToHydroModelDictionary { get; } = new();
    public Dictionary<string, int> LoadingConditionToOffBodyPointsCountDictionary { get; } = new();
    public Dictionary<string, string> LoadingConditionToSurfaceModel { get; } = new();
    public Dictionary<string, bool> LoadingConditionToTankDynamicsDict { get; } = new();
    public Dictionary<string, string> LoadingConditionToWadamOffBodyPointsType { get; } = new();
    /// <summary>
    /// A List keeps insertion order, so the points come back in the order they were added; the flag
    /// tells a Wadam point from a Wasim one within the same list.
    /// </summary>
    public Dictionary<string, List<(bool isWadamOffBodyPoint, string x, string y, string z)>> LoadingConditionToWadamWasimOffBodyPointsList { get; } = new();
    /// <summary>
    /// The water line z and the trim and heel angles are kept as strings and are not parsed here.
    /// </summary>
    public Dictionary<string, (string wlz, string trimAngle, string heelAngle)> LoadingConditionToWaterLineZAndTrimAngleDictionary { get; } = new();
    public Dictionary<string, string> MassModelToLoadingConditionDict { get; } = new();
    public Dictionary<string, string> MassModelToMassCoordinateSystemDictionary { get; } = new();
    public Dictionary<string, int> Morison3DElements { get; } = new();
    public Dictionary<string, string> Morison3DSectionSetMassDict { get; } = new();
    public Dictionary<string, string> MorisonModelToItsTranslationDictionary { get; } = new();
    public Dictionary<string, string> MultiBodyModelHydroModelToLoadingConditionDict { get; } = new();
    public Dictionary<string, string> MultiBodyModelToHydroModelDict { get; } = new();
    public Dictionary<string, int> NumberOfSectionPatchesAddedToSectionModelDict { get; } = new();
    public Dictionary<string, int> NumberOfSectionPointsAddedToSectionCurveDict { get; } = new();
    public Dictionary<string, List<string>> OpeningToConnectedCompartmentLoadCaseNumberListDictionary { get; } = new();
    public Dictionary<string, string> OpeningToItsCreateScriptsDictionary { get; } = new();
    public Dictionary<string, bool> PanelModelSymmetryDictionary { get; } = new();
    public Dictionary<string, int> PressureAreaElements { get; } = new();
    public Dictionary<string, string> RegularWaveSetTranslatedConcept { get; } = new();
    public Dictionary<string, string> SecondOrderCombinationsDictionary { get; } = new();
    public Dictionary<string, string> SectionMeshToPanelModel { get; } = new();
    public Dictionary<string, string> SectionModelToElementModelDictionary { get; } = new();
    public Dictionary<string, string> SectionModelToIsXzSymmetryEnabledDictionary { get; } = new();
    public Dictionary<string, int> SectionPatchNumberToPatchName { get; } = new();
    public Dictionary<string, string> SectionPointToSectionCurve { get; } = new();
    public Dictionary<string, string> StructureModelToCombinedElementModelDict { get; } = new();
    public Dictionary<string, string> StructureModelToCompartmentModelDictionary { get; } = new();
    public Dictionary<string, string> StructureModelToElementModelDict { get; } = new();
    public Dictionary<string, string> StructureModelToItsTranslationDictionary { get; } = new();
    public Dictionary<string, string> SurfaceModelToElementModelName { get; } = new();
    /// <summary>
    /// One set of used numbers per key. A set of this shape is what
    /// WadamCardHelper.GetNextFreeNumber takes: with {1, 2, 4} and a first number of 1 it returns
    /// 3, and the caller must add 3 to the set itself, or the next call returns 3 again.
    /// </summary>
    public Dictionary<string, HashSet<int>> UsedMorison3DElements { get; } = new();
    /// <summary>
    /// Same shape as UsedMorison3DElements: each key owns its own set of numbers, so the same
    /// number may appear under two different keys.
    /// </summary>
    public Dictionary<string, HashSet<int>> UsedPressureAreaElements { get; } = new();
    /// <summary>
    /// Per run, a set of property names; adding the same name twice leaves one entry.
    /// </summary>
    public Dictionary<string, HashSet<string>> WadamRunToAutoSetPropertiesDict { get; } = new();
    public Dictionary<string, string> WadamRunToHydroModelDict { get; } = new();
    public Dictionary<string, string> WadamRunToMultibodyModelDict { get; } = new();
    public Dictionary<string, LoadTransferStructuralModelType> WadamRunToStructuralModelTypeDict { get; } = new();
    public Dictionary<string, bool> WadamRunToUseSeaStateDict { get; } = new();
    public Dictionary<string, string> WasimAnalysisForcedOscillationMode { get; } = new();
    public Dictionary<string, bool> WasimAnalysisToIsWaveAmplitudeSetDictionary { get; } = new();
    public Dictionary<string, List<string>> WasimAnalysisToWasimRun { get; } = new();
    public Dictionary<string, string> WasimAnalysisToWasimSetupAnalysisConceptNameDictionary { get; } = new();
    public Dictionary<string, bool> WasimSetupActivityToAddedHeave { get; } = new();
    public Dictionary<string, bool> WasimSetupActivityToAddedPitch { get; } = new();
    public Dictionary<string, string> WasimSetupActivityToHydroModelDictionary { get; } = new();
    public Dictionary<string, string> WasimSetupActivityToLoadingConditionDictionary { get; } = new();
    public Dictionary<string, string> WindHeelingMomentCurveToHydroStaticAnalysisDictionary { get; } = new();

    /// <summary>
    /// Writes the water folder that the environment concepts are created in, the first time one of
    /// them is translated; later calls write nothing.
    /// </summary>
    public void AppendCreateScripts_Water(StringBuilder sb)
    {
        // Later calls stop here, so every caller may call this unconditionally.
        if (isWaterFolderCreated)
        {
            return;
        }

        // The Environment variable must be written first, because the next line passes it as the
        // parent of the water folder.
        sb.AppendLine("Environment = Reference(\"/Workspace/Environment\");");
        // With WaterFolder at its value of Water1 this writes: Water1 = new Water(Environment,
        // "Water1"); so the variable name and the folder name are the same text.
        sb.AppendLine($"{WaterFolder} = new Water(Environment, \"{WaterFolder}\");");
        // Set only after both lines are in sb; sb is the caller's builder, so the folder lines
        // land wherever that builder's text is placed.
        isWaterFolderCreated = true;
    }

    /// <summary>
    /// Gives a new element model the length and mass units of the HydroD 4 input, where the location
    /// has set them.
    /// </summary>
    public void AppendElementModelUnits(StringBuilder sb, string elementModelName)
    {
        // IsNullOrEmpty treats null and the empty string alike, so an input whose location never
        // set a unit writes nothing.
        if (!string.IsNullOrEmpty(LengthUnit))
        {
            // For example, LengthUnit "m" and element model EM1 give the line EM1.LengthUnit =
            // "m";
            sb.AppendLine($"{elementModelName}.LengthUnit = \"{LengthUnit}\";");
        }

        // Checked independently of the length unit, so either unit line can be written without the
        // other.
        if (!string.IsNullOrEmpty(MassUnit))
        {
            sb.AppendLine($"{elementModelName}.MassUnit = \"{MassUnit}\";");
        }
    }
}
