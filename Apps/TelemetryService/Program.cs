namespace MELVENIX.Sesam.TelemetryService
{
    using MELVENIX.ProductAnalytics;
    using MELVENIX.Sesam.Telemetry.Logger;
    using MELVENIX.Sesam.Telemetry.PreferenceClient;
    using MELVENIX.Sesam.Telemetry.PreferenceClient.DTO;
    using MELVENIX.Sesam.Telemetry.PreferenceClient.Interfaces;
    using MELVENIX.Sesam.TelemetryService.ConsentMigrations;
    using MELVENIX.Sesam.TelemetryService.PolicyVersionProviders;
    using Microsoft.AspNetCore.Builder;
    using Microsoft.Extensions.DependencyInjection;
    using Microsoft.Extensions.Options;

    /// <summary>
    /// Starts the telemetry service: the consent pages and endpoints, and the worker that sends or deletes the
    /// telemetry files.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            // The settings ship beside the program, wherever it is started from.
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = AppContext.BaseDirectory });

            builder.Services.AddOptions<TelemetrySettings>().BindConfiguration(nameof(TelemetrySettings)).ValidateDataAnnotations().ValidateOnStart();
            builder.Services.AddSingleton(provider =>
            {
                var settings = provider.GetRequiredService<IOptions<TelemetrySettings>>().Value;
                // The sender starts with the consent stored by an earlier run; a preference file that can't be
                // read starts it without consent, and /GetPreference reports the file.
                UserTelemetryPreference storedPreference = null;
                try
                {
                    storedPreference = provider.GetRequiredService<IPreferenceHandler>().GetTelemetryPreference();
                }
                catch (Exception)
                {
                }

                TelemetrySenderFactory.InitializeDefaultServices(settings.SenderKey, settings.TelemetryEndpointBaseUrl, storedPreference?.TelemetryPreference == TelemetryPreference.OptIn);
                return TelemetrySenderFactory.CreateInstance();
            });
            builder.Services.AddSingleton<ITelemetryPolicyVersionProvider, StaticTelemetryPolicyVersionProvider>();
            builder.Services.AddSingleton<IConsentMigration, MajorPolicyVersionResetMigration>();
            builder.Services.AddSingleton<IPreferenceHandler, PreferenceHandler>();
            builder.Services.AddSingleton<LogProcessor>();
            builder.Services.AddHostedService<Worker>();
            builder.Services.AddRazorPages();

            var app = builder.Build();
            app.MapRazorPages();
            app.MapGroup("/").MapTelemetryEndpoints();
            app.Run();
        }
    }
}
