/*
 * Read-only contract for a hot-spot definition: checkpoint side, hot-spot type, effective-stress
 * method, angular tolerance, alpha and S-N curve data.
 */
using System.Collections.Generic;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;

namespace MELVENIX.Sesam.Sif.Json
{
    public interface ISifHotSpotDefinitionJson
    {
        public SesamFatigueCheckPointSide FatigueCheckPointSide {  get; }
        public SesamFatigueHotSpotType HotSpotType { get; }
        public SesamFatigueHotSpotEffectiveStressMethodS4341 HotSpotMethod { get; }
        public AngularToleranceJson AngularTolerance { get; }
        public AlphaJson Alpha { get; }
        /// <summary>
        /// Both S-N curve properties are nullable, so either one may be absent.
        /// </summary>
        public List<SnCurveJson>? SnCurve { get; }
        public SnCurveJsonBase?  SingleSnCurve { get; }

    }
}
