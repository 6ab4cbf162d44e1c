/*
 * Holds the start, end and step of a seismic time series, as derived from the first group's cards.
 */
namespace MELVENIX.Sesam.Wind.NewDataMerger.Seismic;

using System.Diagnostics.CodeAnalysis;

[ExcludeFromCodeCoverage]
public class TimeInformation(double start, double end, double increment)
{
    public double Start { get; set; } = start;
    public double End { get; set; } = end;
    public double Increment { get; set; } = increment;
}
