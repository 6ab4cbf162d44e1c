/*
 * Creatable fatigue point directive whose S-N curve collection and name are set only by the
 * constructor and written as SN-CURVE collection-name. The parameterless constructor leaves both
 * null, which gives "-".
 */
using MELVENIX.Sesam.Core.Directives;

namespace MELVENIX.Sesam.Core.FatigueAnalysis.Directives.Create;

public class FatiguePoint : ExecutionDirective<ICreatable>, ICreatable, IFatiguePoint
{
    public FatiguePoint()
    {
        // Ctor
    }

    public FatiguePoint(string snCurveCollection, string snCurveName)
    {
        SnCurveCollection = snCurveCollection;
        SnCurveName = snCurveName;
    }

    public string SnCurveCollection { get; private set; }
    public string SnCurveName { get; private set; }

    public override string ToString()
    {
        return $"{base.ToString()} SN-CURVE {SnCurveCollection}-{SnCurveName}";
    }
}
