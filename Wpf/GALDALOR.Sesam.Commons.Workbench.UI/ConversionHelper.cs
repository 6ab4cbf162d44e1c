/*
 * Converts an arbitrary value to a requested type and reports success instead of throwing. The
 * single method tries its cases in a fixed order. First come an exact type match and null for
 * reference and Nullable targets. Then come dedicated branches for string, double, int, bool and
 * Color, followed by blank strings and a TypeDescriptor converter. Last is a public Parse(value,
 * IFormatProvider) method found by reflection. Any exception raised along the way is swallowed and
 * turned into a failed conversion with a null result.
 */
using System;
using GALDALOR.Sesam.Commons.ConceptCore;

namespace GALDALOR.Sesam.Commons.Workbench.UI
{
    internal static class ConversionHelper
    {
        /// <summary>
        /// Tries to convert the value to the target type
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="targetType">Type of the target.</param>
        /// <param name="convertedValue">The converted value.</param>
        /// <returns>A value indicating whether conversion was successful</returns>
        internal static bool TryConvert(object value, Type targetType, out object convertedValue)
        {
            try
            {
                // Comparison is by exact runtime type, so a derived instance aimed at its base
                // type skips this shortcut and goes through the later branches.
                if (value != null && targetType == value.GetType())
                {
                    convertedValue = value;
                    return true;
                }

                // A null aimed at a non-nullable value type is not settled here and falls through:
                // null to int or double yields 0 through Convert, and null to bool yields false.
                if (value == null)
                {
                    if (!targetType.IsValueType)
                    {
                        convertedValue = null;
                        return true;
                    }

                    if (targetType.IsGenericType && targetType.GetGenericTypeDefinition() == typeof(Nullable<>))
                    {
                        convertedValue = null;
                        return true;
                    }
                }

                if (targetType == typeof(string))
                {
                    // Any value, null included, counts as convertible to string; null stays null.
                    convertedValue = value?.ToString();
                    return true;
                }

                if (targetType == typeof(double))
                {
                    convertedValue = Convert.ToDouble(value);
                    return true;
                }

                if (targetType == typeof(int))
                {
                    convertedValue = Convert.ToInt32(value);
                    return true;
                }

                if (targetType == typeof(bool))
                {
                    // Text is compared to true/false ignoring case; any other non-empty text is
                    // true unless it is exactly "0", so "yes" and "1" give true. An empty string
                    // goes on to Convert.ToBoolean, which throws, so the catch returns false.
                    if (value is string strValue && !string.IsNullOrEmpty(strValue))
                    {
                        switch (strValue.ToLower())
                        {
                            case "true":
                                convertedValue = true;
                                break;

                            case "false":
                                convertedValue = false;
                                break;

                            default:
                                convertedValue = strValue != "0";
                                break;
                        }
                        return true;
                    }
                    convertedValue = Convert.ToBoolean(value);
                    return true;
                }

                if (targetType == typeof(Color))
                {
                    var inputString = value as string;
                    // Only non-blank strings are handed to Color.Parse; null, blank or non-string
                    // values fail for Color targets.
                    if (inputString != null && !string.IsNullOrWhiteSpace(inputString))
                    {
                        convertedValue = Color.Parse(inputString);
                        return true;
                    }

                    convertedValue = null;
                    return false;
                }

                // Blank strings reaching this point never target string, which was handled above.
                // Nullable and reference targets accept them as null, while other value types
                // fail.
                var msg = value as string;
                if (msg != null && string.IsNullOrWhiteSpace(msg))
                {
                    if (targetType.IsGenericType && targetType.GetGenericTypeDefinition() == typeof(Nullable<>))
                    {
                        convertedValue = null;
                        return true;
                    }

                    if (!targetType.IsValueType && targetType != typeof(string))
                    {
                        convertedValue = null;
                        return true;
                    }

                    if(targetType.IsValueType)
                    {
                        convertedValue = null;
                        return false;
                    }
                }

                // This path needs a non-null value whose runtime type the target's TypeDescriptor
                // converter reports it can convert from.
                var converter = System.ComponentModel.TypeDescriptor.GetConverter(targetType);
                if (value != null && converter.CanConvertFrom(value.GetType()))
                {
                    convertedValue = converter.ConvertFrom(value);
                    return true;
                }

                if (value != null)
                {
                    // Looks for a public static Parse taking exactly the value's runtime type plus
                    // an IFormatProvider, and invokes it with the current culture.
                    var tryParseMethod = targetType.GetMethod(
                            "Parse", new[] { value.GetType(), typeof(IFormatProvider) });
                    if (tryParseMethod != null)
                    {
                        convertedValue = tryParseMethod.Invoke(
                            null, new object[] { value, System.Globalization.CultureInfo.CurrentCulture });
                        return true;
                    }
                }

                convertedValue = null;
                return false;
            }
            catch
            {
                // Failures in Convert, Color.Parse, the converter or the reflected Parse all end
                // here as false with a null result.
                convertedValue = null;
                return false;
            }
        }
    }
}
