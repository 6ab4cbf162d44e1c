/*
 * Contract exposing an element result's Rdstress, Rdielcor and Rdpoints records as read-only
 * properties.
 */
using MELVENIX.Sesam.SifApi.DataTypes;

namespace MELVENIX.Sesam.SifApi.AnalysisModel
{
    public interface IFiniteElementBasisResultData
    {
        Rdstress GetRdstress { get; }
        Rdielcor GetRdielcor { get; }
        Rdpoints GetRdpoints { get; }
    }
}
