using System.Linq;

namespace GALDALOR.Commons.ModelCore
{
    public static class ValidatableObjectExtensions
    {
        public static string GetFirstErrorMessage(this ValidatableObject source)
        {
            // Takes the first error of the first property group; group order follows dictionary
            // order and is not guaranteed.
            return source.GetErrors().FirstOrDefault()?.FirstOrDefault()?.ErrorMessage;
        }

        public static string GetFirstErrorMessage(this ValidatableObject source, string propertyName)
        {
            return source.GetErrors(propertyName).FirstOrDefault()?.ErrorMessage;
        }

        /// <summary>
        /// This method returns the first error message object for the given property name.
        /// </summary>
        /// <param name="propertyName">The name of the property</param>
        /// <returns>First validation error object for the corresponding property if available, null otherwise</returns>
        public static string[] GetFirstErrorObject(this ValidatableObject source, string propertyName)
        {
            var errorEntry = source.GetErrors(propertyName).FirstOrDefault();
            // Gives a two-item array of severity name and message, or null when the property has
            // no errors.
            return errorEntry != null ? new[] { errorEntry.Severity.ToString(), errorEntry.ErrorMessage } : null;
        }
    }
}
