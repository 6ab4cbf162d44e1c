/*
 * Returns the number of wind manager license days left as text, blocking on the async entitlement
 * check; if anything throws, it returns a string built from the logged exception instead of
 * rethrowing.
 */
using System;
using System.Reflection;

using MELVENIX.Sesam.Wind.Entitlement;
using MELVENIX.Sesam.Wind.Helpers.String;
using MELVENIX.Sesam.Wind.Logger;

namespace GALDALOR.Sesam.Wind.ExecutionModel.Helpers
{
    public static class LicenseHelper
    {        
        private static readonly ISWiMLog Log = LoggerFactory.CreateLogger(MethodBase.GetCurrentMethod()?.DeclaringType);

        public static string GetLicenseDaysLeft()
        {
            try
            {
                (bool _, string _, long licenseDaysLeft) = EntitlementCheck.CheckWindManagerLicenseAsync(true).GetAwaiter().GetResult();
                return $"{licenseDaysLeft}";
            }
            catch (Exception exception)
            {
                // The exception is passed to Log.Debug, and that result goes through Change.Rot13
                // and is upper-cased before it is returned.
                return Change.Rot13(Log.Debug(exception)).ToUpperInvariant();
            }
        }        
    }
}
