using MELVENIX.Sesam.Sif.Engineering;
using MELVENIX.Sesam.SifApi.CapacityModel;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;

namespace MELVENIX.Sesam.Sif.CapacityModel
{
    /// <summary>Factory for IThicknessCorrectionComputer</summary>
    public static class ThicknessCorrectionComputerFactory
    {
        /// <summary>Creates an IThicknessCorrectionComputer</summary>
        /// <param name="elementType">the enumerator that holds the element type</param>
        /// <param name="nodalThickness">Plate thickness for standard nodes</param>
        /// <param name="fatigueCheckPointElement">Element coordinates, stresses etc</param>
        /// <param name="thicknessCorrectionData">Parameters used in thickness correction computations</param>
        /// <param name="sesamCoreContext">Just Sesam.Core</param>
        /// <returns>The IThicknessCorrectionComputer</returns>
        [Obsolete("This factory method calls a constructor for which the processing is too complicated and a simpler version has been developed - delete when the other ctor is tested.")]
        public static IThicknessCorrectionComputer Create(SesamFiniteElementType elementType, List<double> nodalThickness, IFatigueCheckPointElement fatigueCheckPointElement, IThicknessCorrectionData thicknessCorrectionData, SesamCoreContext sesamCoreContext)
        {
            // This overload leaves the thickness at every result point to be worked out from the
            // element type, the nodal thicknesses and how the check-point element reads its result
            // points; it can throw for an unknown area or side.
            return new ThicknessCorrectionComputer(elementType, nodalThickness, fatigueCheckPointElement, thicknessCorrectionData, sesamCoreContext);
        }

        /// <summary>Creates an IThicknessCorrectionComputer</summary>
        /// <param name="elementType">the enumerator that holds the element type</param>
        /// <param name="elementCheck">Which element check (fatigue) is applied</param>
        /// <param name="nodalThickness">Plate thickness for standard nodes</param>
        /// <param name="snCurveSpecification">Specifies the reference thickness, cut off thickness and thickness correction exponent</param>
        /// <param name="sesamCoreContext">Just Sesam.Core</param>
        /// <returns>The IThicknessCorrectionComputer</returns>
        public static IThicknessCorrectionComputer Create(SesamFiniteElementType elementType, SesamFatigueElementCheck elementCheck, List<double> nodalThickness, ISnCurveSpecification snCurveSpecification, SesamCoreContext sesamCoreContext = SesamCoreContext.SesamCore)
        {
            // Only SesamCoreContext.SesamCore is accepted here; any other context makes the
            // constructor throw before it does anything else.
            return new ThicknessCorrectionComputer(elementType, elementCheck, nodalThickness, snCurveSpecification, sesamCoreContext);
        }

        /// <summary>Creates an IThicknessCorrectionComputer</summary>
        /// <param name="thickness">Plate thickness</param>
        /// <param name="thicknessCorrectionData">Parameters used in thickness correction computations</param>
        /// <param name="sesamCoreContext">Just Sesam.Core</param>
        /// <returns>The IThicknessCorrectionComputer</returns>
        public static IThicknessCorrectionComputer Create(double thickness, IThicknessCorrectionData thicknessCorrectionData, SesamCoreContext sesamCoreContext)
        {
            // The result is one correction factor for the single given thickness, with no result
            // points attached.
            return new ThicknessCorrectionComputer(thickness, thicknessCorrectionData, sesamCoreContext);
        }
    }
}
