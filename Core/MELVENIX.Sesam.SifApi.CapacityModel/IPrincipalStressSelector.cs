/*
 * Picks the principal stress component that a fatigue check counts at a result point, using the
 * weld normal line when one is assigned. Each method takes numberOfPrincipalStresses, which says
 * how many entries of the stress and direction arrays it uses.
 */
using System.Collections.Generic;
using MELVENIX.Sesam.SifApi.AnalysisModel;
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.SifApi.DataTypes;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;

namespace MELVENIX.Sesam.SifApi.CapacityModel
{
    /// <summary>
    /// Picks the principal stress component that a fatigue check counts.
    /// </summary>
    public interface IPrincipalStressSelector
    {
        /// <summary>
        /// Returns nothing, so the chosen component reaches the caller only through the list of
        /// (result point, principal stresses, direction vector) entries;
        /// indexToResultForResultPoint locates the result point within finiteElementResult.
        /// </summary>
        void SelectPrincipalStressComponent(bool isWeldNormalLineAssigned, IWeldNormalLine weldNormalLine, int resultPointId, IFiniteElementResultBase finiteElementResult, List<(int resultPointId, List<double> principalStresses, double[] principalStressDirectionVector)> list, int indexToResultForResultPoint, double[] transformedDirectionCosines, double[] rdpointsTransformationMatrix, double[] principalStresses, double[] principalStressDirectionVectors, int numberOfPrincipalStresses);
        /// <summary>
        /// Needs no weld normal line or transformation, because it keeps every component rather
        /// than choosing one.
        /// </summary>
        void SelectAllPrincipalStressComponents(int resultPointId, List<(int resultPointId, List<double> principalStresses, double[] principalStressDirectionVector)> list, double[] principalStressDirectionVectors, double[] principalStresses, int numberOfPrincipalStresses);
        (int index, double found) GetMaximalPrincipalStressInMagnitude(double[] principalStresses, int numberOfPrincipalStresses);
        /// <summary>
        /// Unlike GetAxis, it also takes isWeldNormalLineAssigned, so it can decide without a weld
        /// normal line; both return the index of the chosen principal axis.
        /// </summary>
        int GetAxisAdm( bool isWeldNormalLineAssigned, IWeldNormalLine weldNormalLine, int resultPoint, IFiniteElementResultBase finiteElementStress, double[] transformedDirectionCosines, double[] rdpointsTransformationMatrix, double[] principalStressDirectionVectors, int numberOfPrincipalStresses, double[] principalStresses);
        int GetAxis( int resultPoint, IFiniteElementResultBase finiteElementStress, IWeldNormalLine weldNormalLine, double[] transformedDirectionCosines, double[] rdpointsTransformationMatrix, double[] principalStressDirectionVectors, int numberOfPrincipalStresses, double[] principalStresses);
    }
}
