/*
 * Validates a Color property by rejecting the Transparent, Undefined and Automatic colors, each
 * with its own localized error key and English fallback message, and accepting every other color.
 */
using System;
using System.ComponentModel.DataAnnotations;
using OBBEBEX.One.Graphics;

namespace GALDALOR.Sesam.Commons.ConceptCore
{
    [AttributeUsage(AttributeTargets.Property)]
    public class ColorRequiredAttribute : LocalizedValidationAttribute
    {
        /// <summary>
        /// Check Transparent and Undefined case
        /// </summary>
        protected override ValidationResult IsValid(object value, ValidationContext validationContext)
        {
            // A null value passes here, so only a value that is set gets checked.
            if (value == null)
            {
                return ValidationResult.Success;
            }

            // Precondition: the property must hold a Color, since any other type makes this cast
            // throw.
            var val = (Color)value;
            if (val.Equals(Colors.Transparent))
            {
                return this.CreateLocalizedResult(validationContext, LocalizationKeys.TransparentNotValid, "Transparent color is not allowed.");
            }

            if (val.Equals(Colors.Undefined))
            {
                return this.CreateLocalizedResult(validationContext, LocalizationKeys.UndefinedNotValid, "Undefined color is not allowed.");
            }

            if (val.Equals(Colors.Automatic))
            {
                return this.CreateLocalizedResult(validationContext, LocalizationKeys.AutomaticNotValid, "Automatic color is not allowed.");
            }

            return ValidationResult.Success;
        }

        #region Nested Types
        /// <summary>
        /// Each key is handed to CreateLocalizedResult together with the English fallback text used
        /// beside it.
        /// </summary>
        private enum LocalizationKeys
        {
            TransparentNotValid,

            UndefinedNotValid,

            AutomaticNotValid,
        }
        #endregion Nested Types
    }
}
