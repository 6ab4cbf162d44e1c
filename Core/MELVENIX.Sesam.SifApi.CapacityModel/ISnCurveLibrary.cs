using System.Collections.Generic;
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.SifApi.DataTypes;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;

namespace MELVENIX.Sesam.SifApi.CapacityModel
{
    /// <summary>
    /// The S-N curves that were read, by institution and name.
    /// </summary>
    public interface ISnCurveLibrary
    {
        ISnCurveSpecification GetSnCurveSpecification(string institution, string name);
        SortedDictionary<String, SortedDictionary<String, ISnCurveSpecification>> SnCurveSpecifications { get; }
    }
}
