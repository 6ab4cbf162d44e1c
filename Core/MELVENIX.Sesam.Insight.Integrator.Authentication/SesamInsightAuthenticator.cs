using System;
using System.Collections.Concurrent;
using System.Reflection;
using System.Security.Authentication;
using System.Threading.Tasks;
using MELVENIX.Sesam.Insight.Integrator.Authentication;
using MELVENIX.Sesam.Wind.Cloud.Shared;
using MELVENIX.Sesam.Wind.Cloud.Shared.CloudEnvironmentSettings;
using MELVENIX.Sesam.Wind.Helpers.Web;
using MELVENIX.Sesam.Wind.Logger;
using SesamInsight.Explore.WebApi.Client.Client;

namespace MELVENIX.Sesam.Insight.Integrator.Authentication
{
    /// <summary>
    /// Represents an authenticator to authenticate the login in the Insight Models.
    /// </summary>
    /// <param name="sesamInsightEnvironmentSettings">The Sesam Insight environment settings.</param>
    /// <param name="sesamInsightUploaderOneComputePlatformClientAuthenticatorNativeAutoRefreshEnsurerCallBack">A function that returns the OneComputePlatform client authenticator with auto refresh enabled, as native.</param>
    /// <param name="logOutFromSesamInsightUploaderOneComputePlatformClientAuthenticatorCallBack">A method to log out of the OneComputePlatform client authenticator.</param>
    public sealed class SesamInsightAuthenticator(
        ISesamInsightEnvironmentSettings sesamInsightEnvironmentSettings,
        Func<MELVENIX.One.Compute.Platform.Client.Extensions.OneComputePlatformClientAuthenticatorNativeAutoRefresh>
        sesamInsightUploaderOneComputePlatformClientAuthenticatorNativeAutoRefreshEnsurerCallBack,
        Action logOutFromSesamInsightUploaderOneComputePlatformClientAuthenticatorCallBack)
    {
        private static readonly ISWiMLog Log = LoggerFactory.CreateLogger(MethodBase.GetCurrentMethod()?.DeclaringType);
        private ISesamInsightEnvironmentSettings sesamInsightEnvironmentSettings = sesamInsightEnvironmentSettings;

        private Func<MELVENIX.One.Compute.Platform.Client.Extensions.OneComputePlatformClientAuthenticatorNativeAutoRefresh> 
            logInCallback = sesamInsightUploaderOneComputePlatformClientAuthenticatorNativeAutoRefreshEnsurerCallBack;

        private Action logoutCallback = logOutFromSesamInsightUploaderOneComputePlatformClientAuthenticatorCallBack;
        /// <summary>
        /// Used both when the token is empty and when the setter rejects the configuration.
        /// </summary>
        private const string NoAccessTokenMessage = "No authentication access token received. Login failed.";
        private Configuration? webApiConfiguration;

        /// <summary>
        /// Event triggered when the authentication state changes.
        /// </summary>
        public event EventHandler<AuthenticationStateChangedEventArgs>? AuthenticationStateChanged;

        /// <summary>
        /// Gets a value indicating whether the user is logged in.
        /// </summary>
        public bool IsLoggedIn => this.WebApiConfiguration != null;

        /// <summary>
        /// Gets the <see cref="Configuration"/> for the Web API client.
        /// </summary>
        public Configuration? WebApiConfiguration
        {
            get => webApiConfiguration;
            // A configuration without an access token is stored as null, which keeps IsLoggedIn
            // false.
            private set => webApiConfiguration = value == null || value.AccessToken == null ? null : value;
        }

        /// <summary>
        /// Logs in and configures the Sesam Insight Main Web API.
        /// </summary>
        /// <returns>A tuple indicating the success of the login operation and an optional error message.</returns>
        public async Task<(bool Success, string Message)> LoginAsync()
        {
            try
            {
                // The callback is invoked on every login, so it may supply a new or refreshed
                // authenticator each time.
                var accessToken =
                    await this.logInCallback().GetAccessTokenAsync();

                if (string.IsNullOrEmpty(accessToken))
                {
                    return (false, NoAccessTokenMessage);
                }

                var sesamInsightWebApiConfiguration = new Configuration(
                    new ConcurrentDictionary<string, string>(),
                    new ConcurrentDictionary<string, string>(),
                    new ConcurrentDictionary<string, string>(),
                    this.sesamInsightEnvironmentSettings.SesamInsightMainUri)
                {
                    AccessToken = accessToken
                };

                // The raw token is sent as the Authorization header value with no scheme prefix.
                sesamInsightWebApiConfiguration.DefaultHeaders.Add("Authorization",
                    sesamInsightWebApiConfiguration.AccessToken);

                this.WebApiConfiguration = sesamInsightWebApiConfiguration;
                var userName = Cloud.UserNameFromToken(accessToken);
                // The event is raised before the result is returned, so handlers see
                // WebApiConfiguration already set.
                this.OnAuthenticationStateChanged(userName, true);

                // This repeats the token check after the setter, which could have cleared the
                // configuration.
                return WebApiConfiguration?.AccessToken == null
                    ? (false, NoAccessTokenMessage)
                    : (true, $"Logged in {userName}.");
            }
            catch (Exception exception)
            {
                // Every exception is turned into a generic failure message; details go only to the
                // log.
                Log.Error("LoginAsync: ", exception);
                return (false, "Login failed.");
            }
        }

        /// <summary>
        /// Logs out from the Sesam Insight Main Web API.
        /// </summary>
        /// <returns>A tuple indicating the success of the logout operation and an optional error message.</returns>
        public (bool Success, string Message) Logout()
        {
            try
            {
                // Local state is cleared only after the callback succeeds. If it throws
                // AuthenticationException, the user stays logged in. Other exception types
                // propagate to the caller.
                this.logoutCallback();
                // Listeners are notified before WebApiConfiguration is cleared, so IsLoggedIn is
                // still true during the event.
                this.OnAuthenticationStateChanged(string.Empty, false);
                WebApiConfiguration = null;
                return (true, "Logged out.");
            }
            catch (AuthenticationException authenticationException)
            {
                Log.Error("Logout: ", authenticationException);
                return (false, "Logout failed");
            }
        }

        private void OnAuthenticationStateChanged(string userName, bool loggedIn)
        {
            this.AuthenticationStateChanged?.Invoke(this, new AuthenticationStateChangedEventArgs(userName, loggedIn));
            Log.Info($"Authentication state changed for user '{userName}', logged in: {loggedIn}");
        }
    }
}
