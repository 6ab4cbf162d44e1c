using MELVENIX.Sesam.Results.Floating.Core;

namespace MELVENIX.Sesam.Wind.DamageResults.Floating
{
    /// <summary>
    /// Maps a report type to the SIN results file name of a superelement. For example, Screening
    /// with 3 gives screeningrun1F3.SIN.
    /// </summary>
    public static class FloatingHelper
    {
        public static string GetSinFileNameForFloatingFlsReport(FloatingFlsReportType floatingFlsReportType, int superelementNumber)
        {
            // An unknown report type gives an empty name, not an exception.
            return floatingFlsReportType switch
            {
                FloatingFlsReportType.RegularCheckpoints => $"hotspotrun1F{superelementNumber}.SIN",
                FloatingFlsReportType.ScreeningCheckpoints => $"hotspotMultiDirrun1F{superelementNumber}.SIN",
                FloatingFlsReportType.Screening => $"screeningrun1F{superelementNumber}.SIN",
                _ => string.Empty
            };
        }
    }
}
