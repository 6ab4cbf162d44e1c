/*
 * Contract for a beam end, identified by an index and carrying an area.
 */
namespace MELVENIX.Sesam.SifApi.AnalysisModel
{
    public interface IFiniteElementBeamEnd
    {
        int Index { get; }
        double Area { get; }
    }
}
