/*
 * Nested classes describing one accumulated result: its worst load case, its check point and its
 * fatigue damage. Property names stay lower camel case, and unlike the CSV load-case row, start
 * and end times here are integers.
 */
using MELVENIX.SesamX.SesamWorkflows.Enums;

namespace MELVENIX.SesamX.SesamWorkflows.Concepts.Fls.Results.Dto;

public class WorstLoadCase
{
    public bool isSelected { get; set; }

    public string name { get; set; }

    public int startTime { get; set; }

    public int endTime { get; set; }

    public int simulationLength { get; set; }

    public double numberOfOccurrences { get; set; }

    public string resultsFilePath { get; set; }
}

public class CheckPoint
{
    public int id { get; set; }

    public int side { get; set; }
}

public class Fatigue
{
    public double damage { get; set; }

    public string plateSide { get; set; }

    public DamageSector dominatingDamageType { get; set; }
}

public class JsonAccumulatedResult
{
    public WorstLoadCase WorstLoadCase { get; set; }

    public CheckPoint CheckPoint { get; set; }

    public Fatigue Fatigue { get; set; }
}
