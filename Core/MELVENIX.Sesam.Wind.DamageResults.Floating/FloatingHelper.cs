using MELVENIX.Sesam.Results.Floating.Core;

namespace MELVENIX.Sesam.Wind.DamageResults.Floating
{
    /// <summary>
    /// Maps a report type to the SIN results file name of a superelement. For example, ElementScreening
    /// with 3 gives screeningrun1F3.SIN.
    /// </summary>
    public static class FloatingHelper
    {
        public static string GetSinFileNameForFloatingFlsReport(FloatingFlsReportType floatingFlsReportType, int superelementNumber)
        {
            // An unknown report type gives an empty name, not an exception.
            return floatingFlsReportType switch
            {
                FloatingFlsReportType.HotSpotPlate => $"hotspotrun1F{superelementNumber}.SIN",
                FloatingFlsReportType.HotSpotMultiDirectional => $"hotspotMultiDirrun1F{superelementNumber}.SIN",
                FloatingFlsReportType.ElementScreening => $"screeningrun1F{superelementNumber}.SIN",
                _ => string.Empty
            };
        }
    }
}
