/*
 * Exposes an ISifDataReader through one read-only property for callers to use.
 */
using MELVENIX.Sesam.SifApi.AnalysisModel;
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.SifApi.DataTypes;

namespace MELVENIX.Sesam.Sif.CapacityModel
{
    public interface ISestraResultQueryForTest
    {
        ISifDataReader SifDataReader { get; }
    }
}
