using System.Xml.Serialization;

namespace SesamWindFatigueResults;

// The results file of a load case (ApplicationsUsed.xml, root <SesamWindFatigueResults>), in the form the
// schema's generated classes take: one class per element, named after its path. Only the members the
// program reads and writes.

[XmlRoot("SesamWindFatigueResults", Namespace = "", IsNullable = false)]
public partial class SesamWindFatigueResults
{
    public SesamWindFatigueResultsAnalysisInformation AnalysisInformation { get; set; }

    [XmlArrayItem("Application", IsNullable = false)]
    public SesamWindFatigueResultsApplication[] ApplicationsUsed { get; set; }
}

public partial class SesamWindFatigueResultsApplication
{
    public string Name { get; set; }
    public string Version { get; set; }
    public DateTime StartTime { get; set; }
    public DateTime EndTime { get; set; }
    public bool CloudRun { get; set; }
    public string ErrorMessage { get; set; }
}

public partial class SesamWindFatigueResultsAnalysisInformation
{
    public SesamWindFatigueResultsAnalysisInformationMetaData MetaData { get; set; }
    public SesamWindFatigueResultsAnalysisInformationModelData ModelData { get; set; }
    public SesamWindFatigueResultsAnalysisInformationSelectedAnalysisStepsForTheRun SelectedAnalysisStepsForTheRun { get; set; }
}

public partial class SesamWindFatigueResultsAnalysisInformationMetaData
{
    public SesamWindFatigueResultsAnalysisInformationMetaDataProjectSettings ProjectSettings { get; set; }
    public bool SpatialConvergence { get; set; }
    public bool SuperElementCreation { get; set; }
}

public partial class SesamWindFatigueResultsAnalysisInformationMetaDataProjectSettings
{
    public string StructureType { get; set; }
    public string WorkflowType { get; set; }
}

public partial class SesamWindFatigueResultsAnalysisInformationModelData
{
    public int NumberOfNodes { get; set; }
    public int NumberOfElements { get; set; }
    public int ElementsBetweenSeaLevelAndMudLine { get; set; }
}

public partial class SesamWindFatigueResultsAnalysisInformationSelectedAnalysisStepsForTheRun
{
    public bool RunWajac { get; set; }
    public bool RunMerger { get; set; }
    public bool RunSestra { get; set; }
    public bool RunPostProcessing { get; set; }
}
