/*
 * Holds the data for one beam element: section, material, matrix type and hinge flag, plus three
 * array triples of lengths and two coordinates each.
 */
using MELVENIX.Sesam.Sif.Ellib.Cpp;

namespace MELVENIX.Sesam.RecTool.Parsers
{
	public struct SifBeamElementProperties
    {
		public Section section;
		public Material material;
		public int type; //MatrixType in SIFDOC
		public bool hasHinges;
		public (double[] lengths, double[] coordinate1s, double[] coordinate2s) coordinates;
		public (double[] lengths, double[] coordinate1s, double[] coordinate2s) eccentricities;
		public (double[] lengths, double[] coordinate1s, double[] coordinate2s) orientation;
    }
}
