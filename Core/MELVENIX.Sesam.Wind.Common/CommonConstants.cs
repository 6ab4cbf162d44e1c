namespace MELVENIX.Sesam.Wind.Common;

/// <summary>
/// Values shared by the wind parts: the result file extensions of the coupled analysis programs, and
/// what the Wasim input names as force file when only Morison loads are computed.
/// </summary>
public static class CommonConstants
{
    public const string NoForceFileNeededWhenInMorisonOnlyMode = "NONE";

    public static readonly IReadOnlyList<string> CoupledAnalysisBladedFileExtensions = new[] { ".$PJ", ".$TE", ".%TE", ".$ME", ".%ME" };

    public static readonly IReadOnlyList<string> CoupledAnalysisSimaFileExtensions = new[] { ".bin", ".txt", ".asc" };
}
