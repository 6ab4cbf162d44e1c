/*
 * XAML markup extension that supplies all values of an enum, for example as an ItemsSource. A
 * nullable enum type is accepted and yields an array one element longer than the enum's value
 * list.
 */
using System;
using System.Windows.Markup;

namespace MELVENIX.Sesam.Wind.Helpers.Windows.Xaml
{
    public class EnumBindingSourceExtension : MarkupExtension
    {
        private Type enumType;

        public Type EnumType
        {
            get => enumType;
            set
            {
                if (value != enumType)
                {
                    if (null != value)
                    {
                        // Unwraps Nullable<T> so a nullable enum passes the check; null itself is
                        // accepted and clears the type.
                        var enumType1 = Nullable.GetUnderlyingType(value) ?? value;

                        if (!enumType1.IsEnum)
                        {
                            throw new ArgumentException(@"Type must be for an Enum.");
                        }
                    }

                    enumType = value;
                }
            }
        }

        public EnumBindingSourceExtension()
        {
        }

        public EnumBindingSourceExtension(Type enumType)
        {
            EnumType = enumType;
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // A type must be set, through the property or the constructor, before XAML asks for
            // the value.
            if (null == enumType)
            {
                throw new InvalidOperationException(@"The EnumType must be specified.");
            }

            var actualEnumType = Nullable.GetUnderlyingType(enumType) ?? enumType;
            var enumValues = Enum.GetValues(actualEnumType);

            if (actualEnumType == enumType)
            {
                return enumValues;
            }

            // The array is of the plain enum type, so slot 0 holds the enum's zero value and the
            // real values follow from slot 1.
            var tempArray = Array.CreateInstance(actualEnumType, enumValues.Length + 1);
            enumValues.CopyTo(tempArray, 1);

            return tempArray;
        }
    }
}
