// Stand-in for the OneCompute client library's interactive sign-in (MSAL against the cloud
// tenant, with token refresh), a sign-in service that is not rebuilt; used by WindComputeClient: it
// gives the platform address, and answers "not signed in" unless the caller has set an access token
// itself.
using System;
using System.Security.Authentication;
using System.Threading.Tasks;
using MELVENIX.One.Compute.Core.PlatformClient;

namespace MELVENIX.One.Compute.Platform.Client.Extensions
{
    public class OneComputePlatformClientAuthenticatorNativeAutoRefresh : IOneComputePlatformClientAuthenticator
    {
        public OneComputePlatformClientAuthenticatorNativeAutoRefresh(string baseAddress, string apiId, string clientId)
        {
            BaseAddress = baseAddress;
            ApiId = apiId;
            ClientId = clientId;
        }

        public string BaseAddress { get; }

        public string ApiId { get; }

        public string ClientId { get; }

        public string ClientAuthenticationRedirectUri { get; set; }

        /// <summary>
        /// The token of a sign-in made elsewhere; none is made here.
        /// </summary>
        public static string AccessToken { get; set; }

        public Task<string> GetAccessTokenAsync()
        {
            return AccessToken != null
                ? Task.FromResult(AccessToken)
                : Task.FromException<string>(new AuthenticationException($"Not signed in to {BaseAddress}."));
        }
    }
}
