using System;
using GALDALOR.Sesam.Commons.ApplicationCore;

namespace GALDALOR.Sesam.Commons.Workbench.UI.Visualization
{
    /// <summary>
    /// Looks up a nested localization key (<c>LocalizationKeys.X.GetLocalizedString(this)</c>) for the type that declares it.
    /// </summary>
    internal static class LocalizationKeyExtensions
    {
        public static string GetLocalizedString(this Enum key, ILocalizable owner)
        {
            return owner.GetLocalizedString(key.GetType().DeclaringType ?? owner.GetType(), key);
        }
    }
}
