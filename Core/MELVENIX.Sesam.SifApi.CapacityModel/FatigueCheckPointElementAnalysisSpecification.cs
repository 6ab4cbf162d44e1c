/*
 * Bundles a fatigue element check, a check-point side and an element line with an orthogonality
 * angle limit. The constructor validates the limit, derives a cosine tolerance and maps the
 * check-point side to an element side; every property is read-only afterwards.
 */
namespace MELVENIX.Sesam.SifApi.CapacityModel
{
    using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;
    using System;

    public class FatigueCheckPointElementAnalysisSpecification
    {
        public const double DefaultOrthogonalityAngleLimitDegrees = 90.0;

        public FatigueCheckPointElementAnalysisSpecification(
            SesamFatigueElementCheck fatigueElementCheck,
            SesamFatigueCheckPointSide fatigueCheckPointSide,
            ElementLine line,
            double orthogonalityAngleLimitDegrees = DefaultOrthogonalityAngleLimitDegrees)
        {
            // A limit outside (0, 90] throws, which keeps the derived tolerance between about 0
            // (at 90°) and just under 1.
            if (orthogonalityAngleLimitDegrees <= 0.0 || orthogonalityAngleLimitDegrees > DefaultOrthogonalityAngleLimitDegrees)
            {
                throw new ArgumentOutOfRangeException(
                    nameof(orthogonalityAngleLimitDegrees),
                    orthogonalityAngleLimitDegrees,
                    "Orthogonality angle limit must be in the range (0, 90] degrees.");
            }

            FatigueElementCheck = fatigueElementCheck;
            FatigueCheckPointSide = fatigueCheckPointSide;
            ElementLine = line;
            OrthogonalityAngleLimitDegrees = orthogonalityAngleLimitDegrees;
            // Cosine of the limit converted to radians, e.g. 60° gives 0.5 and the default 90°
            // gives about 6e-17.
            ProjectionLengthTolerance = Math.Cos(orthogonalityAngleLimitDegrees * Math.PI / 180.0);
            // This stays at -1, a value outside the named members, when the side is neither SideA
            // nor SideB; SideA maps to SideA1 and SideB to SideA2.
            ElementSide = (ElementSide)(-1);

            switch (fatigueCheckPointSide)
            {
                case SesamFatigueCheckPointSide.SideA:
                    ElementSide = ElementSide.SideA1;
                    break;

                case SesamFatigueCheckPointSide.SideB:
                    ElementSide = ElementSide.SideA2;
                    break;

                default:
                    // Invalid fatigue point side
                    break;
            }
        }

        public SesamFatigueElementCheck FatigueElementCheck { get; }

        public SesamFatigueCheckPointSide FatigueCheckPointSide { get; }

        public ElementLine ElementLine { get; }

        public ElementSide ElementSide { get; }

        public double OrthogonalityAngleLimitDegrees { get; }

        public double ProjectionLengthTolerance { get; }
    }
}
