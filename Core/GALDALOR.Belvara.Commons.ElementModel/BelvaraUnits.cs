using QuantityTypes;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace GALDALOR.Belvara.Commons.ElementModel
{
    /// <summary>
    /// Maps Belvara length / force / mass unit tokens to numeric scale factors. QuantityTypes
    /// provides the factor values; the case-sensitive tokens are kept as string literals.
    /// </summary>
    internal static class BelvaraUnits
    {
        private static readonly double MetresPerMillimetre = Length.Millimetre.ConvertTo(Length.Metre);
        private static readonly double MetresPerFoot = Length.Foot.ConvertTo(Length.Metre);

        private static readonly double NewtonsPerKilonewton = Force.Kilonewton.ConvertTo(Force.Newton);

        private static readonly double NewtonsPerKipForce = Force.KipForce.ConvertTo(Force.Newton);
        /// <summary>
        /// One kip is 1000 lbf, so the pound-force factor comes from the kip factor.
        /// </summary>
        private static readonly double NewtonsPerPoundForce = NewtonsPerKipForce / 1000d;

        private static readonly double KilogramsPerTonne = Mass.Tonne.ConvertTo(Mass.Kilogram);
        private static readonly double KilogramsPerSlug = Mass.Slug.ConvertTo(Mass.Kilogram);

        /// <summary>
        /// Length factor relative to the Belvara-internal metre. "m" (metre), "mm" (millimetre), and
        /// "ft" (foot) are the tokens in use.
        /// </summary>
        internal static double LengthFactor(string unit) => unit switch
        {
            "m" => 1.0,
            "mm" => MetresPerMillimetre,
            "ft" => MetresPerFoot,
            _ => 1.0
        };

        /// <summary>
        /// Force factor relative to the Belvara-internal Newton.
        /// </summary>
        internal static double ForceFactor(string unit) => unit switch
        {
            "N" => 1.0,
            "kN" => NewtonsPerKilonewton,
            "MN" => 1.0e6,
            "kip" or "KIP" => NewtonsPerKipForce,
            "lbf" or "LBF" => NewtonsPerPoundForce,
            _ => 1.0
        };

        /// <summary>
        /// Mass factor relative to the Belvara-internal kilogram. "Lbm" uppercase-L matters —
        /// lowercase "lbm" would silently fall through to 1.0 (pound-mass vs unitless).
        /// </summary>
        internal static double MassFactor(string unit) => unit switch
        {
            "kg" => 1.0,
            "t" or "ton" => KilogramsPerTonne,
            "slug" => KilogramsPerSlug,
            "Lbm" => Mass.Pound.ConvertTo(Mass.Kilogram),
            _ => 1.0
        };

        /// <summary>
        /// Scales temperature differences only, with no offset: one degree F is 1/1.8 of a degree
        /// C.
        /// </summary>
        internal static double TemperatureFactor(string unit)
        {
            return unit switch
            {
                "C" => 1.0,
                "F" => 1.0 / 1.8,
                _ => 1.0
            };
        }

        /// <summary>
        /// Reverse lookup: given a numeric length factor, return the Belvara token whose factor is
        /// closest (within <paramref name="tolerance"/> as a relative ratio) — or null if no match.
        /// </summary>
        internal static string LengthUnit(double factor, double tolerance = 1e-3)
        {
            // Checked in this order; the first match within the relative tolerance is returned.
            if (IsNear(factor, 1.0, tolerance)) return "m";
            if (IsNear(factor, MetresPerMillimetre, tolerance)) return "mm";
            if (IsNear(factor, MetresPerFoot, tolerance)) return "ft";
            return null;
        }

        /// <summary>
        /// Returns the (forceToken, massToken) pair for a given force factor and length token.
        /// Returns (null, null) if the force factor can't be identified.
        /// </summary>
        internal static (string forceUnit, string massUnit) ForceAndMassUnits(double factor, string lengthUnit, double tolerance = 1e-3)
        {
            // A match on an unknown force factor returns (null, null), so no mass unit is
            // inferred.
            string forceUnit = MatchForceUnit(factor, tolerance);
            if (forceUnit == null) return (null, null);
            return (forceUnit, InferMassUnit(forceUnit, lengthUnit));
        }

        /// <summary>
        /// Writer-side inverse of <see cref="TemperatureFactor"/>. Returns null if no token matches.
        /// </summary>
        internal static string TemperatureUnit(double factor, double tolerance = 1e-3)
        {
            if (IsNear(factor, 1.0, tolerance)) return "C";
            if (IsNear(factor, 1.0 / 1.8, tolerance)) return "F";
            return null;
        }

        private static string MatchForceUnit(double factor, double tolerance)
        {
            if (IsNear(factor, 1.0, tolerance)) return "N";
            if (IsNear(factor, NewtonsPerKilonewton, tolerance)) return "kN";
            if (IsNear(factor, 1.0e6, tolerance)) return "MN";
            // Returns lowercase "kip", although ForceFactor also accepts "KIP".
            if (IsNear(factor, NewtonsPerKipForce, tolerance)) return "kip";
            if (IsNear(factor, NewtonsPerPoundForce, tolerance)) return "lbf";
            return null;
        }

        /// <summary>
        /// Infers the mass token from the force and length tokens; returns null for any
        /// combination that is not recognised.
        /// </summary>
        private static string InferMassUnit(string forceUnit, string lengthUnit) => (forceUnit, lengthUnit) switch
        {
            ("N", "m") => "kg",
            ("N", "mm") => "t",
            ("kN", "m") => "t",
            ("kN", "mm") => "kg",
            ("MN", _) => "t",
            ("kip", "ft") => "slug",
            ("lbf", "ft") => "slug",
            _ => null
        };

        /// <summary>
        /// Relative comparison; for example factor 0.0010005 against 0.001 gives a ratio of 5e-4,
        /// which is under the default 1e-3.
        /// </summary>
        private static bool IsNear(double value, double reference, double tolerance)
        {
            // Guards against dividing by zero; a zero reference only matches exactly zero.
            if (reference == 0) return value == 0;
            return Math.Abs(value - reference) / Math.Abs(reference) < tolerance;
        }
    }
}
