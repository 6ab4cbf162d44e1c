namespace MELVENIX.Sesam.TelemetryService.Pages.Telemetry
{
    using System;
    using MELVENIX.Sesam.Telemetry.PreferenceClient.DTO;
    using MELVENIX.Sesam.Telemetry.PreferenceClient.Interfaces;
    using Microsoft.AspNetCore.Mvc;
    using Microsoft.AspNetCore.Mvc.RazorPages;

    /// <summary>
    /// PageModel for the OptInOut.cshtml page.
    /// This page is responsible for retrieving and displaying the user's telemetry preference.
    /// </summary>
    public class OptInOutModel : PageModel
    {
        /// <summary>
        /// The preference handler.
        /// </summary>
        private readonly IPreferenceHandler preferenceHandler;

        /// <summary>
        /// Initializes a new instance of the <see cref="OptInOutModel"/> class.
        /// </summary>
        /// <param name="preferenceHandler">The preference handler for managing user preferences.</param>
        public OptInOutModel(IPreferenceHandler preferenceHandler)
        {
            this.preferenceHandler = preferenceHandler;
            // Both start empty rather than null so the view can use them when the query omits
            // them.
            this.OptInPath = string.Empty;
            this.ApplicationName = string.Empty;
        }

        /// <summary>
        /// Gets or sets the user's telemetry preference.
        /// </summary>
        public TelemetryPreference? Preference { get; set; }

        /// <summary>
        /// Gets or sets the timestamp of the user's telemetry preference.
        /// </summary>
        public DateTime? TimeStamp { get; set; }

        /// <summary>
        /// Gets or sets the OptInPath property.
        /// This property holds the opt-in path used for navigation back to the previous page.
        /// </summary>
        [FromQuery]
        public string OptInPath { get; set; }

        /// <summary>
        /// Gets or sets the ApplicationName property.
        /// This property holds the name of the application requesting OptIn/OptOut.
        /// </summary>
        [FromQuery]
        public string ApplicationName { get; set; }

        /// <summary>
        /// Loads the stored preference and its timestamp for display; the choice is saved through
        /// the SavePreference endpoint, not here.
        /// </summary>
        public IActionResult OnGet()
        {
            var telemetryPreference = this.preferenceHandler.GetTelemetryPreference();
            // Relies on the handler never returning null; a null record would throw here.
            this.Preference = telemetryPreference.TelemetryPreference;
            this.TimeStamp = telemetryPreference.Timestamp;

            return this.Page();
        }
    }
}
