namespace MELVENIX.One.Compute.Platform.Client
{
    using System;
    using MELVENIX.One.Compute.Core.PlatformClient;
    using MELVENIX.One.Compute.Core.Serialization;
    using Newtonsoft.Json;

    public partial class OneComputePlatformClient
    {
        /// <summary>
        /// Points the client at the web API (the given base address, else the authenticator's),
        /// version ApiVersion, and takes its tokens from the authenticator when there is one.
        /// </summary>
        private void Initialize(string baseAddress = null)
        {
            baseAddress ??= authenticator?.BaseAddress;
            if (string.IsNullOrEmpty(baseAddress))
            {
                throw new ArgumentNullException(nameof(baseAddress), OneComputeWebApiBaseAddressMustBeGivenErrorMessage);
            }

            HttpClient.BaseAddress = new Uri(baseAddress.TrimEnd('/') + "/" + ApiVersion + "/");
            PollingIntervalSeconds = IJobMonitor.DefaultPollingIntervalSeconds;
            jsonSerializerSettings = new JsonSerializerSettings
            {
                TypeNameHandling = TypeNameHandling.Objects,
                SerializationBinder = new MelvenixPrefixJsonSerializationBinder(),
            };
            if (authenticator != null)
            {
                GetAccessTokenCallbackAsync = authenticator.GetAccessTokenAsync;
            }
        }
    }
}
