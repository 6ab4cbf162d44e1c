/*
 * Creates result case objects either from raw SIF record values, which the Rdresref constructor
 * parses, or from an existing Rdresref record.
 */
using MELVENIX.Sesam.SifApi.AnalysisModel;
using MELVENIX.Sesam.SifApi.DataTypes;

namespace MELVENIX.Sesam.Sif.FiniteElement.Model;


public static class FiniteElementResultCaseFactory
{
    public static IFiniteElementResultCase Create(double[] sifRdpointsData)
    {
        return new FiniteElementResultCase(new Rdresref(sifRdpointsData));
    }

    public static IFiniteElementResultCase Create(Rdresref rdresref)
    {
        return new FiniteElementResultCase(rdresref);
    }
}
