using MELVENIX.Sesam.SifApi.CapacityModel;

namespace MELVENIX.Sesam.Sif.CapacityModel;

public static class SnCurveSpecificationStringCreatorFactory
{
    public static ISnCurveSpecificationStringCreator Create(string snCurveName, List<string> snCurveValues)
    {
        return new SnCurveSpecificationStringCreator(snCurveName, snCurveValues);
    }
}

/// <summary>
/// One curve line of an S-N specification file as the preparator read it.
/// </summary>
public class SnCurveSpecificationStringCreator : ISnCurveSpecificationStringCreator
{
    public SnCurveSpecificationStringCreator(string snCurveName, List<string> snCurveValues)
    {
        SnCurveName = snCurveName;
        SnCurveValues = snCurveValues;
    }

    public string SnCurveName { get; }

    public IReadOnlyList<string> SnCurveValues { get; }
}
