/*
 * Exception thrown by EntitlementCheck.CheckLicense when none of a feature's mapped licenses is
 * available.
 */
using System;

namespace MELVENIX.Sesam.Core.Entitlement
{
    public class LicenseException: Exception
    {
        public LicenseException() { }

        public LicenseException(string messsage) : base(messsage) { }

        public LicenseException(string message, Exception inner) : base(message, inner) { }
    }
}
