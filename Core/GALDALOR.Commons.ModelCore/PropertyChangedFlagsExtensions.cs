/*
 * Reads the change flags carried by property-change event arguments. Each flag test is true only
 * when every bit of that flag's mask is set. The event-level overloads look at
 * PropertyChangedEventArgsEx first and NotifyTableChangedEventArgs second. Events of any other
 * type count as not affecting render, results or the 3D view, yet still count as needing
 * validation.
 */
using System.ComponentModel;

namespace GALDALOR.Commons.ModelCore
{
    public static class PropertyChangedFlagsExtensions
    {
        public static bool AffectsRender(this PropertyChangedFlags flags)
        {
            return (flags & PropertyChangedFlags.AffectsRender) == PropertyChangedFlags.AffectsRender;
        }

        public static bool AffectsResults(this PropertyChangedFlags flags)
        {
            return (flags & PropertyChangedFlags.AffectsResults) == PropertyChangedFlags.AffectsResults;
        }

        public static bool SkipValidation(this PropertyChangedFlags flags)
        {
            // The NoValidation bit is read here as a request to skip validation, which
            // ShouldValidate negates.
            return (flags & PropertyChangedFlags.NoValidation) == PropertyChangedFlags.NoValidation;
        }

        public static bool Invalidate3DView(this PropertyChangedFlags flags)
        {
            return (flags & PropertyChangedFlags.Invalidate3DView) == PropertyChangedFlags.Invalidate3DView;
        }

        public static bool AffectsRender(this PropertyChangedEventArgs e)
        {
            var ex = e as PropertyChangedEventArgsEx;
            if (ex != null)
            {
                return ex.Flags.AffectsRender();
            }

            var tex = e as NotifyTableChangedEventArgs;
            return tex != null && tex.Flags.AffectsRender();
        }


        public static bool AffectsResults(this PropertyChangedEventArgs e)
        {
            var ex = e as PropertyChangedEventArgsEx;
            if (ex != null)
            {
                return ex.Flags.AffectsResults();
            }

            var tex = e as NotifyTableChangedEventArgs;
            return tex != null && tex.Flags.AffectsResults();            
        }

        /// <summary>
        /// Opposite default to the other checks: a plain PropertyChangedEventArgs, or any other
        /// unknown type, gives true, so validation runs unless a flag suppresses it.
        /// </summary>
        public static bool ShouldValidate(this PropertyChangedEventArgs e)
        {
            var ex = e as PropertyChangedEventArgsEx;
            if (ex != null)
            {
                return !ex.Flags.SkipValidation();
            }

            var tex = e as NotifyTableChangedEventArgs;
            // Reached only when the event is not a PropertyChangedEventArgsEx; it returns false
            // only for a table event whose flags include NoValidation.
            return tex == null ||  !tex.Flags.SkipValidation();
        }

        public static bool ShouldInvalidate3DView(this PropertyChangedEventArgs e)
        {
            var ex = e as PropertyChangedEventArgsEx;
            if (ex != null)
            {
                return ex.Flags.Invalidate3DView();
            }

            var tex = e as NotifyTableChangedEventArgs;
            return tex != null && tex.Flags.Invalidate3DView();
        }

        /// <summary>
        /// instance is not used; the new value is available only from PropertyChangedEventArgsEx,
        /// and every other event type yields null.
        /// </summary>
        public static object GetNewValue(this PropertyChangedEventArgs e, object instance)
        {
            var ex = e as PropertyChangedEventArgsEx;
            if (ex != null)
            {
                return ex.NewValue;
            }

            return null;
        }
    }
}
