/*
 * Contract for a load case, identified only by an integer id.
 */
namespace MELVENIX.Sesam.SifApi.AnalysisModel
{
    public interface IFiniteElementLoadCase
    {
        int Id { get; }
    }
}
