/*
 * Serializable data contract that groups compressive design force results under one capacity model
 * and connection; every property is a data member.
 */
using System.Runtime.Serialization;

namespace MELVENIX.Sesam.Core.Workflow.Sestra.Messages;

[DataContract]
public class CompressiveDesignForceResultSet
{
    [DataMember]
    public int CapacityModelId { get; set; }

    [DataMember]
    public int CapacityModelName { get; set; }

    [DataMember]
    public int Connection { get; set; }

    [DataMember]
    public CompressiveDesignForceResult[]? CompressiveDesignForceResults { get; set; }
}
