using System.Runtime.Serialization;
using MELVENIX.Sesam.Sif.CapacityModel;

namespace MELVENIX.Sesam.Core.Workflow.Sestra.Messages;

/// <summary>
/// If we use the compressive design force checks, the compressive design force of the flange and opposite part of the connection are saved into a list at each load case
/// </summary>
[DataContract]
public class CompressiveDesignForceResult
{
    /// <summary>
    /// The result case these design forces belong to; both members are serialized through the data
    /// contract.
    /// </summary>
    [DataMember]
    public int ResultCase {get; set; }

    [DataMember]
    public UlsCompressiveDesignForce CompressiveDesignForce {get;set;}
}
