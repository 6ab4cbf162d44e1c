/*
 * Data-contract result that pairs a check point id with its fatigue damage value.
 */
using System.Runtime.Serialization;

namespace MELVENIX.Sesam.Core.FatigueAnalysis.Results;

[DataContract]
public class DamageResult
{
    [DataMember]
    public int CheckPointId { get; set; }
    [DataMember]
    public double Damage { get; set; }
}
