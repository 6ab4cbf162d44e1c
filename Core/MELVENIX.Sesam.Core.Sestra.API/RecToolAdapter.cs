/*
 * Exposes a RecTool1 through IDisplacementAdapter. Output times are captured once at construction
 * and reused for the step count, for synthesized Rdresref records and for scaling.
 */
using System.Collections.Generic;
using System.Linq;
using MELVENIX.Sesam.Core.Sestra.Utilities;
using MELVENIX.Sesam.RecTool.RecTool1;
using MELVENIX.Sesam.SifApi.DataTypes;

namespace MELVENIX.Sesam.Core.Sestra.API
{
    public class RecToolAdapter : IDisplacementAdapter
    {
        private readonly RecTool1 recTool;

        private readonly IReadOnlyList<double> outputTimes;

        public RecToolAdapter(RecTool1 recTool)
        {
            this.recTool = recTool;
            // This snapshot is taken once, so later calls never query recTool for times again.
            outputTimes = this.recTool.GetOutputTimes().ToList();
        }

        public int GetNumberOfTimesteps()
        {
            return outputTimes.Count;
        }

        public IReadOnlyList<double> GetOutputTimes()
        {
            return outputTimes;
        }

        public Rdresref GetRdresrefForResultCase(int ires)
        {
            // ires is 1-based: ires 1 uses outputTimes[0].
            return SimpleRdresref.Create(outputTimes[ires - 1], ires);
        }

        public bool TryGetTimeSeries(int nodeId, List<double[]> timeSeries, double lengthConversionFactor)
        {
            var hasData = recTool.TryGetTimeSeries(nodeId, timeSeries);
            // Scaling runs over one entry per output time, whatever hasData returned. timeSeries
            // must therefore hold at least outputTimes.Count arrays after the call.
            for (int iRes = 0; iRes < outputTimes.Count; iRes++)
            {
                // apply length scaling here
                DisplacementScaler.ScaleTranslations(timeSeries[iRes], lengthConversionFactor);
            }

            return hasData;
        }
    }
}
