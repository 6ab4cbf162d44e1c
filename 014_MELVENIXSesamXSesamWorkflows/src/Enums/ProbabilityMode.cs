/*
 * Three options for expressing occurrence: relative, absolute, or as a probability.
 */
namespace MELVENIX.SesamX.SesamWorkflows.Enums;

public enum ProbabilityMode
{
    RelativeOccurrence,
    AbsoluteOccurrence,
    Probability
}
