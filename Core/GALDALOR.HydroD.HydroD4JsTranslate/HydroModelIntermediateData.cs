using System.Text;

namespace GALDALOR.HydroD.HydroD4JsTranslate;

/// <summary>
/// What the translation collects about the hydro model being translated: the blocks of one hydro
/// model (its compartments, strips, bilge keels, Morison sections, off-body points ...) refer to each
/// other through these names and counters. A HydroModel block starts a new instance.
/// </summary>
public class HydroModelIntermediateData
{
    public double ApX { get; set; }
    public double FpX { get; set; }

    public int BilgeKeelPointIndex { get; set; }
    public double BilgeKeelXbow { get; set; }
    public double BilgeKeelXstern { get; set; }
    public List<Tuple<double, double>> BilgeKeelPoints { get; } = new();
    public List<double> BilgeKeelXList { get; } = new();

    public int CompartmentContentIndex { get; set; }
    public int CompartmentIndex { get; set; }
    public int OffbodyPointIndex { get; set; }
    public int StripIndex { get; set; }
    public double CurrentStripBowX { get; set; }
    public bool StripModelPositiveXDirection { get; set; }
    public List<Tuple<double, double>> Strips { get; } = new();

    public Dictionary<string, string> BilgeKeelToStripModelDict { get; } = new();
    public Dictionary<string, StringBuilder> BilgeKeelToTranslationDict { get; } = new();
    public Dictionary<string, string> CompartmentContentNameToCompartmentNameDictionary { get; } = new();
    public Dictionary<string, string> CompartmentContentNameToHydroD5ReferenceDictionary { get; } = new();
    public Dictionary<string, int> CompartmentContentToContentIndexDictionary { get; } = new();
    public Dictionary<string, int> CompartmentNameToIndexDictionary { get; } = new();
    public Dictionary<string, string> CompartmentNameToItsStructureModelDictionary { get; } = new();
    public Dictionary<string, string> CompartmentNameToLoadCaseNumberDictionary { get; } = new();
    public Dictionary<string, bool> FloodedDictionary { get; } = new();
    public Dictionary<string, string> LoadingConditionNameToCompartmentContentNameDictionary { get; } = new();
    public Dictionary<string, string> LoadingConditionToAdditionalMatricesDict { get; } = new();
    public Dictionary<string, string> LoadingConditionToDampingSheetsDict { get; } = new();
    public Dictionary<string, int> Morison2DPropertiesToNumberOfSubElements { get; } = new();
    public Dictionary<string, string> MorisonModelToElementModelDictionary { get; } = new();
    public Dictionary<string, string> OpeningToHydroModelDictionary { get; } = new();
    public Dictionary<string, string> PanelModelToElementModelDict { get; } = new();
    public Dictionary<string, string> PanelModelToHydroModelDict { get; } = new();
    public Dictionary<string, string> PressureAreaToDiameterDict { get; } = new();
    public Dictionary<string, string> SectionHullMeshToHydroModel { get; } = new();
    public Dictionary<string, bool> SectionNameToDrySection { get; } = new();
    public Dictionary<string, string> SectionNameToMorisonSectionDict { get; } = new();
    public Dictionary<string, string> SectionNumberToMorisonSectionDict { get; } = new();
    public Dictionary<string, string> StripModelToHydroModelDict { get; } = new();
    public Dictionary<string, string> StripModelToPanelModelDict { get; } = new();
    public Dictionary<string, StringBuilder> StripModelToTranslationDict { get; } = new();
    public Dictionary<string, bool> WasimSetupActivityToIsInfiniteDepthType { get; } = new();

    /// <summary>
    /// The additional damping, restoring and critical damping matrices of a loading condition are
    /// created in one AdditionalMatrices container under it: the first matrix of a loading condition
    /// writes the container and records its name in LoadingConditionToAdditionalMatricesDict.
    /// </summary>
    public void AppendCreateScripts_AdditionalMatrices(string loadingCondition, StringBuilder sb)
    {
        if (LoadingConditionToAdditionalMatricesDict.ContainsKey(loadingCondition))
        {
            return;
        }

        string additionalMatrices = loadingCondition + "AdditionalMatrices";
        sb.AppendLine($"{additionalMatrices} = new AdditionalMatrices({loadingCondition}, \"AdditionalMatrices\");");
        LoadingConditionToAdditionalMatricesDict[loadingCondition] = additionalMatrices;
    }
}
