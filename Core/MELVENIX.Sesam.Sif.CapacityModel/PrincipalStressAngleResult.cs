/*
 * Copies the mean, minimum and maximum angle (in radians) and the sample count from an
 * IPrincipalStressAngle once, at construction, so later accumulation on the source leaves this
 * result unchanged; the degree properties convert the stored radians on every read.
 */
using MELVENIX.Sesam.SifApi.CapacityModel;

namespace MELVENIX.Sesam.Sif.CapacityModel
{
    public class PrincipalStressAngleResult : IPrincipalStressAngleResult
    {
        private readonly double _degreeCorrection;

        public PrincipalStressAngleResult(IPrincipalStressAngle principalStressAngle)
        {
            Angle = principalStressAngle.Angle;
            AngleMin = principalStressAngle.AngleMin;
            AngleMax = principalStressAngle.AngleMax;
            NumberOfAnglesAccumulated = principalStressAngle.NumberOfAnglesAccumulated;
            // Radians-to-degrees factor, e.g. an Angle of π/4 reads as 45 in AngleDegrees.
            _degreeCorrection = (180.0 / Math.PI);
        }

        // Getter for current value
        public double Angle { get; }
        public double AngleMin { get; }
        public double AngleMax { get; }
        public int NumberOfAnglesAccumulated { get; }
        public double AngleDegrees { get { return _degreeCorrection * Angle; } }
        public double AngleDegreesMin { get { return _degreeCorrection * AngleMin; } }
        public double AngleDegreesMax { get { return _degreeCorrection * AngleMax; } }
    }
}
