using MELVENIX.Sesam.Results.Floating.Core;

namespace MELVENIX.Sesam.Wind.DamageResults.Floating
{
    public static class AccumulationInputValidator
    {
        /// <summary>
        /// Report type is always required; an element screening model is required only for
        /// ElementScreening, and whitespace does not count.
        /// </summary>
        public static (bool isValid, string message) Validate(
            FloatingFlsReportType? resultsType,
            string elementScreeningModel)
        {
            if (resultsType == null)
            {
                return (false, ErrorMessages.FLSResultsReportTypeMustBeSpecified);
            }
            if (resultsType == FloatingFlsReportType.ElementScreening && string.IsNullOrWhiteSpace(elementScreeningModel)) // Ensure that we have the Element Screening Model
            {
                return (false, ErrorMessages.ElementScreeningModelMustBeSpecified);
            }
            // A successful result
            return (true, string.Empty);
        }

        public static class ErrorMessages
        {
            public const string FLSResultsReportTypeMustBeSpecified = "FLS results report type must be specified.";
            public const string ElementScreeningModelMustBeSpecified = "Element screening model must be specified.";
        }
    }
}
