/*
 * Computes principal stresses from a stress array, where the list of result descriptions says
 * which stress component each array entry holds; the results go either into arrays the caller
 * passes or to the count, stress and direction properties.
 */
using System.Collections.Generic;
using MELVENIX.Sesam.SifApi.AnalysisModel;
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.SifApi.DataTypes;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;

namespace MELVENIX.Sesam.SifApi.CapacityModel
{
    /// <summary>
    /// Principal stresses and their directions from a stress array.
    /// </summary>
    public interface IPrincipalStressComputer
    {
        /// <summary>
        /// Has no output array, so its results can only be read back through
        /// NumberOfPrincipalStresses, PrincipalStresses and DirectionVectors.
        /// </summary>
        void ComputePrincipalStresses( Double[] stressArray, List<FiniteElementResultDescription> stressArrayComponents);
        void ComputePrincipalStresses( Double[] stressArray, List<FiniteElementResultDescription> stressArrayComponents, Double[] principalStresses);
        /// <summary>
        /// Also fills directionVectors and takes the element check method as an extra input.
        /// </summary>
        void ComputePrincipalStressesAndDirectionVectors( Double[] stressArray, List<FiniteElementResultDescription> stressArrayComponents, Double[] principalStresses, Double[] directionVectors, CoreDefinitions.SesamFatigueCheckPointElementMethod sesamFatigueCheckPointElementMethod);
        int NumberOfPrincipalStresses { get; }
        List<Double> PrincipalStresses { get; }
        List<Double[]> DirectionVectors { get; }
    }
}
