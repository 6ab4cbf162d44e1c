/*
 * Definable, data-contract serializable directive for rainflow counting: a time step, a stress
 * modification factor and a method, each with a default. ToString always writes TIMESTEP and
 * STRESSMODFACTOR in invariant culture, so 1 and 0.5 give "TIMESTEP 1 STRESSMODFACTOR 0.5".
 */
using System.Globalization;
using System.Runtime.Serialization;
using MELVENIX.Sesam.Core.Directives;

namespace MELVENIX.Sesam.Core.FatigueAnalysis.Directives.Define;

[DataContract]
public class FatigueRainflowCounting : ExecutionDirective<IDefinable>, IDefinable
{
    [DataMember]
    public Method RainFlowCountingMethod { get; set; }

    public override string ToString()
    {
        var timeStep = TimeStep.ToString(CultureInfo.InvariantCulture);
        var stressMod = StressModificationFactor.ToString(CultureInfo.InvariantCulture);
        var directive = $"{base.ToString()} TIMESTEP {timeStep} STRESSMODFACTOR {stressMod}";
        // Only a method other than StofatMethod adds METHOD, printed by its enum name.
        if (RainFlowCountingMethod != DefaultRainflowCountingMethod)
            directive += $" METHOD {RainFlowCountingMethod}";
        return directive;
    }

    public override string GetMoniker() => "FATIGUE-RAINFLOW-COUNTING";

    [DataMember]
    public double TimeStep { get; set; } = 1.0;
    [DataMember]
    public double StressModificationFactor { get; set; } = 1.0;

    /// <summary>
    /// StofatMethod is the only listed member and also the default.
    /// </summary>
    public enum Method
    {
        StofatMethod
    }

    public const Method DefaultRainflowCountingMethod = Method.StofatMethod;
}
