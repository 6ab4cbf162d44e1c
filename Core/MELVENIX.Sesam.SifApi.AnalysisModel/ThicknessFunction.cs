/*
 * Linear thickness function that stores half of t, so Value(zeta) is 0.5*t*zeta and Derivative is
 * the constant 0.5*t. For t = 0.2 and zeta = 1, Value gives 0.1.
 */
using MELVENIX.Sesam.SifApi.Core;

namespace MELVENIX.Sesam.SifApi.AnalysisModel
{
    public readonly struct ThicknessFunction
    {
        private readonly double _value;

        public ThicknessFunction(double t)
        {
            _value = 0.5 * t;
        }

        public double Value(double zeta)
        {
            return _value * zeta;
        }

        public double Derivative()
        {
            return _value;
        }
    }
}
