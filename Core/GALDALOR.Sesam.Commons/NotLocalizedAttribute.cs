/*
 * Enum marker; LocalizationTestUtilities.ValidateEnums skips enums that carry it.
 */
using System;

namespace GALDALOR.Sesam.Commons {
    [AttributeUsage(AttributeTargets.Enum)]
    public class NotLocalizedAttribute : Attribute {
        public NotLocalizedAttribute() {
        }
    }
}
