/*
 * Decides whether the product analytics consent dialog can be opened, and opens it. It first
 * checks that the WebView2 runtime is present and, if it is not, tells the user with a
 * non-blocking message box. It then probes the telemetry opt-in route with a short GET request and
 * shows the DataCollectionViewModel dialog only on a successful reply.
 */
using System;
using System.Net.Http;
using System.Diagnostics;
using System.Threading.Tasks;
using Microsoft.Web.WebView2.Core;
using GALDALOR.Sesam.Commons.ApplicationCore;

namespace GALDALOR.Sesam.Commons.PresentationCore
{
    public static class DataCollectionExtensions
    {
        /// <summary>
        /// Declared async void, so callers cannot await it and get no result; the empty handler
        /// below catches and drops every exception.
        /// </summary>
        public static async void OpenProductAnalyticsDialog(this IApplicationConstants applicationConstants, IDialogService dialogService, IMessageBoxService messageBoxService)
        {
            try
            {
                if (!IsWebView2RuntimeAvailable())
                {
                    Trace.WriteLine("WebView2 Runtime is not installed. Product analytics features are not available.");
                    // Show a message to the user
                    messageBoxService?.ShowNonBlocking("The required WebView2 Runtime component is not installed on this system. Please contact your system administrator or visit https://developer.microsoft.com/en-us/microsoft-edge/webview2/ to download the runtime.", 
                                                       "WebView2 Runtime Missing");
                    return;
                }
                // An unreachable service, a timeout or a non-2xx status all yield false; then
                // nothing is shown and the user is not told.
                if (await IsTelemetryServiceAliveAsync(applicationConstants.TelemetryServiceOptInRoute))
                {
                    dialogService?.ShowDialog<DataCollectionViewModel>();
                }
            }
            catch (Exception)
            {
            }
        }

        private static bool IsWebView2RuntimeAvailable()
        {
            try
            {
                // A null or empty version string, or any exception from the lookup, counts as no
                // runtime.
                return !string.IsNullOrEmpty(CoreWebView2Environment.GetAvailableBrowserVersionString());
            }
            catch (Exception)
            {
                return false;
            }
        }

        private static async Task<bool> IsTelemetryServiceAliveAsync(string url, int timeoutInSeconds = 2)
        {
            {
                try
                {
                    using var client = new HttpClient();
                    // The timeout is two seconds by default; when it expires the request throws,
                    // and the catch below turns that into false.
                    client.Timeout = TimeSpan.FromSeconds(timeoutInSeconds); // Adjust as necessary

                    // Make a GET request to the specified URL
                    using HttpResponseMessage response = await client.GetAsync(url);

                    // Check if the response indicates success
                    return response.IsSuccessStatusCode;
                }
                catch
                {
                    // Return false in case of any exceptions
                    return false;
                }
            }
        }
    }
}
