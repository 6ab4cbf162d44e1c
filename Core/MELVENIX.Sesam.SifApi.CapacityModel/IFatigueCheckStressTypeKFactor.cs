/*
 * Assigns a stress type K factor to a check point and reports whether one has been set.
 */
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.SifApi.CapacityModel
{
    public interface IFatigueCheckStressTypeKFactor
    {
        void SetStressTypeKFactor(IStressTypeKFactor stressTypeKFactor);
        bool IsStressTypeKFactorAssigned { get; }
    }
}
