/*
 * Derives a series' sample count, total duration and uniform step size from an ascending array of
 * time values, using only its first and last entries for the span.
 */
using System.ComponentModel.Composition;
using MELVENIX.Sesam.RecTool.Sif;
using MELVENIX.Sesam.RecTool.Core;
using System.IO.Compression;
using System.Text.Json;
using System.Text.Encodings.Web;
using MELVENIX.Sesam.RecTool.Parsers;
using MELVENIX.Sesam.SifApi.DataTypes;
using MELVENIX.Sesam.RecTool.HydSim.Interfaces;
using MELVENIX.Sesam.RecTool.HydSim;
using Microsoft.Extensions.Logging;
using System.Collections.Concurrent;
using MELVENIX.Sesam.RecTool.Interpolation;
using MELVENIX.Sesam.RecTool;
using MELVENIX.Sesam.RecTool.Fourier;
using MELVENIX.Sesam.RecTool.UnitResponseDatabase;
using System.Buffers;
using MELVENIX.Sesam.RecTool.Fourier.CL;

namespace MELVENIX.Sesam.RecTool.RecTool1;
public record TimeSeriesMetaData
{
    public int NumberOfSamples { get; set; }
    public double StepSize { get; set; }
    public double Duration { get; set; }

    public static TimeSeriesMetaData GetMetaData(double[] series)
    {
        var numberOfElements = series.Length;
        var duration = series.Last() - series.First();
        // For times 0, 0.5 and 1.0 this gives a duration of 1.0 and a step of 0.5. A single sample
        // has no interval, so the step is NaN. An empty array makes Last() throw.
        var stepSize = numberOfElements > 1 ? duration  / (numberOfElements - 1) : double.NaN;
        return new TimeSeriesMetaData { NumberOfSamples = numberOfElements, Duration = duration, StepSize = stepSize};
    }
};
