/*
 * Central palette of colour strings in WPF colour syntax, with named roles such as ErrorColor or
 * LinkColor pointing at base palette entries so a role's colour changes in one place.
 */
namespace MELVENIX.Sesam.Wind.Helpers.Windows.OneDesign
{
    public static class Colors
    {
        /// One colors hex values
        public static string AlertErrorColor => PinkColor;
        public static string ErrorColor => RedColor;
        public static string WarningColor => YellowColor;
        public static string OKColor => LandGreenColor;
        public static string LinkColor => DigitalBlueColor;
        public static string LabelColor => DarkBlueColor;
        /// <summary>
        /// Eight-digit values are #AARRGGBB, so this is black with a very low alpha, a faint tint.
        /// </summary>
        public static string StatusBackgroundColor => "#07000000";

        public static string SkyBlueColor => "#99D9F0";
        public static string DigitalBlueColor => "#0067C5";
        public static string DarkBlueColor => "#0F204B";
        public static string LandGreenColor => "#36842D";
        public static string LightLandGreenColor => "#BAE6B0";
        public static string Neutral55Color => "#727272";
        public static string Neutral60Color => "#666666";
        public static string Neutral80Color => "#333333";
        public static string YellowColor => "#FECB00";
        public static string RedColor => "#C4262E";
        public static string PinkColor => "#FFE2E3";
        /// <summary>
        /// A named colour rather than hex; it still parses with WPF's ColorConverter.
        /// </summary>
        public static string Transparent => "Transparent";
        public static string AlmostTransparent => "#01000000";
    }
}
