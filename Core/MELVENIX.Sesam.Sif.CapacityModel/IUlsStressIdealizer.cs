/*
 * Exposes a ConstantLinePlaneStressState through the ConstantLineStress property.
 */
namespace MELVENIX.Sesam.Sif.CapacityModel
{
    public interface IUlsStressIdealizer
    {
        ConstantLinePlaneStressState ConstantLineStress { get; }
    }
}
