/*
 * Groups complex coefficients, split into real and imaginary arrays, with their frequencies under
 * one heading.
 */
namespace MELVENIX.Sesam.RecTool.Parsers
{
    public struct WaveDataOnHeading
    {
        public double headingDeg;
        public double[] coefficientRe;
        public double[] coefficientIm;
        public double[] frequencies;
    }
}
