/*
 * Exposes a DisplacementReader through IDisplacementAdapter, mostly by forwarding calls. Output
 * times are not stored; each call rebuilds them from the reader's per-case Rdresref records.
 */
using System.Collections.Generic;
using MELVENIX.Sesam.Core.Sestra.Utilities;
using MELVENIX.Sesam.SifApi.DataTypes;

namespace MELVENIX.Sesam.Core.Sestra.API
{
    public class DisplacementReaderAdapter : IDisplacementAdapter
    {
        private readonly DisplacementReader displacementReader;

        public DisplacementReaderAdapter(DisplacementReader displacementReader)
        {
            this.displacementReader = displacementReader;
        }

        public int GetNumberOfTimesteps()
        {
            return displacementReader.NumberOfResultCases;
        }

        public IReadOnlyList<double> GetOutputTimes()
        {
            var outputTimes = new List<double>(displacementReader.NumberOfResultCases);
            // Result cases are numbered from 1, so list entry i holds the time of case i + 1. For
            // example, with 3 cases, entry 0 is case 1's TimeInstant.
            for (int iRes = 1; iRes <= displacementReader.NumberOfResultCases; iRes++)
            {
                var rdresref = displacementReader.GetRdresref(iRes);
                outputTimes.Add(rdresref.TimeInstant);
            }

            return outputTimes;
        }

        public Rdresref GetRdresrefForResultCase(int ires)
        {
            return displacementReader.GetRdresref(ires);
        }

        /// <summary>
        /// Unlike RecToolAdapter, length conversion is left to the reader itself.
        /// </summary>
        public bool TryGetTimeSeries(int nodeId, List<double[]> timeSeries, double lengthConversionFactor)
        {
            return displacementReader.TryGetTimeSeries(nodeId, timeSeries, lengthConversionFactor);
        }
    }
}
