/*
 * Extracts turning points from a stream of values: the first value, each strict local maximum or
 * minimum among consecutive distinct values, and the newest value once finalized.
 */
using System.Collections.Generic;
using System.Linq;

namespace MELVENIX.Sesam.Core.Workflow.Sestra;

public class PeaksAndValleys
{
    private List<double> peaksAndValleys = new List<double>();
    private List<double> buffer = new List<double>();

    public void AddToPeakAndValleys(double value)
    {
        if (peaksAndValleys.Count == 0)
        {
            peaksAndValleys.Add(value);
            buffer.Add(value);
        }
        else
        {
            // Equal consecutive values are dropped; once three are buffered, the middle one is
            // kept if it is a turning point, e.g. 0, 2, 1, 3 records 0, 2, 1.
            if (buffer.ElementAt(buffer.Count - 1) != value)
            {
                buffer.Add(value);
                if (buffer.Count > 2)
                {
                    if (buffer[1] > buffer[0])
                    {
                        if (buffer[1] > buffer[2])
                        {
                            peaksAndValleys.Add(buffer[1]);
                        }
                    }
                    else
                    {
                        if (buffer[1] < buffer[2])
                        {
                            peaksAndValleys.Add(buffer[1]);
                        }
                    }
                    buffer.RemoveAt(0);
                }
            }
        }
    }

    public List<double> AddLastPointAndGetPeaksAndValleys()
    {
        AddLastPointInBuffer();
        return peaksAndValleys;
    }

    public List<double> GetPeaksAndValleys()
    {
        return peaksAndValleys;
    }

    /// <summary>
    /// Appends the newest value, so 0, 2, 1, 3 ends as 0, 2, 1, 3 and a single value v as v, v.
    /// </summary>
    private void AddLastPointInBuffer()
    {
        if (buffer.Count > 0)
        {
            peaksAndValleys.Add(buffer.Last());
        }
    }
}
