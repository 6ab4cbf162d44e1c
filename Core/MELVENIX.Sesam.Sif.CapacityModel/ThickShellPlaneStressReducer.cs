using MELVENIX.Sesam.SifApi.AnalysisModel;
using MELVENIX.Sesam.SifApi.CapacityModel;
using MELVENIX.Sesam.SifApi.Core;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;

namespace MELVENIX.Sesam.Sif.CapacityModel
{
    /// <summary>
    /// 6-node tri6_p elements require reducing the number of results to the plane stress results when performing certain
    /// checks, eg "HOTSPOT", "Fatigue","Buckling","Uls - Column buckling" because some of these checks, being 
    /// based on Norsok, MelveNix-RP-C201/103, are designed for plane stress results
    /// </summary>
    public static class ThickShellPlaneStressReducer
    {
        /// <summary>
        /// Tri6_p elements also have results for vertical shear, <see cref="MELVENIX.Sesam.SifApi.Core.CoreDefinitions.VertShearResultComponents"/>.
        /// This number must be set to zero when performing certain
        /// checks, eg "HOTSPOT", "Fatigue","Buckling","Uls - Column buckling" because some of these checks are for plane stress
        /// </summary>
        public static bool RequiresReduction(SesamFiniteElementType elementType, List<FiniteElementResultDescription> components)
        {
            // Only thick-shell 2D elements with more than three components are reduced; other
            // element types pass through unchanged whatever their component count.
            return elementType.Is2DElementThickShell() && components.Count > 3;
        }

        /// <summary>
        /// Tri6 thick shell elements also have results for vertical shear, <see cref="MELVENIX.Sesam.SifApi.Core.CoreDefinitions.VertShearResultComponents"/>.
        /// This number must be set to zero when performing certain
        /// checks, eg "HOTSPOT", "Fatigue","Buckling","Uls - Column buckling" because some of these checks are for plane stress
        /// </summary>
        public static List<FiniteElementResultDescription> ReduceComponents(List<FiniteElementResultDescription> components)
        {
            // The first three components are taken to be the in-plane ones and are kept in order.
            // All later ones, such as the vertical shear components, are dropped. The list needs
            // at least three entries, or indexing throws.
            return [components[0], components[1], components[2]];
        }

        /// <summary>
        /// Tri6 thick shell elements also have results for vertical shear see also description
        ///in <see cref="MELVENIX.Sesam.SifApi.Core.CoreDefinitions.VertShearResultComponents"/>, but
        /// these are ignored in Ultimate Limit State calculations performing certain checks, eg "HOTSPOT", "Fatigue","Buckling","Uls - Column buckling"
        /// because some of these checks are for plane stress
        /// </summary>
        public static double[] ReduceStressArray(double[] stressArray)
        {
            // This applies the same rule to a stress array: indices 0 to 2 are kept and the rest
            // are dropped. An array shorter than 3 throws IndexOutOfRangeException.
            return new double[] { stressArray[0], stressArray[1], stressArray[2] };
        }
    }
}
