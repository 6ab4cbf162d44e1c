using System.Collections.Generic;
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.SifApi.DataTypes;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;

namespace MELVENIX.Sesam.SifApi.CapacityModel
{
    /// <summary>
    /// The S-N curve lines read from a specification file.
    /// </summary>
    public interface ISnCurvePreparator
    {
        List<ISnCurveSpecificationStringCreator> SnCurveSpecificationList { get; }
    }
}
