using Avalonia.Media;

namespace MELVENIX.One.Licensing.Thales.LicenseManager.Services {
    /// <summary>
    /// Provides helper methods and constants for MELVENIX ONE Design System colors and styling.
    /// This class centralizes access to all MELVENIX ONE design tokens as defined in the Figma Design System.
    /// </summary>
    public static class OneDesignHelper {
        /// <summary>
        /// Provides easy access to MELVENIX ONE color resource keys.
        /// Each color constant corresponds to a MELVENIX ONE Design System color token.
        /// </summary>
        public static class Colors {
            /// <summary>
            /// Resource key for alert error color - used for prominent error notifications and critical warnings.
            /// </summary>
            public static string AlertErrorColor => PinkColor;

            /// <summary>
            /// Resource key for error color - used for validation errors and error states.
            /// </summary>
            public static string ErrorColor => EnergyRed;

            /// <summary>
            /// Resource key for warning color - used for attention-grabbing notifications and cautionary states.
            /// </summary>
            public static string WarningColor => YellowColor;

            /// <summary>
            /// Resource key for OK/success color - used for successful operations and positive confirmations.
            /// </summary>
            public static string OKColor => LandGreenColor;

            /// <summary>
            /// Resource key for link color - used for interactive links and hyperlinks that guide users.
            /// </summary>
            public static string LinkColor => DigitalBlueColor;

            /// <summary>
            /// Resource key for label color - used for form field labels and field descriptors.
            /// </summary>
            public static string LabelColor => DarkBlueColor;

            /// <summary>
            /// Resource key for status component background - used as background for Status, Tag, and Accordion components.
            /// </summary>
            public static string StatusBackgroundColor => "#07000000";

            /// <summary>
            /// Resource key for default sky blue - rebrand of "digital blue light" (Figma: #D3EEF8).
            /// </summary>
            public static string SkyBlueColor => "#D3EEF8";

            /// <summary>
            /// Resource key for default cyan - used for visited hyperlinks and some highlight surfaces.
            /// </summary>
            public static string Cyan => "#009FDA";

            /// <summary>
            /// Resource key for default digital blue - used for headings, headers, and component states.
            /// </summary>
            public static string DigitalBlueColor => "#0067C5";

            /// <summary>
            /// Resource key for default dark blue - used for labels and other interface text.
            /// </summary>
            public static string DarkBlueColor => "#0F204B";

            /// <summary>
            /// Resource key for default land green - localized for the success (OK) color.
            /// </summary>
            public static string LandGreenColor => "#3F9C35";

            /// <summary>
            /// Resource key for light land green - the green tinted background for OK states.
            /// </summary>
            public static string LightLandGreenColor => "#EDF9EC";

            /// <summary>
            /// Resource key for default neutral 55 - used for button text and hint text.
            /// </summary>
            public static string Neutral55Color => "#727272";

            /// <summary>
            /// Resource key for default neutral 60 - used for default text color and field description text.
            /// </summary>
            public static string Neutral60Color => "#666666";

            /// <summary>
            /// Resource key for default neutral 80 - used for texts and headings.
            /// </summary>
            public static string Neutral80Color => "#333333";

            /// <summary>
            /// Resource key for default yellow - localized for the warning color.
            /// </summary>
            public static string YellowColor => "#FFE900";

            /// <summary>
            /// Resource key for light yellow - the yellow tinted background for warning states.
            /// </summary>
            public static string LightYellowColor => "#FFFDE5";

            /// <summary>
            /// Resource key for default energy red - localized for the error color.
            /// </summary>
            public static string EnergyRed => "#EB2A34";

            /// <summary>
            /// Resource key for default pink / alert red - localized for the alert error color.
            /// </summary>
            public static string PinkColor => "#FDE8E9";

            /// <summary>
            /// Resource key for default orange - used for some indications and "special" checkpoints.
            /// </summary>
            public static string OrangeColor => "#E98300";

            /// <summary>
            /// Resource key for light orange - indication background for special highlights.
            /// </summary>
            public static string LightOrangeColor => "#FFE4CC";

            /// <summary>
            /// Resource key for card background - the primary surface color for cards (Figma secondary surface).
            /// </summary>
            public static string CardBackgroundColor => "#FFFFFF";

            /// <summary>
            /// Resource key for card border color.
            /// </summary>
            public static string CardBorderColor => "#E0E0E0";

            /// <summary>
            /// Resource key for the toolbar / panel background (Figma primary surface).
            /// </summary>
            public static string ToolbarBackgroundColor => SkyBlueColor;

            /// <summary>
            /// Resource key for subtle page background.
            /// </summary>
            public static string SubtleBackgroundColor => "#FAFAFA";

            /// <summary>
            /// Resource key for transparent color.
            /// </summary>
            public static string Transparent => "Transparent";
            /// <summary>
            /// Avalonia reads eight-digit hex as #AARRGGBB, so this is black at alpha 1 of 255, and
            /// `StatusBackgroundColor` is black at alpha 7.
            /// </summary>
            public static string AlmostTransparent => "#01000000";
            /// <summary>
            /// Resource key for the hover background of header (toolbar) buttons.
            /// Matches the faded header color used for button text.
            /// </summary>
            public static string HeaderButtonHoverColor => "#33FFFFFF";
        }

        /// <summary>
        /// Provides direct color values and brushes from the MELVENIX ONE design palette.
        /// </summary>
        public static class AvaloniaColors {
            /// <summary>
            /// Every getter here parses its hex string again on each read. A malformed value
            /// therefore throws at first access, not at startup. `Label` and `Link` go through the
            /// semantic aliases, while the others use the palette entries directly.
            /// </summary>
            public static Color Label => Color.Parse(Colors.DarkBlueColor);
            /// <summary>
            /// `Link` and `DigitalBlue` currently resolve to the same value, but only `Link`
            /// follows a change to `LinkColor`.
            /// </summary>
            public static Color Link => Color.Parse(Colors.DigitalBlueColor);
            public static Color SkyBlue => Color.Parse(Colors.SkyBlueColor);
            public static Color DigitalBlue => Color.Parse(Colors.DigitalBlueColor);
            public static Color LandGreen => Color.Parse(Colors.LandGreenColor);
            public static Color LightLandGreen => Color.Parse(Colors.LightLandGreenColor);
            public static Color Yellow => Color.Parse(Colors.YellowColor);
            public static Color LightYellow => Color.Parse(Colors.LightYellowColor);
            /// <summary>
            /// `Red` reads `EnergyRed` directly, so it does not follow `ErrorColor` if that alias
            /// is repointed.
            /// </summary>
            public static Color Red => Color.Parse(Colors.EnergyRed);
            public static Color Pink => Color.Parse(Colors.PinkColor);
            /// <summary>
            /// `Colors.Transparent` has no `Color` or brush counterpart here. Only the
            /// near-transparent value does.
            /// </summary>
            public static Color AlmostTransparent => Color.Parse(Colors.AlmostTransparent);

            /// <summary>
            /// Each read creates a new `SolidColorBrush`. Two reads never return the same instance,
            /// so reference comparisons between brushes do not match, and changes to one brush do
            /// not reach another. The semantic brushes (Warning, Error, OK, Label, Link) follow
            /// their aliases in `Colors`. The palette brushes read the hex entries directly.
            /// </summary>
            public static IBrush WarningBrush => new SolidColorBrush(Color.Parse(Colors.WarningColor));
            public static IBrush ErrorBrush => new SolidColorBrush(Color.Parse(Colors.ErrorColor));
            public static IBrush AlertErrorBrush => new SolidColorBrush(Color.Parse(Colors.AlertErrorColor));
            /// <summary>
            /// `OKBrush` and `LandGreenBrush` give the same colour while `OKColor` points at
            /// `LandGreenColor`. Only `OKBrush` changes if the alias is repointed.
            /// </summary>
            public static IBrush OKBrush => new SolidColorBrush(Color.Parse(Colors.OKColor));
            /// <summary>
            /// Same colour as `DarkBlueBrush` through the `LabelColor` alias.
            /// </summary>
            public static IBrush LabelBrush => new SolidColorBrush(Color.Parse(Colors.LabelColor));
            public static IBrush LinkBrush => new SolidColorBrush(Color.Parse(Colors.LinkColor));
            public static IBrush SkyBlueBrush => new SolidColorBrush(Color.Parse(Colors.SkyBlueColor));
            public static IBrush LandGreenBrush => new SolidColorBrush(Color.Parse(Colors.LandGreenColor));
            public static IBrush LightLandGreenBrush => new SolidColorBrush(Color.Parse(Colors.LightLandGreenColor));
            public static IBrush DigitalBlueBrush => new SolidColorBrush(Color.Parse(Colors.DigitalBlueColor));
            public static IBrush DarkBlueBrush => new SolidColorBrush(Color.Parse(Colors.DarkBlueColor));
            public static IBrush Neutral55Brush => new SolidColorBrush(Color.Parse(Colors.Neutral55Color));
            public static IBrush Neutral60Brush => new SolidColorBrush(Color.Parse(Colors.Neutral60Color));
            public static IBrush Neutral80Brush => new SolidColorBrush(Color.Parse(Colors.Neutral80Color));
            /// <summary>
            /// Same colour as `WarningBrush` while `WarningColor` points at `YellowColor`.
            /// </summary>
            public static IBrush YellowBrush => new SolidColorBrush(Color.Parse(Colors.YellowColor));
            public static IBrush LightYellowBrush => new SolidColorBrush(Color.Parse(Colors.LightYellowColor));
            public static IBrush RedBrush => new SolidColorBrush(Color.Parse(Colors.EnergyRed));
            public static IBrush PinkBrush => new SolidColorBrush(Color.Parse(Colors.PinkColor));
            public static IBrush OrangeBrush => new SolidColorBrush(Color.Parse(Colors.OrangeColor));
            public static IBrush LightOrangeBrush => new SolidColorBrush(Color.Parse(Colors.LightOrangeColor));
            public static IBrush AlmostTransparentBrush => new SolidColorBrush(Color.Parse(Colors.AlmostTransparent));
            public static IBrush CardBackgroundBrush => new SolidColorBrush(Color.Parse(Colors.CardBackgroundColor));
            public static IBrush CardBorderBrush => new SolidColorBrush(Color.Parse(Colors.CardBorderColor));
            /// <summary>
            /// Follows `ToolbarBackgroundColor`, which currently aliases `SkyBlueColor`, so it
            /// matches `SkyBlueBrush` until that alias changes.
            /// </summary>
            public static IBrush ToolbarBackgroundBrush => new SolidColorBrush(Color.Parse(Colors.ToolbarBackgroundColor));
            public static IBrush SubtleBackgroundBrush => new SolidColorBrush(Color.Parse(Colors.SubtleBackgroundColor));
            /// <summary>
            /// Brush for header (toolbar) button hover backgrounds.
            /// </summary>
            public static IBrush HeaderButtonHoverBrush => new SolidColorBrush(Color.Parse(Colors.HeaderButtonHoverColor));
        }
    }
}
