/*
 * Contract for one element's results in one result case. It merges the base result lists, stress
 * concentration factors and raw record access with a complex flag and result point coordinates. It
 * adds extrapolation and interpolation matrices returned as flat double arrays, sorted views of
 * results and components, and scaling of stresses by k factors.
 */
using System.Collections.Generic;
using MELVENIX.Sesam.SifApi.CapacityModel;
using MELVENIX.Sesam.SifApi.Core;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;
using MELVENIX.Sesam.SifApi.DataTypes;

namespace MELVENIX.Sesam.SifApi.AnalysisModel
{
    public interface IFiniteElementResult : IFiniteElementResultBase, IStressConcentrationFactors, IFiniteElementBasisResultData
    {
        bool Complex { get; }
        int Ires { get; }
        int Iielno { get; }
        /// <summary>
        /// This Rdielcor is typed IElementResultPointCoordinates, while the inherited GetRdielcor
        /// returns the Rdielcor record type.
        /// </summary>
        IElementResultPointCoordinates Rdielcor { get; }
        void ComputeTex();
        void ComputeTexMex();
        double[] ExtrapolationMatrixToCornerNodes();
        int ExtrapolationMatrixOrder();
        double[] ExtrapolationMatrixToMidSideNodes();
        double[] ExtrapolationMatrixToSurface();
        double[] InterpolationMatrixToCenter();
        double[] InterpolationMatrixToCentroid();
        bool UseOriginalStresses { get; set; }
        SortedDictionary<int, PairList<double>> ResultsPairSorted { get; }
        SortedDictionary<int, FiniteElementResultDescription> ComponentsSorted { get; }
        void ApplyKFactorsToStresses(IStressTypeKFactor stressTypeKFactor);
    }
}
