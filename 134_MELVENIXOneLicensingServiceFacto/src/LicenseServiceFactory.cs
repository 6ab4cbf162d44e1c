using System;
using MELVENIX.One.Licensing.Interface;
using MELVENIX.One.Licensing.Service.Corex64;

namespace MELVENIX.One.Licensing.ServiceFactory
{
    /// <summary>
    /// Dnvslm is first, so it is the zero value and the default when no vendor is given.
    /// </summary>
    public enum Vendor
    {
        Dnvslm,
        Stoner,
    }

    /// <summary>
    /// Provides a method to create a licensing service
    /// </summary>
    public static class LicenseServiceFactory
    {
        /// <summary>
        /// Builds an ILicensingService that contains a dynamic link library / library for function with external licensing services. 
        /// </summary>
        /// <param name="applicationName">To use another application name that licence management software</param>
        /// <param name="vendor">Currently a parameter that can be used to set a vendor, if more are added</param>
        /// <returns>A dynamic link library / library for function with external licensing services </returns>
        public static ILicensingService BuildLicensingService(string applicationName = null, Vendor vendor = Vendor.Dnvslm)
        {
            //Currently there is only one supported vendor and type of vendor service
            var service = BuildLicensingServiceInternal(vendor);
            // A null name keeps whatever ApplicationName the service sets itself; an empty string
            // is not null and will overwrite it.
            if (applicationName != null)
            {
                service.ApplicationName = applicationName;
            }
            return service;
        }

        /// <summary>
        /// The process check runs before the vendor check, so a 32-bit process reports the bitness
        /// error even for Stoner.
        /// </summary>
        private static ILicensingService BuildLicensingServiceInternal(Vendor vendor)
        {
            //The construction of the licensing service has a number of checks to make sure it is built in the way we expect, and built with the correct options
            //if it is not build in that way there will be very odd runtime errors, so only fail construction at this point
            if (!Environment.Is64BitProcess)
                throw new Exception("Licensing service can currently only be run in a 64 bit process");
            // Any vendor other than Stoner, including a value cast from an undefined integer,
            // falls through to the Dnvslm build below, so a new enum member needs its own check
            // here.
            if (vendor == Vendor.Stoner)
                throw new Exception("Stoner vendor is not currently configured for this licensing component");

            return BuildLicensingServicex64();
        }

        private static ILicensingService BuildLicensingServicex64()
        {
            return new LicensingService();
        }
    }
}
