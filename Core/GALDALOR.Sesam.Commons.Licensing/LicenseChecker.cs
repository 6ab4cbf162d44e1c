using System;
using GALDALOR.Sesam.Commons.ApplicationCore.Licensing;
using GALDALOR.Sesam.Commons.Core;

namespace GALDALOR.Sesam.Commons.Licensing
{
    /// <summary>
    /// The checker behind <see cref="License.Check"/>: a key is available when the entitlement
    /// service registered in <see cref="TypeRegistry.Current"/> holds its licence.
    /// </summary>
    public class LicenseChecker : ILicenseChecker
    {
        public bool Check(Enum licenseKey)
        {
            return TypeRegistry.Current.Get<IEntitlementService>()?.HasOccupiedLicence(licenseKey.ToString()) ?? false;
        }
    }
}
