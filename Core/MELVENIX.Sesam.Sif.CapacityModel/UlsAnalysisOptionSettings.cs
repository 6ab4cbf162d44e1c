/*
 * Immutable choice of ULS check type and stress extraction type. Where a constructor omits a
 * value, the check defaults to Standard and extraction to ElementLineAndDissection.
 */
namespace MELVENIX.Sesam.Sif.CapacityModel;

using static UlsThisModelEnums;
public class UlsAnalysisOptionSettings
{
    public UlsAnalysisOptionSettings()
    {
        UlsCheck = UlsCheckType.Standard;
        UlsStressExtraction = UlsStressExtractionType.ElementLineAndDissection;
    }

    public UlsAnalysisOptionSettings(UlsCheckType ulsCheck)
    {
        UlsCheck = ulsCheck;
        UlsStressExtraction = UlsStressExtractionType.ElementLineAndDissection;
    }

    public UlsAnalysisOptionSettings(UlsCheckType ulsCheck, UlsStressExtractionType ulsStressExtraction)
    {
        UlsCheck = ulsCheck;
        UlsStressExtraction = ulsStressExtraction;
    }

    public UlsCheckType UlsCheck { get; }
    public UlsStressExtractionType UlsStressExtraction { get; }
}
