/*
 * Validates a table's flip flag. A flipped table fails with a localized message when it has too
 * many actual items for a Word table.
 */
using System;
using System.ComponentModel.DataAnnotations;
namespace GALDALOR.Sesam.Commons.ConceptCore;

public class TableFlipValidationAttribute : LocalizedValidationAttribute
{
    private enum LocalizationKeys
    {
        TooManyColumnsToBeGeneratedInWord
    }

    protected override ValidationResult IsValid(object value, ValidationContext validationContext)
    {
        // Convert.ToBoolean turns null into false, so an unset flag passes.
        var isFlipped = Convert.ToBoolean(value);
        if (!isFlipped)
        {
            return ValidationResult.Success;
        }

        // On any object that isn't a Table, the attribute always passes.
        if (validationContext.ObjectInstance is not Table table)
        {
            return ValidationResult.Success;
        }

        var columns = table.GetActualItems();
        // The check fails once Count reaches the maximum. If the maximum were 10, then 10 items
        // fail and 9 pass, and null items pass.
        if (columns != null && columns.Count > Table.MaxColumnNumberForWordTable - 1)
        {
            return CreateLocalizedResult(validationContext, LocalizationKeys.TooManyColumnsToBeGeneratedInWord, "There are too many columns to be generated in Word after it is flipped.");
        }

        return ValidationResult.Success;
    }
    
}
