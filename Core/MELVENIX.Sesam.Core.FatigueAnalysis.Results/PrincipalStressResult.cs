/*
 * Data-contract result for one load case and time: a principal stress value, its stress vector and
 * the weld normal line vector.
 */
using System.Runtime.Serialization;
using OBBEBEX.One.Geometry;

namespace MELVENIX.Sesam.Core.FatigueAnalysis.Results;

[DataContract]
public class PrincipalStressResult
{
    [DataMember]
    public int LoadCase { get; set; }
    [DataMember]
    public double Time { get; set; }
    [DataMember]
    public double PrincipalStressValue { get; set; }
    [DataMember]
    public Vector3D PrincipalStressVector { get; set; }
    [DataMember]
    public Vector3D WeldNormalLine { get; set; }
}
