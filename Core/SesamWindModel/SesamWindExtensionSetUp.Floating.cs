using System.Xml.Serialization;

namespace SesamWindModel;

// The members of the workspace setup file that the floating FLS accumulation (141 Floating) reads.

public partial class SesamWindExtensionSetUpProjectSettings
{
    /// <summary>The name of a probability mode of the accumulation (MELVENIX.Sesam.Results.Floating.Core.ProbabilityMode).</summary>
    public string ProbabilityMode { get; set; }
    /// <summary>The years the results are accumulated over, where the mode scales by them.</summary>
    public double AccumulationTime { get; set; }
    public bool SumProbabilitiesForSelectedOnly { get; set; }
}

public partial class SesamWindExtensionSetUpWaveWindCombination
{
    /// <summary>The combination's own simulation length where it gives one, else the project's.</summary>
    public double GetSimulationLength(SesamWindExtensionSetUpProjectSettings projectSettings)
        => SeastatsSimulationLength > 0 ? SeastatsSimulationLength : projectSettings.SimulationLength;
}

// The analysis specifications of the setup file that the results upload (007) writes: which checks the
// uploaded results are, and for which combinations.

public partial class SesamWindExtensionSetUp
{
    /// <summary>True for a floating offshore wind turbine structure.</summary>
    public bool FloatingOwtStructureType() => ProjectSettings?.StructureType == StructureType.Floating;

    [XmlElement("AnalysisSpecification")]
    public SesamWindExtensionSetUpAnalysisSpecification[] AnalysisSpecification { get; set; }
}

public partial class SesamWindExtensionSetUpAnalysisSpecification
{
    public string Type { get; set; }
    public string Location { get; set; }
    public string DesignCategory { get; set; }
    public string DesignStandard { get; set; }
    [XmlElement("WindCombinationIds")]
    public SesamWindExtensionSetUpAnalysisSpecificationWindCombinationIds[] WindCombinationIds { get; set; }
}

public partial class SesamWindExtensionSetUpAnalysisSpecificationWindCombinationIds
{
    public string UniqueId { get; set; }
}
