/*
 * Maps the structure-with-results XML file for XmlSerializer: node coordinates, beams with
 * material, pipe section, offsets, directional cosine and result points, and for each time step
 * the section forces at both ends of each beam. Serializer.SerializeStructure writes an instance
 * of the root class to disk. Nodes, beams and time-step results refer to each other only through
 * numbers; no object references join them.
 */
using System.Xml.Serialization;

namespace StructureWithResults;

// The structure-with-results file (root <StructureWithResults>): a beam model with its time-series
// results, in the form the schema's generated classes take: one class per element, named after its
// path. Only the members the program reads and writes.

[XmlRoot("StructureWithResults", Namespace = "", IsNullable = false)]
public partial class StructureWithResults
{
    /// <summary>
    /// Each node is a Node element directly under the root, with no wrapper element.
    /// </summary>
    [XmlElement("Node")]
    public StructureWithResultsNode[] Node { get; set; }

    [XmlElement("Beam")]
    public StructureWithResultsBeam[] Beam { get; set; }

    public StructureWithResultsResults Results { get; set; }
}

public partial class StructureWithResultsNode
{
    public int NodeNumber { get; set; }
    public double X { get; set; }
    public double Y { get; set; }
    public double Z { get; set; }
}

public partial class StructureWithResultsBeam
{
    /// <summary>
    /// A double here, while the time-step results hold BeamNumber as int, so joining the two
    /// compares different numeric types.
    /// </summary>
    public double BeamNumber { get; set; }
    public int StartNode { get; set; }
    public int EndNode { get; set; }
    public StructureWithResultsBeamMaterial Material { get; set; }
    public StructureWithResultsBeamPipe Pipe { get; set; }
    public StructureWithResultsBeamOffset Offset { get; set; }
    public StructureWithResultsBeamDirectionalCosine DirectionalCosine { get; set; }
    public StructureWithResultsBeamRdPoints RdPoints { get; set; }
}

public partial class StructureWithResultsBeamMaterial
{
    public string Name { get; set; }
    public double Density { get; set; }
    public double PoissonsRatio { get; set; }
    public double Young { get; set; }
    public double Yield { get; set; }
}

public partial class StructureWithResultsBeamOffset
{
    public double X1 { get; set; }
    public double Y1 { get; set; }
    public double Z1 { get; set; }
    public double X2 { get; set; }
    public double Y2 { get; set; }
    public double Z2 { get; set; }
}

public partial class StructureWithResultsBeamPipe
{
    public double InnerDiameter { get; set; }
    public double OuterDiameter { get; set; }
}

public partial class StructureWithResultsBeamDirectionalCosine
{
    public double X { get; set; }
    public double Y { get; set; }
    public double Z { get; set; }
}

public partial class StructureWithResultsBeamRdPoints
{
    public double X1 { get; set; }
    public double X2 { get; set; }
    public double X3 { get; set; }
    public double Y1 { get; set; }
    public double Y2 { get; set; }
    public double Y3 { get; set; }
    public double Z1 { get; set; }
    public double Z2 { get; set; }
    public double Z3 { get; set; }
}

public partial class StructureWithResultsResults
{
    /// <summary>
    /// Each time step is a TimeSteps element directly inside Results, in file order.
    /// </summary>
    [XmlElement("TimeSteps")]
    public StructureWithResultsResultsTimeSteps[] TimeSteps { get; set; }
}

public partial class StructureWithResultsResultsTimeSteps
{
    public int TimeStepNumber { get; set; }
    public double Time { get; set; }

    /// <summary>
    /// Shares the element name Beam with the structure's beams but maps to the result class, since
    /// XmlSerializer picks the class by the enclosing element.
    /// </summary>
    [XmlElement("Beam")]
    public StructureWithResultsResultsTimeStepsBeam[] Beam { get; set; }
}

public partial class StructureWithResultsResultsTimeStepsBeam
{
    public int BeamNumber { get; set; }
    /// <summary>
    /// StartResult and EndResult carry the same six force and moment components, one set for each
    /// end of the beam.
    /// </summary>
    public StructureWithResultsResultsTimeStepsBeamResult StartResult { get; set; }
    public StructureWithResultsResultsTimeStepsBeamResult EndResult { get; set; }
}

/// <summary>
/// The section forces at one end of a beam.
/// </summary>
public partial class StructureWithResultsResultsTimeStepsBeamResult
{
    public double Fx { get; set; }
    public double Fy { get; set; }
    public double Fz { get; set; }
    public double Mx { get; set; }
    public double My { get; set; }
    public double Mz { get; set; }
}
