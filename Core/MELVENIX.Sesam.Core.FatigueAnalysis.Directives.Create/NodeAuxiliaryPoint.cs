/*
 * Auxiliary point given by a node number; its Type stays the enum default.
 */
namespace MELVENIX.Sesam.Core.FatigueAnalysis.Directives.Create;

public class NodeAuxiliaryPoint : IEnterAuxiliaryPoint
{
    public EnterAuxiliaryPoint Type { get; }
    public int NodeNumber { get; set; }
}
