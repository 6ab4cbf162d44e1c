/*
 * Supplies a fixed pair of sample load case definitions.
 */
using MELVENIX.Sesam.Results.Floating.Accumulation;
using System.Collections.Generic;

namespace MELVENIX.Sesam.Results.AccumulationCommands.Helpers;

internal static class ExamplesHelper
{
    /// <summary>
    /// A new array is returned on each call, so callers can change it without affecting later
    /// calls.
    /// </summary>
    internal static IEnumerable<LoadCaseDefinition> GetExampleLoadCases() =>
        new LoadCaseDefinition[]
        {
            new()
            {
                // The two entries differ in IsSelected and NumberOfOccurrences and share the same
                // 0 to 120 window.
                IsSelected = true,
                Name = "LC1",
                StartTime = 0,
                EndTime = 120,
                SimulationLength = 120,
                NumberOfOccurrences = 500,
                ResultsFilePath = @"C:\path\to\results1-F.SIN",
            },
            new()
            {
                IsSelected = false,
                Name = "LC2",
                StartTime = 0,
                EndTime = 120,
                SimulationLength = 120,
                NumberOfOccurrences = 300,
                ResultsFilePath = @"C:\path\to\results2-F.SIN",
            },
        };
}
