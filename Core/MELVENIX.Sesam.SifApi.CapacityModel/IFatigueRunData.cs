/*
 * Identifies the S-N curve of a fatigue run by institution and name and carries a thickness
 * correction: one AddThicknessCorrection overload takes the thickness at the hot spot, the other
 * an element's nodal thicknesses, and ThicknessCorrectionFactor reads the result.
 */
using System.Collections.Generic;
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.SifApi.DataTypes;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;

namespace MELVENIX.Sesam.SifApi.CapacityModel
{
    /// <summary>
    /// The S-N curve a fatigue run uses and the thickness correction of its stress ranges.
    /// </summary>
    public interface IFatigueRunData
    {
        string SnCurveInstitution { get; }
        string SnCurveName { get; }
        void AddThicknessCorrection( double thicknessAtHotSpot, MELVENIX.Sesam.SifApi.CapacityModel.ISnCurveLibrary snCurveLibrary);
        double ThicknessCorrectionFactor();
        void AddThicknessCorrection( SesamFiniteElementType elementType, List<double> nodalThickness, MELVENIX.Sesam.SifApi.CapacityModel.IFatigueCheckPointElement fatigueCheckPointElement, MELVENIX.Sesam.SifApi.CapacityModel.ISnCurveLibrary snCurveLibrary);
        /// <summary>
        /// This factor is read per result point, which fits the nodal-thickness overload above.
        /// </summary>
        double ThicknessCorrectionFactor(int resultPointIndex);
    }
}
