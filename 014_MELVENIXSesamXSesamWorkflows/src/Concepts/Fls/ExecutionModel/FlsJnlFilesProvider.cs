/*
 * Supplies default SesamCore journal templates as constants: a screening check and a hotspot
 * check. Lines starting with % are comments in the journal, and lines are joined with CRLF, with
 * no line break after the last one. Both templates contain a DEFINE TIME-HISTORY-FATIGUE-TIME line
 * whose start and end are the tokens #FATIGUESTART# and #FATIGUEEND#. GetParameters builds the
 * values for those tokens, keyed by the names without the # delimiters. The screening template
 * assigns a default SN-curve, creates check points at element centres on both sides and runs
 * ELEMENT-SCREENING. The hotspot template contains two RUN lines, one using HOTSPOT-PLATE and one
 * using HOTSPOT-PLATE-MULTIDIR.
 */
using System.Collections.Generic;
using System.Globalization;

namespace MELVENIX.SesamX.SesamWorkflows.Concepts.Fls.ExecutionModel
{
    /// <summary>
    /// Provides default template content for FLS Sesam Core JNL files.
    /// </summary>
    public class FlsJnlFilesProvider
    {
        /// <summary>
        /// Default template content for screening check JNL file.
        /// </summary>
        public const string DefaultScreeningJnlTemplateContent =
            "%\r\n" +
            "% Sesam Core screening check template file\r\n" +
            "% ========================================\r\n" +
            "%\r\n" +
            "% To run the screening check, at least one SN-curve assignment must be added by the user.\r\n" +
            "% An (commented out) example command is shown in the line below:\r\n" +
            "% ---------------------------------------------------------------------------------------\r\n" +
            "%\r\n" +
            "ASSIGN SN-CURVE DEFAULT MELVENIX2010-D-SEAFC\r\n" +
            "%\r\n" +
            "%\r\n" +
            "% Define fatigue check points locations\r\n" +
            "% -------------------------------------\r\n" +
            "%\r\n" +
            "CREATE FATIGUE-CHECK-POINTS ELEMENT-CHECK CENTRE-SURFACE-POINTS BOTH-SIDES\r\n" +
            "%\r\n" +
            "%\r\n" +
            "DEFINE TIME-HISTORY-FATIGUE-TIME UNIT-TIME #FATIGUESTART# #FATIGUEEND# 1\r\n" +
            "%\r\n" +
            "%\r\n" +
            "% Run the fatigue screening check\r\n" +
            "% -------------------------------\r\n" +
            "%\r\n" +
            "RUN FATIGUE-CHECK screeningrun1 'Screening run #1' ELEMENT-SCREENING";

        /// <summary>
        /// Default template content for hotspot check JNL file.
        /// </summary>
        public const string DefaultHotspotJnlTemplateContent =
            "%\r\n" +
            "% Sesam Core hotspot check template file\r\n" +
            "% ======================================\r\n" +
            "%\r\n" +
            "% Define the time history settings\r\n" +
            "% --------------------------------\r\n" +
            "%\r\n" +
            "DEFINE TIME-HISTORY-FATIGUE-TIME UNIT-TIME #FATIGUESTART# #FATIGUEEND# 1\r\n" +
            "%\r\n" +
            "%\r\n" +
            "% Run the fatigue hotspot check\r\n" +
            "% Two options to run the fatigue hotspot check are included (commented out) below:\r\n" +
            "% 1. The first option uses the HOTSPOT-PLATE method (unidirectional method).\r\n" +
            "% 2. The second option uses the HOTSPOT-PLATE-MULTIDIR method (multidirectional method).\r\n" +
            "% Uncomment one of the lines to run the corresponding fatigue shotspot check.\r\n" +
            "% ---------------------------------------------------------------------------------------\r\n" +
            "%\r\n" +
            "RUN FATIGUE-CHECK hotspotrun1 'Hotspot run 1' HOTSPOT-PLATE\r\n" +
            "RUN FATIGUE-CHECK hotspotMultiDirrun1 'Hotspot Multidirectional run 1' HOTSPOT-PLATE-MULTIDIR";
        /// <summary>
        /// Returns a new dictionary on each call, keyed FATIGUESTART and FATIGUEEND to match the
        /// template tokens. Invariant culture keeps the decimal separator a point whatever the
        /// machine locale, so 1.5 becomes "1.5" and never "1,5". Whole values print without
        /// decimals, so 3600.0 becomes "3600". FlsCheckCommand calls this with its bound StartTime
        /// and StopTime for the per-DLC journal.
        /// </summary>
        public static Dictionary<string, string> GetParameters(double startTime, double stopTime) =>
            new Dictionary<string, string>
            {
                {
                    "FATIGUESTART" ,startTime.ToString(CultureInfo.InvariantCulture)
                },
                {
                    "FATIGUEEND",stopTime.ToString(CultureInfo.InvariantCulture)
                }
            };
    }
}
