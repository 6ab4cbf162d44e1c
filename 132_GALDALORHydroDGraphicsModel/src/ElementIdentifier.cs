/*
 * Record with value equality that identifies an element by its element number, superelement number
 * and assembly index.
 */
namespace GALDALOR.HydroD.GraphicsModel;

public record ElementIdentifier(int ElementNumber, int SuperElementNumber, int AssemblyIndex)
{
}
