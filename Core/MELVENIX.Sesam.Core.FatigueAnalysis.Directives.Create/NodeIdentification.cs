/*
 * Hot spot identified by external node and element numbers; its Type keeps the enum default value.
 */
namespace MELVENIX.Sesam.Core.FatigueAnalysis.Directives.Create;

public class NodeIdentification : IHotspotIdentification
{
    public HotspotIdentificationType Type { get; }
    public int ExternalNodeNumber { get; set; }
    public int ExternalElementNumber { get; set; }
}
