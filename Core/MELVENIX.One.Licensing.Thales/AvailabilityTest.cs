
/*
 * Checks whether the EMS availability endpoint on the configured tenant host answers an HTTP GET
 * with a success status. The URL is built once, on first use of the class, from
 * ScpConfigFileUtils.GetTenantHostAddress plus "/ems/availability". The check logs it, sends a
 * single request and returns true only for a 2xx response.
 */
namespace MELVENIX.One.Licensing.Thales
{
    public static class AvailabilityTest
    {
        public static string AvailabilityEndpoint { get; } = $"{ScpConfigFileUtils.GetTenantHostAddress()}/ems/availability";

        public static async Task<bool> IsEMSAvailable()
        {
            LicenseLogger.Log.Information("Using "+ AvailabilityEndpoint+" for availability test");

            if (string.IsNullOrEmpty(AvailabilityEndpoint))
            {
                LicenseLogger.Log.Error("Availability endpoint not found.  Cannot test availability");
                return false;
            }

            try
            {
                // A new client is created for each check and disposed when the try block exits.
                using var httpClient = new HttpClient();
                HttpResponseMessage response = await httpClient.GetAsync(AvailabilityEndpoint);
               
                if (response.IsSuccessStatusCode)
                {
                    LicenseLogger.Log.Information($"{AvailabilityEndpoint} responded with successful status code {response.StatusCode}");
                    return true;
                }

                // A non-success status such as 404 or 503 falls through to the final return false.
                LicenseLogger.Log.Error($"Availability test responded with unsuccessful status code : {response.StatusCode}");
            }
            catch (Exception x)
            {               
                // Request failures such as DNS errors, refused connections or timeouts are logged
                // here and become false instead of propagating to the caller.
                LicenseLogger.Log.Error(x, "Error testing EMS availability endpoint " + AvailabilityEndpoint);
            }
            return false;
        }
    }
}
