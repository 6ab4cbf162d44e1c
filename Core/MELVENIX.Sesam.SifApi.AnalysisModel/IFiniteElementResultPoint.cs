/*
 * Contract for a set of result points: lists of point numbers and point indices, plus a Method
 * value from CoreDefinitions.
 */
using System.Collections.Generic;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;

namespace MELVENIX.Sesam.SifApi.AnalysisModel
{
    public interface IFiniteElementResultPoint
    {
        List<int> ResultPointNumber { get; }

        List<int> ResultPointIndex { get; }

        Method Method { get; }
    }
}
