/*
 * Gives access to a weld normal line and a flag telling whether one is assigned.
 */
namespace MELVENIX.Sesam.SifApi.CapacityModel;

public interface IWeldNormalLineHolder
{
    IWeldNormalLine WeldNormalLine { get; }
    bool IsWeldNormalLineAssigned { get; }
}
