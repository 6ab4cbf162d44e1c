/*
 * XmlSerializer classes for a fatigue results document whose root is SesamWindFatigueResults, with
 * no namespace. Each class maps one element, and each unattributed property maps a child element
 * of the same name. Beam, Joint, Position, Hotspot and DamageData repeat directly inside their
 * parent without a wrapper. Application items sit inside an ApplicationsUsed wrapper. Damage per
 * load case is nested as beam, then joint, then position along the element, then hotspot.
 */
using System.Xml.Serialization;

namespace SesamWindFatigueResults;

// The results file of a load case (ApplicationsUsed.xml, root <SesamWindFatigueResults>), in the form the
// schema's generated classes take: one class per element, named after its path. Only the members the
// program reads and writes.

[XmlRoot("SesamWindFatigueResults", Namespace = "", IsNullable = false)]
public partial class SesamWindFatigueResults
{
    /// <summary>
    /// Null after reading when the document has no AnalysisInformation element.
    /// </summary>
    public SesamWindFatigueResultsAnalysisInformation AnalysisInformation { get; set; }

    /// <summary>
    /// Serialized as an ApplicationsUsed wrapper element containing Application elements.
    /// </summary>
    [XmlArrayItem("Application", IsNullable = false)]
    public SesamWindFatigueResultsApplication[] ApplicationsUsed { get; set; }

    /// <summary>
    /// Beam elements repeat directly under the root with no wrapper element.
    /// </summary>
    [XmlElement("Beam")]
    public SesamWindFatigueResultsBeam[] Beam { get; set; }
}

public partial class SesamWindFatigueResultsBeam
{
    public string ElementName { get; set; }
    /// <summary>
    /// Integer properties make deserialization fail on text that is not a valid integer.
    /// </summary>
    public int InternalNumber { get; set; }

    [XmlElement("Joint")]
    public SesamWindFatigueResultsBeamJoint[] Joint { get; set; }
}

public partial class SesamWindFatigueResultsBeamJoint
{
    public string JointName { get; set; }

    [XmlElement("Position")]
    public SesamWindFatigueResultsBeamJointPosition[] Position { get; set; }
}

public partial class SesamWindFatigueResultsBeamJointPosition
{
    public int PositionNr { get; set; }
    public string SideDescription { get; set; }
    /// <summary>
    /// Read as an XML double, so the decimal point is always a period.
    /// </summary>
    public double RelativePositionAlongElement { get; set; }

    [XmlElement("Hotspot")]
    public SesamWindFatigueResultsBeamJointPositionHotspot[] Hotspot { get; set; }
}

public partial class SesamWindFatigueResultsBeamJointPositionHotspot
{
    /// <summary>
    /// The element name is "HotSpot", while its parent element is "Hotspot". XML names are
    /// case-sensitive, so both spellings must match the file.
    /// </summary>
    public int HotSpot { get; set; }
    /// <summary>
    /// DamageSum is read as stored and is not computed from the DamageData entries.
    /// </summary>
    public double DamageSum { get; set; }

    [XmlElement("DamageData")]
    public SesamWindFatigueResultsBeamJointPositionHotspotDamageData[] DamageData { get; set; }
}

public partial class SesamWindFatigueResultsBeamJointPositionHotspotDamageData
{
    public string Name { get; set; }
    public string UniqueID { get; set; }
    public double WaveDirection { get; set; }
    public double WindDirection { get; set; }
    /// <summary>
    /// WaveHeight and WavePeriod are strings, so any text is accepted without numeric parsing,
    /// unlike the double-valued fields around them.
    /// </summary>
    public string WaveHeight { get; set; }
    public double WindSpeed { get; set; }
    public string WavePeriod { get; set; }
    public double WaveSeed { get; set; }
    public double Damage { get; set; }
}

public partial class SesamWindFatigueResultsApplication
{
    public string Name { get; set; }
    public string Version { get; set; }
    /// <summary>
    /// Read in the XML dateTime format.
    /// </summary>
    public DateTime StartTime { get; set; }
    public DateTime EndTime { get; set; }
    /// <summary>
    /// XmlSerializer accepts "true", "false", "1" or "0" for bool elements.
    /// </summary>
    public bool CloudRun { get; set; }
    public string ErrorMessage { get; set; }
}

public partial class SesamWindFatigueResultsAnalysisInformation
{
    public SesamWindFatigueResultsAnalysisInformationMetaData MetaData { get; set; }
    public SesamWindFatigueResultsAnalysisInformationModelData ModelData { get; set; }
    public SesamWindFatigueResultsAnalysisInformationSelectedAnalysisStepsForTheRun SelectedAnalysisStepsForTheRun { get; set; }
    public SesamWindFatigueResultsAnalysisInformationTiming Timing { get; set; }
}

public partial class SesamWindFatigueResultsAnalysisInformationTiming
{
    /// <summary>
    /// Timing values are parsed as XML doubles; this code assigns them no units.
    /// </summary>
    public double SimulationLength { get; set; }
    public double TimeStep { get; set; }
    public double TimeIncrement { get; set; }
    public double OutputTimeIncrement { get; set; }
}

public partial class SesamWindFatigueResultsAnalysisInformationMetaData
{
    public SesamWindFatigueResultsAnalysisInformationMetaDataProjectSettings ProjectSettings { get; set; }
    public bool SpatialConvergence { get; set; }
    public bool SuperElementCreation { get; set; }
    public bool HasWaveData { get; set; }
    public bool HasCurrentData { get; set; }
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
    /// <summary>
    /// Kept as a string, unlike the integer counts above.
    /// </summary>
    public string NumberOfWaveComponents { get; set; }
}

public partial class SesamWindFatigueResultsAnalysisInformationSelectedAnalysisStepsForTheRun
{
    public bool RunWajac { get; set; }
    public bool RunMerger { get; set; }
    public bool RunSestra { get; set; }
    public bool RunPostProcessing { get; set; }
}
