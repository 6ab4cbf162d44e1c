using System.Collections.Generic;
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.SifApi.DataTypes;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;

namespace MELVENIX.Sesam.SifApi.CapacityModel
{
    /// <summary>
    /// Makes the fatigue run data for an S-N curve given by institution and name.
    /// </summary>
    public interface IFatigueRunDataFactory
    {
        MELVENIX.Sesam.SifApi.CapacityModel.IFatigueRunData Create( string snCurveInstitution, string snCurveName);
    }
}
