namespace MELVENIX.Sesam.Core.Workflow.Sestra.Nodes
{
    using System.Collections.Generic;
    using System.Linq;
    using MELVENIX.Sesam.Core.Sestra;
    using MELVENIX.Sesam.SifApi.CapacityModel;
    using MELVENIX.Sesam.SifApi.Core;

    /// <summary>
    /// The optional per-element stress trace of the screening check: one row per time step, the time
    /// and then the principal stresses of each result point, in the columns the screening method names.
    /// </summary>
    public static class ScreeningCsvWriter
    {
        public static IEnumerable<string> BuildHeader(List<Point> resultPoints, IElementScreeningMethodStrategy screeningStrategy) =>
            new[] { "Time" }.Concat(Enumerable.Range(1, resultPoints.Count).SelectMany(screeningStrategy.GetCsvPrincipalStressHeaders));

        public static void WriteRowOfStressesToCsv(SortedDictionary<int, List<HotSpotPrincipalStressResult>> principalStressResult,
            List<PairList<double>> stressResults, double timeInstant, CsvWriter csvWriter) =>
            csvWriter.WriteRow(new[] { timeInstant }.Concat(principalStressResult.Values
                .SelectMany(history => history.Where(r => r.TimeStep == timeInstant).SelectMany(r => r.PrincipalStress))));
    }
}
