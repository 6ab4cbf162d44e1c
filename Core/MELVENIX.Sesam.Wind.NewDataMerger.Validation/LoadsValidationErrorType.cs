/*
 * Categories of load-data validation errors, such as time-step problems or a missing file.
 */
namespace MELVENIX.Sesam.Wind.NewDataMerger.Validation
{
    public enum LoadsValidationErrorType
    {
        FirstValueNotZero,
        TooFewTimeSteps,
        TooShortSimulationLength,
        StartEndMultipleNodesNotEqual,
        DuplicateTimeSteps,
        FileNotFound,
        Undefined
    }
}
