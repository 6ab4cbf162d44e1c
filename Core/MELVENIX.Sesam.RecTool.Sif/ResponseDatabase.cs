/*
 * Holds an optional coordinate transformation, water depth and gravity, plus internal node and
 * element number arrays, as settable properties.
 */
namespace MELVENIX.Sesam.RecTool.Sif
{
    public class ResponseDatabase
    {
        public Transformation3D? CoordinateSystemTransformation { get; set; }
        public int[] InternalNodeNumbers { get; set; }
        public int[] InternalElementNumbers { get; set; }
        public double? WaterDepth { get; set; }
        public double? Gravity { get; set; }
    }
}
