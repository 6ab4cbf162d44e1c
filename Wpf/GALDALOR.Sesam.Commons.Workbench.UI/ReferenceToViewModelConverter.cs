/*
 * Wraps a concept, or the concept held by a reference, in a ReferenceViewModel and rebuilds the
 * target type from it on the way back.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using GALDALOR.Commons.ModelCore;
using GALDALOR.Sesam.Commons.ConceptCore;

namespace GALDALOR.Sesam.Commons.Workbench.UI;

[ValueConversion(typeof(IReference), typeof(ReferenceViewModel))]
[ValueConversion(typeof(Concept), typeof(ReferenceViewModel))]
public class ReferenceToViewModelConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
        var reference = value as IReference;
        // Always returns a view model, whose concept is null when the value is neither a concept
        // nor a reference to one.
        return reference != null ? new ReferenceViewModel(reference.Value as Concept) : new ReferenceViewModel(value as Concept);
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
        if (value is ReferenceViewModel model)
        {
            // The target type needs a parameterless constructor for an empty view model and a
            // constructor taking the concept otherwise.
            return model.Concept == null
                ? Activator.CreateInstance(targetType)
                : Activator.CreateInstance(targetType, model.Concept);
        }
        return DependencyProperty.UnsetValue;
    }
}
