using GALDALOR.Sesam.Commons.Quantities;

namespace GALDALOR.Sesam.Commons.PresentationCore
{
    /// <summary>
    /// Arguments for the SelectingPart empty message event.
    /// </summary>
    public class PartSelected
    {
        /// <summary>
        /// Array of indices for selected parts. 
        /// If only one part is sellected, it results in an array with one element
        /// </summary>
        public int[] SelectedParts { get;  set; }

        /// <summary>
        /// Array of indices for selected assemblies. 
        /// If only one part is sellected, it results in an array with one element
        /// </summary>
        public int[] SelectedAssemblyIndices { get;  set; }

        /// <summary>
        /// Array of super element numbers for selected parts. 
        /// If only one part is sellected, it results in an array with one element
        /// </summary>
        public int[] SelectedSuperElementNumber { get;  set; }

        /// <summary>
        /// Position in 3D space where the selection ray passed
        /// </summary>
        public Position3D Position { get;  set; }
    }
}
