using System.Collections.Generic;
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.SifApi.DataTypes;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;

namespace MELVENIX.Sesam.SifApi.CapacityModel
{
    /// <summary>
    /// A condition a stress strategy checks before it runs.
    /// </summary>
    public interface IStrategyPrecondition
    {
        void Validate(StrategyValidationContext context);
    }
}
