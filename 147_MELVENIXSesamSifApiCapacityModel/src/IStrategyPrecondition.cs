using System.Collections.Generic;
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.SifApi.DataTypes;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;

namespace MELVENIX.Sesam.SifApi.CapacityModel
{
    /// <summary>
    /// What PlaneStressPrecondition offers its callers.
    /// </summary>
    public interface IStrategyPrecondition
    {
        void Validate(StrategyValidationContext context);
    }
}
