using System.Collections.Generic;
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.SifApi.DataTypes;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;

namespace MELVENIX.Sesam.SifApi.CapacityModel
{
    /// <summary>
    /// A check point and result case pair.
    /// </summary>
    public interface IResultCaseIndex
    {
        int CheckPointId { get; }
        int ResultCaseId { get; }
    }
}
