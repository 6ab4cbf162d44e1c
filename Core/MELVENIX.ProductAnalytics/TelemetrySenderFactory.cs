using System;
using Microsoft.Extensions.DependencyInjection;

namespace MELVENIX.ProductAnalytics;

/// <summary>
/// Telemetry sender factory, create an telemetry sender instance
/// </summary>
public class TelemetrySenderFactory {
    private static IServiceProvider serviceProvider;

    /// <summary>
    /// Initialize the service provider's singleton instance of the telemetry sender
    /// </summary>
    /// <param name="accessKey">The function access key</param>
    /// <param name="baseUrl">The function app base URL</param>
    /// <param name="userOpt">The user's consent the sender starts with</param>
    public static void InitializeDefaultServices(string accessKey, string baseUrl = null, bool userOpt = false) {
        var services = new ServiceCollection();
        // The factory lambda runs on the first resolve, so the network calls in the constructor
        // happen inside the first CreateInstance call and not during this method.
        services.AddSingleton<ITelemetrySender>(provider => {
            return new TelemetrySender(accessKey, userOpt: userOpt, baseUrl: baseUrl);
        });
        // Calling this again replaces the provider, so instances returned earlier are not shared
        // with later calls.
        serviceProvider = services.BuildServiceProvider();
    }

    /// <summary>
    /// Initialize the service provider's singleton instance of the mock telemetry sender
    /// </summary>
    /// <param name="accessKey">The function access key</param>
    public static void InitializeMockServices(string accessKey) {
        var services = new ServiceCollection();
        // The access key is ignored here; the mock needs no connection.
        services.AddSingleton<ITelemetrySender>(provider => {
            return new DummyTelemetrySender();
        });
        serviceProvider = services.BuildServiceProvider();
    }

    /// <summary>
    /// Get the service provider's singleton instance of the telemetry sender
    /// </summary>
    public static ITelemetrySender CreateInstance() {
        if (serviceProvider == null) {
            throw new InvalidOperationException("Services have not been initialized. Call InitializeServices first.");
        }
        // Returns the same instance for every call made after the same initialization.
        return serviceProvider.GetService<ITelemetrySender>();
    }
}
