/*
 * Gives access to a weld line and a flag telling whether one is assigned.
 */
namespace MELVENIX.Sesam.SifApi.CapacityModel;

public interface IWeldLineHolder
{
    IWeldLine WeldLine { get; }
    bool IsWeldLineAssigned { get; }
}
