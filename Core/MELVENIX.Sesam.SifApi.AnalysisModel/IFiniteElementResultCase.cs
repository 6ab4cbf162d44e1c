/*
 * Contract for a result case: four integer fields, complex and time-domain flags, a time instant
 * and a wave direction.
 */
namespace MELVENIX.Sesam.SifApi.AnalysisModel
{
    public interface IFiniteElementResultCase
    {
        int Ires { get; }
        int Irno { get; }
        int Ieres { get; }
        int Icalty { get; }
        bool IsComplexResultCase { get; }
        bool IsTimeDomainAnalysis { get; }
        double TimeInstant { get; }
        double WaveDirection { get; }
    }
}
