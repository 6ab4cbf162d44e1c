/*
 * Registers the HTTP endpoints on a route group for reading and saving the user's telemetry
 * consent and for publishing a JSON schema of EventData. The root redirects to the OptInOut page.
 * GetPreference returns the stored preference as JSON. SavePreference parses the requested option,
 * stores it with the current policy version from the injected provider, then switches the
 * telemetry sender on or off. Minimal API parameter binding resolves each service per request,
 * while the schema is one instance captured by the GetLogSchema lambda.
 */
namespace MELVENIX.Sesam.TelemetryService
{
    using MELVENIX.ProductAnalytics;
    using MELVENIX.Sesam.Telemetry.Logger;
    using MELVENIX.Sesam.Telemetry.PreferenceClient.DTO;
    using MELVENIX.Sesam.Telemetry.PreferenceClient.Interfaces;
    using MELVENIX.Sesam.TelemetryService.PolicyVersionProviders;
    using Microsoft.AspNetCore.Builder;
    using Microsoft.AspNetCore.Http;
    using Microsoft.AspNetCore.Routing;
    using Microsoft.Extensions.Logging;
    using Newtonsoft.Json;
    using NJsonSchema;
    using NJsonSchema.NewtonsoftJson.Generation;

    /// <summary>
    /// Provides extension methods for mapping telemetry-related endpoints in ASP.NET Core.
    /// </summary>
    public static class TelemetryEndpoints
    {
        /// <summary>
        /// Maps telemetry endpoints to the specified route group.
        /// </summary>
        /// <param name="group">The route group builder.</param>
        /// <returns>The route group builder with telemetry endpoints mapped.</returns>
        public static RouteGroupBuilder MapTelemetryEndpoints(this RouteGroupBuilder group)
        {
            // Main Endpoint
            group.MapGet("/", () =>
            {
                return Results.Redirect("/Telemetry/OptInOut");
            });

            // Retrieve Preference Endpoint
            group.MapGet("/GetPreference", (IPreferenceHandler preferenceHandler) =>
            {
                try
                {
                    return Results.Json(preferenceHandler.GetTelemetryPreference());
                }
                catch (Exception ex)
                {
                    // The exception text is appended to the problem response, so the caller sees
                    // the cause of the failed read.
                    return Results.Problem("Failed to read or create preference: " + ex.Message);
                }
            });

            // Retrieve Log Schema for External PowerShell Script to Use
            // Generated once when the routes are mapped, not per request; a change to EventData
            // needs a restart to show up here.
            JsonSchema schema = JsonSchema.FromType<EventData>(new NewtonsoftJsonSchemaGeneratorSettings());

            group.MapGet("/GetLogSchema", () =>
            {
                // ToJson returns a string, so the content type is set explicitly for clients that
                // expect JSON.
                return Results.Content(
                    schema.ToJson(),
                    "application/json");
            });

            // Save User Preference Endpoint
            group.MapPost("/SavePreference", (
                TelemetryPreferenceRequest request,
                ITelemetrySender telemetrySender,
                IPreferenceHandler preferenceHandler,
                ITelemetryPolicyVersionProvider versionProvider,
                ILogger<Worker> logger) =>
            {
                // The parse ignores case, so "optin" and "OPTIN" both become OptIn; "Unset" also
                // parses and reaches the save call.
                if (!Enum.TryParse<TelemetryPreference>(request.TelemetryOption, true, out var preference))
                {
                    return Results.BadRequest("Invalid telemetry option.");
                }

                // Logs the raw request string before it is saved, not the parsed enum value.
                logger.LogInformation("Saving preference {Preference} in {FilePath}",
                request.TelemetryOption,
                EventLogger.TelemetryPreferencesFilePath);

                try
                {
                    // The value returned by the handler, not the parsed request, picks the branch
                    // below; a null result falls to the default case.
                    TelemetryPreference? preferenceResult = preferenceHandler.SetUserPreference(preference, versionProvider.GetCurrentVersion(), 3);

                    switch (preferenceResult)
                    {
                        case TelemetryPreference.OptIn:
                            // The sender is switched only after the save call has returned, so a
                            // thrown save leaves the sender state unchanged.
                            telemetrySender.OptIn();
                            return Results.Ok("You have opted in to telemetry.");
                        case TelemetryPreference.OptOut:
                            telemetrySender.OptOut();
                            return Results.Ok("You have opted out of telemetry.");
                        case TelemetryPreference.Unset:
                            // Reached when the handler returns Unset, for example after a request
                            // asking for "Unset".
                            return Results.Problem("Telemetry preference is 'Unset'. Please set it to either OptIn or OptOut.");
                        default:
                            return Results.Problem("Failed to save user preference");
                    }
                }
                catch (IOException ex)
                {
                    // This catch has to stay before the general Exception catch, because C#
                    // rejects a catch of a derived type placed after its base type.
                    logger.LogError(ex, "Exception during saving user telemetry consent.");
                    return Results.Problem("User telemetry preferences file is locked by other process. Please try again later.");
                }
                catch (Exception ex)
                {
                    logger.LogError(ex, "Exception during saving user telemetry consent.");
                    return Results.Problem("An error occurred while saving the user preference file: " + ex.Message);
                }
            });

            // Returning the group allows further calls to be chained at the mapping site.
            return group;
        }
    }
}
