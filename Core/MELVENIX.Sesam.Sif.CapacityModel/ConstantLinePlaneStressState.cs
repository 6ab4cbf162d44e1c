using MELVENIX.Sesam.SifApi.Core;
using System;
using System.Globalization;
using System.Linq;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;

namespace MELVENIX.Sesam.Sif.CapacityModel
{
    /// <summary>
    /// Each instance consist of a plane stress state for plate analysis purposes with an associated area that is constant along the stress line. This data structure is meant to be bundled with 
    /// other stress states to define a constant stress state.
    /// The stress state is stored as a pair of real and complex stresses, where the complex stresses are stored as an array of complex numbers with constant length + stressComponents = 6 or 3.
    /// ULS algorithm for plane stress only where
    /// xx = normal radial
    /// yy = normal perpendicular to radial
    /// xy = shear
    /// zx = axial normal
    /// zy = shear
    /// zz = normal out of plane
    /// 			
    /// This object is constructed by parsing the supplied plane stress point parameters, which in the 2D case is 3 stress components
    /// and in the 3D case is 6 stress components. The stress components to be supplied are the P1 XX, YY, and XY stresses in the case of 2D, 
    /// and in the case of 3D P1, the XX, YY, ZZ, XY, ZX, and ZY stresses.
    /// The supplied stresses must correspond to the stress reference coordinate system, where xx is normal stress in the radial, 
    /// yy is normal stress perpendicular to the radial, and xy is shear in the plate plane.
    /// The reference of the stresses must be specified in the radial direction as determined from the basic coordinate system using the 
    /// node triplet of (0, segmentTripletNodes0, SegmentTripletNodes1) or (SegmentTripletNodes0, segmentTripletNodes0, SegmentTripletNodes1) for the triplet (node_a, node_o, node_b).
    ///  The axial direction is then determined as the positive rotation by PI/2 in the plate plane (with plate normal defined by the node triplet described).
    /// </summary>
    public readonly partial struct ConstantLinePlaneStressState
    {
        /// <summary>
        /// PairList storing real and optionally imaginary stresses.
        /// </summary>
        private readonly PairList<double> _stresses;

        /// <summary>
        /// Creates new instance of a plane stress state without any imaginary stresses.
        /// </summary>
        /// <param name="complex">Flag for complex state.</param>
        /// <param name="plateEdgeArea">Plate edge area for the state.</param>
        /// <param name="stressesReal">Real stress array.</param>
        /// <param name="stressComponents">Components for the given stresses.</param>
        public ConstantLinePlaneStressState(bool complex, double plateEdgeArea,
        double[] stressesReal, RdstressCompRef[] stressComponents)
        {
            // The flags and components are stored before the length check, but a struct
            // constructor that throws leaves no instance behind, so callers never see a partly
            // built state.
            Complex = complex;
            PlateEdgeArea = plateEdgeArea;
            StressComponents = stressComponents;

            // Only 3 (plane) or 6 (full) component arrays are accepted; any other length,
            // including an empty array, throws instead of producing a state with an undefined
            // component count.
            if(stressesReal.Length == 3)
            {
                NumberOfStressComponents = 3;
            }
            else if(stressesReal.Length == 6)
            {
                NumberOfStressComponents = 6;
            }
            else
            {
                // The message reports the real array length because that is the value that decided
                // the rejection.
                throw new SesamCoreUlsCapacityModelException(
                $"{nameof(ConstantLinePlaneStressState)} -- Illegal number of stress components, " +
                $"number of components = {stressesReal.Length.ToString(CultureInfo.InvariantCulture)}"
                );
            }
            // No imaginary array is passed here, so only the real half of the pair list is filled
            // even when the complex flag is set.
            _stresses = new PairList<double>(stressesReal);
        }

        /// <summary>
        /// Creates new instance of a plane stress state with imaginary stresses.
        /// </summary>
        /// <param name="complex">Flag for whether or not the plane stress state is complex.</param>
        /// <param name="plateEdgeArea">Plate edge area for the state.</param>
        /// <param name="stressesReal">Real stress array.</param>
        /// <param name="stressesImag">Imaginary stress array.</param>
        /// <param name="stressComponents">Components for the given stresses.</param>
        public ConstantLinePlaneStressState(
            bool complex, double plateEdgeArea,
            double[] stressesReal, double[] stressesImag,
            RdstressCompRef[] stressComponents)
        {
            Complex = complex;
            PlateEdgeArea = plateEdgeArea;
            StressComponents = stressComponents;

            // Both arrays must have the same accepted length; a 3-component real array with a
            // 6-component imaginary array is rejected rather than padded.
            if(stressesReal.Length == 3 && stressesImag.Length == 3)
            {
                NumberOfStressComponents = 3;
            }
            else if(stressesReal.Length == 6 && stressesImag.Length == 6)
            {
                NumberOfStressComponents = 6;
            }
            else
            {
                // Only the real length is reported, so a mismatch caused by the imaginary array
                // shows an otherwise legal count in the message.
                throw new SesamCoreUlsCapacityModelException(
                $"{nameof(ConstantLinePlaneStressState)} -- Illegal number of stress components, " +
                $"number of components = {stressesReal.Length.ToString(CultureInfo.InvariantCulture)}"
                );
            }
            _stresses = new PairList<double>(stressesReal, stressesImag);
        }

        /// <summary>
        /// Number of stress components in this instance.
        /// </summary>
        public int NumberOfStressComponents { get; }

        /// <summary>
        /// Complex state flag.
        /// </summary>
        public bool Complex { get; }

        /// <summary>
        /// Plate area.
        /// </summary>
        public double PlateEdgeArea { get; }

        /// <summary>
        /// Components.
        /// </summary>
        public RdstressCompRef[] StressComponents { get; }

        /// <summary>
        /// Converts this plane stress state to string.
        /// </summary>
        /// <param name="constantLinePlaneStressState">Plane stress state to convert.</param>
        /// <returns>String representation of this PlaneStressState.</returns>
        public static string ToString(ConstantLinePlaneStressState constantLinePlaneStressState)
        {
            // Numbers are formatted with the invariant culture so the text does not change with
            // the machine locale.
            string resultString = $"{nameof(ConstantLinePlaneStressState)}: " +
            $"{nameof(Complex)} = {constantLinePlaneStressState.Complex}, " +
            $"{nameof(PlateEdgeArea)} = {constantLinePlaneStressState.PlateEdgeArea.ToString(CultureInfo.InvariantCulture)}, " +
            $"{nameof(NumberOfStressComponents)} = {constantLinePlaneStressState.NumberOfStressComponents}, " +
            $"{nameof(StressComponents)} = {string.Join(", ", constantLinePlaneStressState.StressComponents)}, " +
            $"{nameof(StressesReal)} = {string.Join(", ", constantLinePlaneStressState.StressesReal)}";

            // Imaginary stresses are appended only for complex states, keeping real-only output
            // free of an empty imaginary list.
            if(constantLinePlaneStressState.Complex)
            {
                resultString += $", {nameof(StressesImag)} = {string.Join(", ", constantLinePlaneStressState.StressesImag)}";
            }

            return resultString;
        }
    }
}
