/*
 * Reports warning and information messages raised during fatigue analysis.
 */
namespace MELVENIX.Sesam.SifApi.CapacityModel
{
    public interface IFatigueAnalysisDiagnostics
    {
        void Warning(string message);
        void Information(string message);
    }
}
