/*
 * Holds one complex wave value at a single direction and frequency.
 */
namespace MELVENIX.Sesam.RecTool.Parsers
{
    public struct WaveComponent
    {
        public int directionDeg;
        public double real;
        public double imag;
        public double frequency;
    }
}
